// Engine stand-in: RectTransform (layout as plain data; no layout pass).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta;

		// The anchors are taken to sit at the parent's pivot, so this is the local x and y.
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		// In local space, around the pivot; stretched anchors add their share of the parent's size.
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				RectTransform p = parent as RectTransform;
				if (p != null)
				{
					size += (anchorMax - anchorMin) * p.rect.size;
				}
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
	}
}
