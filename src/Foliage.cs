using UnityEngine;

/// <summary>
/// Script to animate foliage in the background.
/// </summary>
public class Foliage : MovingObject 
{
	[System.Serializable]
	public class ActivateMotion
	{
		public bool active = false;
		public float startScale;
		public float endScale;
		public float delay;
		public float time = 1.0f;
	}

	public bool		isActive = true;

	public float	seed;
	
	[Range(-1,9)]
	public int		beatLine = -1;
	public float	beatTime = 0.25f;
	
	public float	delay = 0;
	private float	initialSeed; // set from the serialized seed

	private float	runTime = 0;
	private float	activeTime = 0;

	public float  	rotateDegs;
	public float	rotateSpeed = 2;
	private float 	initialRot;

	public Vector2	scale = Vector2.zero;	// applied to Gameobject's initial scale
	public float	scaleSpeed = 2;
	private Vector3	initialScale;
    
    public Vector2  posJitter = Vector2.zero;
    public float    posJitterSpeed = 0;
    private Vector3 initialPos;
	
	public float	secondaryScale = 0f;
	public float	secondarySpeed = 2.4f;

    private bool    initialActive; // which state to return to when reset

    public bool     colorPulse;
    public bool     pulseFromInitial;
    private Color   initialColor;
    public Color[]  colors = new Color[0];
    public int		startColor = 0;
    public float    changeRate = 0;

	public ActivateMotion activateMotion;

	TimeTrigger		trigger;

	void Awake()
	{
        OnInit();
		game.moverObjs.dirty = true;

		initialPos = transform.localPosition;

		initialRot = transform.localEulerAngles.z;
		initialScale = transform.localScale;
        initialActive = isActive;
		initialSeed = this.seed;

		trigger = GetComponent<TimeTrigger>();
        if (spriteRender != null)
        {
            initialColor = spriteRender.color;
        }
    }

	/// <summary>
	/// Set the visual to the initial state.
	/// </summary>
	public override void OnLevelReset()
	{
        // A positive delay makes runTime start below zero, so the active motion in UpdateLogic
        // waits that many seconds before it begins.
        this.runTime = -delay;
        // activeTime is counted only while active, so the activate motion starts its own delay
        // from the moment of triggering.
        activeTime = -activateMotion.delay;
        isActive = initialActive;
        // Zero time and zero active time put the visual into its start pose even while it is off
        // screen and not being updated.
        UpdateTransform (0, 0);
	}

	/// <summary>
	/// Returns false if not visible, state is skipped
	/// </summary>
	public override bool UpdateLogic(float deltaTime)
	{
		runTime += deltaTime;

		if (bounded)
		{
			// Inside a FoliageBounds the shared on-screen flag replaces the per-renderer
			// visibility check.
			if (!boundsOnScreen)
			{
				return false;
			}
		}
		else if (spriteRender != null && !spriteRender.isVisible)
		{
			// skip updates if the foliage is off screen
			return false;
		}

		if (trigger != null && !isActive)
		{
			// if this is shrinking
			// then set the time as if the player is running past objects

			var parallax = GetComponentInParent<ParallaxLayer>();
			// With no ParallaxLayer above it, the object scrolls at world rate (scale 1).
			float parallaxScale = parallax  ? parallax.scrollScale.x : 1f;

			float playerDistance = transform.position.x - bcGame.player.GetCenterPos(false).x - trigger.triggerDistance;
			// Converts the player's remaining distance to the trigger into seconds at player
			// speed, so the pose matches where the run would be. Example: distance 10, scale 0.5,
			// speed 10 adds 2 seconds.
			float fakeTime = this.runTime + (playerDistance / parallaxScale) / game.timingHelper.playerSpeed;
			UpdateTransform (fakeTime, 0);
		}

		if (isActive && runTime >= 0)
		{
			activeTime += deltaTime;
			UpdateTransform (runTime, activeTime);
		}

		return true;
	}

