using UnityEngine;

namespace Garletec
{
	// One volume multiplier of a MusicChannel, faded over unscaled time (fades go on while the
	// game is paused). A fade towards silence is a fade-out; when one ends, the clip queued in
	// channel.nextMusic starts with a fade-in.
	public class VolumeFader
	{
		public float volume = 1f;

		private float startVolume = 1f;
		private float targetVolume = 1f;
		private float duration;
		private float elapsed;
		private bool fading;

		public void StartFade(float target, float seconds)
		{
			startVolume = volume;
			targetVolume = target;
			duration = seconds;
			elapsed = 0f;
			fading = true;
		}

		public void SetFadeVolume(float newVolume)
		{
			volume = newVolume;
			targetVolume = newVolume;
			fading = false;
		}

		public void ClearFade()
		{
			SetFadeVolume(1f);
		}

		// Also true once faded out, so re-entering the silenced clip's zone fades it back in.
		public bool IsFadingOut()
		{
			return targetVolume <= 0f;
		}

		public void Tick(MusicChannel channel)
		{
			if (!fading)
			{
				return;
			}

			elapsed += Time.unscaledDeltaTime;
			fading = elapsed < duration;
			volume = fading ? Mathf.Lerp(startVolume, targetVolume, elapsed / duration) : targetVolume;

			if (!fading && IsFadingOut() && channel.nextMusic != null)
			{
				// Zone clips carry no volume of their own, so the next one plays at clip volume 1.
				AudioClip next = channel.nextMusic;
				channel.nextMusic = null;
				channel.UpdateMusicState(true, next, 1f, true);
			}
		}
	}
}
