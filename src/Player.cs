using UnityEngine;
using System;
using System.Linq;
using Random = UnityEngine.Random;

public class Player : bcGameObject {
    private float speed = 8;
    public float visualSmoothSpeed = 3;

    [Serializable]
    public class JumpControls {
        public float jumpHeight = 2.2f;         // world space height of jump. Actual jump might vary per slope
        public float jumpDist = 4.6f;           // world space distance for jump at max speed
    }

    [Serializable]
    public class HoverControls {
        public float gravity = 35;          // upwards gravity for blaster hold. Downward gravity is base
        public float maxSpeedY = 15;
        public float enterSpeedScale = 0.5f;
    }

    [Serializable]
    public class SwimControls {
        public float gravity = 25;          // downwards gravity when in water without a flap
        public float airGravity = 35;       // gravity when not in water
        public float flapAddY = 15;         // flap will add velocity equal to this number
        public float flapTime = 0.25f;      // flap takes this much time to peak
        public float flapStopFallPct = 0.5f; // flap will decrease current fall by this pct before adding upwards velocity
        public float maxSpeedY = 30;        // Max vertical speed of player with this control type
        public float enterSpeedDecel = 80;  // Lengthy deceleration when entering water
        public float enterWaterDuration = 0.5f; // amount of time to do lengthy vertical decel on water entry
        public float enterWaterMinVel = -5; // Min vertical speed when diving into water. Can be reduced if velocity is currently less than this number
    }

    [Serializable]
    public class EndSequence {
        public AudioClip levelCompleteSnd;          // Sound to play on level complete
        public float screenWait = 1.5f;             // Pause for this long before showing results screep
    }

    [Serializable]
    public class PlayerSounds {
        public AudioClip deathSnd;                  // Explode sound
        public AudioClip jumpSnd;            
        public AudioClip airJumpSnd;
        public AudioClip landSnd;
        public AudioClip hoverTapSnd;               // Blaster sound
    }


    public enum ControlType {
        TAP_JUMP,
        TAP_HOVER,
        TAP_SWIM,
    }
    private PlayerState state;
    private string[] cycleAnims = new string[] {"HiHat", "Backwards", "Grooving", "GroovingSpins", "Headbang", "HandBeatLeft", "Clapping", "HandBeat"};
    private string endingAnim = "FlyAway";
    private ZipLine zipLine;
    private float zipLineTime;
    private float zipLineOffsetY;
    private bool dead;
    public float explodeX;
    private LevelGrid grid;
    private bool inWater;
    private float offCameraTime;
    public float offCamDeathTime = 1.5f;
    private bool jumpRetriggered;
    private Vector2 visualSmooth;
    public Player.ControlType controls;
    public bool hoverFaceVelocity;
    public Player.JumpControls jump;
    public Player.HoverControls hover;
    public Player.SwimControls swim;
    public Player.EndSequence ending;
    public PlayerSounds sounds;
    public ParticleExtras deathFX;
    public string holdLineAnim;         // when using zipline, use this anim. Uses bool parameter
    private int holdLineAnimId;
    public float holdLineBlendTime = 0.15f;         // time to blend in/out of hold line anim
    private float nextEndAnimTime;
    private float moveUpTime;
    private float showEndScreenTime;    // Once level complete, stop moving and wait for results screen time
    private LerpData specialAnimWeight;     // Weight for the special anim mecanim layer

    private Vector2 gridOffset = new Vector2(0.5f, -0.5f);      // relative to lower left corner of grid square
    public Animator anims;              // Controls anims for this player. This is a parent object
    public PlayerModel model;           // Player model. Handles the model and various effects tied to the model

    float lastFlapTime = -100;
    float enterWaterTime = -100;
    float jumpY;
    public bool doLogging;

    ControlType startControls;              // Controls game started with. If player uses machine changers during gameplay, we go back to these at reset
    float targetRotation;
    float curRotation;
    float curTwist;                         // rotation around the velocity vector for calculating orientation
    float targetTwist;
    bool doGroundAccel;
    float gravity = 26;                     // Base gravity, different when upside down
    float rotSpeed = 720;
    EndTarget endTarget;
    int endStage;

    PlayerRecorder recorder;                // If in editor, records where the player goes

