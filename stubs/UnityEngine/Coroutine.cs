// Engine stand-in: coroutine yields (WaitForSeconds on scaled time, Coroutine, AsyncOperation).
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		// What it waits on (null: the next frame), the frame it yielded in, the end of a WaitForSeconds,
		// and the coroutine waiting on this one.
		internal object wait;
		internal int frame;
		internal float until;
		internal Coroutine waiter;
		internal bool done;
	}

	// A scene load: progress climbs to 0.9 over about a second and holds there until
	// allowSceneActivation; the scene then loads at the start of the next frame.
	public class AsyncOperation : YieldInstruction
	{
		internal string scene;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
