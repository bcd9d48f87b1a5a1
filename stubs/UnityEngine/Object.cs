// Engine stand-in: Object, the base of engine objects, with the engine's null for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int lastId;
		int id = ++lastId;
		string objName;
		// doomed: Destroy was called (the object goes at the end of the frame); destroyed: it is gone.
		internal bool doomed, destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.name : objName; }
			set { Component c = this as Component; if (c != null) c.gameObject.name = value; else objName = value; }
		}

		public HideFlags hideFlags { get; set; }

		public override int GetHashCode() { return id; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			return (other == null || (object)o != null) && this == o;
		}

		public override string ToString() { return this ? name + " (" + GetType().FullName + ")" : "null"; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool da = Dead(a), db = Dead(b);
			return da || db ? da && db : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !Dead(o); }

		internal Object Duplicate()
		{
			Object o = (Object)MemberwiseClone();
			o.id = ++lastId;
			o.name = name + "(Clone)";
			return o;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)EngineHost.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
		{
			return (T)EngineHost.Clone(original, parent, true, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			if (obj && !obj.doomed)
			{
				obj.doomed = true;
				EngineHost.doomedList.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj)
			{
				EngineHost.Kill(obj);
			}
		}

		// Only a root keeps its hierarchy across loads, so the root of the target's hierarchy is kept.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? ((Component)target).gameObject;
			g.transform.root.gameObject.SetScene(-1);
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = EngineHost.Find(type, false);
			return found.Count > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		// The array's element type is the type asked for, as in the engine, so `as T[]` works.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = EngineHost.Find(type, false);
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				a.SetValue(found[i], i);
			}
			return (Object[])a;
		}
	}
}
