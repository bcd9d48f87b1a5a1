// Engine stand-in: GameObject (components, active state, tags, lookups; headless).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true;
		// asset: made inside EngineHost.Prefab or a resource builder, so it has no lifecycle and is in no
		// scene. sceneId: the scene load that made it, -1 once kept by DontDestroyOnLoad.
		internal bool asset = EngineHost.assetDepth > 0;
		internal int sceneId = EngineHost.sceneSeq;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			EngineHost.objects.Add(this);
			AddComponent(typeof(Transform));
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform { get { return (Transform)comps[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return self; } }

		public bool activeInHierarchy
		{
			get { Transform p = transform.parent; return self && (p == null || p.gameObject.activeInHierarchy); }
		}

		internal bool live { get { return !asset && !destroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (self != value)
			{
				self = value;
				EngineHost.Refresh(this);
			}
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		internal void SetScene(int id)
		{
			foreach (GameObject g in Tree(true))
			{
				g.sceneId = id;
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Required components come first; a Transform type (RectTransform) replaces the transform.
		public Component AddComponent(Type type) { return Add(type, true); }

		internal Component Add(Type type, bool require)
		{
			if (require)
			{
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				{
					if (GetComponent(r.m_Type0) == null)
					{
						AddComponent(r.m_Type0);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			if (c is Transform && comps.Count > 0)
			{
				((Transform)c).Replace(transform);
				comps[0] = c;
			}
			else
			{
				comps.Add(c);
			}
			EngineHost.components.Add(c);
			EngineHost.Sync(c);
			return c;
		}

		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				yield return this;
				foreach (Transform t in transform.kids.ToArray())
				{
					foreach (GameObject g in t.gameObject.Tree(includeInactive))
					{
						yield return g;
					}
				}
			}
		}

		internal IEnumerable<GameObject> Up()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					yield return t.gameObject;
				}
			}
		}

		internal static IEnumerable<T> Of<T>(IEnumerable<GameObject> gos) { return gos.SelectMany(g => g.comps.OfType<T>()); }

		public Component GetComponent(Type type) { return comps.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return Of<T>(Tree(includeInactive)).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Of<T>(Tree(includeInactive)).ToArray(); }
		public T GetComponentInParent<T>() { return Of<T>(Up()).FirstOrDefault(); }

		/// <summary>
		/// Only the whole name is compared, so a path made of a parent name, a slash and a child
		/// name finds nothing unless one object bears that exact name; Unity's Find walks such a
		/// path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			return EngineHost.objects.FirstOrDefault(g => g.name == name && g.live);
		}

		/// <summary>
		/// Any tag is accepted and an unknown one gives an empty array, whereas Unity throws for a
		/// tag not defined in the tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.objects.Where(g => g.tag == tag && g.live).ToArray();
		}
	}
}
