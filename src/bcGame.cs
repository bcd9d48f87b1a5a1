//======================================================================================
// class bcGame
// 
// Game logic.
//
//======================================================================================

using System;
using System.Diagnostics;
using System.Collections.Generic;

using Garletec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

/// <summary>
/// Central MonoBehaviour that finds the shared services in Awake, builds the player, and drives the
/// game from Update. Update turns real frame time into fixed 1/480 s ticks and routes them by level
/// status (countdown, in progress, failed, finished). It also handles pause, restarts, stats, score
/// reporting, the screen fade and delayed scene loads.
/// </summary>
public class bcGame : MonoBehaviour
{
    /// <summary>
    /// Static clock that Update advances each tick and MenuGameTick advances each frame. ResetGame
    /// never clears it.
    /// </summary>
    public static float gameTime = 0;

    private string loadLevelName = string.Empty;
    public string loadMapName = string.Empty;

    /// <summary>
    /// Seconds of the current run, aligned to the music. ResetTiming sets it to 0, and
    /// SetLevelStatus(IN_PROGRESS) sets it from StartMusic minus GetMusicOffset, so it can briefly
    /// be negative before play begins.
    /// </summary>
    private float courseTime = -1.0f;

    public bool showCountdown = true;
    /// <summary>
    /// CountdownTick lowers this, and the level switches to IN_PROGRESS once it reaches zero or
    /// less.
    /// </summary>
    private float countdownTime = 3.0f; // if course not started, counting down to go

    [Serializable]
    public class GameSounds
    {
        public AudioClip checkpointSpawnSnd;
        public AudioClip clickUISnd;
    }

    private enum NewGameParam
    {
        FIRST_START,
        RESTART,
        RESTART_POST_DEATH,
        PLAYBACK
    }

    /// <summary>
    /// For this many frames Update only ticks with zero deltas to settle positions; real ticking
    /// starts on the next frame.
    /// </summary>
    private const int startupFrames = 6; // initial loop happens in preRaceTime
    private const float preRaceTime = 0.0f; // seconds, count down timer and music delay
    private const float preRaceTimeRestart = 0.0f; // seconds
    private const float fixedDeltaScale = 1.0f;

    const float kTimeFudgePercent = 0.0f; 
    /// <summary>
    /// Upper bound on ticks run in one Update. At 480 ticks per second this is about 0.27 s of game
    /// time per frame.
    /// </summary>
    const int kMaxTicksPerFrame = 128;
    /// <summary>
    /// Fixed simulation rate. Each tick advances 1/480 s, so one 1/60 s frame needs round(480 / 60)
    /// = 8 ticks.
    /// </summary>
    const float kPlayerTicksPerSecond = 480.0f;
    /// <summary>
    /// A gap larger than this between real-time ticks and the target counts as a hitch and is
    /// snapped rather than smoothed.
    /// </summary>
    const float kMaxTickDiff = 6;

    private float loadLevelTime = 0; // time to load level

    public GameObject defaultCharPrefab;

    public CheckPoint startPoint;

    public GameObject menuPrefab;

    public GameSounds sounds = new GameSounds();

    /// <summary>
    /// Unscaled time at which UpdateUI clears the pause; 0 means no unpause is pending.
    /// </summary>
    private float unpauseTime = 0.0f;

    // updated by the GameOptions object tied to this class
    [HideInInspector]
    public GameOptions options;

    [HideInInspector]
    public TrackManager trackMgr;
    [HideInInspector]
    public Achievements achievements;
    [HideInInspector]
    public Ads ads;
    [HideInInspector]
    public SoundSys soundSys;
    [HideInInspector]
    public ParticleMgr particleMgr;
    [HideInInspector]
    public Customization customization;
    [HideInInspector]
    public InGameMenus menu; // managed in-game UI
    [HideInInspector]
    public LevelProperties levelMgr; // deals with parsing loaded level file
    [HideInInspector]
    public CameraFollow gameCamera;
    [HideInInspector]
    public LevelGrid levelGrid;
    [HideInInspector]
    public TimeOfDay timeOfDay; // shader effect for day/dusk
    [HideInInspector]
    public ScreenShader screenShader; // screenshader effects
    [HideInInspector]
    public TimingHelper timingHelper;
    [HideInInspector]
    public GameCenter gameCenter;
    [HideInInspector]
    public CameraSettings camSettings;
    [HideInInspector]
    public bcFaceBook facebook;

    private LevelStats levelStats;
    [HideInInspector]
    public bool isPaused;
    [HideInInspector]
    public bool isReplay = false;

    [HideInInspector]
    public int numFrames; // count of frame number

    /// <summary>
    /// Set when an interstitial ad shows after a failure, which stops Update from restarting
    /// automatically once the fade ends.
    /// </summary>
    private bool disableAutoRestart;
    private LevelStatus levelStatus;
    /// <summary>
    /// Last checkpoint reached. ResetGame only starts from it for a practice-mode restart after a
    /// death.
    /// </summary>
    private CheckPoint checkpointStart;

    public Font nameLabelFont;
    public Material nameLabelMat;
    public Material debugLineMat;

    private int currentTicks;
    private int starsThisRun;
    /// <summary>
    /// Count of finished or failed runs in this session, shown by menu.SetAttempt. LevelStats keeps
    /// the stored totals.
    /// </summary>
    private int attempts;
    private int jumpsThisRun;
    /// <summary>
    /// Highest score this instance has sent to the leaderboard; ReportScore skips any score that is
    /// not higher.
    /// </summary>
    private int bestReportedScore;
    private bool finishNewBest;
    /// <summary>
    /// Real time not yet used up by ticks. Update adds each frame's delta and subtracts one tick
    /// length for each tick it runs, so a leftover fraction carries into the next frame.
    /// </summary>
    private float totalDelta;

    public static Player player;

    /// <summary>
    /// Static, so it is shared by every TickObjects list. An object's UpdateLogic can set it to
    /// stop the rest of that list's pass.
    /// </summary>
    [HideInInspector]
    public static bool tickUpdateDone;

