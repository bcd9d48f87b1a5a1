/*
 * Base for full-screen menus. Show activates the menu and its background objects and starts an
 * enter transition; Hide starts an exit. Slide transitions advance only when TransitionTick is
 * called with elapsed time. When a non-animated exit finishes, the menu deactivates itself if
 * deactivateOnHide is set. It also turns off its background objects, except those the current menu
 * also lists. Subclasses override OnUpdate and the scroller callbacks, which do nothing here.
 */
using UnityEngine;

// Base class for full-screen menus. Handles the enter/exit transition
// (animation or slide) and deactivates background objects that are not
// shared with the destination menu so only one menu draws at a time.
public class bcMenu : MonoBehaviour
{
    protected Animator anim;
    protected MenuMgr menuMgr;
    protected MenuBtn backBtn;

    public GameObject[] backgroundObjects;
    public bool deactivateOnHide;

    /// <summary>
    /// Transition state. NONE makes TransitionTick a no-op.
    /// </summary>
    MenuTransition transitionType;
    float transitionAmount;
    bool transitionEnter = true;

    protected virtual void Awake()
    {
        menuMgr = FindObjectOfType<MenuMgr>();

        anim = GetComponent<Animator>();
        // If several back buttons exist, the last one found becomes backBtn.
        MenuBtn[] menuBtns = GetComponentsInChildren<MenuBtn>();
        foreach (MenuBtn btn in menuBtns)
        {
            if (btn.isBackButton)
            {
                backBtn = btn;
            }
        }
    }

    public void OnBackClicked()
    {
        // Does nothing when no back button was found.
        if (backBtn != null)
        {
            backBtn.DoAction();
        }
    }

    public virtual void Show(bool initial, MenuTransition transition)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        foreach (GameObject go in backgroundObjects)
        {
            go.SetActive(true);
        }

        StartTransition(transition);
    }

    public virtual void Hide(MenuTransition transition)
    {
        // Only non-ANIM exits reach OnHideDone through TransitionTick.
        StartTransition(transition, false);
    }

    public void OnHideDone()
    {
        // Any object that menuMgr.currentMenu also lists stays active.
        Deactivate(false, menuMgr.currentMenu.backgroundObjects);
    }

    /// <summary>
    /// A null newMenuObjs deactivates every background object. Each object is matched by a linear
    /// search.
    /// </summary>
    public void Deactivate(bool initial = false, GameObject[] newMenuObjs = null)
    {
        if (deactivateOnHide)
        {
            gameObject.SetActive(false);
        }

        foreach (GameObject go in backgroundObjects)
        {
            bool found = false;

            if (newMenuObjs != null)
            {
                for (int i = 0; i < newMenuObjs.Length; i++)
                {
                    if (go == newMenuObjs[i])
                    {
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                go.SetActive(false);
            }
        }
    }

    public virtual void OnUpdate(bool initial)
    {
    }

    public virtual void ScrollerItemSelected(int srcIdx, bool directClick)
    {

    }

    public virtual void ScrollerHoverItemChanged(int srcIdx)
    {

    }

    public void StartTransition(MenuTransition inType, bool enter = true)
    {
        transitionType = inType;
        transitionAmount = 0.0f;
        transitionEnter = enter;

        if (inType == MenuTransition.ANIM && anim != null)
        {
            if (enter)
            {
                anim.Play("Show", 0, 0);
                // Update(0) applies the first frame of Show at once, before the next render.
                anim.Update(0.0f);
            }
            else
            {
                anim.Play("Hide", 0, 0);
            }
        }
        else
        {
            // Places a sliding menu at its start offset immediately. For ANIM without an Animator,
            // no position changes, and the state clears to NONE once the duration elapses.
            TransitionTick(0.0f);
        }

    }

    public void TransitionTick(float delta)
    {
        if (transitionType == MenuTransition.NONE)
            return;

        // Moving menu transition
        float offsetAmtY = 700.0f;
        float offsetAmtX = 1200.0f;
        float duration = 0.5f;

        // Progress grows by delta/0.5, so a full slide takes 0.5 s of ticks, for example five
        // ticks of 0.1.
        transitionAmount = Mathf.Clamp01(transitionAmount + delta/duration);

        if (transitionType == MenuTransition.MOVE_DOWN ||
            transitionType == MenuTransition.MOVE_UP ||
            transitionType == MenuTransition.MOVE_RIGHT ||
            transitionType == MenuTransition.MOVE_LEFT)
        {
            RectTransform rt = GetComponent<RectTransform>();
            Vector2 pos = rt.anchoredPosition;
            
            if (transitionType == MenuTransition.MOVE_DOWN)
            {
                // Entering starts 700 units up and settles at 0; exiting ends at -700. MOVE_DOWN
                // therefore both arrives and leaves moving downward.
                if (transitionEnter)
                {
                    pos.y = bcUtil.SnappyOvershootLerp(offsetAmtY, 0.0f, transitionAmount);
                }
                else
                {
                    pos.y = bcUtil.SnappyOvershootLerp(0.0f, -offsetAmtY, transitionAmount);
                }
            }
            else if (transitionType == MenuTransition.MOVE_UP)
            {
                if (transitionEnter)
                {
                    pos.y = bcUtil.SnappyOvershootLerp(-offsetAmtY, 0.0f, transitionAmount);
                }
                else
                {
                    pos.y = bcUtil.SnappyOvershootLerp(0.0f, offsetAmtY, transitionAmount);
                }
            }
            else if (transitionType == MenuTransition.MOVE_LEFT)
            {
                // Horizontal slides pin y to 0, while vertical slides leave x as it is.
                pos.y = 0.0f;
                if (transitionEnter)
                {
                    pos.x = bcUtil.SnappyOvershootLerp(offsetAmtX, 0.0f, transitionAmount);
                }
                else
                {
                    pos.x = bcUtil.SnappyOvershootLerp(0.0f, -offsetAmtX, transitionAmount);
                }
            }
            else if (transitionType == MenuTransition.MOVE_RIGHT)
            {
                pos.y = 0.0f;
                if (transitionEnter)
                {
                    pos.x = bcUtil.SnappyOvershootLerp(-offsetAmtX, 0.0f, transitionAmount);
                }
                else
                {
                    pos.x = bcUtil.SnappyOvershootLerp(0.0f, offsetAmtX, transitionAmount);
                }
            }
            rt.anchoredPosition = pos;
        }

        if (transitionAmount >= 1.0f)
        {
            if (!transitionEnter && transitionType != MenuTransition.ANIM)
            {
                OnHideDone();
            }
            // Back to NONE, so later ticks do nothing until the next StartTransition.
            transitionType = MenuTransition.NONE;
        }
    }
}
