// Engine stand-in: Component, Behaviour and MonoBehaviour (lifecycle state, coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		// Engine bookkeeping, never copied by Instantiate: Awake and Start done, OnEnable in force.
		internal bool awoken, started, on;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		// Called once per frame after LateUpdate while the component is on an active object in a
		// loaded scene (and enabled, for a Behaviour).
		internal virtual void OnEngineFrame() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					EngineHost.Sync(this);
				}
			}
		}

		public bool isActiveAndEnabled { get { return on; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine); }

		public void StopAllCoroutines() { EngineHost.StopRoutines(this); }

		// Runs on scaled time, whether or not the behaviour is enabled, until the object is destroyed.
		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, time = Time.time + time });
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
