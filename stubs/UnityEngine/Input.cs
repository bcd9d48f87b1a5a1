// Engine stand-in: Input (keys and buttons set by the host through EngineHost; no touches on a desktop).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Keys (KeyCode) and buttons (names) held: as set by the host, this frame, and last frame.
	public static class Input
	{
		internal static readonly HashSet<object> held = new HashSet<object>();
		static HashSet<object> now = new HashSet<object>(), last = new HashSet<object>();

		internal static void NextFrame()
		{
			last = now;
			now = new HashSet<object>(held);
		}

		public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !last.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && last.Contains(key); }
		public static bool GetButton(string buttonName) { return now.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return now.Contains(buttonName) && !last.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !now.Contains(buttonName) && last.Contains(buttonName); }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
	}
}
