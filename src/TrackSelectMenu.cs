/*
 * Track selection screen built on bcMenu. It fills a SelectionScroller with one button per track
 * plus a trailing placeholder, so scroller indices equal track indices and index NumTracks is the
 * placeholder. Lock state comes from achievements, and locked buttons show a star count or a text
 * requirement. Hovering an item refreshes the stats panel and practice image; selecting an item
 * records the track and, on a direct click, loads it. Show restores or resets the scroll position
 * and may pop up the practice hint once per track.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Track/level selection screen: a carousel of track buttons ("selection
// scroller") plus per-track stats (completion percent, attempts, practice
// slider). Also hosts the "new skin" bounce notifier and the
// one-time "new practice mode" hint popup.
public class TrackSelectMenu : bcMenu
{
    public TrackBtn trackBtnPrefab;        // carousel entry for each unlocked track
    public TrackBtn soonBtnPrefab;         // trailing "Soon" placeholder entry
    public TrackSelectBtns refs;
    private LevelStats levelStats;
    private Achievements achievements;
    private TrackManager trackMgr;

    private float startPosX;
    private float targetPosX;

    private Customization custom;
    private float autoScrollTime = -1.0f;
    bool suppressClickSound = false;

    [System.Serializable]
    public class TrackSelectBtns
    {
        public SelectionScroller trackScroller;

        public TMP_Text trackPercent;
        public TMP_Text trackStats;
        public Slider trackPercentSlider;
        public Slider practiceTrackPercentSlider;

        public Button nextBtn;
        public Button prevBtn;

        public Image practicePlanet;

        public TMP_Text starAmount;

        public GameObject newSkinObj;
        public BounceNotifier newSkinBounce;

        public MenuHintPopup practiceModeHint;
    };

    protected override void Awake()
    {
        base.Awake();

        // The other methods assume these lookups succeeded. They run in Awake so the objects are
        // known before Start builds the buttons.
        achievements = FindObjectOfType<Achievements>();
        levelStats = FindObjectOfType<LevelStats>();
        trackMgr = FindObjectOfType<TrackManager>();
        custom = FindObjectOfType<Customization>();
    }

    // Main logic and UI functionality of track select screen

    void Start()
    {
            // One slot more than the track count, for the placeholder button.
            refs.trackScroller.Init(this, trackMgr.NumTracks()+1);

        if (refs.starAmount)
        {
            refs.starAmount.text = levelStats.GetTotalStars().ToString();
        }

        // CreateTrackButtons refreshes the lock icons itself, which evaluates lock status a second
        // time.
        SetLevelLockStatus();
        CreateTrackButtons();
    }

    // Evaluate lock status of tracks
    public void SetLevelLockStatus()
    {
        for (int i = 0; i < trackMgr.NumTracks(); i++)
        {
            // Track 0 is always playable. Other tracks unlock through their flag or their
            // achievement.
            if ((i == 0) || trackMgr.tracks[i].startUnlocked)
            {
                trackMgr.tracks[i].isUnlocked = true;
            }
            else
            {
                trackMgr.tracks[i].isUnlocked = achievements.IsUnlocked(trackMgr.tracks[i].achievementId);
            }
        }
    }

    // Mark every track as unlocked
    public void UnlockAllLevels()
    {
        for (int i = 0; i < trackMgr.NumTracks(); i++)
        {
            trackMgr.tracks[i].isUnlocked = true;
        }
        refs.trackScroller.UnlockAllItems();
    }

    // Called after level is completed and lock status has been changed (new level unlocked)
    public void RefreshLockedStatus()
    {
        // Evaluate lock status of tracks
        SetLevelLockStatus();

        int totalStars = levelStats.GetTotalStars();

        // Show lock icon and stars required to unlock
        for (int i = 0; i < refs.trackScroller.GetNumItems(); i++)
        {
            TrackBtn btn = refs.trackScroller.GetItem(i) as TrackBtn;

            // Items past the track count, such as the placeholder, are skipped.
            if (i < trackMgr.NumTracks())
            {
                int starsNeeded = GetTrackUnlockStarCount(i);
                // Tracks with a star threshold show the stars needed against the current total.
                // Otherwise the achievement description is shown, which is empty for tracks
                // without an achievement.
                if (starsNeeded > 0)
                {
                    btn.SetLocked(!trackMgr.tracks[i].isUnlocked, starsNeeded, totalStars);
                }
                else
                {
                    btn.SetLocked(!trackMgr.tracks[i].isUnlocked, GetTrackRequirement(i));
                }
            }

        }
    }

    public int GetTrackUnlockStarCount(int idx)
    {
        // Out-of-range indices and tracks without an achievement id return 0.
        if (idx >= 0 && idx < trackMgr.NumTracks() && trackMgr.tracks[idx].achievementId != string.Empty)
        {
            return achievements.GetStarCount(trackMgr.tracks[idx].achievementId);
        }
        return 0;
    }

    public string GetTrackRequirement(int idx)
    {
        if (idx >= 0 && idx < trackMgr.NumTracks() && trackMgr.tracks[idx].achievementId != string.Empty)
        {
            return achievements.GetDescription(trackMgr.tracks[idx].achievementId);
        }
        return string.Empty;
    }

    public void CreateTrackButtons()
    {
        for (int i = 0; i < trackMgr.NumTracks(); i++)
        {
            TrackBtn newBtn = Instantiate(trackBtnPrefab);
            newBtn.Init(trackMgr.GetTrackNameFormatted(i), trackMgr.tracks[i].thumb, false, string.Empty);
            refs.trackScroller.AddItem(newBtn, i);
        }

        // Runs before the placeholder is added, so only track buttons are updated.
        RefreshLockedStatus();

        if (soonBtnPrefab)
        {
            TrackBtn newBtn = Instantiate(soonBtnPrefab);
            refs.trackScroller.AddItem(newBtn, trackMgr.NumTracks());
        }
    }

    void UpdatePerTrackInfo()
    {
        // Update completion bubbles at the top of each track button
        for (int i = 0; i < trackMgr.NumTracks(); i++)
        {
            LevelStats.Stats stats = levelStats.GetLevelStats(trackMgr.GetTrackId(i));

            TrackBtn item = refs.trackScroller.GetItem(i) as TrackBtn;

            item.SetCompletedPercent(stats.completionPercent, stats.numStars);
        }
    }

    public override void Show(bool initial, MenuTransition transition)
    {
        base.Show(initial, transition);

        // Set current track highlighted in the button scroller
        if (!initial)
        {
            // A non-initial show moves the selection back to track 0 and resets the scroll. An
            // initial show scrolls to the already selected track instead.
            trackMgr.UpdateSelectedTrack(0);
            refs.trackScroller.ResetScroll();
        }
        else
        {
            refs.trackScroller.SetScrollPosition(trackMgr.selectedTrack);
        }

        custom.SetSkinLockStatus();

        bool showSkinFound = custom.GetNumNewUnlocked() > 0;
        refs.newSkinObj.SetActive(showSkinFound);
        refs.newSkinBounce.EnableBounce(showSkinFound);

        UpdatePerTrackInfo();

        // The practice mode hint is never offered on the first show.
        if (!firstShow)
        {
            // Excludes the placeholder slot.
            if (trackMgr.selectedTrack < trackMgr.NumTracks())
            {
                TrackInfo info = trackMgr.tracks[trackMgr.selectedTrack];
                LevelStats.Stats stats = levelStats.GetLevelStats(info.trackId);
                // Example: 30 attempts at 80% completion with no practice progress qualifies, if
                // the hint was not yet shown and the track is unlocked.
                if (!stats.practiceHintShown && info.isUnlocked && stats.practiceCompletionPercent == 0 && stats.numAttempts >= 25 && stats.completionPercent < 100)
                {
                    refs.practiceModeHint.Popup(0.5f);
                    levelStats.SetPracticeHintShown(info.trackId, true);
                    // The flag is saved at once, so the hint never repeats for this track.
                    levelStats.WriteToPrefs(info.trackId);
                }
            }
        }
        // firstShow is static, so it stays false for every later instance of this menu in the
        // running app.
        firstShow = false;

        // Refreshes the details for the current item without a click sound.
        OnUpdate(true);
    }

    public override void OnUpdate(bool isInitial)
    {
        refs.trackScroller.OnUpdate();

        if (isInitial)
        {
            // Hover handling plays a click sound; this flag silences it during the programmatic
            // refresh.
            suppressClickSound = true;
            ScrollerHoverItemChanged(refs.trackScroller.GetSelectedItemIdx());
            suppressClickSound = false;

            refs.trackScroller.OnUpdateSelection(refs.trackScroller.selectedItem);
        }

    }

    public override void ScrollerHoverItemChanged(int trackIdx)
    {
        if (!suppressClickSound)
        {
            menuMgr.PlayClickSound();
        }


        UpdateTrackDetails(trackIdx);

        if (trackIdx < trackMgr.NumTracks())
        {
            refs.practicePlanet.sprite = trackMgr.tracks[trackIdx].thumb;
            refs.practicePlanet.enabled = true;
        }
        else
        {
            // The placeholder slot has no track, so the practice image is hidden.
            refs.practicePlanet.enabled = false;
        }

    }

    public override void ScrollerItemSelected(int srcIdx, bool directClick)
    {
        trackMgr.UpdateSelectedTrack(srcIdx);

        if (directClick)
        {
            OnTrackClick(srcIdx);
        }
    }

    static bool firstShow = true;

    const string PracticeHintPref = "ShownPracticeModeHint";

    public void UpdateTrackDetails(int trackIdx)
    {
        bool displayTrackDetails = false;

        string trackId = trackMgr.GetTrackId(trackIdx);

        LevelStats.Stats stats = null;
        // An index with an empty track id reads no stats, and its details stay hidden.
        if (trackId != string.Empty)
        {
            stats = levelStats.GetLevelStats(trackId);

            if (trackMgr.tracks[trackIdx].isUnlocked)
            {
                // Details are hidden for locked tracks. On a first play they are also hidden for
                // tracks never attempted and at 0% in both modes.
                displayTrackDetails = !(menuMgr.options.firstPlay && stats.numAttempts <= 0 && ((stats.completionPercent <= 0) && (stats.practiceCompletionPercent <= 0)));
            }

        }

        if (displayTrackDetails)
        {
            // Gives "1 play" but "0 plays" and "2 plays".
            string pluralSuffix = (stats.numAttempts == 1) ? "" : "s";
            refs.trackPercent.text = stats.completionPercent + "<size=30> %</size>\n";
            refs.trackStats.text = stats.numAttempts + " <size=-5>play" + pluralSuffix + "</size>\n" + bcUtil.GetTimeString(stats.totalTimePlayed, "<size=-10> *</size> ");

            // The 0..100 percent maps to the slider's 0..1 range, so 75 becomes 0.75.
            refs.trackPercentSlider.value = stats.completionPercent * 0.01f;
            refs.practiceTrackPercentSlider.value = stats.practiceCompletionPercent * 0.01f;

            refs.trackPercent.enabled = true;
            refs.trackStats.enabled = true;

            if (!refs.trackPercentSlider.gameObject.activeSelf)
            {
                refs.trackPercentSlider.gameObject.SetActive(true);
            }

        }
        else
        {
            refs.trackPercent.enabled = false;
            refs.trackStats.enabled = false;

            if (refs.trackPercentSlider.gameObject.activeSelf)
            {
                refs.trackPercentSlider.gameObject.SetActive(false);
            }
        }
    }

    public void OnTrackClick(int trackClicked, bool isPractice = false)
    {
        // The placeholder and any index past the tracks do nothing.
        if (trackClicked >= trackMgr.NumTracks())
            return;

        // Clicks are processed only while autoScrollTime holds its initial value of -1.
        if (autoScrollTime == -1.0f)
        {
            // Only process this input if track is unlocked. Otherwise, wiggle the lock icon.
            if (trackMgr.tracks[trackClicked].isUnlocked)
            {
                menuMgr.LoadLevel(trackMgr.tracks[trackClicked].level, isPractice);
            }
            else
            {
                // Play a sound notifier
                menuMgr.PlayLockedSound();

                // Wiggle the locked icon
                refs.trackScroller.WiggleLock(refs.trackScroller.GetItemIdx(trackClicked));
            }
        }

    }

    public void OnGameCenterClick()
    {

    }

    public void OnClickPracticeLevel()
    {
        // Uses the scroller's selected item as the track index, so OnTrackClick ignores a
        // placeholder selection.
        OnTrackClick(refs.trackScroller.selectedItem, true);
    }

};
