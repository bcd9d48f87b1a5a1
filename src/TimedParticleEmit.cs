using UnityEngine;

// Plays the particle systems on this object and its children for emitTime seconds, then stops
// their emission (live particles fade out on their own).
public class TimedParticleEmit : MonoBehaviour
{
	public float emitTime = 1f;

	private float timeLeft;

	public void Play()
	{
		timeLeft = emitTime;
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
		{
			particles.Play(false);
		}
	}

	public void Stop()
	{
		timeLeft = 0f;
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
		{
			particles.Stop(false);
		}
	}

	void Update()
	{
		if (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f)
			{
				Stop();
			}
		}
	}
}
