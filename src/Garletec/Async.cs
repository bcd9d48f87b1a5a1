/*
 * Callback-style async helpers built on Unity coroutines. Extension methods start coroutines on a
 * given MonoBehaviour host, while the overloads without a host route through AsyncHandler, which
 * lazily creates one shared GameObject while playing. The sequencing helpers (Repeat, RepeatWhile,
 * Sequence) chain steps by giving each step a continuation that advances captured state, so a step
 * may finish at once or many frames later. SafeCall lets every optional callback be passed as
 * null.
 */
using UnityEngine;
using Action = System.Action;
using Func = System.Func<bool>;
using IEnumerator = System.Collections.IEnumerator;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Garletec
{

	/// <summary>
	/// Wraps an action so only the first call runs it; later calls, through Call or through the
	/// converted Action, return at once.
	/// </summary>
	public class OneTimeAction
	{
		bool wasCalled;
		Action actualAction;

		public OneTimeAction(Action action)
		{
			wasCalled = false;
			actualAction = () =>
			{
				if (wasCalled)
				{
					return;
				}
				wasCalled = true;
				action.SafeCall();
			};
		}

		public void Call()
		{
			actualAction();
		}

		/// <summary>
		/// Conversion hands out the guarded delegate, so every copy passed around as an Action
		/// shares the same wasCalled flag.
		/// </summary>
		public static implicit operator Action(OneTimeAction a)
		{
			if (a == null)
				return null;
			return a.actualAction;
		}
	}

	class AsyncHandler : MonoBehaviour
	{
		static AsyncHandler _instance = null;
		/// <summary>
		/// Returns null when not playing; otherwise creates the host object on first access and
		/// reuses it afterwards.
		/// </summary>
		public static AsyncHandler instance
		{
			get
			{
				if (!Application.isPlaying)
					return null;
				if (_instance == null)
				{
					_instance = new GameObject("AsyncHandler", typeof(AsyncHandler)).GetComponent<AsyncHandler>();
				}
				return _instance;
			}
		}
	}

	public static class Async
	{
		/// <summary>
		/// The coroutine ends on the first frame check after the action invokes its done callback;
		/// if done is called synchronously, the loop never yields.
		/// </summary>
		static IEnumerator _ActionAsCoroutine(Action<Action> actionWithDoneAction)
		{
			bool isDone = false;
			actionWithDoneAction(() =>
			{
				isDone = true;
			});
			while (!isDone)
				yield return null;
		}

		public static Coroutine ActionAsCoroutine(this MonoBehaviour host, Action<Action> actionWithDoneAction)
		{
			return host.StartCoroutine(_ActionAsCoroutine(actionWithDoneAction));
		}

		public static void CoroutineWithDoneAction(this MonoBehaviour host, IEnumerator coroutine, Action doneAction)
		{
			// Both conditions always return true, so the wrapped coroutine is never paused or cut
			// short and doneAction fires only when it runs out.
			host.StartConditionalCoroutine(coroutine, () => { return true; }, () => { return true; }, null, () =>
			{
				doneAction.SafeCall();
			});
		}

		static IEnumerator _Wait(float seconds, Action doneAction, bool useRealTimeInGame)
		{
			// Real-time polling ignores Time.timeScale, whereas WaitForSeconds runs on scaled game
			// time.
			if (useRealTimeInGame)
			{
				float t = Time.realtimeSinceStartup;
				while ((Time.realtimeSinceStartup - t) < seconds)
				{
					yield return null;
				}
			}
			else
			{
				yield return new WaitForSeconds(seconds);
			}
			doneAction.SafeCall();
		}

		static IEnumerator _WaitOneFrame(Action doneAction)
		{
			// StartCoroutine runs up to the first yield at once, so the two yields put doneAction
			// two frames after the call.
			yield return null;
			yield return null;
			doneAction.SafeCall();
		}

		public static void Wait(this MonoBehaviour host, float seconds, Action doneAction, bool useRealTimeInGame = false)
		{
			// Outside play mode, time is measured with realtimeSinceStartup and polled each step
			// through WaitForCondition.
			if (!Application.isPlaying)
			{
				float t = Time.realtimeSinceStartup;
				WaitForCondition(host, () => { return (Time.realtimeSinceStartup - t) >= seconds; }, doneAction);
			}
			else
			{
				host.StartCoroutine(_Wait(seconds, doneAction, useRealTimeInGame));
			}
		}

		public static void Wait(float seconds, Action doneAction)
		{
			AsyncHandler.instance.Wait(seconds, doneAction);
		}

		public static void WaitOneFrame(this MonoBehaviour host, Action doneAction)
		{
			if (!Application.isPlaying)
			{
				WaitForCondition(host, () => { return true; }, doneAction);
			}
			else
			{
				host.StartCoroutine(_WaitOneFrame(doneAction));
			}
		}

		public static void WaitOneFrame(Action doneAction)
		{
			AsyncHandler.instance.WaitOneFrame(doneAction);
		}

		static IEnumerator _WaitForConditionCoroutine(Func condition, Action doneAction)
		{
			while (!condition())
				yield return null;
			doneAction.SafeCall();
		}

		public static void WaitForCondition(this MonoBehaviour host, Func condition, Action doneAction)
		{
			host.StartCoroutine(_WaitForConditionCoroutine(condition, doneAction));
		}

		public static void WaitForCondition(Func condition, Action doneAction)
		{
			AsyncHandler.instance.WaitForCondition(condition, doneAction);
		}

		public static void SafeCall(this OneTimeAction action)
		{
			if (action == null)
			{
				return;
			}
			action.Call();
		}

		public static void SafeCall(this Action action)
		{
			if(action == null)
			{
				return;
			}
			action();
		}

		/// <summary>
		/// Delegates are immutable, so the caller must assign the returned delegate. An entry
		/// already present in the invocation list, compared by delegate equality, is not added a
		/// second time.
		/// </summary>
		public static Action AddUnique(this Action ev, Action delegateToAdd)
		{
			if (ev == null)
			{
				return new Action(delegateToAdd);
			}
			foreach (Delegate d in ev.GetInvocationList())
			{
				if (d == delegateToAdd)
				{
					return ev;
				}
			}
			ev += delegateToAdd;
			return ev;
		}

		/// <summary>
		/// actionToRepeat gets the index from 0 to count-1, a continue callback and a stop callback;
		/// count of 0 or less calls doneAction at once.
		/// </summary>
		public static void Repeat(int count, Action<int, Action, Action> actionToRepeat, Action doneAction = null)
		{
			// i counts calls to next. With count 2: the first call sets i to 1 and runs index 0,
			// its continue sets i to 2 and runs index 1, and the next continue sets i to 3, which
			// exceeds 2, so doneAction runs. The stop callback calls doneAction without advancing
			// i.
			int i = 0;
			Action next = null;
			next = () =>
			{
				i++;
				if (i > count)
				{
					doneAction.SafeCall();
					return;
				}
				actionToRepeat(i - 1, next, () =>
				{
					doneAction.SafeCall();
				});
			};
			next();
		}

		/// <summary>
		/// Never ends on its own; each step must call the continuation to run again, and a step
		/// that does not call it ends the loop.
		/// </summary>
		public static void RepeatForever(Action<Action> actionToRepeat)
		{
			Action next = null;
			next = () =>
			{
				actionToRepeat(next);
			};
			next();
		}

		/// <summary>
		/// The condition is checked before every step, and then runs once when it fails. A null
		/// actionToRepeat ends the loop without calling then.
		/// </summary>
		public static void RepeatWhile(Func condition, Action<Action> actionToRepeat, Action then = null)
		{
			Action next = null;
			next = () =>
			{
				if (condition())
				{
					if (actionToRepeat != null)
						actionToRepeat(next);
				}
				else
				{
					if (then != null)
						then();
				}
			};
			next();
		}

		public static void Sequence(params Action<Action>[] actions)
		{
			ConditionalSequence(null, null, actions);
		}

		/// <summary>
		/// exitAction runs once all steps have finished, or when condition is false before a step.
		/// i is incremented before the step is invoked, so a step that calls next synchronously
		/// already advances to the following step.
		/// </summary>
		public static void ConditionalSequence(Func condition, Action exitAction, params Action<Action>[] actionSequence)
		{
			int i = 0;
			Action next = null;
			next = () =>
			{
				if ((i == actionSequence.Length) || (condition != null && !condition()))
				{
					exitAction.SafeCall();
					return;
				}
				i++;
				actionSequence[i - 1](next);
			};
			next();
		}

		/// <summary>
		/// keepAliveCondition is checked first on each pass: when false, doneAction runs and the
		/// wrapper ends even mid-coroutine. When keepRunningCondition is false, the wrapper yields
		/// null without advancing the inner enumerator, which pauses it. Otherwise the inner
		/// coroutine takes one step and its yielded value is passed on, so waits such as
		/// WaitForSeconds still take effect.
		/// </summary>
		static IEnumerator _ConditionalCoroutine(IEnumerator coroutine, Func keepRunningCondition, Func keepAliveCondition, Action doneAction)
		{
			while (true)
			{
				if (keepAliveCondition != null && !keepAliveCondition())
				{
					doneAction.SafeCall();
					yield break;
				}
				if (keepRunningCondition != null && !keepRunningCondition())
				{
					yield return null;
				}
				else
				{
					if (coroutine.MoveNext())
						yield return coroutine.Current;
					else
					{
						doneAction.SafeCall();
						yield break;
					}
				}
			}
		}

		public static Coroutine StartConditionalCoroutine(this MonoBehaviour host, IEnumerator coroutine, Func keepAliveCondition)
		{
			return host.StartConditionalCoroutine(coroutine, null, keepAliveCondition, null, null);
		}

		public static Coroutine StartConditionalCoroutine(this MonoBehaviour host, IEnumerator coroutine, Func keepRunningCondition, Func keepAliveCondition, Action pauseAction, Action doneAction)
		{
			return host.StartCoroutine(_ConditionalCoroutine(coroutine, keepRunningCondition, keepAliveCondition, doneAction));
		}
	}
}
