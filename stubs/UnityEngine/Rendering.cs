// Part of the Unity engine stand-in: textures, sprites, fonts, materials, meshes and renderers as plain state (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		internal int m_width, m_height;

		public int width { get { return m_width; } set { m_width = value; } }
		public int height { get { return m_height; } set { m_height = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		internal Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			this.format = format;
		}

		// Takes the size from a PNG or JPEG header; pixels are not decoded (nothing is drawn).
		public bool LoadImage(byte[] data)
		{
			// Only the size changes here and format stays as constructed, while Unity's LoadImage
			// also sets the format from the image.
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				m_width = BigEndian(data, 16, 4);
				m_height = BigEndian(data, 20, 4);
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					int marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						m_height = BigEndian(data, i + 5, 2);
						m_width = BigEndian(data, i + 7, 2);
						return true;
					}
					i += marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7) ? 2 : 2 + BigEndian(data, i + 2, 2);
				}
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}

		/// <summary>
		/// Both do nothing here; Unity's ReadPixels copies from the active render target and Apply
		/// uploads the pixels to the GPU.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_width = width;
			m_height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
		public static void ReleaseTemporary(RenderTexture temp) => DestroyImmediate(temp);
	}

	public class Sprite : Object
	{
		internal Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size) };
	}

	public class Font : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader, while Unity's Shader.Find returns null for a name it does not
		/// know.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		[NonSerialized] readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

		internal Material() : this(Shader.Find("Standard")) { }
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var p in source.m_props) m_props[p.Key] = p.Value;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string n, T fallback) => m_props.TryGetValue(n, out var v) && v is T t ? t : fallback;

		public void SetFloat(string n, float v) => m_props[n] = v;
		public void SetColor(string n, Color v) => m_props[n] = v;
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetTexture(string n, Texture v) => m_props[n] = v;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];

		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		/// <summary>
		/// The triangles and uv getters hand out the stored arrays, and setting triangles neither
		/// checks indices nor recalculates bounds; Unity returns copies, and its triangles setter
		/// does both.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int vertexCount => m_vertices.Length;
		public Bounds bounds { get; set; }

		public void Clear()
		{
			m_vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			bounds = default;
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = default; return; }
			var b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (var v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Joins the meshes into this one, each moved by its matrix; one sub-mesh.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			// mergeSubMeshes is ignored; Unity makes one sub-mesh per instance when it is false.
			var verts = new List<Vector3>();
			var tris = new List<int>();
			var uvs = new List<Vector2>();
			foreach (var ci in combine)
			{
				if (ci.mesh == null) continue;
				int offset = verts.Count;
				verts.AddRange(ci.mesh.m_vertices.Select(v => useMatrices ? ci.transform.MultiplyPoint3x4(v) : v));
				tris.AddRange(ci.mesh.triangles.Select(i => i + offset));
				uvs.AddRange(ci.mesh.uv.Length == ci.mesh.vertexCount ? ci.mesh.uv : new Vector2[ci.mesh.vertexCount]);
			}
			vertices = verts.ToArray();
			triangles = tris.ToArray();
			uv = uvs.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		Material m_material;
		bool m_instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; m_instanced = false; }
		}

		// Reading .material gives the renderer its own copy, as Unity does.
		public Material material
		{
			get
			{
				if (!m_instanced && m_material != null)
				{
					m_material = new Material(m_material) { name = m_material.name + " (Instance)" };
					m_instanced = true;
				}
				return m_material;
			}
			set { sharedMaterial = value; m_instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public static class Gizmos
	{
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
