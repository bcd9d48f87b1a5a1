// Engine stand-in: EngineHost.Click, a pointer click delivered as the event system's input module does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// A tap on the object: enter (it and its parents), down, up, click, exit. Down, up and click go to
		// the nearest object upwards with an active handler; the click only if the pressed object is also
		// the nearest click handler. Nothing happens without an event system, on an inactive object, or
		// under a CanvasGroup that does not block raycasts.
		public static void Click(GameObject go)
		{
			if (EventSystem.current == null || !go.activeInHierarchy || !CanvasGroup.AllAllow(go.transform, g => g.blocksRaycasts))
			{
				return;
			}
			PointerEventData data = new PointerEventData(EventSystem.current);
			List<GameObject> hovered = go.Up().ToList();

			foreach (GameObject h in hovered)
			{
				Send<IPointerEnterHandler>(h, x => x.OnPointerEnter(data));
			}
			GameObject press = Handler<IPointerDownHandler>(go);
			Send<IPointerDownHandler>(press, x => x.OnPointerDown(data));
			if (press == null)
			{
				press = Handler<IPointerClickHandler>(go);
			}
			Send<IPointerUpHandler>(press, x => x.OnPointerUp(data));
			if (press != null && press == Handler<IPointerClickHandler>(go))
			{
				Send<IPointerClickHandler>(press, x => x.OnPointerClick(data));
			}
			foreach (GameObject h in hovered)
			{
				Send<IPointerExitHandler>(h, x => x.OnPointerExit(data));
			}
		}

		static GameObject Handler<T>(GameObject go)
		{
			return go.Up().FirstOrDefault(h => Handlers<T>(h).Any());
		}

		// Disabled behaviours get no events.
		static List<T> Handlers<T>(GameObject go)
		{
			return go.GetComponents<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled).ToList();
		}

		static void Send<T>(GameObject go, Action<T> call)
		{
			if (go != null)
			{
				foreach (T h in Handlers<T>(go))
				{
					call(h);
				}
			}
		}
	}
}