    private void Awake() {
        OnInit();
        grid = game.levelGrid;
        startControls = this.controls;          // By default, use inspector to set player. Can be overridden during play
        // Animator normally should be a child of this object
        if(anims == null) {
            anims = GetComponentInChildren<Animator>();
        }
        endTarget = FindObjectOfType<EndTarget>();
        holdLineAnimId = Animator.StringToHash(holdLineAnim);

        if(Application.isEditor) {
            recorder = PlayerRecorder.instance;
        }
    }
    private void Start() {
        // Create future particle effects that will get used with controlled timing
        game.particleMgr.CacheFX(deathFX, 2);
    }
    public void RestartPlayer(Vector2 startPos) {
        // Gravity and jump speed depend on the current speed, so they are rebuilt before
        // state.Init takes the gravity value.
        CalcJumpParams();
        dead = false;
        explodeX = -100;
        endStage = 0;
        offCameraTime = 0;
        inWater = false;
        enterWaterTime = -100;
        lastFlapTime = -100;
        zipLine = null;
        jumpRetriggered = false;
        visualSmooth = Vector2.zero;
        // State must be re-initialised before SetControls below, since SetControls writes gravity
        // and scales vel.y on the fresh state.
        state.Init(startPos, gravity);
        state.vel.x = speed;
        if(doLogging)
            Debug.Log("Restart " + startPos.ToString());
        model.Show();
        // Controls are reset to the ones the level started with, undoing any changes picked up
        // during play. This only has an effect when the current controls differ from
        // startControls.
        SetControls(startControls);
        model.ResetColor();
        model.SetMaterialForMode(controls, inWater);
        curRotation = 0;
        targetRotation = 0;
        curTwist = 0;
        targetTwist = 0;
        // A large delta time snaps rotation, twist and visual smoothing straight to their targets,
        // so nothing visibly eases in from the previous run.
        UpdateTransforms(100.0f);
        specialAnimWeight.SetValue(0);
        if(anims != null) {
            anims.Rebind();
            anims.speed = 1.0f;
            // The animator stays off until the first MovePlayer call switches it back on.
            anims.enabled = false;
        }
        // Apply custom attachments
        model.ShowAttachments(game.customization.GetAttachments(game.options.skinIdx), null);

        // Disable all model fx, then immediately start them so they get primed
        model.ResetFX(true);

        if(recorder) {
            recorder.Restart();
        }
    }
    public void UpdateTransforms(float deltaTime) {
        // visualSmooth is an offset that decays to zero. It hides small pops in position, such as
        // stepping up onto a higher ground tile, by easing the visible model toward the true
        // position.
        if(visualSmooth != Vector2.zero) {
            visualSmooth.y = Mathf.MoveTowards(visualSmooth.y, 0, deltaTime * visualSmoothSpeed);
            visualSmooth.x = Mathf.MoveTowards(visualSmooth.x, 0, deltaTime * visualSmoothSpeed);
        }
        transform.position = state.pos + gridOffset + visualSmooth;
        // For editor pause
        if(Time.timeScale == 0 && !game.isPaused) {
            anims.Update(deltaTime);
        }

        anims.SetLayerWeight(1, specialAnimWeight.GetValue());

        UpdateRotation(deltaTime);
    }

    void UpdateRotation(float deltaTime) {
        targetTwist = 0;
        if(controls == ControlType.TAP_SWIM || (controls == ControlType.TAP_HOVER && hoverFaceVelocity)) {
            // Get angle from vertical axis.
            Vector2 dir = state.vel.normalized;
            // Angle between the velocity and straight down, in radians (0 to pi). Falling gives 0
            // and rising gives pi. It is converted to degrees and offset by 180, so the model
            // faces along its motion.
            float angle = Mathf.Acos(-dir.y);
            targetTwist = 180 + angle / Mathf.PI * 180;
            // From the dive stage of the end sequence onward, the model stops facing along
            // velocity.
            if(endStage > 1) {
                targetTwist = 0;
            }
        }
        curRotation = Mathf.MoveTowardsAngle(curRotation, targetRotation, deltaTime * rotSpeed);
        curTwist = Mathf.MoveTowardsAngle(curTwist, targetTwist, deltaTime * rotSpeed);
        transform.localRotation = Quaternion.Euler(curRotation, 0, curTwist);
    }

