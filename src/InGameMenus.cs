/*
 * Drives the in-race HUD and overlay UI: it toggles the game panel and god-mode marker, updates
 * star and time labels, keeps a tip label over a world point, fades a black screen, and shows the
 * pause, options, pre-race and race-over panels. Awake caches child animators, the event system
 * and the canvas rect. Start reads the camera from the game object found in Awake, so tip
 * positioning depends on Start or OnLevelReset having run. Advance steps the animators with a
 * delta the caller passes in. Button handlers forward clicks to the game as UIButtons values.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class InGameMenus : MonoBehaviour
{
    public GameObject inGamePracticeObj;
    public GameObject inGamePickupObj;
    public Text inGameStarsText;
    public Text inGameTimeText;
    public Text infoText;

    public GameObject godModeObj;

	public RaceOverMenu raceOverMenu;
    public bool showTime = true;
    public bool showStars = true;

    public OptionsMenu optionsMenu;
	public BannerPanel bannerMenu;

    public Canvas canvas;
    public GameObject pauseMenuObj;
    public GameObject gamePanelObj;
    public Prerace preRaceUI;

    public Image solidBackground;

    public TMP_Text loadingText;

    public TMP_Text levelNameText;
    public TMP_Text tipText;

    /// <summary>
    /// Tip state is kept between calls so LateUpdate can project the same world point again as the
    /// camera moves.
    /// </summary>
    private RectTransform tipTextTransform;
    private Vector3 tipTextWorldPos;
    private bool tipTextCentered;
    private RectTransform canvasRect;

    // state
    private bool endScreenActive;
    private bool showOptions;
    private Camera cam;
    private bcGame game;
    private EventSystem eventSys;

    private Animator anim;
    /// <summary>
    /// Animators that Advance steps. GetComponentsInChildren skips inactive children, so
    /// ShowPauseMenu collects them again once the pause menu is active.
    /// </summary>
    private Animator[] animators;

    /// <summary>
    /// Reused by UpdateTimeText, which clears it on each call instead of making a new builder.
    /// </summary>
    private StringBuilder timeStringBuilder = new StringBuilder(16);

    private void Awake()
    {
        this.game = FindObjectOfType<bcGame>();

        this.anim = this.pauseMenuObj.GetComponent<Animator>();

        this.animators = this.GetComponentsInChildren<Animator>();

        this.eventSys = EventSystem.current;

        // The black overlay starts enabled, so the scene stays covered until UpdateFadeUI lowers
        // its alpha to zero.
        this.solidBackground.enabled = true;

        if (this.infoText != null)
        {
            this.infoText.text = string.Empty;
        }

        this.canvasRect = this.canvas.GetComponent<RectTransform>();

        // tipText is optional here. HideTipText and LateUpdate check for it, but UpdateTipText and
        // UpdateTipTextPos assume it is set.
        if (this.tipText)
        {
            this.tipText.enabled = false;
            this.tipTextTransform = this.tipText.GetComponent<RectTransform>();
        }
    }

	private void Start()
    {
        // The camera is read here rather than in Awake. OnLevelReset reads it again so that tip
        // projection follows the current game camera.
        this.cam = this.game.gameCamera.cam;
        this.SetShowOptionsMenu(false);

        this.solidBackground.gameObject.SetActive(true);

        if (this.inGamePracticeObj)
        {
            this.inGamePracticeObj.SetActive(this.game.options.isPracticeMode);
        }
    }

	/// <summary>
	/// Steps every cached animator by deltaTime. The list comes from Awake or from the latest
	/// ShowPauseMenu.
	/// </summary>
	public void Advance(float deltaTime)
	{
        for (int i = 0; i < this.animators.Length; i++)
        {
            this.animators[i].Update(deltaTime);
        }
    }

	public bool IsOverUI(int touchId)
    {
        return this.eventSys.IsPointerOverGameObject(touchId);
    }

    public void UpdateInGameGUI(bool inProgress, float currentTime, bool isReplay)
	{
        // Outside a running race the panel is hidden. The activeSelf checks skip SetActive calls
        // that would change nothing.
        if (!inProgress)
        {
            if (this.gamePanelObj.activeSelf)
            {
                this.gamePanelObj.SetActive(false);
            }
            return;
        }

        if (!this.gamePanelObj.activeSelf)
        {
            this.gamePanelObj.SetActive(true);
        }

        // The god-mode marker mirrors options.godMode and is changed only when the two differ.
        if (this.godModeObj != null)
        {
            if (this.game.options.godMode != this.godModeObj.activeSelf)
            {
                this.godModeObj.SetActive(this.game.options.godMode);
            }
        }
    }

    /// <summary>
    /// Formats seconds as m:ss.hh by truncation. For example, 65.5 gives minutes 1, seconds 5 and
    /// hundredths 50, shown as 1:05.50. Minutes are neither padded nor capped, so 600 seconds shows
    /// as 10:00.00.
    /// </summary>
    private void UpdateTimeText(float time)
    {
        if (this.inGameTimeText != null)
        {
            var minutes = (int)(time / 60f);
            var seconds = (int)(time - minutes * 60);
            var hundredths = (int)((time - minutes * 60 - seconds) * 100);

            this.timeStringBuilder.Length = 0;
            this.timeStringBuilder.Append(minutes).Append(":");
            if (seconds < 10)
            {
                this.timeStringBuilder.Append("0");
            }
            this.timeStringBuilder.Append(seconds).Append(".");
            if (hundredths < 10)
            {
                this.timeStringBuilder.Append("0");
            }
            this.timeStringBuilder.Append(hundredths);

            this.inGameTimeText.text = this.timeStringBuilder.ToString();
        }
    }

	public void UpdateTipText(string textStr, Color color, Vector3 worldPos, bool centered)
    {
        // Empty text leaves the tip as it was, visible or hidden. Otherwise the tip is shown and
        // its position is worked out at once instead of waiting for LateUpdate.
        if(textStr != string.Empty)
        {
            this.tipText.enabled = true;
            this.tipText.text = textStr;
            this.tipText.color = color;
            this.tipTextWorldPos = worldPos;
            this.tipTextCentered = centered;
            this.UpdateTipTextPos();
        }
    }

    public void HideTipText()
    {
        if (this.tipText)
        {
            this.tipText.enabled = false;
        }
    }

    public void UpdateTipTextPos()
    {
        Vector2 tipPosition;
        // Viewport coordinates run from 0 to 1 across the camera. Scaling by the canvas size and
        // subtracting half gives an offset from the canvas centre, so on a 1920 by 1080 canvas
        // viewport (0.75, 0.5) becomes (480, 0).
        Vector3 viewportPos = this.cam.WorldToViewportPoint(this.tipTextWorldPos);
        tipPosition = new Vector2((viewportPos.x * this.canvasRect.sizeDelta.x) - this.canvasRect.sizeDelta.x * 0.5f,
                                          (viewportPos.y * this.canvasRect.sizeDelta.y) - this.canvasRect.sizeDelta.y * 0.5f);

                                        
        // Centered tips ignore the world point. They sit at the horizontal centre, 40 percent of
        // the canvas height below centre, which is y = -432 on a canvas 1080 high.
        if (this.tipTextCentered)
        {
            tipPosition.x = 0;
            tipPosition.y = -this.canvasRect.sizeDelta.y * 0.40f;
        }

        this.tipTextTransform.anchoredPosition = tipPosition;

        // A tip more than a full canvas width left of centre (viewport x below -0.5) is hidden. It
        // stays hidden until UpdateTipText shows it again, because LateUpdate only moves enabled
        // tips.
        if (tipPosition.x < -this.canvasRect.sizeDelta.x)
        {
            this.tipText.enabled = false;
        }
    }

	/// <summary>
	/// Projects the visible tip again after the frame's other updates so it follows the moving
	/// camera.
	/// </summary>
	private void LateUpdate()
	{
        if (this.tipText && this.tipText.enabled)
        {
            this.UpdateTipTextPos();
        }
    }

	public void UpdateStarCount(Vector3 worldPos, int newTotal)
    {
        if (this.inGameStarsText != null)
        {
            this.inGameStarsText.text = newTotal.ToString();
        }
    }

	/// <summary>
	/// Animators are collected after activation so the pause menu's own Animator is included, and
	/// then the show animation plays.
	/// </summary>
	public void ShowPauseMenu(bool showPauseMenu)
    {
        this.pauseMenuObj.SetActive(showPauseMenu);
        if (showPauseMenu)
        {
            this.animators = this.GetComponentsInChildren<Animator>();
            this.PlayPauseAnim();
        }
    }

	public void UpdateFadeUI(float alpha, bool loading)
    {
        // Alpha is clamped to 0..1. Any positive value shows the black overlay and zero disables
        // it. The loading label is only ever switched on here, never off.
        alpha = Mathf.Clamp01(alpha);

        if (alpha > 0)
        {
            this.solidBackground.enabled = true;
            this.solidBackground.color = new Color(0, 0, 0, alpha);

            if (loading && !this.loadingText.gameObject.activeSelf)
            {
                this.loadingText.gameObject.SetActive(true);
            }
        }
        else
        {
            this.solidBackground.enabled = false;
        }
    }

	public void OnLevelReset()
	{
        this.cam = this.game.gameCamera.cam;
		this.ShowUIForLevelStatus(LevelStatus.COUNTDOWN);
		this.game.achievements.ShowNewToasts(true);

        this.HideTipText();
    }

	public void ToggleOptionsMenu()
	{
        this.SetShowOptionsMenu(!this.showOptions);
    }

	public void SetShowOptionsMenu(bool val)
	{
        this.showOptions = val;
        this.optionsMenu.gameObject.SetActive(this.showOptions);

        if(this.showOptions)
        {
            this.optionsMenu.SetOptionsChecks();
        }
    }

	public void ShowUIForLevelStatus(LevelStatus stage)
	{
        // endScreenActive is true only for FINISHED and FAILED. Every other stage hides the
        // race-over menu, and COUNTDOWN also shows the pre-race UI.
        this.endScreenActive = (stage == LevelStatus.FINISHED || stage == LevelStatus.FAILED);
        if(!this.endScreenActive)
        {
            this.raceOverMenu.Hide();
        }

        if (stage == LevelStatus.COUNTDOWN)
        {
            this.preRaceUI.Show();
        }
    }

	public void SetAttempt(int attempts)
	{
        this.preRaceUI.SetAttempt(attempts);
    }

	/// <summary>
	/// Switches the canvas to render through the given camera at plane distance 5. It then forces a
	/// canvas rebuild so the layout reflects the new mode at once.
	/// </summary>
	public void SetGameCamera(Camera gameCamera)
	{
        this.canvas.worldCamera = gameCamera;
        this.canvas.renderMode = RenderMode.ScreenSpaceCamera;
        this.canvas.planeDistance = 5;
        Canvas.ForceUpdateCanvases();
    }

	public void OnInit()
	{
        this.gameObject.SetActive(true);
        this.game.achievements.bannerPanel.Deactivate();
    }

    public void SetLevelName(string name)
    {
        if (this.levelNameText)
        {
            this.levelNameText.text = name;
        }
        if (this.preRaceUI)
        {
            this.preRaceUI.SetLevelName(name);
        }
    }

    /// <summary>
    /// The click handlers below only pass a UIButtons value to the game, which decides what each
    /// click does.
    /// </summary>
    public void OnPlayClick()
	{
        this.game.HandleClick(UIButtons.UNPAUSE);
	}

	public void OnPauseClick()
    {
        this.game.HandleClick(UIButtons.PAUSE);
    }

    public void OnRetryTrackClick()
    {
        this.game.HandleClick(UIButtons.RETRY);
    }

	public void OnRetryRaceOverClick()
    {
        this.game.HandleClick(UIButtons.RETRY_RACE_OVER);
    }

    public void OnNextTrackClick()
    {
        this.game.HandleClick(UIButtons.NEXT);
    }

	public void OnHomeClick()
    {
        this.game.HandleClick(UIButtons.HOME);
    }

	public void OnOptionsClick()
    {
        this.game.HandleClick(UIButtons.OPTIONS);
    }

    public void OnUpsellClick()
    {
        Upsell.Show();
    }


    /// <summary>
    /// Play starts the state, and Update(0.1f) advances it at once so the first visible frame is
    /// already into the show animation.
    /// </summary>
    public void PlayPauseAnim()
	{
        this.anim.Play("PauseMenuShow");
        this.anim.Update(0.1f);
    }

	/// <summary>
	/// Hiding the pause menu also closes the options panel.
	/// </summary>
	public void PlayUnpauseAnim()
	{
        this.anim.Play("PauseMenuHide");
        this.SetShowOptionsMenu(false);
    }

	/// <summary>
	/// infoText is optional in Awake, but this method and HideInfoText assume it is set.
	/// </summary>
	public void SetInfoText(string newText)
	{
        this.infoText.enabled = true;
        this.infoText.text = newText;
    }

	public void HideInfoText()
	{
        this.infoText.enabled = false;
    }
}
