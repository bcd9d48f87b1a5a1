// Engine stand-in: the event system (EventSystem, UIBehaviour, pointer event data and handler interfaces).
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		public int pixelDragThreshold = 10;

		// The first enabled one on an active object of the loaded scenes.
		public static EventSystem current
		{
			get
			{
				foreach (EventSystem e in FindObjectsOfType<EventSystem>())
				{
					if (e.enabled)
					{
						return e;
					}
				}
				return null;
			}
		}

		// No touch or hovering pointer exists on this platform, so none is over anything.
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}