    public void SetSpeed(float newSpeed, bool updateState = false) {
        speed = newSpeed;
        CalcJumpParams();
        // When not updating state, only the jump parameters change and the current velocity and
        // gravity are left alone until the next state reset.
        if(updateState) {
            state.vel.x = newSpeed;
            state.gravity = gravity;
        }
    }
    public void SetControls(ControlType newControls) {
        if(controls != newControls) {
            // Leaving swim mode clears any flap in progress, so it cannot leak into a later swim
            // section.
            if(controls == ControlType.TAP_SWIM) {
                lastFlapTime = -100;
            }
            controls = newControls;
            if(newControls == ControlType.TAP_JUMP) {
                state.gravity = gravity;
            }
            if(newControls == ControlType.TAP_HOVER) {
                state.gravity = hover.gravity;
                // Entering hover damps the carried vertical speed; the default 0.5 halves it.
                state.vel.y *= hover.enterSpeedScale;
            }
            if(newControls == ControlType.TAP_SWIM) {
                state.gravity = swim.gravity;
            }
            // Properly set shader for any special control modes
            model.SetMaterialForMode(controls, inWater);
            if(newControls == ControlType.TAP_HOVER) {
                model.SetFXActive(model.hoverFX, ParticleParam.PLAY, true);
                model.ShowWheelMeshes(false);
            }
            // The hover FX and the blaster FX are stopped, and the wheels shown again, for every
            // mode other than hover.
            if(newControls != ControlType.TAP_HOVER) {
                model.SetFXActive(model.blasterFX, ParticleParam.STOP, true);
                model.SetFXActive(model.hoverFX, ParticleParam.STOP, true);
                model.ShowWheelMeshes(true);
            }
            if(newControls != ControlType.TAP_SWIM) {
                targetTwist = 0;
            }
        }
    }
    public bool AlwaysBreakBlocks() {
        // Only a rising hoverer breaks blocks unconditionally.
        return controls == ControlType.TAP_HOVER && state.vel.y > 0;
    }

    public void SetWaterZone(bool setWater) {
        // Only real transitions act, so repeated calls for the same zone do not restart FX or
        // reset the entry time.
        if(setWater != inWater) {
            inWater = setWater;
            if(inWater) {
                model.SetFXActive(model.waterFX, ParticleParam.PLAY, true);
                model.SetFXActive(model.groundFX, ParticleParam.STOP, true);
            } else {
                model.SetFXActive(model.waterFX, ParticleParam.STOP, true);
            }
            model.SetMaterialForMode(controls, inWater);
            if(inWater) {
                // The entry time drives both the lengthy dive deceleration in MovePlayer and the
                // tap-on-entry check in HandleOneButtonInput, which compares it for exact equality
                // with the current game time.
                enterWaterTime = bcGame.gameTime;
                if(doLogging)
                    Debug.Log("Enter Water " + state.vel.y);
            }
        }
    }
    // Apply scoreboard's emissive color tint to the model
    public void SetTintOverride(Color tintMultiply) {
        model.SetTintOverride(tintMultiply);
    }
    // Trigger an anim set in the mecanim
    public void SetAnimVar(string param, float speed) {
        if(doLogging)
            Debug.Log("SetAnimVar : " + param);
        if(anims != null) {
            // An empty parameter only changes the animator speed and the saxophone visibility,
            // without firing a trigger.
            if(param != string.Empty) {
                anims.SetTrigger(param);
            }
            anims.speed = speed;
            bool showSaxophone = param == "GroovingSpinsSaxophone";
            model.ShowSaxophone(showSaxophone);
        }
    }
    [ContextMenu("CalcJumpParams")]
    public void CalcJumpParams() {
        // d = (1/2) * a * t^2
        // v0 = a * t
        // gravity calculated ^ equations
        gravity = (jump.jumpHeight * 8) * (speed * speed) / (jump.jumpDist * jump.jumpDist);
        //v02 = a*t, but t is calculated from how long of time it takes to jump jump.y
        jumpY = Mathf.Sqrt(2 * gravity * jump.jumpHeight);
        if(doLogging) {
            Debug.Log("JumpY : " + jumpY);
            Debug.Log("Gravity : " + gravity);
        }
    }
    public Vector2 GetCenterPos(bool includeGridOffset = false) {
        return state.pos + (includeGridOffset ? gridOffset : Vector2.zero);
    }
    public float GetSpeedY() {
        return Mathf.Abs(state.vel.y);
    }
    // Different from GetSpeed, which uses the player state vel
    public float GetSpeedX() {
        return speed;
    }