    /// <summary>
    /// Collected once in Start. ResetGame and the menu path call OnLevelReset on each entry.
    /// </summary>
    private bcGameObject[] bcObjs;
    private Stopwatch stopwatch;
    private bcPerf perf;
    private BoundsRenderer playerBounds;

    public bool isMenuGame;

    private float lastUpdateTime;
    /// <summary>
    /// Tick difference from the previous frame. Update shifts the target by one tick only when a
    /// similar drift repeats.
    /// </summary>
    private int lastTickDiff;
    /// <summary>
    /// Starts true so that, on the first frame with debug and stats off, the info text is hidden
    /// once.
    /// </summary>
    private bool lastShowDebugInfo = true;
    /// <summary>
    /// Finish time in whole milliseconds, or -1 while the run has not finished. UpdateUI shows it
    /// in place of the running course time.
    /// </summary>
    private int finishTimeMs = -1;

    /// <summary>
    /// UpdateTickEntities updates these lists. ResetGame fills the grid list from the level grid;
    /// the others are refilled by a scene search when flagged dirty.
    /// </summary>
    public TickObjects<BeatColor> beatObjs = new TickObjects<BeatColor>();
    public TickObjects<MovingObject> moverObjs = new TickObjects<MovingObject>();
    public TickObjects<GridPoint> gridObjs = new TickObjects<GridPoint>();
    public TickObjects<TriggerBase> triggerObjs = new TickObjects<TriggerBase>();
    public TickObjects<LevelCurve> levelCurveObj = new TickObjects<LevelCurve>();

    /// <summary>
    /// single instance of GameClass.
    /// </summary>
    public static bcGame instance 
    { 
        get; 
        private set; 
    }

	void Awake() 
	{
        Debug.Log("bcGame.Awake() " + Time.realtimeSinceStartup);
	    instance = this;

        // A SoundSys on this object is destroyed at once rather than at end of frame, so the
        // FindObjectOfType call below returns one from elsewhere in the scene.
        soundSys = GetComponent<SoundSys>();

        if (soundSys != null)
        {
            DestroyImmediate(soundSys);
        }

        options = FindObjectOfType<GameOptions>();

        
        // If the scene has no GameOptions, the PersistentGame resource is instantiated and
        // searched again. options.LoadOptions below needs it.
        if (options == null)
        {
            UnityEngine.Object.Instantiate(Resources.Load("PersistentGame"));
            options = FindObjectOfType<GameOptions>();
        }

        achievements = FindObjectOfType<Achievements>();
        trackMgr = FindObjectOfType<TrackManager>();
        gameCenter = FindObjectOfType<GameCenter>();
        facebook = FindObjectOfType<bcFaceBook>();
        ads = FindObjectOfType<Ads>();
        customization = FindObjectOfType<Customization>();
        soundSys = FindObjectOfType<SoundSys>();

        levelMgr = FindObjectOfType<LevelProperties>();
        levelGrid = FindObjectOfType<LevelGrid>();
        gameCamera = FindObjectOfType<CameraFollow>();
        timingHelper = FindObjectOfType<TimingHelper>();
        levelStats = FindObjectOfType<LevelStats>();

        timeOfDay = FindObjectOfType<TimeOfDay>();
        screenShader = FindObjectOfType<ScreenShader>();
        camSettings = FindObjectOfType<CameraSettings>();

        // ParticleMgr and bcPerf are added to this object when the scene has none.
        particleMgr = FindObjectOfType<ParticleMgr>();
        if (particleMgr == null)
        {
            particleMgr = gameObject.AddComponent<ParticleMgr>();
        }

        perf = FindObjectOfType<bcPerf>();
        if ( perf == null )
        {
            perf = gameObject.AddComponent<bcPerf>();
        }

        // menu stays null when no prefab is assigned.
        if (menuPrefab != null)
        {
            GameObject menuGO = (GameObject) Instantiate(menuPrefab);
            menu = menuGO.GetComponentInChildren<InGameMenus>();
        }

        options.LoadOptions();

        soundSys.Initialize(this);


        // The start point is the restart checkpoint until SetCheckPoint replaces it.
        checkpointStart = startPoint;

        playerBounds = BoundsRenderer.CreateBoundsObject(1.0f);

        // Menu-mode scenes get no player, and Start and Update take their menu paths instead.
        if (!isMenuGame)
        {
            CreatePlayer();
        }
	}

    void Start()
    {
        // On mobile, vsync is on, so Update keeps the default 8 ticks per frame instead of
        // following measured time.
        if ( Application.platform == RuntimePlatform.IPhonePlayer ||
             Application.platform == RuntimePlatform.Android )
        {
            // allow framerate larger than 15 on these platforms.

            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = 60;
            Time.timeScale = 1;
        }        
        if ( menu )
        {
            menu.OnInit();
            menu.SetLevelName( trackMgr.GetPlayTrackName() );
        }

        ads.EndBannerPlacement(false);
        numFrames = 0;
        // This snapshot is taken once, so objects created later are not reset by ResetGame.
        bcObjs = FindObjectsOfType<bcGameObject>();
        UpdateEntityListsIfDirty();

        if (!isMenuGame)
        {
            StartOrLoadGame();
        }
        else
        {
            // Menu mode runs one zero-length tick to place objects, then resets every object.
            MenuGameTick(0.0f);

            foreach (var bcObj in bcObjs)
            {
                bcObj.OnLevelReset();
            }
        }
    }

    void StartOrLoadGame()
    {
        ResetGame(NewGameParam.FIRST_START);
    }

    /// <summary>
    /// GetInstance is the usual singleton accessor.
    /// </summary>
    /// <returns></returns>
    public static bcGame GetInstance()
    {
        return instance;
    }

    void OnDestroy()
    {
    }

    void OnApplicationPause(bool paused)
    {
        // Going to the background pauses only a running level. Countdown, finished and failed
        // states are left alone.
        if ( paused )
        {
            if ( IsLevelStatus( LevelStatus.IN_PROGRESS ) ) 
            {
                SetPaused( true );
            }
        }
    }

