// Engine stand-in: Transform (hierarchy and full position, rotation and scale maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return p; } set { SetParent(value); } }
		public Transform root { get { return p == null ? this : p.root; } }
		public int childCount { get { return kids.Count; } }

		public Transform GetChild(int index) { return kids[index]; }

		/// <summary>
		/// Matches only a direct child with exactly this name, unlike Unity's Find, which also
		/// follows slash-separated paths.
		/// </summary>
		public Transform FindChild(string name) { return kids.Find(k => k.name == name); }

		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		// Keeping the world pose keeps position and rotation, and the world scale as far as axes allow.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (p != null)
			{
				p.kids.Remove(this);
			}
			p = parent;
			if (p != null)
			{
				p.kids.Add(this);
				if (!gameObject.asset)
				{
					gameObject.SetScene(p.gameObject.sceneId);
				}
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = p == null ? scale : Divide(scale, p.lossyScale);
			}
			EngineHost.Refresh(gameObject);
		}

		// Takes the place of the transform it replaces (a RectTransform added to an object).
		internal void Replace(Transform old)
		{
			p = old.p;
			kids = old.kids;
			localPosition = old.localPosition;
			localRotation = old.localRotation;
			localScale = old.localScale;
			if (p != null)
			{
				p.kids[p.kids.IndexOf(old)] = this;
			}
			foreach (Transform k in kids)
			{
				k.p = this;
			}
			old.destroyed = true;
		}

		public Vector3 position
		{
			get { return p == null ? localPosition : p.TransformPoint(localPosition); }
			set { localPosition = p == null ? value : p.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return p == null ? localRotation : p.rotation * localRotation; }
			set { localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return p == null ? localScale : Vector3.Scale(p.lossyScale, localScale); } }

		public Matrix4x4 localToWorldMatrix
		{
			get { Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale); return p == null ? m : p.localToWorldMatrix * m; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			point = localPosition + localRotation * Vector3.Scale(localScale, point);
			return p == null ? point : p.TransformPoint(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if (p != null)
			{
				point = p.InverseTransformPoint(point);
			}
			return Divide(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
		}

		static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
	}
}
