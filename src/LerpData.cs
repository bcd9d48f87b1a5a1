using UnityEngine;

// A timed blend from one value to another, read on demand against bcGame.gameTime (or unscaled
// real time when started with realTime, so a fade-out keeps running while the game is paused).
// A struct, so copies keep their own state.
public struct LerpData
{
	public float targetVal;
	public float startTime;
	public bool smoothStep;
	public bool active;

	private float startVal;
	private float duration;
	private bool realTime;

	public void Start(float from, float to, float duration, float delay = 0f, bool realTime = false)
	{
		startVal = from;
		targetVal = to;
		this.duration = duration;
		this.realTime = realTime;
		startTime = Now() + delay;
		active = true;
	}

	public float GetValue()
	{
		if (!active)
		{
			return targetVal;
		}

		float elapsed = Now() - startTime;
		if (elapsed >= duration)
		{
			active = false;
			return targetVal;
		}

		if (elapsed <= 0f)
		{
			return startVal;
		}

		float t = elapsed / duration;
		if (smoothStep)
		{
			t = t * t * (3f - 2f * t);
		}
		return startVal + (targetVal - startVal) * t;
	}

	public void SetValue(float value)
	{
		startVal = value;
		targetVal = value;
		active = false;
	}

	public bool IsIncreasing()
	{
		return targetVal > startVal;
	}

	private float Now()
	{
		return realTime ? Time.unscaledTime : bcGame.gameTime;
	}
}
