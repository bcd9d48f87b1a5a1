// Engine stand-in: Canvas, CanvasGroup and Font (settings only; nothing is drawn).
using System;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100;
		public float scaleFactor = 1;

		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;

		// Whether every enabled group on t and its parents has the flag on.
		public static bool AllAllow(Transform t, Func<CanvasGroup, bool> flag)
		{
			for (; t != null; t = t.parent)
			{
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (g.enabled && !flag(g))
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	public class Font : Object { }
}
