// Engine stand-in: Shader, Material, Texture, Texture2D, Sprite and Mesh (rendering as data; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

		/// <summary>
		/// Ids are given out from 1 in the order names are first asked for, so a name's id here
		/// need not match the id Unity gives it.
		/// </summary>
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
			{
				ids[name] = id = ids.Count + 1;
			}
			return id;
		}

		/// <summary>
		/// Any name gives a shader, made and cached on first request, where Unity returns null for
		/// a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s))
			{
				shaders[name] = s = new Shader { name = name };
			}
			return s;
		}

		public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
		public static Color GetGlobalColor(string name) { return Get(globals, PropertyToID(name), default(Color)); }

		internal static T Get<T>(Dictionary<int, object> values, int id, T fallback)
		{
			object v;
			return values.TryGetValue(id, out v) ? (T)v : fallback;
		}
	}

	public class Material : Object
	{
		Dictionary<int, object> values = new Dictionary<int, object>();
		internal Renderer owner;

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			values = new Dictionary<int, object>(source.values);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		/// <summary>
		/// True only for properties set on this material or copied into it, where Unity asks
		/// whether the shader declares the property.
		/// </summary>
		public bool HasProperty(int id) { return values.ContainsKey(id); }

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int id, Color value) { values[id] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { return Shader.Get(values, id, default(Color)); }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int id, Texture value) { values[id] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int id) { return Shader.Get<Texture>(values, id, null); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public Bounds bounds
		{
			get { return new Bounds((rect.size / 2f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit); }
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot * rect.size, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class Mesh : Object
	{
		int[][] submeshes = { new int[0] };

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get { return submeshes.Length; }
			set
			{
				int[][] s = new int[value][];
				for (int i = 0; i < value; i++)
				{
					s[i] = i < submeshes.Length ? submeshes[i] : new int[0];
				}
				submeshes = s;
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in submeshes)
				{
					all.AddRange(s);
				}
				return all.ToArray();
			}
			set
			{
				submeshes = new[] { (int[])value.Clone() };
			}
		}

		/// <summary>
		/// Triangle indices are not checked against the vertex count, which Unity checks before it
		/// accepts them.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh) { submeshes[submesh] = (int[])triangles.Clone(); }

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors32 = new Color32[0];
			submeshes = new int[submeshes.Length][];
			for (int i = 0; i < submeshes.Length; i++)
			{
				submeshes[i] = new int[0];
			}
		}

		public void RecalculateBounds()
		{
			Bounds b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}
	}
}
