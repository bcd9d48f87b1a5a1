// Engine stand-in: UnityEvent and UnityAction (listeners added from code; no serialized calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Listeners added at run time, which the engine does not copy to an instantiated clone.
		[NonSerialized] List<Delegate> calls;

		protected List<Delegate> Calls { get { return calls ?? (calls = new List<Delegate>()); } }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Calls.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in Calls.ToArray())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Calls.ToArray())
			{
				call(arg0);
			}
		}
	}
}
