// Engine stand-in: renderers, MeshFilter and Gizmos (rendering as data; nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		// Headless: a renderer counts as seen by the camera while it is enabled on an active object.
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		/// <summary>
		/// Renderers with no override, such as LineRenderer and ParticleSystemRenderer, give a
		/// zero-size box at the transform's position, where Unity's bounds cover what the renderer
		/// draws.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				Material[] m = shared.Length > 0 ? (Material[])shared.Clone() : new Material[1];
				m[0] = value;
				shared = m;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); }
		}

		public Material material
		{
			get { return shared.Length > 0 ? materials[0] : null; }
			set { sharedMaterial = value; }
		}

		// Reading gives this renderer its own copies, made once, as in Unity.
		public Material[] materials
		{
			get
			{
				Material[] m = (Material[])shared.Clone();
				for (int i = 0; i < m.Length; i++)
				{
					if (m[i] != null && m[i].owner != this)
					{
						m[i] = new Material(m[i]) { owner = this };
						m[i].name += " (Instance)";
					}
				}
				shared = m;
				return (Material[])m.Clone();
			}
			set { sharedMaterials = value; }
		}

		protected Bounds WorldBounds(Bounds local)
		{
			Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
			Vector3 e = local.extents;
			for (int i = 0; i < 8; i++)
			{
				b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			}
			return b;
		}
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null && f.sharedMesh != null ? WorldBounds(f.sharedMesh.bounds) : base.bounds;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		public override Bounds bounds { get { return sprite != null ? WorldBounds(sprite.bounds) : base.bounds; } }
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		/// <summary>
		/// Only the count is stored and no positions are kept, unlike Unity's LineRenderer, which
		/// holds a position for each point.
		/// </summary>
		public int positionCount { get; set; }

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// The stand-in does not copy meshes: mesh and sharedMesh are the same.
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