    // Move the player in the menu
    public void TickMenu(float deltaTime, Vector2 center) {
        state.Tick(deltaTime);
        // Ground in the menu is the fixed line y = 0. DoMenuJump depends on this clamp leaving y
        // at exactly 0 when testing whether the player is grounded.
        if(state.pos.y < 0) {
            state.pos.y = 0;
            state.vel.y = 0;
        }
        // The menu position is scaled by the object's x scale and by 0.7, then placed relative to
        // the given centre.
        transform.localPosition = (state.pos * transform.localScale.x * 0.7f) + center;
    }
    public void DoMenuJump(float scale = 1.0f) {
        // Jump if on the ground
        if(state.pos.y == 0) {
            state.vel.y = jumpY * scale;
            state.onGround = false;
        }
    }
    public void MenuInit() {
        if(game.timingHelper) {
            SetSpeed(game.timingHelper.playerSpeed);
        }
        CalcJumpParams();
        state.Init(Vector2.zero, gravity);
    }

    private void OnDisable() {
        if(recorder) {
            recorder.Stop();
        }
    }
    // Update main player control when game is running
    public void Tick(float deltaTime) {
        // Still in model transition. Only update the state
        if(dead) {
            state.Tick(deltaTime);
            // After death the player keeps moving on its current path until it reaches explodeX,
            // and only then explodes. RestartPlayer sets explodeX to -100 so a stale value cannot
            // apply.
            if(state.pos.x >= explodeX) {
                OnExplode();
            }
        } else {
            // Move the player, test collisions, etc
            MovePlayer(deltaTime);
        }
    }
    // During explode effect.
    public void DeadTick(float deltaTime) {
        if(dead) {
            model.RunExplosion(deltaTime);
        }
    }

    public void PostGameTick(float deltaTime) {
        // Beat terrain mode
        if(!endTarget) {
            game.ShowRaceFinishedUI();
            return;
        }
        // The target is converted into state space, which is offset from transform space by
        // gridOffset.
        Vector2 targetPos = (Vector2)endTarget.transform.position - gridOffset;
        // Move toward end target
        if(state.pos.x < targetPos.x) {
            // Fly toward the final bullseye
            if(endStage < 1) {
                if(controls == ControlType.TAP_JUMP) {
                    // Start jump at a distance before the target
                    if(state.pos.x > targetPos.x - endTarget.distToJump) {
                        endStage = 1;
                        Jump(false);
                    }
                } else {
                    // Non-jump modes switch off gravity and fly in a straight line. The vertical
                    // speed is (height gap / horizontal gap) * vx, so the player reaches the
                    // target height plus hoverOffsetY just as it reaches the target x. dist is
                    // greater than zero inside this branch because pos.x < targetPos.x.
                    state.gravity = 0;
                    float dist = targetPos.x - state.pos.x;
                    // solve for equations v = d/t, where t is dx / vx
                    state.vel.y = ((targetPos.y - state.pos.y + endTarget.hoverOffsetY) / dist) * state.vel.x;
                    // Switch from hover to end sequence jump (flap)
                    if(state.pos.x > targetPos.x - endTarget.distHover) {
                        endStage = 1;
                    }
                }
            }
            state.Tick(deltaTime);
            // Apply collisions with the ground as the character enters the finish mound
            grid.CheckCollision(ref state, this, true);
        } else {
            // Dive into target. Wait for animation to finish, then show results screen
            if(endStage < 2) {
                // This runs once: setting endStage to 2 stops the camera following and starts the
                // results timer, the music fade and the completion sound.
                endStage = 2;
                game.gameCamera.SetFollowTarget(null);
                state.vel.y = 0;
                showEndScreenTime = bcGame.gameTime + ending.screenWait;
                game.screenShader.SetUpdateActive(false);
                anims.SetTrigger(endingAnim);
                if(game.levelMgr.fadeOutMusic && !game.options.isPracticeMode) {
                    game.soundSys.StartMusicFade(MusicFade.FADE_OUT, ending.screenWait);
                }
                if(game.levelMgr.usePlayerLevelEndSound && !game.options.isPracticeMode) {
                    game.soundSys.PlaySoundAtPos(ending.levelCompleteSnd, state.pos);
                }
            }
            // The results UI is requested on every tick after the wait has elapsed.
            if(bcGame.gameTime > showEndScreenTime) {
                game.ShowRaceFinishedUI();
            }
        }
    }

