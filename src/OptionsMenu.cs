/*
 * Options screen that keeps its toggles and sliders in step with GameOptions. It also holds
 * buttons for the app store page, Facebook login, unlocks, a full reset and an ad test. Controls
 * are found among the children by GameObject name, so renaming one in the scene disconnects it.
 * SetOptionsChecks pushes stored values into the controls, and the change handlers push control
 * values back into GameOptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : bcMenu
{
    private GameObject optionsObj;
    private GameOptions options;

    /// <summary>
    /// Top of the slider range. Volume is the slider value divided by maxSliderVal, so 7 on a 0..10
    /// slider gives 0.7.
    /// </summary>
    public float maxSliderVal = 10;

    /// <summary>
    /// False while SetOptionsChecks writes into the controls. Setting isOn or value raises Unity UI
    /// change events, so the handlers here return early instead of feeding those values back into
    /// options.
    /// </summary>
    bool postOptionsInit;

    override protected void Awake()
    {
        base.Awake();
        this.optionsObj = this.gameObject;
        this.options = FindObjectOfType<GameOptions>();
    }

    private void Start()
    {
        this.SetOptionsChecks();
    }

    public override void Show(bool initial, MenuTransition transition)
    {
        base.Show(initial, transition);
        bcAnalytics.LogEvent(AnalyticEvent.ViewOptionsMenu, false);
    }

    public void OnDragMusicVolume(float newVal)
    {
        if (this.postOptionsInit)
        {
            this.options.SetMusicVolume(newVal / maxSliderVal);
            // Refreshing the checks lets the mute toggle follow the slider, turning on when the
            // slider reaches 0.
            this.SetOptionsChecks();
        }
    }

    public void OnDragSoundVolume(float newVal)
    {
        if (this.postOptionsInit)
        {
            this.options.SetSoundVolume(newVal / maxSliderVal);
            this.SetOptionsChecks();

            if (this.menuMgr)
            {
                // Plays a click on each sound volume change.
                this.menuMgr.PlayClickSound();
            }
        }
    }

    public void UpdateOptionsSliders()
    {
        var sliders = this.optionsObj.GetComponentsInChildren<Slider>();
        foreach (var slider in sliders)
        {
            if (slider.name == "SoundSlider")
            {
                slider.value = this.options.soundVolume * this.maxSliderVal;
            }

            if (slider.name == "MusicSlider")
            {
                slider.value = this.options.musicVolume * this.maxSliderVal;
            }
        }
    }

    public void OnUpdateOptions()
    {
        if (this.postOptionsInit)
        {
            var toggles = this.optionsObj.GetComponentsInChildren<Toggle>();
            foreach (var toggle in toggles)
            {
                if (toggle.name == "SoundBtn")
                {
                    this.options.UISetSound(toggle.isOn);
                    // Toggling changes the volume, so the sliders are refreshed to show the new
                    // level.
                    this.UpdateOptionsSliders();
                }
                if (toggle.name == "MusicBtn")
                {
                    this.options.UISetMusic(toggle.isOn);
                    this.UpdateOptionsSliders();
                }
                if (toggle.name == "DeveloperBtn")
                {
                    this.options.SetShowDebugInfo(toggle.isOn);
                }
                if (toggle.name == "DeveloperBtn-Stats")
                {
                    this.options.SetShowStats(toggle.isOn);
                }
                if (toggle.name == "DeveloperBtn-Detailed")
                {
                    this.options.SetStatsDetailed(toggle.isOn);
                }
            }

            if (this.menuMgr)
            {
                this.menuMgr.PlayClickSound();
            }
        }
    }

    public void SetOptionsChecks()
    {
        this.postOptionsInit = false;

        var toggles = this.optionsObj.GetComponentsInChildren<Toggle>();
        foreach (var toggle in toggles)
        {
            if (toggle.name == "SoundBtn")
            {
                // Sound and music toggles are on when the volume is 0, so on means muted.
                toggle.isOn = this.options.soundVolume == 0;
            }
            if (toggle.name == "MusicBtn")
            {
                toggle.isOn = this.options.musicVolume == 0;
            }
            if (toggle.name == "DeveloperBtn")
            {
                toggle.isOn = this.options.showDebugInfo;
            }
            if (toggle.name == "DeveloperBtn-Stats")
            {
                toggle.isOn = this.options.showStats;
            }
            if (toggle.name == "DeveloperBtn-Detailed")
            {
                toggle.isOn = this.options.statsDetailed;
            }
        }

        this.UpdateOptionsSliders();

        // Handlers respond again only after every control holds the stored values.
        this.postOptionsInit = true;
    }

	public void ViewInAppStore()
	{
        var etcUtils = FindObjectOfType<EtcUtils>();
        if(etcUtils)
        {
            etcUtils.OpenAppstorePage(BuildSettings.GetAppId());
        }
    }

    public void FacebookConnect()
    {
        var fbUtil = FindObjectOfType<bcFaceBook>();
        fbUtil.DoLogin();
    }

	public void UnlockWorlds()
    {
        var trackSelectMenu = FindObjectOfType<TrackSelectMenu>();
        trackSelectMenu.UnlockAllLevels();
    }

	public void UnlockSkins()
	{
        var charSelectMenu = FindObjectOfType<CharacterMenu>();
        charSelectMenu.UnlockAllSkins();
    }

    public void ResetGame()
    {
        // PlayerPrefs is cleared first. Achievements, level stats, and skin and track locks are
        // then rebuilt after it.
        PlayerPrefs.DeleteAll();

        var achievements = FindObjectOfType<Achievements>();
        achievements.ResetAllAchievements(true, false);

        var levelStats = FindObjectOfType<LevelStats>();
        levelStats.Reload();

        var charSelectMenu = FindObjectOfType<CharacterMenu>();
        charSelectMenu.unlockAllSkins = false;
        charSelectMenu.RefreshLockedStatus();

        var trackSelectMenu = FindObjectOfType<TrackSelectMenu>();
        trackSelectMenu.RefreshLockedStatus();
    }

	public void TestAds()
    {
        Ads.Test();
    }
}
