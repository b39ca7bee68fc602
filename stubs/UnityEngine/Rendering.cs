// Stand-in for Unity's renderers, Material, Shader, Mesh and MeshFilter (UnityEngine): they keep the values they are given; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name, even one that belongs to no shader, gives a new Shader here; Unity's
		/// Shader.Find returns null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, Color> colors = new Dictionary<string, Color>();
		[NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
		[NonSerialized] Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		[NonSerialized] Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		[NonSerialized] Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			if (source == null) throw new ArgumentNullException("source");
			CopyFrom(source);
		}

		void CopyFrom(Material m)
		{
			shader = m.shader;
			name = m.name;
			colors = new Dictionary<string, Color>(m.colors);
			floats = new Dictionary<string, float>(m.floats);
			textures = new Dictionary<string, Texture>(m.textures);
			offsets = new Dictionary<string, Vector2>(m.offsets);
			scales = new Dictionary<string, Vector2>(m.scales);
		}
		internal override Object CloneAsset()
		{
			var copy = (Material)base.CloneAsset();
			copy.CopyFrom(this);
			return copy;
		}

		// A property never set reads as the shader default: white for colours, 0 for floats, no texture, offset 0, scale 1.
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; } set { textures["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { Vector2 v; return offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { scales["_MainTex"] = value; } }

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTextureOffset(string propertyName, Vector2 value) { offsets[propertyName] = value; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material m_Material;
		[NonSerialized] bool ownsMaterial;

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; ownsMaterial = false; } }
		// As in Unity: the first read makes this renderer its own copy of the shared material (a blank one if none is set).
		public Material material
		{
			get
			{
				if (!ownsMaterial)
				{
					m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material((Shader)null) { name = "Default-Material (Instance)" };
					ownsMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; ownsMaterial = true; }
		}

		// World bounds: the local extent (a unit square unless the renderer knows better) scaled and placed by the transform.
		public Bounds bounds { get { return WorldBounds(); } }
		internal virtual Bounds WorldBounds()
		{
			{
				Bounds local = LocalBounds();
				Vector3 scale = transform.lossyScale;
				// Rotation is not applied here: the size is the local size times the absolute
				// scale, whereas Unity's bounds enclose the rotated box, so the two differ for a
				// rotated renderer.
				Vector3 size = Vector3.Scale(local.size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
				return new Bounds(transform.TransformPoint(local.center), size);
			}
		}
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		internal override Bounds LocalBounds() { return sprite != null ? sprite.bounds : base.LocalBounds(); }
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds();
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];
		public Color startColor = Color.white, endColor = Color.white;

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	// Keeps the world positions it passed through during the last `time` seconds; bounds span them.
	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		[NonSerialized] readonly List<KeyValuePair<float, Vector3>> points = new List<KeyValuePair<float, Vector3>>();

		internal override void EngineLateUpdate()
		{
			if (!enabled) return;
			points.Add(new KeyValuePair<float, Vector3>(Time.time, transform.position));
			points.RemoveAll(p => Time.time - p.Key > time);
		}

		internal override Bounds WorldBounds()
		{
			{
				Vector3 p = transform.position, min = p, max = p;
				foreach (var point in points)
				{
					Vector3 q = point.Value;
					min = new Vector3(Math.Min(min.x, q.x), Math.Min(min.y, q.y), Math.Min(min.z, q.z));
					max = new Vector3(Math.Max(max.x, q.x), Math.Max(max.y, q.y), Math.Max(max.z, q.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		public Bounds bounds;

		/// <summary>
		/// Here, assigning vertices recalculates the bounds and assigning triangles leaves them
		/// unchanged; Unity does the reverse, recalculating the bounds on a triangles assignment
		/// and not on a vertices assignment.
		/// </summary>
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				foreach (int i in value)
					if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Mesh.triangles: some indices are referencing out of bounds vertices.");
				m_Triangles = (int[])value.Clone();
			}
		}

		public void Clear() { m_Vertices = new Vector3[0]; m_Triangles = new int[0]; bounds = new Bounds(); }
		/// <summary>
		/// Does nothing here; in Unity it only hints that the mesh buffers will change often.
		/// </summary>
		public void MarkDynamic() { }
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		internal override Object CloneAsset()
		{
			var copy = (Mesh)base.CloneAsset();
			copy.m_Vertices = (Vector3[])m_Vertices.Clone();
			copy.m_Triangles = (int[])m_Triangles.Clone();
			return copy;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		[NonSerialized] bool ownsMesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; ownsMesh = false; } }
		// As in Unity: the first read gives this filter its own copy of the shared mesh (an empty mesh if none is set).
		public Mesh mesh
		{
			get
			{
				if (!ownsMesh)
				{
					m_Mesh = m_Mesh != null ? (Mesh)Instantiate(m_Mesh) : new Mesh();
					ownsMesh = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; ownsMesh = true; }
		}
	}
}
