using UnityEngine;

// Skin selection screen: a carousel of skin buttons ("selection scroller") with
// locked and new marks, and a runner preview that jumps in the chosen skin.
public class CharacterMenu : bcMenu
{
    public SkinBtn skinBtnPrefab;
    public SelectionScroller skinScroller;

    public Player runner;
    public Vector2 runnerCenter;
    public float jumpInterval = 1.0f;

    // Developer option: every skin counts as unlocked until the game is reset.
    [HideInInspector]
    public bool unlockAllSkins;

    private Customization custom;
    private Achievements achievements;
    private GameOptions options;
    private float nextJumpTime;

    protected override void Awake()
    {
        base.Awake();

        custom = FindObjectOfType<Customization>();
        achievements = FindObjectOfType<Achievements>();
        options = FindObjectOfType<GameOptions>();
    }

    // Buttons are made on the first show, once the persistent game surely exists.
    void CreateSkinButtons()
    {
        skinScroller.Init(this, custom.GetNumVisibleSkins());

        for (int i = 0; i < custom.skins.Length; i++)
        {
            Customization.SkinInfo skin = custom.skins[i];
            if (!skin.hide)
            {
                SkinBtn newBtn = Instantiate(skinBtnPrefab);
                newBtn.Init(skin.name, skin.thumb);
                skinScroller.AddItem(newBtn, i);
            }
        }
    }

    public void UnlockAllSkins()
    {
        unlockAllSkins = true;
        RefreshLockedStatus();
    }

    public void RefreshLockedStatus()
    {
        custom.SetSkinLockStatus();

        for (int i = 0; i < skinScroller.GetNumItems(); i++)
        {
            SkinBtn btn = skinScroller.GetItem(i) as SkinBtn;
            Customization.SkinInfo skin = custom.skins[btn.srcPartIdx];
            if (unlockAllSkins)
            {
                skin.isUnlocked = true;
            }

            // A locked skin shows what earns it.
            string reason = skin.achievementId != string.Empty ? achievements.GetDescription(skin.achievementId) : string.Empty;
            btn.SetLocked(!skin.isUnlocked, reason);
            btn.SetNew(skin.isNew);
        }
    }

    public override void Show(bool initial, MenuTransition transition)
    {
        base.Show(initial, transition);

        if (skinScroller.GetNumItems() == 0)
        {
            CreateSkinButtons();
        }
        RefreshLockedStatus();

        // The scroller opens on the skin in use.
        skinScroller.SetScrollPosition(Mathf.Max(skinScroller.GetItemIdx(options.skinIdx), 0));

        runner.MenuInit();
        ApplySkin();
        nextJumpTime = jumpInterval;

        bcAnalytics.LogEvent(AnalyticEvent.ViewCharacterScreen, false);

        OnUpdate(true);
    }

    public override void Hide(MenuTransition transition)
    {
        // The new marks have been seen once the screen is left.
        for (int i = 0; i < custom.skins.Length; i++)
        {
            if (custom.skins[i].isNew)
            {
                custom.SetSkinSeen(i);
            }
        }
        PlayerPrefs.Save();

        base.Hide(transition);
    }

    public override void OnUpdate(bool isInitial)
    {
        skinScroller.OnUpdate();

        if (isInitial)
        {
            skinScroller.OnUpdateSelection(skinScroller.selectedItem);
        }

        // The preview hops every jumpInterval seconds.
        nextJumpTime -= Time.deltaTime;
        if (nextJumpTime <= 0.0f)
        {
            nextJumpTime = jumpInterval;
            runner.DoMenuJump();
        }
        runner.TickMenu(Time.deltaTime, runnerCenter);
    }

    public override void ScrollerHoverItemChanged(int skinIdx)
    {
        menuMgr.PlayClickSound();
    }

    public override void ScrollerItemSelected(int skinIdx, bool directClick)
    {
        if (custom.skins[skinIdx].isUnlocked)
        {
            if (skinIdx != options.skinIdx)
            {
                options.skinIdx = skinIdx;
                bcAnalytics.LogEvent(AnalyticEvent.SelectSkin, custom.skins[skinIdx].name);
                ApplySkin();
                runner.DoMenuJump();
            }
        }
        else if (directClick)
        {
            // Play a sound notifier and wiggle the locked icon
            menuMgr.PlayLockedSound();
            skinScroller.WiggleLock(skinScroller.GetItemIdx(skinIdx));
        }
    }

    // The runner's model reads the skin from options.skinIdx.
    void ApplySkin()
    {
        runner.model.SetMaterialForMode(runner.controls, false);
        runner.model.ShowAttachments(custom.GetAttachments(options.skinIdx));
    }
}
