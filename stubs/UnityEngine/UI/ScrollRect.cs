// Engine stand-in: ScrollRect (the content's position as a normalized scroll; no dragging or inertia).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;

		// 0 puts the content's left edge at the view's left edge, 1 its right edge at the view's right edge;
		// the view is this object's rect.
		public float horizontalNormalizedPosition
		{
			get
			{
				Rect view = ViewRect.rect;
				float hidden;
				float offset = view.xMin - ContentMin(view, out hidden);
				if (hidden <= 0)
				{
					return offset > 0 ? 1 : 0;
				}
				return offset / hidden;
			}
			set
			{
				Rect view = ViewRect.rect;
				float hidden;
				float min = ContentMin(view, out hidden);
				Vector2 p = content.anchoredPosition;
				p.x += view.xMin - value * hidden - min;
				content.anchoredPosition = p;
			}
		}

		RectTransform ViewRect { get { return (RectTransform)transform; } }

		// The content's left edge in the view's space (rotations ignored), and how much of its width the
		// view hides.
		float ContentMin(Rect view, out float hidden)
		{
			Rect r = content.rect;
			float x = r.xMin;
			float scale = 1;
			for (Transform t = content; t != transform; t = t.parent)
			{
				x = x * t.localScale.x + t.localPosition.x;
				scale *= t.localScale.x;
			}
			hidden = r.width * scale - view.width;
			return x;
		}
	}
}
