/*
 * Controls the front-end menu scene. It tracks the current, previous and pending menus, runs
 * transitions between them, handles the Escape or Android back key, and loads a level behind a
 * black fade. Loading runs in steps across frames: LoadLevel records the level name and starts the
 * fade, Update starts LoadScene once the fade is done, and loading dots animate while the scene
 * loads. Start counts menu loads in PlayerPrefs. After the static flag has been cleared, each
 * Start skips the title and opens track select, possibly after an upsell.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using Garletec;
using System.Collections.Generic;

public class MenuMgr : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for how many times this menu scene has started. Start adds one before the
    /// upsell check.
    /// </summary>
    private const string numLoadsPref = "NumMenuLoads";
    private const string lastAutoUpsellPref = "LastAutoUpsellShow";
    private const int maxDots = 3;

    // public references
    public OptionsMenu optionsMenu;
    public TrackSelectMenu trackSelectMenu;
    public bcMenu titleMenu;
    public AudioClip clickSnd;
    public AudioClip lockedClickSnd;

    public Image fadeImage;
    public TMP_Text loadingText;
    private Color loadingColor;

    // public values
    public int canvasMinScrollPixels = 15;
    public float fadeOutTime = 0.5f;
    public float animateDotTime = 0.33f;

    // state
    [HideInInspector]
    public bcMenu currentMenu;
    private bcMenu previousMenu;
    private bcMenu nextMenu;

    /// <summary>
    /// Fade from clear to black used for level loading. Its value drives the overlay alpha, and
    /// when it reaches 1 the loading dots start.
    /// </summary>
    private LerpData fade;

    public static int GetNumLoads()
    {
        return PlayerPrefs.GetInt(numLoadsPref, 0);
    }

    private string loadLevelName = string.Empty;

    private float timePassed = 0;
    private int dots;

    private AsyncOperation async;

    [HideInInspector]
    public GameOptions options;
    private SoundSys soundSys;
    private Canvas canvas;
    private EtcUtils etcUtils;

    /// <summary>
    /// Static, so it survives scene reloads. Only the first Start keeps the title menu.
    /// </summary>
    private static bool firstStart = true;

    void Awake()
    {
        this.options = FindObjectOfType<GameOptions>();
        this.canvas = FindObjectOfType<Canvas>();
        this.soundSys = FindObjectOfType<SoundSys>();
        this.etcUtils = FindObjectOfType<EtcUtils>();

        this.currentMenu = this.titleMenu;
        this.loadingColor = this.loadingText.color;
    }

    void Start()
    {
        this.trackSelectMenu.Deactivate(true);
        this.optionsMenu.Deactivate(true);
        this.SetScrollThreshold();

        this.UpdateLoadingAlpha(0);

        // The count is increased before the upsell test. With 12 loads, a last show at 7 and an
        // interval of 5, 12 - 7 >= 5, so the upsell appears.
        var numLoads = GetNumLoads() + 1;
        PlayerPrefs.SetInt(numLoadsPref, numLoads);

        if (firstStart)
        {
            firstStart = false;
        }
        else
        {
            this.titleMenu.gameObject.SetActive(false);
            // The upsell (free builds only, after half a second) and then the track select menu
            // run in order. Upsell.Show receives next, so the menu opens after it.
            Async.Sequence(
                (next) => {
                    if (BuildSettings.FREE_VERSION && numLoads - Upsell.GetLastShow() >= ServerConfig.instance.data.showUpsellInterval)
                    {
                        Async.Wait(this, 0.5f, () =>
                        {
                            Upsell.Show(next);
                        });
                    }
                    else
                    {
                        next();
                    }
                },
                (next) => {
                    this.GotoMenu(this.trackSelectMenu, MenuTransition.ANIM, 0);
                }
            );

        }

        this.etcUtils.CheckShouldRate();
    }

    public void OpenURL(string url)
    {
        var eventParams = new Dictionary<string, string>()
        {
            { "url", url }
        };
        bcAnalytics.LogEventWithParameters(AnalyticEvent.OpenURL, eventParams, false);

        Application.OpenURL(url);
    }

    private void SetScrollThreshold()
    {
        EventSystem eventSystem = FindObjectOfType<EventSystem>();

        // The drag threshold scales with the canvas. At scale factor 2, 15 pixels becomes 30
        // screen pixels before a touch counts as a drag.
        int threshold = (int)(this.canvasMinScrollPixels * this.canvas.scaleFactor);
        eventSystem.pixelDragThreshold = threshold;
    }

    public void GotoMenu(bcMenu gotoMenu, MenuTransition transitionType, float delay)
    {
        // Ignoring both the current menu and the one already pending stops repeated clicks from
        // starting duplicate transitions.
        if (gotoMenu != this.currentMenu && gotoMenu != this.nextMenu)
        {
            StartCoroutine(this.TransitionMenus(gotoMenu, transitionType, delay));
        }
    }

    /// <summary>
    /// previousMenu is overwritten on each transition, so going back from B to A makes B the
    /// previous menu. Repeated back presses therefore alternate between two menus.
    /// </summary>
    public void GotoPreviousMenu(MenuTransition transitionType, float delay)
    {
        if (previousMenu != null)
        {
            this.GotoMenu(previousMenu, transitionType, delay);
        }
    }

	public void PlayClickSound()
	{
        this.soundSys.PlaySoundAtPos(this.clickSnd, Vector3.zero, 1f, true);
    }

    public void PlayLockedSound()
    {
        this.soundSys.PlaySoundAtPos(this.lockedClickSnd, Vector3.zero, 1f, true);
    }

    /// <summary>
    /// Hides the old menu, waits delay seconds and then shows the new one, entering with BACK when
    /// ANIM was asked for. currentMenu changes only after the wait, so during the wait GotoMenu
    /// relies on nextMenu to block repeats.
    /// </summary>
    IEnumerator TransitionMenus(bcMenu inNextMenu, MenuTransition transitionType, float delay)
    {
        this.nextMenu = inNextMenu;
        this.previousMenu = this.currentMenu;

        PlayClickSound();

        if (this.previousMenu != null)
        {
            this.previousMenu.Hide(transitionType);
            yield return new WaitForSeconds(delay);
        }

        var enterTransition = (transitionType == MenuTransition.ANIM) ? MenuTransition.BACK : transitionType;
        this.nextMenu.Show(true, enterTransition);

        this.currentMenu = this.nextMenu;
        yield break;
    }

    // our own LoadLevel that shows a fullscreen loading image while it loads a level in the background
    public void LoadLevel(string levelName, bool practice)
    {
        // only advance if we're not currently loading a scene
        if (this.async == null && this.loadLevelName == string.Empty)
        {
            print("LoadLevel " + levelName + " practice:" + practice);

            this.options.SetFirstPlay(false);
            this.options.isPracticeMode = practice;
            this.loadLevelName = levelName;

            // The scene itself is loaded from Update after this fade ends. Music fades out over
            // the same time.
            this.fade.Start(0f, 1f, this.fadeOutTime, 0f, false);

            this.soundSys.StartMusicFade(MusicFade.FADE_OUT, this.fadeOutTime);
        }
        else
        {
            print("(Clicked but No Load because async " + this.async + " loadName " + this.loadLevelName + ")");
        }
    }

    IEnumerator LoadScene(string levelName)
    {
        bcAnalytics.LogEvent(AnalyticEvent.LoadLevel, levelName, true);

        this.async = SceneManager.LoadSceneAsync(levelName);

        // Scene activation is held back. Unity stops progress at 0.9 until activation is allowed,
        // so the loop waits for that point, ends the timed event and then lets the scene switch.
        this.async.allowSceneActivation = false;

        while (this.async.progress < 0.9f)
        {
            yield return null;
        }

        bcAnalytics.EndTimedEvent(AnalyticEvent.LoadLevel, levelName);

        this.async.allowSceneActivation = true;
        yield return this.async;
    }

    void UpdateLoadingText()
    {
        this.timePassed += Time.deltaTime;

        if (this.timePassed > this.animateDotTime)
        {
            this.timePassed = 0;
            // dots cycles from 0 to 5, but at most 3 are drawn. 0 gives LOADING, 1 to 3 add one to
            // three dots, and 4 and 5 keep three, so the full row holds for three steps before it
            // restarts.
            this.dots = (this.dots + 1) % (maxDots * 2);

            var loadingString = "LOADING";

            for (int i = 0; i < this.dots && i < maxDots; i++)
            {
                loadingString += ".";
            }

            this.loadingText.text = loadingString;
        }
    }

	void UpdateLoadingAlpha(float alpha)
	{
        this.fadeImage.color = new Color(0, 0, 0, alpha);

        this.loadingText.color = new Color(this.loadingColor.r, this.loadingColor.g, this.loadingColor.b, alpha);

        // The image and the text share one alpha and are disabled outright at zero.
        this.fadeImage.enabled = alpha > 0;
        this.loadingText.enabled = alpha > 0;
    }

    IEnumerator AskForQuit()
    {
        if (!this.etcUtils.IsAlertDialogShowing())
        {
            this.etcUtils.ShowYesNoAlertDialog("Galaxy Groove", "Are you sure you want to quit?");

            // Polls once per frame until the dialog closes, then quits only on a yes.
            while (this.etcUtils.IsAlertDialogShowing())
            {
                yield return null;
            }

            bool result = this.etcUtils.GetAlertDialogResult();

            if (result)
            {
                Application.Quit();
            }
        }
    }

    void Update()
    {
        //catches back key android or esc
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // On the track select menu, back asks whether to quit. On any other menu it goes to
            // that menu's own back handler.
            if (this.currentMenu == this.trackSelectMenu)
            {
                if (!this.etcUtils.IsAlertDialogShowing())
                {
                    StartCoroutine(this.AskForQuit());
                }
            }
            else
            {
                currentMenu.OnBackClicked();
            }
        }

        // load level when we're done fading to black
        if (!this.fade.active && this.loadLevelName != string.Empty)
        {
            StartCoroutine(this.LoadScene(this.loadLevelName));
            this.loadLevelName = string.Empty;
        }

        // set fade progress
        if (this.fade.active)
        {
            UpdateLoadingAlpha(this.fade.GetValue());
        }

        // if fade done and ready to load next setup, show loading dots animation
        if (this.fade.GetValue() >= 1 && this.async != null)
        {
            this.UpdateLoadingText();
        }

        // update current menu (handles fade transitions and touch input)
        if (this.currentMenu != null)
        {
            this.currentMenu.OnUpdate(false);
        }

        // Both sides of a transition keep ticking, so the outgoing and incoming menus animate
        // together.
        if (this.previousMenu != null)
        {
            this.previousMenu.TransitionTick(Time.deltaTime);
        }

        if (this.nextMenu != null)
        {
            this.nextMenu.TransitionTick(Time.deltaTime);
        }
    }

    public void CheckEditorKeys()
    {
        if (Input.GetKeyDown(KeyCode.F3))
        {
            bcUtil.TakeIphoneScreenshots();
        }
    }

    public void ShowUpsell()
    {
        Upsell.Show();
    }
}