    /// <summary>
    /// CreatePlayer - we don't normally need to reinstantiate the player, so we don't create him
    /// with the scene.  Instead, he is created from a prefab in Awake()
    /// </summary>
    void CreatePlayer()
    {
        // On any failure this returns without assigning, and the static player keeps its earlier
        // value.
        GameObject newPlayer = null;
        if (defaultCharPrefab != null)
        {
            newPlayer = (GameObject) Instantiate(defaultCharPrefab);
            if (newPlayer == null)
            {
                Debug.LogError("Cannot create default char prefab : " + defaultCharPrefab.name);
                return;
            }
        }
        else
        {
            Debug.LogError("No default character prefab in GameClass");
            return;
        }

        player = newPlayer.GetComponent<Player>();
        if( player == null)
        {
            Debug.LogError("No Player component on player prefab");
        }
    }

    public float GetCourseTime()
    {
        return courseTime;
    }

    public float GetCountdownTime()
    {
        return countdownTime;
    }

    public float GetScaledCountdownTime()
    {
        return countdownTime * fixedDeltaScale;
    }

    public float GetFixedDelta()
    {
        // Fixed 1/60 s frame length. Update converts it to 8 ticks at 480 ticks per second.
        return 1.0f / 60.0f;
    }

    public int GetTicks()
    {
        return currentTicks;
    }

    public bool IsLevelStatus(LevelStatus checkStage)
    {
        return (checkStage == levelStatus);
    }

    public Player GetPlayer()
    {
        return player;
    }

    // golly this is messy.  
    public void OnBackClick() // OrClick catch system back button on ios/android
    {
        // After a run ends, back returns to the main menu. During countdown or play it toggles
        // pause through the same path as the UI buttons.
        if (levelStatus == LevelStatus.FINISHED || levelStatus == LevelStatus.FAILED)
        {
            PlaySound(sounds.clickUISnd);
            LoadMainMenu();
        }
        else
        {
            if (isPaused)
            {
                HandleClick(UIButtons.UNPAUSE);
            }
            else
            {
                HandleClick(UIButtons.PAUSE);
            }
        }
    }

    public void HandleClick(UIButtons clickedButton)
    {
        // Each button has its own if, and a single call matches one button.
        if (clickedButton == UIButtons.PAUSE)
        {
            PlaySound(sounds.clickUISnd);
            PauseGame(true);
        }
        if (clickedButton == UIButtons.UNPAUSE)
        {
            // Unpause is not immediate. It is scheduled 0.25 s ahead in unscaled time and finished
            // by UpdateUI, so the animation plays while Time.timeScale is still 0.
            menu.PlayUnpauseAnim();
            PlaySound(sounds.clickUISnd);
            UnpauseGameAfterDelay(fadeInTimeCheckpoint);
        }
        if (clickedButton == UIButtons.RETRY)
        {
            ResetGame(NewGameParam.RESTART);
        }
        if (clickedButton == UIButtons.RETRY_RACE_OVER)
        {
            // After a failure, retry takes the post-death path, which restarts from the checkpoint
            // in practice mode; otherwise it is a full restart.
            if (levelStatus == LevelStatus.FAILED)
            {
                ResetGame(NewGameParam.RESTART_POST_DEATH);
            }
            else
            {
                ResetGame(NewGameParam.RESTART);
            }
        }
        if (clickedButton == UIButtons.REPLAY)
        {
            PlaySound(sounds.clickUISnd);
            ResetGame(NewGameParam.PLAYBACK);
        }
        if( clickedButton == UIButtons.NEXT ) 
        {
            PlaySound(sounds.clickUISnd);
            // NEXT advances the track index and then returns to the main menu rather than loading
            // the next level directly.
            trackMgr.IncrementTrack();
            LoadMainMenu();
            
        }
        
        if (clickedButton == UIButtons.HOME)
        {
            PlaySound(sounds.clickUISnd);
            LoadMainMenu();
        }
        if (clickedButton == UIButtons.OPTIONS)
        {
            PlaySound(sounds.clickUISnd);
            menu.ToggleOptionsMenu();
        }
        // The score buttons only play the click sound.
        if (clickedButton == UIButtons.LOCAL_SCORES)
        {
            PlaySound(sounds.clickUISnd);
        }
        if (clickedButton == UIButtons.FRIEND_SCORES)
        {
            PlaySound(sounds.clickUISnd);
        }
        if (clickedButton == UIButtons.GLOBAL_SCORES)
        {
            PlaySound(sounds.clickUISnd);
        }
    }

    private void SetPaused(bool newPaused)
    {
        isPaused = newPaused;
        // Any direct change of pause cancels a pending delayed unpause.
        unpauseTime = 0.0f;

        if( menu )
        {
            menu.ShowPauseMenu(newPaused);
            menu.SetShowOptionsMenu(false);
        }

        // clear the fade when pausing, unless already fading out
        if( newPaused && !fadeLerp.IsIncreasing() )
        {
            fadeLerp.SetValue(0.0f);
        }

        if (isPaused)
        {
            soundSys.PauseMusic();
            ads.BeginBannerPlacement();
            
            
            // A time scale of 0 freezes scaled time, which is why the delayed unpause is measured
            // against Time.unscaledTime.
            Time.timeScale = 0;
        }
        else
        {
            soundSys.UnpauseMusic();
            ads.EndBannerPlacement(false);
            
            Time.timeScale = 1;
        }
    }

    public float GetMusicOffset()
    {
        // On iOS and Android this returns 0.15 s. It delays the restart fade-in and is subtracted
        // from the course time when the music starts.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            return 0.15f;
        }

