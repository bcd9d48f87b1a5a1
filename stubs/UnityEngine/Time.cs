// Engine stand-in: Time (a fixed 1/60 s frame, deterministic), Debug, Application, QualitySettings, Random.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal const float frame = 1f / 60f;
		static double scaled, unscaled, levelStart;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float time { get { return (float)scaled; } }
		public static float unscaledTime { get { return (float)unscaled; } }
		/// <summary>
		/// Grows only by the fixed 1/60 s of each NextFrame, not by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(scaled - levelStart); } }

		internal static void NextFrame()
		{
			frameCount++;
			unscaledDeltaTime = frame;
			deltaTime = frame * timeScale;
			unscaled += frame;
			scaled += deltaTime;
		}

		internal static void LevelLoaded() { levelStart = scaled; }
	}

	// One line on standard output per message.
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	// A desktop player.
	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { EngineHost.quitRequested = true; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	// A fixed seed, so every run draws the same numbers.
	public static class Random
	{
		static readonly System.Random rng = new System.Random(1);

		/// <summary>
		/// With max at or below min this returns min, where Unity still draws a number between the
		/// two bounds.
		/// </summary>
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}
