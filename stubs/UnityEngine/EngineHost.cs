// Engine stand-in: EngineHost, the host program's side of the engine (scenes, resources, prefabs, the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<Type, bool> framed = new Dictionary<Type, bool>(), ticking = new Dictionary<Type, bool>();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Object> doomedList = new List<Object>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static int assetDepth, sceneSeq, suspended;
		internal static string sceneName = "";
		internal static AsyncOperation pendingLoad;

		public static bool quitRequested;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void RegisterResource(string name, Func<Object> build) { builders[name] = build; }

		public static T Prefab<T>(Func<T> build) where T : Object
		{
			assetDepth++;
			try
			{
				return build();
			}
			finally
			{
				assetDepth--;
			}
		}

		public static void SetExecutionOrder(Type type, int order) { orders[type] = order; }

		public static void SetKey(KeyCode key, bool down) { Hold(key, down); }

		public static void SetButton(string name, bool down) { Hold(name, down); }

		static void Hold(object input, bool down)
		{
			if (down)
			{
				Input.held.Add(input);
			}
			else
			{
				Input.held.Remove(input);
			}
		}

		// One frame: a due scene load, Start for behaviours new since the last frame, Update, coroutines
		// and Invokes, LateUpdate, the engine components' tick, then the frame's Destroys.
		public static void Step()
		{
			Time.NextFrame();
			Input.NextFrame();
			AsyncOperation op = pendingLoad;
			if (op != null)
			{
				if (op.progress >= 0.9f && op.allowSceneActivation)
				{
					pendingLoad = null;
					Load(op.scene);
					op.progress = 1f;
					op.isDone = true;
				}
				else
				{
					// Progress rises by a fixed 0.015 each frame, so it reaches 0.9 after 60
					// frames whatever the scene holds, whereas Unity's progress follows the actual
					// loading work.
					op.progress = Math.Min(0.9f, op.progress + 0.015f);
				}
			}
			Component[] frame = components.Where(c => c.on && Framed(c.GetType())).OrderBy(Order).ToArray();
			foreach (Component c in frame.Where(c => c.on && !c.started))
			{
				c.started = true;
				Send(c, "Start");
			}
			Send(frame, "Update");
			foreach (Coroutine r in routines.ToArray())
			{
				if (!r.done && Ready(r))
				{
					Resume(r);
				}
			}
			foreach (Invocation i in invokes.ToArray())
			{
				if (!i.owner)
				{
					invokes.Remove(i);
				}
				else if (Time.time >= i.time)
				{
					invokes.Remove(i);
					// A name with no parameterless method on the owner's script classes makes this
					// call do nothing, where Unity logs an error that the invoked method couldn't
					// be called.
					Send(i.owner, i.method);
				}
			}
			Send(frame, "LateUpdate");
			foreach (Component c in components.ToArray())
			{
				if (c.on && Ticks(c.GetType()))
				{
					Guard(c.OnEngineFrame);
				}
			}
			for (int i = 0; i < doomedList.Count; i++)
			{
				Kill(doomedList[i]);
			}
			doomedList.Clear();
			Compact();
		}

		static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			routines.RemoveAll(r => r.done);
		}

		internal static bool HasScene(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			}
			return scenes.ContainsKey(name);
		}

		// Everything but assets and DontDestroyOnLoad objects goes; the scene's objects are all built
		// before the first Awake, and Awakes run in execution order.
		static void Load(string name)
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.asset && g.sceneId != -1 && g.transform.parent == null)
				{
					Kill(g);
				}
			}
			Compact();
			sceneSeq++;
			sceneName = name;
			Time.LevelLoaded();
			int first = components.Count;
			suspended++;
			try
			{
				scenes[name]();
			}
			finally
			{
				suspended--;
			}
			foreach (Component c in components.Skip(first).OrderBy(Order).ToArray())
			{
				Sync(c);
			}
		}

		internal static Object LoadResource(string name)
		{
			Object o;
			Func<Object> build;
			if (!resources.TryGetValue(name, out o) && builders.TryGetValue(name, out build))
			{
				resources[name] = o = Prefab(build);
			}
			return o;
		}

		internal static List<Object> Find(Type type, bool all)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || !all && (g.doomed || !g.live))
				{
					continue;
				}
				if (type.IsInstanceOfType(g))
				{
					found.Add(g);
				}
				found.AddRange(g.comps.Where(c => type.IsInstanceOfType(c) && !c.destroyed && (all || !c.doomed)));
			}
			return found;
		}

		static int Order(Component c)
		{
			int order;
			orders.TryGetValue(c.GetType(), out order);
			return order;
		}

		// A message method: any access, no parameters, declared on the type or a base script class.
		static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (!methods.TryGetValue((type, name), out m))
			{
				for (Type t = type; m == null && typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(name, Members, null, Type.EmptyTypes, null);
				}
				methods[(type, name)] = m;
			}
			return m;
		}

		static bool Framed(Type t)
		{
			bool f;
			if (!framed.TryGetValue(t, out f))
			{
				framed[t] = f = Method(t, "Start") != null || Method(t, "Update") != null || Method(t, "LateUpdate") != null;
			}
			return f;
		}

		static bool Ticks(Type t)
		{
			bool f;
			if (!ticking.TryGetValue(t, out f))
			{
				ticking[t] = f = t.GetMethod("OnEngineFrame", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(Component);
			}
			return f;
		}

		// A failing game callback is logged and the frame goes on, as in the engine.
		static void Guard(Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
			}
		}

		static void Send(Component c, string message)
		{
			MethodInfo m = Method(c.GetType(), message);
			if (m != null)
			{
				Guard(() =>
				{
					// Any message method that returns an IEnumerator, Update and Awake included,
					// is started as a coroutine each time the message is sent; Unity does this for
					// Start and some event messages but refuses Update and Awake as coroutines.
					IEnumerator routine = m.Invoke(c, null) as IEnumerator;
					if (routine != null)
					{
						((MonoBehaviour)c).StartCoroutine(routine);
					}
				});
			}
		}

		static void Send(Component[] frame, string message)
		{
			foreach (Component c in frame)
			{
				if (c.on && c.started)
				{
					Send(c, message);
				}
			}
		}

		// Brings a component's lifecycle in line with its state: Awake once its object is active in a
		// scene, then OnEnable/OnDisable as it turns on or off; leaving the active hierarchy stops its
		// coroutines.
		internal static void Sync(Component c)
		{
			if (suspended > 0 || c.destroyed)
			{
				return;
			}
			GameObject g = c.gameObject;
			if (g.live && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			bool on = g.live && c.awoken && !c.destroyed && (b == null || b.enabled);
			if (on != c.on)
			{
				c.on = on;
				Send(c, on ? "OnEnable" : "OnDisable");
			}
			if (!g.live)
			{
				StopRoutines(c);
			}
		}

		internal static void Refresh(GameObject g)
		{
			if (suspended == 0)
			{
				foreach (GameObject x in g.Tree(true))
				{
					foreach (Component c in x.comps.ToArray())
					{
						Sync(c);
					}
				}
			}
		}

		internal static void Kill(Object o)
		{
			GameObject g = o as GameObject;
			Component c = o as Component;
			// Destroying a Transform is ignored without a message, where Unity logs an error that
			// destroying the transform component is not permitted.
			if (o.destroyed || c is Transform)
			{
				return;
			}
			if (g != null)
			{
				Bury(g);
				if (g.transform.parent != null)
				{
					g.transform.parent.kids.Remove(g.transform);
				}
				Mark(g);
			}
			else if (c != null)
			{
				Down(c);
				c.destroyed = true;
				c.gameObject.comps.Remove(c);
			}
			else
			{
				o.destroyed = true;
			}
		}

		static void Down(Component c)
		{
			StopRoutines(c);
			if (c.on)
			{
				c.on = false;
				Send(c, "OnDisable");
			}
			if (c.awoken)
			{
				c.awoken = false;
				Send(c, "OnDestroy");
			}
		}

		static void Bury(GameObject g)
		{
			foreach (GameObject x in g.Tree(true))
			{
				foreach (Component c in x.comps.ToArray())
				{
					Down(c);
				}
			}
		}

		static void Mark(GameObject g)
		{
			foreach (GameObject x in g.Tree(true))
			{
				x.destroyed = true;
				foreach (Component c in x.comps)
				{
					c.destroyed = true;
				}
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine r = new Coroutine { owner = owner, routine = routine };
			routines.Add(r);
			Resume(r);
			return r;
		}

		internal static void StopRoutines(Component owner)
		{
			foreach (Coroutine r in routines)
			{
				if (r.owner == owner)
				{
					r.done = true;
				}
			}
		}

		// Runs the coroutine to its next yield; a nested IEnumerator runs as a coroutine of its own.
		static void Resume(Coroutine r)
		{
			bool more = false;
			Guard(() => more = r.routine.MoveNext());
			if (!more)
			{
				r.done = true;
				Coroutine w = r.waiter;
				if (w != null && !w.done && w.wait == r)
				{
					Resume(w);
				}
				return;
			}
			object y = r.routine.Current;
			IEnumerator nested = y as IEnumerator;
			if (nested != null)
			{
				y = r.owner.StartCoroutine(nested);
			}
			r.wait = y;
			r.frame = Time.frameCount;
			WaitForSeconds s = y as WaitForSeconds;
			if (s != null)
			{
				r.until = Time.time + s.seconds;
			}
			Coroutine inner = y as Coroutine;
			if (inner != null)
			{
				inner.waiter = r;
			}
		}

		// A coroutine goes on when the one it waits for ends (at once), so this only sees one already over.
		static bool Ready(Coroutine r)
		{
			object y = r.wait;
			return y is WaitForSeconds ? Time.time >= r.until
				: y is Coroutine ? ((Coroutine)y).done
				: y is AsyncOperation ? ((AsyncOperation)y).isDone
				: r.frame < Time.frameCount;
		}

		// Instantiate: a GameObject or component clones the whole hierarchy; another object is copied alone.
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
			{
				Object copy = original.Duplicate();
				CopyFields(original, copy, new Dictionary<Object, Object>());
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root;
			suspended++;
			try
			{
				root = Copy(source, map);
				root.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component)
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
				if (parent != null)
				{
					root.transform.SetParent(parent, worldPositionStays);
				}
				if (position != null)
				{
					root.transform.position = position.Value;
					root.transform.rotation = rotation.Value;
				}
			}
			finally
			{
				suspended--;
			}
			Refresh(root);
			return map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
		{
			Transform from = source.transform;
			GameObject g = new GameObject(source.name);
			if (from.GetType() != typeof(Transform))
			{
				g.Add(from.GetType(), false);
			}
			g.self = source.self;
			g.tag = source.tag;
			g.layer = source.layer;
			g.hideFlags = source.hideFlags;
			map[source] = g;
			map[from] = g.transform;
			g.transform.localPosition = from.localPosition;
			g.transform.localRotation = from.localRotation;
			g.transform.localScale = from.localScale;
			foreach (Component c in source.comps.Skip(1))
			{
				map[c] = g.Add(c.GetType(), false);
			}
			foreach (Transform t in from.kids)
			{
				Copy(t.gameObject, map).transform.SetParent(g.transform, false);
			}
			return g;
		}

		// Instance fields below Component (the transform's are copied above), as the engine's
		// serialization copies them: references into the cloned hierarchy point at the clones; arrays,
		// lists and [Serializable] classes are copied deeply. A game script's field of another kind
		// (dictionary, delegate, plain class) keeps its initial value; an engine component's is shared.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				FieldInfo[] list;
				if (!fields.TryGetValue(t, out list))
				{
					bool engine = t.Assembly == typeof(Object).Assembly;
					// Private fields are copied whether or not they carry [SerializeField], and so
					// are auto-property backing fields; Unity's serializer copies only public and
					// [SerializeField] fields of a script, so there the others keep their initial
					// values in a clone.
					fields[t] = list = t.GetFields(Members).Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (engine || Serialized(f.FieldType))).ToArray();
				}
				foreach (FieldInfo f in list)
				{
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray)
			{
				return Serialized(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serialized(t.GetGenericArguments()[0]);
			}
			// Every value type passes, so a script's struct without [Serializable], or a decimal
			// or DateTime field, is copied here, while Unity's serializer leaves such fields out.
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsSerializable && !IsSystem(t);
		}

		static bool IsSystem(Type t) { return t.Namespace != null && t.Namespace.StartsWith("System"); }

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if ((object)o != null)
			{
				Object clone;
				return map.TryGetValue(o, out clone) ? clone : o;
			}
			if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum)
			{
				return v;
			}
			Type t = v.GetType();
			Array a = v as Array;
			if (a != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					copy.SetValue(CopyValue(a.GetValue(i), map), i);
				}
				return copy;
			}
			if (t.IsGenericType && (v is IList || v is IDictionary))
			{
				object copy = Activator.CreateInstance(t);
				if (v is IList)
				{
					foreach (object e in (IList)v)
					{
						((IList)copy).Add(CopyValue(e, map));
					}
				}
				else
				{
					foreach (DictionaryEntry e in (IDictionary)v)
					{
						((IDictionary)copy)[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
					}
				}
				return copy;
			}
			if (t.IsSerializable && !IsSystem(t))
			{
				// A boxed struct from GetValue is already a copy; a class gets a new instance.
				object copy = t.IsValueType ? v : t.GetConstructor(Members & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