        return 0f;
    }

    private void ResetGame( NewGameParam param  )
    {
        disableAutoRestart = false;
        starsThisRun = 0;
        jumpsThisRun = 0;
        loadLevelTime = 0;
        finishNewBest = false;
        SetPaused( false );

        // Of the four entry modes, only PLAYBACK marks the run as a replay.
        isReplay = (param == NewGameParam.PLAYBACK);

        totalDelta = 0.0f;

        perf.Reset();

        // Only RESTART picks the restart countdown length. FIRST_START, post-death and playback
        // all use preRaceTime.
        bool isRestart = (param == NewGameParam.RESTART);

        ResetTiming( isRestart );

        // The ordered grid list is rebuilt before the checkpoint clearing and grid resets below,
        // both of which walk it.
        if (gridObjs.dirty)
        {
            gridObjs.objList = levelGrid.GetOrderedGridPoints().ToArray();
            gridObjs.dirty = false;
        }

        gameCamera.OnLevelReset(); // to initialize lookAhead and offset.
        menu.SetGameCamera(gameCamera.GetComponent<Camera>());

        // Player speed and beat timing are set from the timing helper at the freshly zeroed course
        // time, before objects reset.
        if (timingHelper)
        {
            player.SetSpeed(timingHelper.playerSpeed, true);
            timingHelper.TickBeatTiming(courseTime);
        }

        // Grid points are skipped here and reset only after the player and camera are placed.
        foreach (var bcObj in bcObjs)
        {
            if (!(bcObj is GridPoint))
            {
                bcObj.OnLevelReset();
            }
        }

        Vector2 startPos = levelGrid.startPos;
        // A checkpoint start needs all three conditions; in every other case the run starts at the
        // grid's start position.
        bool startFromCheckpoint = 
            (options.isPracticeMode) && 
            (param == NewGameParam.RESTART_POST_DEATH) &&
            (checkpointStart != null);

        if (startFromCheckpoint)
        {
            // The checkpoint's position minus the grid offset. Shader state is restored and the
            // fade-in lasts only 0.25 s.
            startPos = checkpointStart.GetPosition() - levelGrid.gridOffset;
            screenShader.RestoreCheckpoint();
            fadeLerp.Start(1.0f, 0.0f, fadeInTimeCheckpoint);
        }
        else
        {
            // In practice mode, a full restart drops the saved checkpoint and hides every
            // checkpoint marker.
            if (options.isPracticeMode)
            {
                ClearCheckPoints();
            }

            screenShader.OnRestart();
            // A full restart fades in over 0.75 s, delayed by the music offset (0.15 s on mobile).
            fadeLerp.Start(1.0f, 0.0f, fadeInTime, this.GetMusicOffset());
        }

        player.RestartPlayer(startPos);
        gameCamera.OnCameraReset(false, player.gameObject, startFromCheckpoint);

        foreach (GridPoint point in gridObjs.objList)
        {
            point.OnLevelReset();
        }

        levelGrid.ResetMovingSquares();

        menu.SetAttempt(attempts);
        menu.OnLevelReset();

        levelMgr.OnLevelReset();

        UpdateUI(0.0f);

        ads.EndBannerPlacement(false);
        achievements.ShowNewToasts(true);

        // creating a fair bit of memory to allow playback, at least cleanup after level.
        System.GC.Collect();
    }

    private void ResetTiming( bool isRestart )
    {
        // RESTART BUTTON on HUD
        courseTime = 0.0f;
        currentTicks = 0;

        // Both branches enter COUNTDOWN; showCountdown only chooses the length. preRaceTime and
        // preRaceTimeRestart are both 0, so play starts on the first unpaused frame after startup.
        if ( showCountdown )
        {
            SetLevelStatus(LevelStatus.COUNTDOWN);
            countdownTime = isRestart ? preRaceTimeRestart : preRaceTime;
        }
        else
        {
            SetLevelStatus(LevelStatus.COUNTDOWN);
            countdownTime = 0;
        }

        // -1 makes UpdateUI show the running course time again.
        finishTimeMs = -1;

    }

    private void PauseGame( bool paused )
    {
        SetPaused( paused );
    }

    private void UnpauseGameAfterDelay(float delay = 0f)
    {
        // Has no effect when the game is not paused.
        if ( isPaused )
        {
            unpauseTime = Time.unscaledTime + delay;
            ads.EndBannerPlacement(false);
        }
    }

    public float fadeOutDelay = 0.5f;
    private float newBestExtraDelay = 0.75f;

    const float fadeInTime = 0.75f;
    const float fadeInTimeCheckpoint = 0.25f;

    public float fadeOutTime = 2.0f;
    LerpData fadeLerp;

    /// <summary>
    /// Update passes the unscaled delta, so menus keep animating while paused; ResetGame passes 0.
    /// </summary>
    private void UpdateUI(float deltaTime)
    {
        if (menu)
        {
            menu.Advance( deltaTime );
        }

        // Pausing is offered only during countdown or play, and only when not already paused.
        bool canPause = ( levelStatus == LevelStatus.COUNTDOWN || levelStatus == LevelStatus.IN_PROGRESS ) && !isPaused;
        float showTime = GetCourseTime();

        // Once finished, the display freezes at the finish time. For example, 29999 ms is shown as
        // 29.999 s.
        if (finishTimeMs >= 0)
        {
            showTime = finishTimeMs * 0.001f;
        }

        menu.UpdateInGameGUI( canPause, showTime, isReplay );

        if ( options.showDebugInfo || options.showStats)
        {
            menu.SetInfoText( GetDebugString() );
        }
        else if( lastShowDebugInfo )
        {
            // it was being shown, but now it shouldn't.
            menu.HideInfoText();
        }

        lastShowDebugInfo = options.showDebugInfo || options.showStats;

        playerBounds.Tick( player.GetCenterPos(true), options.showDebugInfo );


        // The second argument reports whether a scene change is pending.
        menu.UpdateFadeUI( fadeLerp.GetValue(), this.loadMapName != string.Empty);

        // Because SetPaused resets unpauseTime to 0, the delayed unpause fires at most once.
        if (unpauseTime != 0.0f && Time.unscaledTime > unpauseTime)
        {
            SetPaused(false);
        }
    }

    public void PlaySound(AudioClip sndToPlay)
    {
        if (sndToPlay != null)
        {
            soundSys.PlaySoundAtPos(sndToPlay, Vector3.zero, 1.0f, true);
        }
    }

    public void SetLevelStatus( LevelStatus newStage )
    {
        levelStatus = newStage;
        
        if (menu)
        {
            menu.ShowUIForLevelStatus(levelStatus);
            menu.UpdateInGameGUI( levelStatus == LevelStatus.IN_PROGRESS, 
                                  GetCourseTime(), isReplay );
        }

        // For example, on mobile, if StartMusic returned 0 the course time would start at -0.15 s,
        // and GameInProgressTick holds the player until it passes 0.
        if ( levelStatus == LevelStatus.IN_PROGRESS )
        {
            // START THE MUSIC! (after count down )
            courseTime = levelMgr.StartMusic(player) - GetMusicOffset();

            soundSys.ClearAdFade();
        }
    }
    
    
    public void OnRaceFailed()
    {
        // The camera stops following the player once the run fails.
        gameCamera.SetFollowTarget(null);
        SetLevelStatus(LevelStatus.FAILED);

        // In practice mode the music keeps playing into the checkpoint restart.
        if (!options.isPracticeMode)
        {
            soundSys.StartMusicFade(MusicFade.FADE_OUT, fadeInTimeCheckpoint);
        }

        float fCompletion = levelGrid.GetCompletionPercent( player.GetCenterPos(false).x );
        // set it between 1 and 99.

        int percent = Mathf.Clamp( (int)fCompletion, 1, 99 );

        // The clamp maps 0.4 to 1 and 99.7 to 99, so a failure is never recorded as 100, which
        // IncrementLevelStats treats as a completion.
        bool showNewBest = IncrementLevelStats(trackMgr.GetPlayTrackId(), (int)GetCourseTime(), percent, GetNumSquaresChanged());

        menu.raceOverMenu.ShowRaceFailedGUI( percent, showNewBest );

        ReportScore(percent);

        // When an interstitial shows, auto restart is blocked and the race-over buttons appear
        // after 2 s. Otherwise the screen fades out, which later triggers the restart in Update.
        if (ads.InterstitialPlacement(true))
        {
            disableAutoRestart = true;
            Async.Wait(this, 2.0f, () => { menu.raceOverMenu.ShowButtons(); });
        }
        else if(fadeOutTime > 0.0f || fadeOutDelay > 0.0f)
        {
            // With the defaults, the fade-out lasts 2 s and starts after 0.5 s, or after 1.25 s
            // when the run set a new best.
            fadeLerp.Start(0.0f, 1.0f, Mathf.Max(fadeOutTime, 0.01f), fadeOutDelay + (showNewBest ? newBestExtraDelay : 0.0f), true);
        }

        perf.LogHitches(trackMgr.GetPlayTrackId());
    }

    public void OnRaceFinished(float timeInStep)
    {
        // Repeated finish calls are ignored once the status is FINISHED.
        if (levelStatus != LevelStatus.FINISHED)
        {
            SetLevelStatus(LevelStatus.FINISHED);
            player.OnLevelCompleted();

            // The finish happened partway through the last tick: timeInStep is added back to the
            // time before that tick. Example: courseTime 30.0, a 1/480 s tick, timeInStep 0.001
            // gives about 29.999 s, shown as 29999 ms.
            float fPostTick = GetCourseTime() - (1.0f / kPlayerTicksPerSecond) * fixedDeltaScale + timeInStep;

            finishTimeMs = Mathf.RoundToInt(fPostTick * 1000.0f);
            // Stats get the finish time truncated to whole seconds, with 100 percent marking a
            // completion.
            finishNewBest = IncrementLevelStats(trackMgr.GetPlayTrackId(), (int)fPostTick, 100, GetNumSquaresChanged());

            CheckLevelCompleteAchievements();

            // A finish scores 100 plus stars, so it always outranks a failure score of 1 to 99.
            ReportScore(100 + starsThisRun);
            ReportStars(levelStats.GetTotalStars());

            string trackId = trackMgr.GetPlayTrackId();
            var parameters = new Dictionary<string, string>();
            parameters.Add("totalPlays", levelStats.GetTotalPlays().ToString());
            // Buckets plays into steps of 50; with an integer count, 123 plays gives 123 / 50 * 50
            // + 50 = 150.
            parameters.Add("totalPlayRange", (levelStats.GetTotalPlays() / 50 * 50 + 50).ToString());
            parameters.Add("stars", starsThisRun.ToString());
            parameters.Add("numHitches", perf.numHitches.ToString());

            bcAnalytics.LogEventWithParameters(AnalyticEvent.FinishLevel, trackId, parameters);

            perf.LogHitches(trackMgr.GetPlayTrackId());
        } 
    }

    void ReportScore( int score )
    {
        // Only a higher score goes to the leaderboard, but the analytics event below is logged on
        // every call.
        if (gameCenter && score > bestReportedScore)
        {
            gameCenter.ReportScore(score, trackMgr.GetGameCenterLeaderboardId());
            bestReportedScore = score;
        }

        string trackId = trackMgr.GetPlayTrackId();
        var parameters = new Dictionary<string, string>();
        parameters.Add("score", score.ToString());
        parameters.Add("stars", starsThisRun.ToString());
        parameters.Add("numHitches", perf.numHitches.ToString());

        bcAnalytics.LogEventWithParameters(AnalyticEvent.PlayLevel, trackId, parameters);

    }

    void ReportStars(int stars)
    {
        if (gameCenter)
        {
            gameCenter.ReportScore(stars, "stars");
        }

        if (facebook)
        {
            facebook.ReportStars(stars);
        }
    }



    public void CheckLevelCompleteAchievements()
    {
        achievements.ShowNewToasts(false);

        // Per-level and all-star awards are skipped in practice mode, and ALL_STAR needs at least
        // 5 stars in this run.
        if (!options.isPracticeMode)
        {
            achievements.AwardAchievement(AchievementType.LEVEL_COMPLETE, trackMgr.GetPlayTrackId());
            if (starsThisRun >= 5)
                achievements.AwardAchievement(AchievementType.ALL_STAR, trackMgr.GetPlayTrackId());
        }

        achievements.AwardAchievement(AchievementType.BEAT_ANY_LEVEL);

        // Each star tier is tested on its own against the stored total. For example, 23 stars
        // passes the 1, 5, 10, 15 and 20 tiers.
        int totalStars = levelStats.GetTotalStars();
        if (totalStars >= 1)
            achievements.AwardAchievement(AchievementType.FIRST_STAR);

        if (totalStars >= 5)
            achievements.AwardAchievement(AchievementType.STARS_5);

        if (totalStars >= 10)
            achievements.AwardAchievement(AchievementType.STARS_10);

        if (totalStars >= 15)
            achievements.AwardAchievement(AchievementType.STARS_15);

        if (totalStars >= 20)
            achievements.AwardAchievement(AchievementType.STARS_20);

        if (totalStars >= 25)
            achievements.AwardAchievement(AchievementType.STARS_25);

        if (totalStars >= 30)
            achievements.AwardAchievement(AchievementType.STARS_30);

        if (totalStars >= 35)
            achievements.AwardAchievement(AchievementType.STARS_35);

        if (totalStars >= 40)
            achievements.AwardAchievement(AchievementType.STARS_40);

        if (totalStars >= 45)
            achievements.AwardAchievement(AchievementType.STARS_45);

        if (totalStars >= 50)
            achievements.AwardAchievement(AchievementType.STARS_50);
    }

    public void ShowRaceFinishedUI()
    {
        // Returns at once if the race-over menu is already showing.
        if ( !menu.raceOverMenu.IsShowing() )
        {
            string finishText = "Level Complete!";

            if ( options.isPracticeMode )
            {
                finishText = "Practice\nComplete";
            }

            menu.raceOverMenu.ShowRaceFinishedGUI( finishText, finishNewBest, starsThisRun );
        }
    }

    /// <summary>
    /// Records one finished or failed run in LevelStats and persists it. Returns true only when the
    /// stored best percent improved and this is not the first play recorded.
    /// </summary>
    private bool IncrementLevelStats( string trackId, int time, int percent, int numChanged)
    {
        attempts ++;
        bool newBest = false;

        levelStats.IncAttempts(trackId);
        levelStats.IncTime(trackId, time);
        levelStats.IncJumps(trackId, jumpsThisRun);
        levelStats.IncSquaresChanged(trackId, numChanged);

        // Any percent under 100 counts as a death; 100 counts as a completion.
        if (percent < 100)
        {
            levelStats.IncDeaths(trackId);
        }
        else
        {
            levelStats.IncCompletions(trackId, options.isPracticeMode);
        }

        // Practice and normal runs keep separate best percents, and stars are stored only for
        // normal completions.
        if (options.isPracticeMode)
        {
            newBest = levelStats.SetPracticePercent(trackId, percent) 
                && levelStats.GetTotalPlays() > 1;
        }
        else
        {
            newBest = levelStats.SetPercent(trackId, percent) && levelStats.GetTotalPlays() > 1;

            if (percent >= 100)
            {
                levelStats.SetStars(trackId, starsThisRun);
            }
        }

        // Stats are written to prefs before the achievement totals below are checked.
        levelStats.WriteToPrefs(trackId);

        if (levelStats.GetTotalDeaths() >= 200)
        {
            achievements.AwardAchievement( AchievementType.DEATHS_200 );
        }

        if (levelStats.GetTotalSquaresChanged() >= 100000)
        {
            achievements.AwardAchievement(AchievementType.CHANGED_100000);
        }

        return newBest;
    }

    private void EnableCharacterAnims( bool enabled )
    {
    }

    private bool IsPaused()
    {
        return isPaused;
    }
    
    /// <summary>
    /// Menu mode advances by the frame's variable delta rather than by fixed ticks.
    /// </summary>
    private void MenuGameTick(float deltaTime)
    {
        courseTime += deltaTime; // only used in a couple places.
        gameTime += deltaTime;

        if (timingHelper)
        {
            timingHelper.TickBeatTiming(courseTime);
        }

        UpdateTickEntities(deltaTime);
    }

    void Update()
    {
        float totalTimeDelta = Time.deltaTime;
        numFrames++;

        // During startup frames everything ticks with zero delta so positions and the camera
        // settle before real time is counted.
        if (numFrames <= startupFrames)
        {
            lastUpdateTime = Time.realtimeSinceStartup;

            UpdateTickEntities(0.0f);

            if (player)
            {
                player.Tick(0.0f);
                player.UpdateTransforms(0.0f);
                gameCamera.Tick(0.0f);                
            }
            return;
        }

        // The frame after startup starts the menu music and zeroes the course time.
        if (numFrames == startupFrames + 1)
        {
            if (isMenuGame)
            {
                levelMgr.StartMusic(null);  // start menu music
                courseTime = 0.0f;
            }
        }

        if (isMenuGame)
        {
            MenuGameTick(totalTimeDelta);
            return;
        }

        // The stopwatch times input and ticking; its time is stored as physicsTimeMs.
        if (options.showStats)
        {
            stopwatch = Stopwatch.StartNew();
        }

        // Input is read once per frame, before any of that frame's ticks run.
        player.CheckInput(totalTimeDelta);

        totalDelta += totalTimeDelta;

        // A tick lasts 1/480 s, about 0.00208 s. Carried-over time of 0.0171 s gives round(8.2) =
        // 8 time ticks, matching the default target of 8.
        float fTickDelta = (1.0f / kPlayerTicksPerSecond) * fixedDeltaScale;

        int defaultTicks = Mathf.RoundToInt(kPlayerTicksPerSecond * GetFixedDelta()); // previous fixed tick count.

        int timeTicks = Mathf.Max(Mathf.RoundToInt(totalDelta / fTickDelta), 0);

        int tickTarget = defaultTicks;

        // Only with vsync off and a frame-rate target other than 60 does the target follow
        // measured time directly.
        if (QualitySettings.vSyncCount == 0 && Application.targetFrameRate != 60) // "default is unlimited"
        {
            tickTarget = timeTicks;
        }

        int tickDiff = timeTicks - tickTarget;

        // For example, a 0.05 s stall gives 24 time ticks against a target of 8. The difference of
        // 16 exceeds 6, so all 24 run and, unless paused, a hitch is logged.
        if ( Mathf.Abs(tickDiff) > kMaxTickDiff)
        {
            // time is off, we'll never catch up! Give up! :(
            tickTarget = timeTicks;

            if (!isPaused)
            {
                perf.LogHitch(totalTimeDelta);
            }
        }
        else if (Mathf.Abs(tickDiff) > 0.0f)
        {
            const int kClampTolerance = 1;

            // If the drift repeats within one tick of the last frame, the target moves one tick
            // toward measured time. For example, differences of 1 twice in a row turn 8 ticks into
            // 9.
            if (Mathf.Abs(lastTickDiff) > 0.0f && Mathf.Abs(lastTickDiff - tickDiff) <= kClampTolerance)
            {
                tickTarget = tickTarget > timeTicks ? tickTarget - 1 : tickTarget + 1;
            }            
        }

        lastTickDiff = tickDiff;
        // Capped at 128 ticks per frame.
        tickTarget = Mathf.Min(tickTarget, kMaxTicksPerFrame);

        for (int currTick = 0; currTick < tickTarget; currTick++)
        {
            // While paused, game time still advances when a scene load is pending.
            if (!isPaused || loadMapName != string.Empty)
                gameTime += fTickDelta;

            // During COUNTDOWN no per-tick work runs; the countdown advances once after the loop.
            if (!isPaused)
            {
                if (levelStatus == LevelStatus.IN_PROGRESS)
                {
                    GameInProgressTick(fTickDelta);
                }
                else if (levelStatus == LevelStatus.FAILED)
                {
                    player.DeadTick(fTickDelta);
                }
                else if (levelStatus == LevelStatus.FINISHED)
                {
                    player.PostGameTick(fTickDelta);
                }
            }

            totalDelta -= fTickDelta;
        }

        if ( !isPaused )
        {
            // Countdown, player transforms and camera advance once per frame, by the total length
            // of the ticks actually run.
            float updateTime = tickTarget * fTickDelta;

            if (levelStatus == LevelStatus.COUNTDOWN)
            {
                CountdownTick(updateTime);
            }

            player.UpdateTransforms(updateTime);
            gameCamera.Tick(updateTime);
        }

        // After a failure, once the fade-out has finished and no ad is blocking, the level
        // restarts from the post-death path.
        if (levelStatus == LevelStatus.FAILED)
        {
            float fValue = fadeLerp.GetValue();

            if (!fadeLerp.active && !disableAutoRestart)
            {
                ResetGame(NewGameParam.RESTART_POST_DEATH);
            }
        }

        if ( options.showStats && stopwatch != null )
        {
            perf.physicsTimeMs = (float)(stopwatch.Elapsed.TotalSeconds * 1000.0f);
        }

        // When the cap was reached, leftover time is dropped so later frames do not keep trying to
        // catch up.
        if (tickTarget == kMaxTicksPerFrame)
        {
            totalDelta = 0.0f;
        }
        // TimeFudge modifies the current error slightly to match the deltaTime.
        totalDelta = Mathf.MoveTowards(totalDelta, 0.0f, kTimeFudgePercent * totalTimeDelta);

        perf.UpdateFrame(totalTimeDelta);

        // Beat timing and tick objects advance by the real frame delta, not the tick total.
        if (!isPaused)
        {
            if (timingHelper)
            {
                timingHelper.TickBeatTiming(courseTime);
            }

            UpdateTickEntities(totalTimeDelta);
        }

        UpdateUI(Time.unscaledDeltaTime);

        // handle delayed restart courtesy menu.
        CheckDelayedLoadLevel();

        if ( options.showStats && stopwatch != null )
        {
            stopwatch.Stop();
            perf.advanceFrameTimeMs = (float)(stopwatch.Elapsed.TotalSeconds * 1000.0f);
        }
    }

    private void CheckDelayedLoadLevel()
    {
        // A scene load started by LoadMainMenu waits until the fade reaches exactly 1. The time
        // scale is reset because a pause may have left it at 0.
        if ( fadeLerp.GetValue() == 1.0f && loadMapName != string.Empty)
        {
            Time.timeScale = 1.0f;
            SceneManager.LoadScene(loadMapName);
        }

        // A positive loadLevelTime is a timed load: it loads loadLevelName when one is set and
        // otherwise restarts the game.
        if (loadLevelTime > 0 && Time.time > loadLevelTime)
        {
            loadLevelTime = 0;
            if (loadLevelName != string.Empty)
            {
                Time.timeScale = 1f;

                SceneManager.LoadScene(loadLevelName);
            }
            else
            {
                StartOrLoadGame();
            }
        }
    }

    /// <summary>
    /// A list of one kind of bcGameObject that is updated in array order. Objects whose doUpdate is
    /// false are skipped, and the count of updated objects and the time taken are kept for the
    /// stats display.
    /// </summary>
    public class TickObjects<T> where T : bcGameObject
    {
        public bool dirty;
        public T[] objList;
        public int active;
        public float timeMs;

        public void Tick(float deltaTime, bool timeStats)
        {
            Stopwatch stopwatch = null;

            if (timeStats)
            {
                stopwatch = Stopwatch.StartNew();
            }

            active = 0;

            if (objList != null)
            {
                // The shared stop flag is cleared at the start of every list's pass, so a stop
                // affects only the list that set it.
                bcGame.tickUpdateDone = false;
                int numObjs = objList.Length;

                for (int i = 0; i < numObjs; ++i)
                {
                    if (objList[i].doUpdate)
                    {
                        objList[i].UpdateLogic(deltaTime);
                        active++;
                    }

                    // The flag is checked after each object, including skipped ones, so the object
                    // that sets it is still counted.
                    if( tickUpdateDone )
                    {
                        break; // exit update for rest of the frame.
                    }
                }
            }

            if (stopwatch != null)
            {
                stopwatch.Stop();
                timeMs = (float)(stopwatch.Elapsed.TotalSeconds * 1000.0f);
            }
        }

        /// <summary>
        /// A dirty or forced refresh replaces the list with a fresh scene search, in whatever order
        /// that search returns.
        /// </summary>
        public void FindObjectsIfDirty(bool force = false)
        {
            if (dirty || force)
            {
                dirty = false;
                objList = FindObjectsOfType<T>();
            }
        }
    }

    /// <summary>
    /// The grid list is not refreshed here; ResetGame rebuilds it from the level grid in its own
    /// order.
    /// </summary>
    private void UpdateEntityListsIfDirty()
    {
        moverObjs.FindObjectsIfDirty();
        triggerObjs.FindObjectsIfDirty();
        levelCurveObj.FindObjectsIfDirty();
        beatObjs.FindObjectsIfDirty();
    }
    
    private void UpdateTickEntities(float deltaTime)
    {
        UpdateEntityListsIfDirty();

        // these BGcurves don't use locallevelGrid position
        levelCurveObj.Tick(deltaTime, options.showStats);

        moverObjs.Tick(deltaTime, options.showStats);
        triggerObjs.Tick(deltaTime, options.showStats);

        beatObjs.Tick( deltaTime, options.showStats);

        // Grid points are not updated during the countdown.
        if (levelStatus != LevelStatus.COUNTDOWN)
        {
            gridObjs.Tick(deltaTime, options.showStats);
        }
        
    }

    private void GameInProgressTick(float deltaTime)
    {
        courseTime += deltaTime; // only used in a couple places.
        currentTicks++;
        // Ticks while the course time is negative do not move the player, and the tick that
        // crosses zero passes only the part past zero. For example, -0.001 plus a 0.00208 s tick
        // passes 0.00108 s.
        if( courseTime >= 0 )
        {
            player.Tick(Mathf.Min(courseTime, deltaTime));
        }
    }

    private void CountdownTick(float deltaTime)
    {
        countdownTime -= deltaTime;

        // The overshoot below zero is discarded when play begins.
        if (countdownTime <= 0)
        {
            SetLevelStatus(LevelStatus.IN_PROGRESS);
            countdownTime = 0;
        }
    }

    /// <summary>
    /// Counts the grid points touched or changed during this run; used in stats and as the
    /// squares-changed total.
    /// </summary>
    public int GetNumSquaresChanged()
    {
        int changedCount = 0;

        foreach (GridPoint point in gridObjs.objList)
        {
            if (point.WasTouchedOrChanged())
                changedCount++;
        }

        return changedCount;
    }

    public void OnGetStar(Vector3 worldPos, int amount)
    {
        // Stars are not counted in practice mode.
        if (!options.isPracticeMode)
        {
            starsThisRun += amount;
            menu.UpdateStarCount(worldPos, starsThisRun);
        }
    }

    public void IncJumps( bool isAirJump )
    {
        jumpsThisRun ++;
    }

    /// <summary>
    /// Shader and camera state are saved here so a checkpoint restart in ResetGame can restore
    /// them.
    /// </summary>
    public void SetCheckPoint(CheckPoint newStart)
    {
        checkpointStart = newStart;
        screenShader.SaveCheckpoint();
        gameCamera.SaveCheckpoint();
    }

    public void ClearCheckPoints()
    {
        checkpointStart = null;

        // Hides each checkpoint marker in the grid list; the markers are CheckPoint components on
        // grid points of type CHECKPOINT.
        foreach (GridPoint point in gridObjs.objList)
        {
            if (point.type == BlockType.CHECKPOINT)
            {
                CheckPoint checkPt = point.GetComponent<CheckPoint>();
                if (checkPt != null)
                {
                    checkPt.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Starts a 0.25 s fade to full and a 0.5 s music fade-out. CheckDelayedLoadLevel loads the
    /// scene when the fade reaches 1.
    /// </summary>
    private void LoadMainMenu()
    {
        soundSys.ClearMusicZones();
        soundSys.StartMusicFade(MusicFade.FADE_OUT, 0.5f);

        options.isPracticeMode = false;

        fadeLerp.Start(0.0f, 1.0f, fadeInTimeCheckpoint, 0.0f, true);

        loadMapName = "MainMenu";
    }

    public string GetDebugString()
    {
        string sInfo = String.Empty;

        if (options.showDebugInfo)
        {
            float musicTime = soundSys.GetMusicTime();

	        float fCompletion = levelGrid.GetCompletionPercent( player.GetCenterPos(false).x );
	        int percent = Mathf.Clamp( (int)fCompletion, 1, 99 );

            // musicDiff is music time minus course time, so a positive value means the music is
            // ahead of the simulation.
            sInfo += "Time : " + courseTime.ToString("#,0.00") + "    musicDiff(" + (musicTime - courseTime).ToString("#,0.00") + ")\n";
            sInfo += player.GetDebugInfo() ;
            sInfo += "  (" + percent + "%)";
            sInfo += "\nScreen : " + Screen.width + " x " + Screen.height +"\n";
        }

        if (options.showStats)
        {
            sInfo += GetTimingStats(options.statsDetailed);
        }

        return sInfo;
    }

    public string GetTimingStats( bool detailed = true )
    {
        string sInfo;

        // FPS is always shown. Detailed mode adds render, advance and per-list update times with
        // active counts.
        sInfo = "FPS : " + perf.FPSCounterFPS.ToString("#,0.0") + "\n";

        if ( detailed )
        {
            sInfo += "render(ms) : " + gameCamera.renderTimeMs.ToString("#,0.00") + "\n";
            sInfo += "advance(ms) : " + perf.advanceFrameTimeMs.ToString("#,0.00") + "\n";

            sInfo += "  grid    : " + gridObjs.timeMs.ToString("#,0.00") + "     (" + gridObjs.active + ")\n";
            sInfo += "  movingObj : " + moverObjs.timeMs.ToString("#,0.00") + "    (" + moverObjs.active + ")\n";
            sInfo += "  beat : " + beatObjs.timeMs.ToString("#,0.00") + "    (" + beatObjs.active + ")\n";
            sInfo += "  trigger : " + triggerObjs.timeMs.ToString("#,0.00") + "    (" + triggerObjs.active + ")\n";
            sInfo += "  player : " + perf.physicsTimeMs.ToString("#,0.00") + "\n";

            // The curves line appears only when curve updates took more than 0.1 ms.
            if (levelCurveObj.timeMs > 0.1f)
            {
                sInfo += "  curves : " + levelCurveObj.timeMs.ToString("#,0.00") + "\n";
            }
        }

        perf.PrintHitchStats( ref sInfo );

        return sInfo;
    }
}
