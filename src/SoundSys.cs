/*
 * Owns two MusicChannels hosted on this object, one for music and one for ambient sound, plus an
 * 8-entry round-robin pool of one-shot AudioSources. Initialize creates the pool and, once only,
 * the channel sources, then applies the option volumes. Update advances the fades of both
 * channels. Music position is tracked against the DSP clock from startMusicTime.
 */
using UnityEngine;

public class SoundSys : bcGameObject
{
	/// <summary>
	/// Cap and duck levels read by MusicChannel when computing and fading volume.
	/// </summary>
	public const float kMaxVolume = 0.8f;
	public const float duckedMusicVolume = 0.5f;
	public const float duckedMusicAdVolume = 0f;

	private int soundClipNeedle = 0;
	private MusicChannel music = new MusicChannel();
	private MusicChannel ambient = new MusicChannel();
	private float musicVolume = 1f;
	private float soundVolume = 1f;
	/// <summary>
	/// Stays at -1 until StartMusic or SetMusicTime sets it.
	/// </summary>
	private double startMusicTime = -1d;
	/// <summary>
	/// Every pooled sound is placed at this Z.
	/// </summary>
	private float cameraZ = -10f;
	private GameObject[] soundClipObjs = new GameObject[8];

	public AudioClip currentMusic
	{
		get { return music.currentMusic; }
	}

	void Awake()
	{
		OnInit();
	}

	public void Initialize(bcGame gameRef)
	{
		game = gameRef;
		CreateSoundPool();

		if (music.source == null)
		{
			CreateMusicSources();
		}

		if (game)
		{
			SetMusicVolume(game.options.musicVolume);
			SetSoundVolume(game.options.soundVolume);
		}
	}

	public override void OnLevelReset()
	{
		music.Reset();
		ambient.Reset();
	}

	public void SetMusicVolume(float volume)
	{
		musicVolume = volume;
		music.SetOptionsVolume(musicVolume);
	}

	public void SetSoundVolume(float volume)
	{
		soundVolume = volume;
		// The global listener volume doesn't reach the channels, which ignore listener volume;
		// ambient gets the sound volume through its options volume instead.
		AudioListener.volume = soundVolume;
		ambient.SetOptionsVolume(soundVolume);
	}

	public void EnterAmbientZone(AudioClip ambientClip)
	{
		ambient.EnterZone(ambientClip);
	}

	public void ExitAmbientZone(AudioClip ambientClip)
	{
		ambient.ExitZone(ambientClip);
	}

	public void StartMusic(AudioClip musicClip, bool loop = false, float clipVolume = 1f)
	{
		startMusicTime = AudioSettings.dspTime;
		music.StartMusic(musicClip, loop, clipVolume);
	}

	public void PauseMusic()
	{
		music.source.Pause();
	}

	public void UnpauseMusic()
	{
		music.source.UnPause();
	}

	public void EnterMusicZone(AudioClip musicClip)
	{
		if (musicClip != null)
		{
			music.EnterZone(musicClip);
		}
	}

	public void ExitMusicZone(AudioClip musicClip)
	{
		music.ExitZone(musicClip);
	}

	public void ClearMusicZones()
	{
		music.ClearZones();
		ambient.ClearZones();
	}

	public void ClearAdFade()
	{
		music.ClearAdFade();
		ambient.ClearAdFade();
	}

	public void SetMusicFadeVolume(float newFadeVolume)
	{
		music.SetFadeVolume(newFadeVolume);
	}

	public void SetMusicTime(float newTime)
	{
		// Example: dspTime 100 with newTime 12 sets the start to 88, so GetMusicTime returns 12. A
		// negative time clamps the source to 0 but still shifts the start.
		startMusicTime = AudioSettings.dspTime - newTime;
		music.source.time = Mathf.Max(0f, newTime);
	}

	public float GetMusicTime()
	{
		return (float)(AudioSettings.dspTime - startMusicTime);
	}

	public void StartMusicFade(MusicFade fadeType, float blendTime)
	{
		music.StartFade(fadeType, blendTime);
	}

	void Update()
	{
		ambient.UpdateFades();
		music.UpdateFades();
	}

	public void CreateSoundPool()
	{
		GameObject poolRoot = new GameObject("AudioPool");
		for (int i = 0; i < soundClipObjs.Length; ++i)
		{
			soundClipObjs[i] = new GameObject("AudioPool" + i);
			soundClipObjs[i].transform.SetParent(poolRoot.transform);
			AudioSource source = soundClipObjs[i].AddComponent<AudioSource>();
			source.playOnAwake = false;
		}
	}

	public void CreateMusicSources()
	{
		music.InitSource(gameObject, "music");
		ambient.InitSource(gameObject, "ambient");
	}

	public void PlaySoundAtPos(AudioClip sndToPlay, Vector3 pos, float volume = 1f, bool ui = false)
	{
		if (sndToPlay != null)
		{
			pos.z = cameraZ;
			GameObject soundObj = soundClipObjs[soundClipNeedle];
			// The needle advances even for a null slot; the ninth sound reuses the first source
			// and cuts it off.
			soundClipNeedle = (soundClipNeedle + 1) % soundClipObjs.Length;

			if (soundObj != null)
			{
				soundObj.transform.position = pos;
				AudioSource source = soundObj.GetComponent<AudioSource>();
				source.clip = sndToPlay;
				source.volume = volume;

				if (ui)
				{
					// UI sounds play in 2D, with no distance falloff.
					source.spatialBlend = 0f;
				}
				else
				{
					// World sounds are full 3D, falling off linearly between 3 and 14 units.
					source.minDistance = 3f;
					source.maxDistance = 14f;
					source.rolloffMode = AudioRolloffMode.Linear;
					source.spatialBlend = 1f;
				}

				source.Play();
			}
		}
	}
}
