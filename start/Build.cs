// Host program: building blocks of the scenes made in code (objects, script fields as the engine's serializer fills them, placeholder art, UI controls).
using System;
using System.Collections;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Host
{
	static Transform Tr(Object o) { return o == null ? null : o is GameObject ? ((GameObject)o).transform : ((Component)o).transform; }

	static GameObject Go(string name, Object parent = null, float x = 0, float y = 0)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(Tr(parent), false);
		g.transform.localPosition = new Vector3(x, y);
		return g;
	}

	// Adds a component; a game script's fields first get what scene data gives them (no null strings, arrays or
	// serializable classes), then set gives the scene's values.
	static T Add<T>(Object o, Action<T> set = null) where T : Component
	{
		T c = Tr(o).gameObject.AddComponent<T>();
		if (c.GetType().Assembly == typeof(bcGame).Assembly)
		{
			Fill(c, 0);
		}
		if (set != null)
		{
			set(c);
		}
		return c;
	}

	static void Fill(object o, int depth)
	{
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type t = f.FieldType;
			object v = f.GetValue(o);
			if (v == null && !f.IsInitOnly && (t == typeof(string) || t.IsArray || Plain(t) || typeof(IList).IsAssignableFrom(t)))
			{
				f.SetValue(o, v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
			}
			Array a = v as Array;
			for (int i = 0; a != null && i < a.Length && Plain(t.GetElementType()); i++)
			{
				a.SetValue(a.GetValue(i) ?? Activator.CreateInstance(t.GetElementType()), i);
				Fill(a.GetValue(i), depth + 1);
			}
			if (v != null && Plain(t) && depth < 7)
			{
				Fill(v, depth + 1);
			}
		}
	}

	static bool Plain(Type t) { return t.IsClass && t.IsSerializable && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t); }

	// Placeholder art and sound.
	static Sprite Spr(string name)
	{
		Sprite s = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 64);
		s.name = name;
		return s;
	}

	static SpriteRenderer Sr(Object o, string sprite) { return Add<SpriteRenderer>(o, r => r.sprite = Spr(sprite)); }

	static AudioClip Clip(string name, float seconds = 0.5f) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

	static Material Mat(string name)
	{
		Material m = new Material(Shader.Find("Sprites/Default")) { name = name };
		m.color = Color.white;
		return m;
	}

	static MeshRenderer Mesh(Object parent, string name, Material mat)
	{
		GameObject g = Go(name, parent);
		g.AddComponent<MeshFilter>();
		return Add<MeshRenderer>(g, r => r.sharedMaterial = mat);
	}

	static ParticleSystem Ps(Object parent, string name) { return Go(name, parent).AddComponent<ParticleSystem>(); }

	// A particle effect with its sound; Fx is the asset that effect pools copy.
	static ParticleExtras FxObj(string name, Object parent = null)
	{
		GameObject g = Ps(parent, name).gameObject;
		Add<AudioSource>(g, s => { s.clip = Clip(name); s.playOnAwake = false; });
		return Add<ParticleExtras>(g);
	}

	static ParticleExtras Fx(string name) { return EngineHost.Prefab(() => FxObj(name)); }

	// UI objects.
	static GameObject Ui(string name, Object parent, float w = 200, float h = 50)
	{
		GameObject g = new GameObject(name, typeof(RectTransform));
		g.transform.SetParent(Tr(parent), false);
		((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
		return g;
	}

	static GameObject CanvasObj(string name, Object parent = null)
	{
		GameObject g = Ui(name, parent, 1280, 720);
		g.AddComponent<Canvas>();
		return g;
	}

	static TMP_Text Tmp(Object parent, string name, string text = "") { return Add<TMP_Text>(Ui(name, parent), t => t.text = text); }

	static Text Txt(Object parent, string name, string text = "") { return Add<Text>(Ui(name, parent), t => t.text = text); }

	static Image Img(Object parent, string name) { return Add<Image>(Ui(name, parent)); }

	// A control whose event calls method on target, with its label.
	static T Control<T>(Object parent, string name, Component target, string method, string label) where T : Selectable
	{
		GameObject g = Ui(name, parent);
		T c = g.AddComponent<T>();
		Add<Call>(g, k => { k.target = target; k.method = method; });
		Tmp(g, "Label", label);
		return c;
	}

	static Button Btn(Object parent, string name, Component target, string method, string label) { return Control<Button>(parent, name, target, method, label); }

	// A menu button going to a menu, or back to the previous one.
	static MenuBtn Nav(Object parent, string name, bcMenu to, string label)
	{
		GameObject g = Ui(name, parent);
		Tmp(g, "Label", label);
		return Add<MenuBtn>(g, b => { b.gotoMenu = to; b.gotoPreviousMenu = b.isBackButton = to == null; b.transitionType = MenuTransition.ANIM; });
	}

	// A full-screen menu, shown and hidden by its animator; the end of Hide tells the menu so.
	static T Menu<T>(Object parent, string name, bool active = true) where T : bcMenu
	{
		GameObject g = Ui(name, parent, 1280, 720);
		Animator a = g.AddComponent<Animator>();
		a.AddState("Show", 0.3f);
		a.AddState("Hide", 0.3f);
		a.AddEvent("Hide", 0.3f, "OnHideDone");
		g.SetActive(active);
		return Add<T>(g, m => m.deactivateOnHide = true);
	}
}

// Host program: a UI control's event call kept with the scene, as the engine keeps the listeners set in the editor.
public class Call : MonoBehaviour
{
	public Component target;
	public string method;

	void Awake()
	{
		MethodInfo m = target.GetType().GetMethod(method);
		Action<object> run = v => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { v });
		Button b = GetComponent<Button>();
		Toggle t = GetComponent<Toggle>();
		Slider s = GetComponent<Slider>();
		if (b != null)
		{
			b.onClick.AddListener(() => run(null));
		}
		if (t != null)
		{
			t.onValueChanged.AddListener(v => run(v));
		}
		if (s != null)
		{
			s.onValueChanged.AddListener(v => run(v));
		}
	}
}
