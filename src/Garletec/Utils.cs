using UnityEngine;
using System;
using System.Collections;

namespace Garletec
{
	public static class Utils
	{
		// Tweens run as coroutines on host (stopped with it), on unscaled time so they also run
		// while the game is paused. The eased value is not clamped, so overshooting eases
		// overshoot the target. A null ease is linear.
		public static void TweenValue(MonoBehaviour host, float from, float to, EasingFunction ease, float seconds, Action<float> onValue, Action done = null)
		{
			host.StartCoroutine(Tween(ease, seconds, (t) => { onValue(from + (to - from) * t); }, done));
		}

		public static void TweenValue(MonoBehaviour host, Vector3 from, Vector3 to, EasingFunction ease, float seconds, Action<Vector3> onValue, Action done = null)
		{
			host.StartCoroutine(Tween(ease, seconds, (t) => { onValue(Vector3.LerpUnclamped(from, to, t)); }, done));
		}

		static IEnumerator Tween(EasingFunction ease, float seconds, Action<float> apply, Action done)
		{
			for (float elapsed = 0f; elapsed < seconds; elapsed += Time.unscaledDeltaTime)
			{
				float t = elapsed / seconds;
				apply(ease != null ? ease(t) : t);
				yield return null;
			}
			apply(ease != null ? ease(1f) : 1f);
			done.SafeCall();
		}

		// Rounds down to a multiple of step, e.g. 3.7 with step 0.5 gives 3.5.
		public static float FloorToNearest(float value, float step)
		{
			return Mathf.Floor(value / step) * step;
		}

		public static float CeilToNearest(float value, float step)
		{
			return Mathf.Ceil(value / step) * step;
		}
	}
}