    public void PlayEndBlast() {
        // The blast only happens once the player has dived into the target.
        if(endStage == 2) {
            endTarget.boostFX.PlayParticles();
            game.gameCamera.Wobble(0, 16, 0.035f, 0.5f);
            game.achievements.ShowNewToasts(true, new AchievementType[] { AchievementType.BEAT_ANY_LEVEL, AchievementType.LEVEL_COMPLETE });
        }
    }

    public void UpdateCycleAnims(bool force = false) {
        if(bcGame.gameTime > nextEndAnimTime || force) {
            // Only when the animator is active
            if(anims != null && anims.enabled) {
                int anim = Random.Range(0, cycleAnims.Length);
                anims.SetTrigger(cycleAnims[anim]);
            }
            // The next random dance is scheduled 2 to 4 seconds out, even when the animator is
            // inactive and no trigger was fired.
            nextEndAnimTime = bcGame.gameTime + Random.Range(2.0f, 4.0f);
        }
    }

    // Once level is complete, linger for a bit, then go on toward the target end stage
    public void OnLevelCompleted() {
        float transitionTime = 0.35f;
        game.gameCamera.SetOffset(new Vector2(0, 0.75f), 0.5f, transitionTime);
        game.gameCamera.SetMarginY(0, transitionTime);
        game.gameCamera.SetZoomMultipleTrigger(0.7f, 0.5f, transitionTime);
        game.gameCamera.SetFollowCurve(null);
        game.gameCamera.ClearBounds();
        model.SetFXActive(model.blasterFX, ParticleParam.STOP, true);
        if(controls == ControlType.TAP_HOVER) {
            model.SetFXActive(model.groundFX, ParticleParam.STOP, true);
        }
    }

