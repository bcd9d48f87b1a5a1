// Engine stand-in: AudioSource, AudioClip, AudioSettings and AudioListener (audio as state; no sound).
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return (float)samples / frequency; } }

		AudioClip() { }

		// A blank placeholder clip of the given length.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// No checks here; Unity throws for a zero or negative length, channel count or
			// frequency.
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}

		public bool LoadAudioData() { return true; }
	}

	public static class AudioSettings
	{
		// Audio runs on real time: it advances with each frame whatever the time scale.
		public static double dspTime { get { return Time.unscaledTime; } }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public float time { get; set; }

		public bool isPlaying { get { return playing && !paused; } }

		public void Play()
		{
			playing = clip != null;
			paused = false;
			time = 0f;
		}

		public void Stop()
		{
			playing = paused = false;
			time = 0f;
		}

		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }

		internal override void OnEngineFrame()
		{
			if (!isPlaying)
			{
				return;
			}
			time += Time.unscaledDeltaTime;
			if (time >= clip.length)
			{
				if (loop && clip.length > 0)
				{
					time %= clip.length;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
