/*
 * Wraps every ParticleSystem under this object with its authored start size and renderer, so
 * effects can be replayed at a scale, along with an optional child AudioSource whose authored
 * volume is scaled per play. PlayParticles reactivates the object, plays all systems and the
 * sound. If destroyTime is positive, it also sets deactivateTime so that Update stops and clears
 * the systems once game time passes it. On level reset the systems can be replayed from scratch,
 * the object deactivated, or both.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleExtras : bcGameObject
{

	public class ParticleSysData
	{
		public float initialSize = 0;
		public ParticleSystemRenderer particleRender = null;
		public ParticleSystem particles = null;
		public bool isPlaying = false;

		public void ResizeParticles(int i, float scale = 1f)
		{
			// A playing system is stopped around the size change and then restarted.
			if (isPlaying)
			{
				particles.Stop();
				UpdateScale(scale);
				particles.Play();
			}
			else
			{
				UpdateScale(scale);
			}

		}

		public void Play(float scale = 1f, bool clear = false)
		{
			// Stop(false) affects only this system and not its children, since each child system
			// has its own entry.
			particles.Stop(false);
			UpdateScale(scale);
			if (clear)
			{
				particles.Clear();
			}
			particles.Play(false);
			isPlaying = true;
		}

		public void UpdateScale(float scale)
		{
			// Scaling always starts from the authored size, so repeated calls don't compound:
			// initial 0.5 at scale 2 gives 1.
			particles.startSize = initialSize * scale;
		}
	}

	public bool resetOnLevelReset;
	public bool destroyOnLevelReset;
	public float destroyTime;
	float deactivateTime;
	AudioSource audio;
	float initialVolume = 1f;
	List<ParticleSysData> partSystems = new List<ParticleSysData>();

	void Awake()
	{
		audio = GetComponentInChildren<AudioSource>();
		ParticleSystem[] allSystems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < allSystems.Length; ++i)
		{
			ParticleSysData data = new ParticleSysData();
			// Captured in Awake, before any scaling is applied.
			data.initialSize = allSystems[i].startSize;
			data.particleRender = allSystems[i].gameObject.GetComponent<ParticleSystemRenderer>();
			data.particles = allSystems[i];
			data.isPlaying = false;
			partSystems.Add(data);
		}

		if(audio != null)
		{
			initialVolume = audio.volume;
		
			// Loads the clip data now, so the first Play doesn't wait on loading.
			if(audio.clip != null)
				audio.clip.LoadAudioData();
		}
	}

	public void PlayParticles(float scale = 1f, float audioScale = 1f)
	{
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		if (destroyTime > 0)
		{
			// Example: gameTime 10 with destroyTime 2 gives a deadline of 12.
			deactivateTime = bcGame.gameTime + destroyTime;
		}
		for (int i = 0; i < partSystems.Count; ++i)
		{
			partSystems[i].Play(scale, false);
		}
		if (audio != null)
		{
			audio.volume = initialVolume * audioScale;
			audio.Play();
		}
	}

	public void StopParticles()
	{
		for (int i = 0; i < partSystems.Count; ++i)
		{
			partSystems[i].particles.Stop(false);
		}
		if (audio != null)
		{
			audio.Stop();
		}
	}

	void Update()
	{
		// Zero means no timer is pending.
		if (deactivateTime > 0)
		{
			if (bcGame.gameTime > deactivateTime)
			{
				deactivateTime = 0;
				for (int i = 0; i < partSystems.Count; ++i)
				{
					partSystems[i].particles.Stop(false);
					partSystems[i].particles.Clear(false);
				}
			}
		}
	}

	public override void OnLevelReset()
	{
		if (resetOnLevelReset)
		{
			for (int i = 0; i < partSystems.Count; ++i)
			{
				partSystems[i].Play(1f, true);
			}
		}
		if (destroyOnLevelReset)
		{
			gameObject.SetActive(false);
		}
		// Cancels any pending timed stop left over from before the reset.
		deactivateTime = 0;
	}

	public void Show(bool show)
	{
		for (int i = 0; i < partSystems.Count; ++i)
		{
			if (partSystems[i].particleRender != null)
				partSystems[i].particleRender.enabled = show;
		}
	}

	void OnDrawGizmosSelected()
	{
		// Only a renderer on this root object is checked, not those on child systems.
		ParticleSystemRenderer render = GetComponent<ParticleSystemRenderer>();
		if (render != null)
		{
			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireCube(render.bounds.center, render.bounds.extents * 2);
		}
	}
}