    // Check input buttons. Execute actions if controlling the player
    public void CheckInput(float deltaTime) {
        // Always check global stuff, like the back button
        if(Input.GetKeyDown(KeyCode.Escape)) {
            game.OnBackClick();
        }
        // Mobile
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            // Touch input drives play only while the level is in progress. Unlike the desktop
            // branch, no editor keys are checked here.
            if(game.IsLevelStatus(LevelStatus.IN_PROGRESS)) {
                CheckTouchInput();
            }
        } else {
            // Editor or PC
            if(game.IsLevelStatus(LevelStatus.IN_PROGRESS)) {
                CheckKeyboardInput(deltaTime);
            } else {
                // Still log editor keys
                CheckEditorKeys(deltaTime);
            }
        }
    }

    void HandleOneButtonInput(bool isDown, bool pressed, bool released) {
        // Tapping, so only need to check pressed
        if(controls == ControlType.TAP_JUMP) {
            if(pressed) {
                OnJumpPressed();
            }
            // Call it again to jump when direction fliped
            if(isDown) {
                OnJumpIsDown();
            }
            if(released) {
                OnJumpReleased();
            }
        }
        // Hold to hover. Supports tapping really fast to hover, but normally because of frame rate,
        // this will just continually increase to hover.
        if(controls == ControlType.TAP_HOVER) {
            // Holding flips gravity to push the player upward; releasing restores downward gravity
            // of the same size.
            state.gravity = isDown ? -hover.gravity : hover.gravity;
            if(pressed) {
                model.SetFXActive(model.blasterFX, ParticleParam.PLAY, true);
                game.soundSys.PlaySoundAtPos(sounds.hoverTapSnd, state.pos);
            }
            if(released) {
                model.SetFXActive(model.blasterFX, ParticleParam.STOP, true);
            }
        }
        // Holding swims down. Tapping, flaps upwards.
        // Tap again during the middle of a flap to flap up more
        if(controls == ControlType.TAP_SWIM) {
            if(inWater) {
                if(pressed) {
                    lastFlapTime = bcGame.gameTime;
                    // Slow downwards motion if need be
                    if(state.vel.y < 0) {
                        // Before the upward flap gravity starts, a fall is cut by flapStopFallPct.
                        // The default 0.5 halves a downward speed.
                        state.vel.y *= 1.0f - swim.flapStopFallPct;
                    }
                    model.SetFXActive(model.waterFlapFX, ParticleParam.PLAY, false);
                }
                // If tapping as you enter the water, becomes one long flap cycle
                if(isDown && enterWaterTime == bcGame.gameTime) {
                    lastFlapTime = bcGame.gameTime;
                }
            }
            if(released) {
                // A flap lasts only while the button is held. Releasing ends it whether or not the
                // player is in water.
                lastFlapTime = -100;
            }
        }
    }
    void CheckKeyboardInput(float deltaTime) {
        HandleOneButtonInput(Input.GetButton("Tap"), Input.GetButtonDown("Tap"), Input.GetButtonUp("Tap"));
        CheckEditorKeys(deltaTime);
    }
    void CheckTouchInput() {
        bool isDown = false;
        bool pressed = false;
        bool released = false;
        if(Input.touchCount > 0) {
            for(int i = 0; i < Input.touchCount; i++) {
                Touch t = Input.touches[i];
                // Ignore touches over the ui
                if(game.menu.IsOverUI(t.fingerId))
                    continue;
                if(t.phase == TouchPhase.Began) {
                    pressed = true;
                }
                // Released includes cancelled phase, which occurs if another touch is detected
                if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
                    released = true;
                } else {
                    isDown = true;
                }
            }
        }
        HandleOneButtonInput(isDown, pressed, released);
    }
    // Fixed key actions when editing
    void CheckEditorKeys(float deltaTime) {
        if(Input.GetKeyDown(KeyCode.D)) {
            game.options.SetShowDebugInfo(!game.options.showDebugInfo);
        }
        if(Input.GetKeyDown(KeyCode.F)) {
            game.options.SetShowStats(!game.options.showStats);
        }
        if(Input.GetKeyDown(KeyCode.R)) {
            game.HandleClick(UIButtons.RETRY);
        }
        if(Input.GetKeyDown(KeyCode.F3)) {
            bcUtil.TakeIphoneScreenshots();
        }
        if(Input.GetKeyDown(KeyCode.G)) {
            game.options.SetGodMode(!game.options.godMode);
        }
        if(game.options.godMode && Input.GetKeyDown(KeyCode.Return)) {
            // Return in god mode puts the player one unit above the floor at the current x and
            // stops vertical motion.
            state.pos.y = grid.FindFloor(state.pos.x) + 1;
            state.vel.y = 0;
        }
    }
    // Down is held down during control, AND directino switched to player is jumping upside down. Don't want to activate
    // jump twice if that happens. So use down or press in certain cases
    void OnJumpIsDown() {
        if(state.onGround) {
            Jump(false);
        }
        // Air jumps and ziplines need a press that happened while airborne. This stops a hold
        // carried over from the ground from triggering them.
        if(jumpRetriggered) {
            if(state.onAirJump) {
                Jump(true);
                grid.OnAirJumpUsed(state.pos);
                model.SetFXActive(model.blasterFX, ParticleParam.PLAY, false);
            }

            // A zipline is only started when none is active, so holding over the line does not
            // restart it.
            if(state.onZipline && zipLine == null) {
                StartZipLine();
            }
        }
    }
    void OnJumpPressed() {
        if(!state.onGround) {
            // Ignore pressed if going down a gravity ring
            jumpRetriggered = true;
        }
    }
    void OnJumpReleased() {
        jumpRetriggered = false;
        if(zipLine != null) {
            EndZipLine();
        }
    }
    void StartZipLine() {
        jumpRetriggered = false;
        zipLine = grid.OnZipLineUsed(state.pos);
        // The grid may not return a zipline here. In that case, nothing below runs and no zipline
        // is active.
        if(zipLine) {
            zipLine.ActivateZipline();
            zipLineTime = 0;
            float posY = zipLine.GetPosY(state.pos + gridOffset) - gridOffset.y;
            // Track offset to get smooth motion onto the zipline
            zipLineOffsetY = state.pos.y - posY;
            // Start the mecanim zipline hold anim
            anims.SetBool(holdLineAnimId, true);
            specialAnimWeight.Start(specialAnimWeight.GetValue(), 1.0f, holdLineBlendTime);
            if(doLogging) {
                Debug.Log("Start Zip line. offset.y = " + zipLineOffsetY);
            }
        }
    }
    void EndZipLine() {
        zipLine = null;
        // End the mecanim zipline hold anim
        anims.SetBool(holdLineAnim, false);
        specialAnimWeight.Start(specialAnimWeight.GetValue(), 0, holdLineBlendTime);
    }

    void CheckOffCameraDeath(float deltaTime) {
        // The off-camera timer only builds up while the camera follows a curve. Being visible
        // again, or no curve, resets it.
        if(game.gameCamera.IsFollowingCurve() && !game.gameCamera.IsOnCamera(state.pos, 2.0f)) {
            offCameraTime += deltaTime;
        } else {
            offCameraTime = 0;
        }
        if(offCameraTime > offCamDeathTime) {
            dead = true;
            if(doLogging)
                Debug.Log("OffCameraDeath at " + offCameraTime);
        }
    }
    void MovePlayer(float deltaTime) {
        if(!anims.enabled) {
            anims.enabled = true;
        }
        if(state.onGround && doGroundAccel) {
            // On the ground, the target velocity is the gravity direction rotated 90 degrees at
            // full speed. The velocity approaches it at 50 units/s². This is enabled by a gravity
            // direction change.
            Vector2 targetVel = new Vector2(-state.gravityDir.y, state.gravityDir.x) * speed;
            state.vel = Vector2.MoveTowards(state.vel, targetVel, 50 * deltaTime);
        }
        // set speed by flapping or decel
        if(controls == ControlType.TAP_SWIM) {
            if(inWater) {
                if(lastFlapTime >= 0 && bcGame.gameTime - lastFlapTime < swim.flapTime) {
                    // For flapTime after a tap, gravity points upward with size flapAddY / flapTime.
                    // The defaults give -60, which adds 15 units/s of upward speed over 0.25 s.
                    state.gravity = -(swim.flapAddY / swim.flapTime);
                } else {
                    state.gravity = swim.gravity;
                }
            } else {
                state.gravity = swim.airGravity;
            }
            state.vel.y = Mathf.Clamp(state.vel.y, -swim.maxSpeedY, swim.maxSpeedY);
        }
        if(controls == ControlType.TAP_HOVER) {
            state.vel.y = Mathf.Clamp(state.vel.y, -hover.maxSpeedY, hover.maxSpeedY);
        }
        state.Tick(deltaTime);

        if(zipLine != null) {
            zipLineTime += deltaTime;
            // End zipline normally when over
            if(zipLine.IsOver(state.pos)) {
                EndZipLine();
            } else {
                // Current player y offset ends at 0
                float zipLineBlend = Mathf.Clamp01(zipLineTime / 0.2f);
                float posY = zipLine.GetPosY(state.pos + gridOffset, true) - gridOffset.y;
                state.pos.y = posY + Mathf.Lerp(zipLineOffsetY, 0, zipLineBlend);
                state.vel.y = 0;
            }
        }
        // For enterWaterDuration after entering water, a dive faster than enterWaterMinVel is
        // slowed by enterSpeedDecel. State gravity is removed from it, so the net rate is
        // enterSpeedDecel - gravity. The defaults give 80 - 25 = 55 units/s².
        if(inWater && bcGame.gameTime < (enterWaterTime + swim.enterWaterDuration) && state.vel.y < swim.enterWaterMinVel) {
            state.vel.y += (swim.enterSpeedDecel - state.gravity) * deltaTime;
            // Once velocity is soft enough, pause decel.
            if(state.vel.y > swim.enterWaterMinVel) {
                // Clamp at the minimum dive speed and end the deceleration window early, so it
                // does not push the player upward.
                state.vel.y = swim.enterWaterMinVel;
                enterWaterTime = -100;
            }
        }

        // These values from before the collision are needed afterward: the landing sound uses the
        // pre-collision vertical speed, and god mode restores x.
        bool wasOnGround = state.onGround;
        float vely = state.vel.y;
        float velx = state.vel.x;
        float oldx = state.pos.x;
        dead = grid.CheckCollision(ref state, this, true);
        if(state.pos.y < game.levelMgr.KillY || state.pos.y > game.levelMgr.KillTopY) {
            dead = true;
        }
        if(offCamDeathTime >= 0) {
            CheckOffCameraDeath(deltaTime);
        }
        if(game.options.godMode) {
            // God mode undoes any horizontal stop and any death, but keeps vertical collision
            // results.
            state.pos.x = oldx;
            state.vel.x = velx;
            dead = false;
        }
        if(!dead) {
            // Track smooth movement when landing on the ground from the air
            if(wasOnGround && state.onGround && state.pos.y > state.oldPos.y) {
                visualSmooth.y = state.oldPos.y - state.pos.y;
            }
            if(!wasOnGround && state.onGround) {
                OnLanded(Mathf.Abs(vely));
            }
            if(!state.onGround && wasOnGround) {
                OnLeaveGround();
            }
            // reach end point
            if(state.pos.x > grid.endPos.x) {
                game.OnRaceFinished((grid.endPos.x - state.oldPos.x) / (state.pos.x - state.oldPos.x) * deltaTime);
            }
        }
        if(recorder) {
            recorder.AddPathPoint(state.pos);
        }
    }
    // When landing on the spike
    void OnExplode() {
        game.soundSys.PlaySoundAtPos(sounds.deathSnd, state.pos + gridOffset);
        game.OnRaceFailed();
        game.particleMgr.SpawnFX(deathFX, state.pos + gridOffset, ref lastFXTime);
        model.Explode();
    }

    void OnLanded(float landSpeed) {
        if(!inWater) {
            model.SetFXActive(model.groundFX, ParticleParam.PLAY, true);
        }
        // Play a landing sound if landing from some distance or above
        if(landSpeed > 1.0f) {
            game.soundSys.PlaySoundAtPos(sounds.landSnd, state.pos);
        }
    }
    void OnLeaveGround() {
        model.SetFXActive(model.groundFX, ParticleParam.STOP, true);
    }
    void Jump(bool isAirJump) {
        jumpRetriggered = false;
        // Removes the velocity component along gravity and then adds jumpY against gravity. Every
        // jump therefore reaches the same height whatever the previous vertical motion, in any
        // gravity direction.
        state.vel -= Vector2.Dot(state.gravityDir, state.vel) * state.gravityDir;
        state.vel += jumpY * -state.gravityDir;
        state.onGround = false;
        AudioClip clip = isAirJump ? sounds.airJumpSnd : sounds.jumpSnd;
        game.soundSys.PlaySoundAtPos(clip, state.pos);
        OnLeaveGround();
        game.IncJumps(isAirJump);
        if(doLogging)
            Debug.Log("Player Jump");
    }

    // Switch from normal to upside down
    public void FlipGravity() {
        state.flipped = !state.flipped;
        state.SetGravityDir(state.flipped ? Vector2.up : Vector2.down);
        targetRotation = state.flipped ? 180 : 0;
    }
    // Trigger update to gravity controls through machine changers
    public void SetGravityDir(Vector2 gravityDir) {
        // Nudges the player off the current floor, against the old gravity, before switching
        // direction, so it does not stay stuck to that surface.
        state.pos -= state.gravityDir * 0.01f;
        state.SetGravityDir(gravityDir);
        state.onGround = false;
        targetRotation = 0;
        // Adds to the twist target. UpdateRotation resets targetTwist to 0 on every call.
        targetTwist += 90;
        doGroundAccel = true;
    }

    public string GetDebugInfo() {
        string retVal = string.Empty;
        retVal += "Vel : " + state.vel.ToString("#,0.00");
        if(state.onGround) {
            retVal += " onGround";
        }
        retVal += "\nX : " + state.pos.x.ToString("#,0.");
        return retVal;
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(state.pos + gridOffset, Vector3.one);
    }
}
