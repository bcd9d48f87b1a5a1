/*
 * Drives one AudioSource for a music or ambient track, whose volume is the product of two fade
 * multipliers, a per-clip volume, an options volume and the global cap. Entered zones stack up in
 * zones, and entering or leaving one goes through ChangeClip. That either starts the clip with a
 * fade-in, cancels a pending fade-out if the clip is already playing, or fades out and records
 * nextMusic. InitSource must run before any method that touches source. UpdateFades passes this
 * channel to each fader's Tick and reapplies the volume.
 */
using UnityEngine;
using Garletec;
using System.Collections.Generic;

public class MusicChannel
{
	/// <summary>
	/// Duration used both for zone-switch fades and for the fade-in when UpdateMusicState starts a
	/// clip.
	/// </summary>
	private const float zoneSwitchFadeTime = 1.66f;
	private const bool loopMusic = false;

	public AudioSource source;
	public AudioClip nextMusic;
	public List<AudioClip> zones = new List<AudioClip>();

	public AudioClip currentMusic { get; private set; }

	private float clipVolume = 1f;
	private VolumeFader normalFade = new VolumeFader();
	private VolumeFader adFade = new VolumeFader();

	public bool doLogging = false;
	private float optionsVolume = 1f;
	private string name = string.Empty;

	public void InitSource(GameObject host, string inName)
	{
		source = host.AddComponent<AudioSource>();
		// StartMusic overrides this per call.
		source.loop = loopMusic;
		source.spatialBlend = 0.0f;
		source.ignoreListenerVolume = true;
		name = inName;
	}

	public void Reset()
	{
		zones.Clear();
		nextMusic = null;
	}

	public void SetOptionsVolume(float newVolume)
	{
		optionsVolume = newVolume;
		source.volume = GetMusicVolume();
	}

	private float GetMusicVolume()
	{
		// Example: fades 1 and 1, clip 1, options 1 gives 0.8; a music duck to 0.5 gives 0.4. The
		// clamp keeps the result within 0 to 1.
		return Mathf.Clamp01(normalFade.volume * adFade.volume * clipVolume * optionsVolume * SoundSys.kMaxVolume);
	}

	public void UpdateMusicState(bool playMusic, AudioClip inMusicClip, float inClipVolume, bool fadeOnStart)
	{
		// A null clip keeps the previous currentMusic and clipVolume, so the call can switch
		// playback on or off without changing tracks.
		if(inMusicClip != null)
		{
			currentMusic = inMusicClip;
			clipVolume = inClipVolume;
		}
		
		if(doLogging)
			Debug.Log("UpdateMusicState" + name + " clip : " + (inMusicClip != null ? inMusicClip.name : "null") + " vol : " + GetMusicVolume() + " " + clipVolume );

		if (playMusic && currentMusic != null)
		{
			source.volume = GetMusicVolume();

			// The clip is only restarted when it changed or the source stopped; otherwise only the
			// volume is refreshed.
			if (source.clip != currentMusic || !IsPlaying())
			{
				source.clip = currentMusic;
				source.Play();

				if (fadeOnStart)
				{
					// The fade is zeroed after Play, and the volume is recomputed below so the
					// source drops from the full volume set above to silence before fading in.
					normalFade.SetFadeVolume(0f);
					StartFade(MusicFade.FADE_IN, zoneSwitchFadeTime);
					source.volume = GetMusicVolume();
				}
			}
		}
		else
		{
			source.Pause();
		}
	}

	public void StartFade(MusicFade fadeType, float blendTime)
	{
		switch (fadeType)
		{
			case MusicFade.FADE_IN: normalFade.StartFade(1f, blendTime); break;
			case MusicFade.FADE_OUT: normalFade.StartFade(0f, blendTime); break;
			case MusicFade.DUCK_MUSIC: normalFade.StartFade(SoundSys.duckedMusicVolume, blendTime); break;
			// Ad ducking uses its own fader, so it multiplies with any normal fade instead of
			// replacing it.
			case MusicFade.DUCK_MUSIC_AD: adFade.StartFade(SoundSys.duckedMusicAdVolume, blendTime); break;
			case MusicFade.UNDUCK_MUSIC_AD: adFade.StartFade(1f, blendTime); break;
		}
	}

	private bool IsPlaying()
	{
		if (!source.isPlaying)
		{
			return false;
		}

		return true;
	}

	public void ClearAdFade()
	{
		adFade.ClearFade();
	}

	public void StartMusic(AudioClip musicClip, bool loop, float inClipVolume = 1f)
	{
		currentMusic = musicClip;
		clipVolume = inClipVolume;

		// Only the normal fade is cleared; an ad duck stays in effect.
		normalFade.ClearFade();
		source.Stop();
		source.clip = musicClip;
		source.volume = GetMusicVolume();
		source.loop = loop;
		source.Play();
	}

	public void UpdateFades()
	{
		adFade.Tick(this);
		normalFade.Tick(this);
		
		if(source != null)
			source.volume = GetMusicVolume();
	}

	public void SetFadeVolume(float newFadeVolume)
	{
		normalFade.SetFadeVolume(newFadeVolume);
		
		if(source != null)
			source.volume = GetMusicVolume();
	}

	private void ChangeClip(AudioClip clip)
	{
		// When nothing is playing, the clip starts at once with a fade-in at the current
		// clipVolume.
		if (!IsPlaying())
		{
			UpdateMusicState(true, clip, clipVolume, true);
		}
		else if (source.clip == clip)
		{
			// The same clip is still audible but fading out, as after leaving and re-entering its
			// zone, so the pending switch is dropped and it fades back in.
			if (normalFade.IsFadingOut())
			{
				nextMusic = null;
				StartFade(MusicFade.FADE_IN, zoneSwitchFadeTime);
			}
		}
		else if(nextMusic != clip)
		{
			nextMusic = clip;
			StartFade(MusicFade.FADE_OUT, zoneSwitchFadeTime);
		}
	}

	public void EnterZone(AudioClip clip)
	{
		// Duplicates are allowed; Remove in ExitZone drops only the first match, and the last
		// entry is the most recent zone.
		zones.Add(clip);
		ChangeClip(clip);
	}

	public void ExitZone(AudioClip clip)
	{
		zones.Remove(clip);
		
		// Example: entering A then B gives [A, B] with B playing; leaving B calls ChangeClip(A),
		// which fades B out and sets nextMusic to A.
		if(zones.Count > 0)
		{
			ChangeClip(zones[zones.Count - 1]);
		}
		else
		{
			StartFade(MusicFade.FADE_OUT, zoneSwitchFadeTime);
			nextMusic = null;
		}
	}

	public void ClearZones()
	{
		zones.Clear();
		nextMusic = null;
	}
}