	/// <summary>
	/// Does the rotation and scale.
	/// </summary>
	private void UpdateTransform(float time, float timeActive)
	{
		// One unit of time is a quarter turn, so a speed of 1 gives a full cycle every 4 seconds.
		float a = time * Mathf.PI / 2.0f;

		if (rotateDegs != 0)
		{
			float angle = initialRot + (Mathf.Cos(a * rotateSpeed + initialSeed) * rotateDegs) / Mathf.PI;
			if (secondaryScale > 0)
			{
				// allow the rotation to go forwards more than it goes backwards
				// makes the pendulum motions look more fluid
				// note: the secondaryScale should be a small number like 0.1
				angle += Mathf.Cos(a * rotateSpeed * secondarySpeed + initialSeed) * rotateDegs * secondaryScale / Mathf.PI;
			}
			
			transform.localEulerAngles = new Vector3(0, 0, angle);
		}

		float activateScale = 1.0f;
		if (activateMotion.active && activateMotion.time > 0)
		{
			// timeActive is negative during the activate delay, and the clamp holds the scale at
			// startScale until it runs out.
			var activePercent = Mathf.Clamp01(timeActive / activateMotion.time);
			activateScale = Mathf.SmoothStep(activateMotion.startScale, activateMotion.endScale, activePercent);
		}

		if (scale.x != 0 || scale.y != 0 || activateMotion.active)
		{
			float beatTimeFraction = 0;
			if (beatLine >= 0)
			{
				beatTimeFraction = game.timingHelper.GetTiming(beatLine, beatTime);
			}
			else
			{
				// Without a beat line the scale follows a cosine in the range -1 to 1, so scale.x
				// = 0.1 swings width between 0.9 and 1.1 of the initial size.
				beatTimeFraction = Mathf.Cos(a * scaleSpeed + initialSeed);
			}

			Vector3 altScale = new Vector3(
				activateScale * initialScale.x * (1.0f + beatTimeFraction * scale.x),
				activateScale * initialScale.y * (1.0f + beatTimeFraction * scale.y),
				initialScale.z
				);
				
			transform.localScale = altScale;
		}

        if (posJitter != Vector2.zero)
        {
            float jitterX = Mathf.Sin(a * posJitterSpeed + initialSeed) * posJitter.x;
            float jitterY = Mathf.Cos(a * posJitterSpeed + initialSeed) * posJitter.y;

			transform.localPosition = initialPos + new Vector3(jitterX, jitterY, 0);
        }

        if (colorPulse && colors.Length > 0)
        {
            int colorIndex = 0;
            float lerpT = 0;
            if (beatLine >= 0)
            {
                // color according to the beat
                float beatNum = game.timingHelper.GetBeatNum(this.beatLine, game.GetCourseTime());
                colorIndex = (int)beatNum;
                // Blends to the next colour only in the last tenth of each beat. Example: a
                // fraction of 0.95 gives lerpT 5, which clamps to 1, so the change is a short
                // snap.
                lerpT = Mathf.Clamp01((beatNum - (int)beatNum - 0.9f) * 100);
            }
            else
            {
                // color according to the run time
                colorIndex = (int)(Mathf.Max(0, runTime) * this.changeRate);
                // The blend follows the same changeRate steps, from one colour to the next.
                lerpT = Mathf.Max(0, runTime) * this.changeRate - colorIndex;
            }
            colorIndex += startColor;
            // The modulo wraps the index back through the palette, and startColor offsets the
            // starting colour.
            int colorIndexA = colorIndex % colors.Length;
            int colorIndexB = (colorIndex + 1) % colors.Length;
            Color col;
            if (pulseFromInitial)
            {
                col = Color.Lerp(this.colors[colorIndexA], this.colors[colorIndexB], lerpT);

                // This reads the timing for beatLine even when it is -1.
                lerpT = game.timingHelper.GetTiming(beatLine, beatTime);
                col = Color.Lerp(initialColor, col, lerpT);
            }
            else
            {
                col = Color.Lerp(this.colors[colorIndexA], this.colors[colorIndexB], lerpT);
            }
            if (spriteRender != null)
                spriteRender.color = col;
        }
    }

	public override void OnTriggered(string triggerMsg)
	{
		isActive = true;
	}
}
