// Engine stand-in: Camera, Screen, ScreenCapture and ParticleSystem (camera maths and particle state as data; nothing is drawn).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float aspectOverride;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public bool useOcclusionCulling { get; set; } = true;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

		public float aspect
		{
			get { return aspectOverride > 0 ? aspectOverride : (float)Screen.width / Screen.height; }
			set { aspectOverride = value; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(p.x / (2f * halfHeight * aspect) + 0.5f, p.y / (2f * halfHeight) + 0.5f, p.z);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720; Unity reports the real window size.
		/// </summary>
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
	}

	public static class ScreenCapture
	{
		// Headless: nothing is drawn, so there is no picture to save.
		public static void CaptureScreenshot(string filename) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool loop { get; set; } = true;
		public float startSize { get; set; } = 1f;

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.isPlaying = true;
			}
		}

		// Stopping ends emission; with no simulated particles nothing is left playing.
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.isPlaying = false;
			}
		}

		public void Clear(bool withChildren = true)
		{
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}
	}
}
