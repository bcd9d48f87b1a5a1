/*
 * Turns a UI element into a menu navigation button. Pressing scales its visual object up and
 * releasing restores it. A click asks the scene's MenuMgr to open gotoMenu or, when none is set,
 * to go back to the previous menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuBtn : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private MenuMgr menuMgr;

    // public values
    public bool gotoPreviousMenu;
    public bcMenu gotoMenu;
    public MenuTransition transitionType;
    public float delay = 0;
    public GameObject visualObject;
    public bool isBackButton;

    private bool isPressed = false;

    public Vector3 clickSize = new Vector3(1.2f, 1.2f, 1.2f);

	private void Awake()
	{
        this.menuMgr = FindObjectOfType<MenuMgr>();
        if(this.visualObject == null)
        {
            this.visualObject = this.gameObject;
        }
	}

	public void OnPointerClick(PointerEventData data)
    {
        this.DoAction();
    }

    public void DoAction()
    {
        // gotoMenu takes priority over gotoPreviousMenu. With neither set, a click does nothing.
        if (this.gotoMenu != null)
        {
            this.menuMgr.GotoMenu(this.gotoMenu, this.transitionType, this.delay);
        }
        else if (this.gotoPreviousMenu)
        {
            this.menuMgr.GotoPreviousMenu(this.transitionType, this.delay);
        }

    }

	public void OnPointerDown(PointerEventData data)
	{
        this.visualObject.transform.localScale = this.clickSize;
        this.isPressed = true;
    }

	public void OnPointerUp(PointerEventData data)
	{
        this.visualObject.transform.localScale = Vector3.one;
        this.isPressed = false;
    }

	/// <summary>
	/// Leaving resets the scale but keeps isPressed, so OnPointerEnter can enlarge the visual again
	/// if the pointer comes back while still held.
	/// </summary>
	public void OnPointerExit(PointerEventData data)
	{
        this.visualObject.transform.localScale = Vector3.one;
    }

	public void OnPointerEnter(PointerEventData data)
    {
        if (this.isPressed)
        {
            this.visualObject.transform.localScale = this.clickSize;
        }
    }
}
