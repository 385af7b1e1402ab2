// Stand-in for the Unity engine's rendering: Camera (real point and ray conversions), renderers, meshes,
// materials, shaders, textures (PNG encoding), text meshes, lights, gizmos, render settings. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }

	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0, RGB565 = 4, Default = 7 }

	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	public class Camera : Behaviour
	{
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		float m_fAspect = -1f;

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public TransparencySortMode transparencySortMode;
		public bool useOcclusionCulling = true;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}

		// Viewport rectangle, normalized to the screen.
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = value; }
		}

		// Width over height of the pixel rectangle, unless set.
		public float aspect
		{
			get
			{
				if (m_fAspect > 0f)
					return m_fAspect;
				Rect r = PixelRect();
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { m_fAspect = value; }
		}

		public void ResetAspect() { m_fAspect = -1f; }

		/// <summary>
		/// Draws nothing in this stub; in Unity this renders the camera's view at once into its
		/// target.
		/// </summary>
		public void Render() { }

		// Pixel rectangle on the screen or on the target texture.
		Rect PixelRect()
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
		}

		// Half extents of the view at the given distance in front of the camera.
		void HalfSize(float distance, out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfW, halfH;
			HalfSize(p.z, out halfW, out halfH);
			if (halfW == 0f || halfH == 0f)
				return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3((p.x / halfW + 1f) * 0.5f, (p.y / halfH + 1f) * 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfW, halfH;
			HalfSize(position.z, out halfW, out halfH);
			Vector3 p = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
			return transform.position + transform.rotation * p;
		}

		Vector3 ScreenToViewport(Vector3 position)
		{
			Rect r = PixelRect();
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = PixelRect();
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewport(position)); }

		// A ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			v.z = nearClipPlane;
			Vector3 origin = ViewportToWorldPoint(v);
			Vector3 dir = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, dir);
		}
	}

	public static class GeometryUtility
	{
		// The six planes of the camera's view (left, right, bottom, top, near, far), normals pointing inside.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 n00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), n10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 n01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n)), n11 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 f00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), f10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 f01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
			Vector3 fwd = camera.transform.forward;
			return new Plane[]
			{
				Through(n00, n01, f00),
				Through(n10, f10, n11),
				Through(n00, f00, n10),
				Through(n01, n11, f01),
				new Plane(fwd, -Vector3.Dot(fwd, n00)),
				new Plane(-fwd, Vector3.Dot(fwd, f00))
			};
		}

		// The plane through three points, normal Cross(b - a, c - a).
		static Plane Through(Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 n = Vector3.Cross(b - a, c - a).normalized;
			return new Plane(n, -Vector3.Dot(n, a));
		}
	}

	public class Renderer : Component
	{
		Material[] m_vShared = new Material[0];
		bool m_bInstanced;

		public bool enabled = true;
		public int sortingOrder;
		public int sortingLayerID;

		/// <summary>
		/// Here this is true whenever the renderer is enabled on an active object; Unity's is true
		/// only while some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return m_vShared.Length > 0 ? m_vShared[0] : null; }
			set
			{
				if (m_vShared.Length == 0)
					m_vShared = new Material[1];
				m_vShared[0] = value;
				m_bInstanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_vShared.Clone(); }
		}

		// Reading material(s) gives this renderer its own copies, once.
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_bInstanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
		}

		void Instance()
		{
			if (m_bInstanced)
				return;
			if (m_vShared.Length == 0)
				m_vShared = new Material[] { new Material((Shader)null) };
			for (int i = 0; i < m_vShared.Length; i++)
				if (m_vShared[i] != null)
				{
					Material m = new Material(m_vShared[i]);
					m.name = m_vShared[i].name + " (Instance)";
					m_vShared[i] = m;
				}
			m_bInstanced = true;
		}

		// World bounds of the mesh, or a point at the object's position.
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = mf.sharedMesh.bounds;
				Vector3 c = local.center, e = local.extents;
				Vector3[] corners = new Vector3[8];
				for (int i = 0; i < 8; i++)
					corners[i] = transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z));
				return Mesh.BoundsOf(corners);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_vPositions = new Vector3[0];

		public void SetVertexCount(int count) { Array.Resize(ref m_vPositions, Math.Max(count, 0)); }

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < m_vPositions.Length)
				m_vPositions[index] = position;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect textureRect;
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_bInstanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_bInstanced = false;
			}
		}

		// Reading mesh gives this filter its own copy, once.
		public Mesh mesh
		{
			get
			{
				if (!m_bInstanced)
				{
					m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
					m_bInstanced = true;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_bInstanced = true;
			}
		}
	}

	// Arrays are copied in and out, as the engine does.
	public class Mesh : Object
	{
		Vector3[] m_vVertices = new Vector3[0];
		Vector3[] m_vNormals = new Vector3[0];
		Vector2[] m_vUV = new Vector2[0];
		Vector2[] m_vUV1 = new Vector2[0];
		Vector2[] m_vUV2 = new Vector2[0];
		Color[] m_vColors = new Color[0];
		int[][] m_vTriangles = { new int[0] };

		public Bounds bounds;

		static T[] Copy<T>(T[] v) { return v != null ? (T[])v.Clone() : new T[0]; }

		public Vector3[] normals
		{
			get { return Copy(m_vNormals); }
			set { m_vNormals = Copy(value); }
		}

		public Vector2[] uv
		{
			get { return Copy(m_vUV); }
			set { m_vUV = Copy(value); }
		}

		public Vector2[] uv1
		{
			get { return Copy(m_vUV1); }
			set { m_vUV1 = Copy(value); }
		}

		public Vector2[] uv2
		{
			get { return Copy(m_vUV2); }
			set { m_vUV2 = Copy(value); }
		}

		public Color[] colors
		{
			get { return Copy(m_vColors); }
			set { m_vColors = Copy(value); }
		}

		public Vector3[] vertices
		{
			get { return Copy(m_vVertices); }
			set { m_vVertices = Copy(value); }
		}

		public int vertexCount { get { return m_vVertices.Length; } }

		public int subMeshCount
		{
			get { return m_vTriangles.Length; }
			set
			{
				int n = m_vTriangles.Length;
				Array.Resize(ref m_vTriangles, Math.Max(value, 1));
				for (int i = n; i < m_vTriangles.Length; i++)
					m_vTriangles[i] = new int[0];
			}
		}

		// All sub-meshes' triangles; setting makes one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> v = new List<int>();
				foreach (int[] t in m_vTriangles)
					v.AddRange(t);
				return v.ToArray();
			}
			// No check is made here that the indices are in range or that their count is a
			// multiple of three; Unity rejects such an array and logs an error.
			set { m_vTriangles = new int[][] { Copy(value) }; }
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= m_vTriangles.Length)
				subMeshCount = submesh + 1;
			m_vTriangles[submesh] = Copy(triangles);
		}

		public void Clear()
		{
			m_vVertices = new Vector3[0];
			m_vNormals = new Vector3[0];
			m_vUV = m_vUV1 = m_vUV2 = new Vector2[0];
			m_vColors = new Color[0];
			m_vTriangles = new int[][] { new int[0] };
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			bounds = BoundsOf(m_vVertices);
		}

		// The smallest box holding the points.
		internal static Bounds BoundsOf(Vector3[] points)
		{
			Bounds b = new Bounds();
			if (points.Length == 0)
				return b;
			Vector3 min = points[0], max = points[0];
			foreach (Vector3 p in points)
			{
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			b.SetMinMax(min, max);
			return b;
		}

		// Face normals of the triangles, averaged at each vertex.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vVertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 a = m_vVertices[t[i]], b = m_vVertices[t[i + 1]], c = m_vVertices[t[i + 2]];
				Vector3 f = Vector3.Cross(b - a, c - a);
				n[t[i]] += f;
				n[t[i + 1]] += f;
				n[t[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			m_vNormals = n;
		}

		/// <summary>
		/// Does nothing in this stub; Unity reorders the mesh's triangles and vertices for the
		/// graphics card's vertex cache.
		/// </summary>
		public void Optimize() { }

		internal Mesh Copy()
		{
			// The arrays are never changed in place, so the copy may share them.
			Mesh m = new Mesh();
			m.name = name;
			m.m_vVertices = m_vVertices;
			m.m_vNormals = m_vNormals;
			m.m_vUV = m_vUV;
			m.m_vUV1 = m_vUV1;
			m.m_vUV2 = m_vUV2;
			m.m_vColors = m_vColors;
			m.m_vTriangles = (int[][])m_vTriangles.Clone();
			m.bounds = bounds;
			return m;
		}
	}

	public class Shader : Object
	{
		public static int globalMaximumLOD = int.MaxValue;

		/// <summary>
		/// Does nothing here; Unity prepares every shader for drawing so that its first use does
		/// not stall.
		/// </summary>
		public static void WarmupAllShaders() { }
	}

	// Material properties are kept by name, so that a value set reads back.
	public class Material : Object
	{
		readonly Dictionary<string, Color> m_vColors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_vFloats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_vTextures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_vOffsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_vScales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Matrix4x4> m_vMatrices = new Dictionary<string, Matrix4x4>();

		public Shader shader;
		public int renderQueue = 2000;

		Material() { }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_vColors = new Dictionary<string, Color>(source.m_vColors);
			m_vFloats = new Dictionary<string, float>(source.m_vFloats);
			m_vTextures = new Dictionary<string, Texture>(source.m_vTextures);
			m_vOffsets = new Dictionary<string, Vector2>(source.m_vOffsets);
			m_vScales = new Dictionary<string, Vector2>(source.m_vScales);
			m_vMatrices = new Dictionary<string, Matrix4x4>(source.m_vMatrices);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			set { SetTextureOffset("_MainTex", value); }
		}

		// No shader source: every property is taken as present.
		public bool HasProperty(string propertyName) { return true; }

		public void SetColor(string propertyName, Color color) { m_vColors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_vColors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetFloat(string propertyName, float value) { m_vFloats[propertyName] = value; }

		public void SetTexture(string propertyName, Texture texture) { m_vTextures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_vTextures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_vOffsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_vOffsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { m_vScales[propertyName] = scale; }

		public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_vMatrices[propertyName] = matrix; }
	}

	public class Texture : Object
	{
		internal int m_nWidth;
		internal int m_nHeight;

		public float mipMapBias;
		public FilterMode filterMode = FilterMode.Bilinear;

		public int width { get { return m_nWidth; } }

		public int height { get { return m_nHeight; } }
	}

	// Pixels are held (RGBA, rows from the bottom); nothing is uploaded.
	public class Texture2D : Texture
	{
		Color32[] m_vPixels;

		Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		/// <summary>
		/// The format and the mipmap flag are ignored here, and pixels are always held as RGBA
		/// bytes; Unity stores the given format and builds a mip chain when asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		void Resize(int width, int height)
		{
			m_nWidth = Math.Max(width, 0);
			m_nHeight = Math.Max(height, 0);
			m_vPixels = new Color32[m_nWidth * m_nHeight];
		}

		public Color GetPixel(int x, int y)
		{
			if (m_vPixels.Length == 0)
				return new Color(0f, 0f, 0f, 0f);
			// Out-of-range coordinates are always clamped in this stub; Unity clamps or repeats
			// them according to the texture's wrap mode, which is repeat for a texture made in
			// script.
			x = Math.Clamp(x, 0, m_nWidth - 1);
			y = Math.Clamp(y, 0, m_nHeight - 1);
			return ToColor(m_vPixels[y * m_nWidth + x]);
		}

		public Color GetPixelBilinear(float u, float v)
		{
			if (m_vPixels.Length == 0)
				return new Color(0f, 0f, 0f, 0f);
			float x = u * m_nWidth - 0.5f, y = v * m_nHeight - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(a, b, fy);
		}

		static Color ToColor(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		public Color[] GetPixels() { return Array.ConvertAll(m_vPixels, ToColor); }

		// Nothing is rendered: the pixels read stay as they are.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[(m_nWidth * 4 + 1) * m_nHeight];
			int i = 0;
			for (int y = m_nHeight - 1; y >= 0; y--)
			{
				raw[i++] = 0;
				for (int x = 0; x < m_nWidth; x++)
				{
					Color32 c = m_vPixels[y * m_nWidth + x];
					raw[i++] = c.r;
					raw[i++] = c.g;
					raw[i++] = c.b;
					raw[i++] = c.a;
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, m_nWidth);
			WriteInt(header, 4, m_nHeight);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads a PNG of 8-bit grey, RGB, grey-alpha or RGBA pixels (not interlaced); else false.
		public bool LoadImage(byte[] data)
		{
			// Unity's LoadImage also reads JPG data, which gives false in this stub.
			try
			{
				if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80)
					return false;
				int w = 0, h = 0, type = 0, depth = 0, interlace = 0;
				MemoryStream packed = new MemoryStream();
				for (int p = 8; p + 8 <= data.Length;)
				{
					int len = ReadInt(data, p);
					string kind = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
					if (kind == "IHDR")
					{
						w = ReadInt(data, p + 8);
						h = ReadInt(data, p + 12);
						depth = data[p + 16];
						type = data[p + 17];
						interlace = data[p + 20];
					}
					else if (kind == "IDAT")
						packed.Write(data, p + 8, len);
					else if (kind == "IEND")
						break;
					p += 12 + len;
				}
				int bpp = type == 0 ? 1 : type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 0;
				if (w <= 0 || h <= 0 || depth != 8 || bpp == 0 || interlace != 0)
					return false;
				packed.Position = 0;
				MemoryStream rawStream = new MemoryStream();
				using (ZLibStream z = new ZLibStream(packed, CompressionMode.Decompress))
					z.CopyTo(rawStream);
				byte[] raw = rawStream.ToArray();
				int stride = w * bpp;
				byte[] prev = new byte[stride], row = new byte[stride];
				Resize(w, h);
				for (int y = 0; y < h; y++)
				{
					int start = y * (stride + 1);
					int filter = raw[start];
					for (int x = 0; x < stride; x++)
					{
						int a = x >= bpp ? row[x - bpp] : 0, b = prev[x], c = x >= bpp ? prev[x - bpp] : 0;
						int pred = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
						row[x] = (byte)(raw[start + 1 + x] + pred);
					}
					for (int x = 0; x < w; x++)
					{
						int o = x * bpp;
						Color32 col = bpp == 1 ? new Color32(row[o], row[o], row[o], 255)
							: bpp == 2 ? new Color32(row[o], row[o], row[o], row[o + 1])
							: bpp == 3 ? new Color32(row[o], row[o + 1], row[o + 2], 255)
							: new Color32(row[o], row[o + 1], row[o + 2], row[o + 3]);
						m_vPixels[(h - 1 - y) * w + x] = col;
					}
					byte[] t = prev;
					prev = row;
					row = t;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		static int ReadInt(byte[] v, int i) { return (v[i] << 24) | (v[i + 1] << 16) | (v[i + 2] << 8) | v[i + 3]; }

		static void WriteInt(byte[] v, int i, int n)
		{
			v[i] = (byte)(n >> 24);
			v[i + 1] = (byte)(n >> 16);
			v[i + 2] = (byte)(n >> 8);
			v[i + 3] = (byte)n;
		}

		static void WriteChunk(Stream s, string kind, byte[] data)
		{
			byte[] head = new byte[8];
			WriteInt(head, 0, data.Length);
			System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(head, 4, 4, 0xffffffffu);
			crc = Crc(data, 0, data.Length, crc) ^ 0xffffffffu;
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		static uint Crc(byte[] v, int start, int count, uint crc)
		{
			for (int i = start; i < start + count; i++)
			{
				crc ^= v[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xedb88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public bool isPowerOfTwo;
		public bool useMipMap;

		RenderTexture() : this(256, 256, 0, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			// The depth and format are ignored here; Unity keeps them as the texture's depth and
			// format.
			m_nWidth = width;
			m_nHeight = height;
		}

		/// <summary>
		/// Always a new texture in this stub; Unity hands out a matching pooled texture that was
		/// released before, and its ReleaseTemporary, empty here, returns a texture to that pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer, RenderTextureFormat.Default); }

		public static void ReleaseTemporary(RenderTexture temp) { }

		/// <summary>
		/// Allocates nothing and always succeeds here; Unity creates the texture on the graphics
		/// card and can fail.
		/// </summary>
		public bool Create() { return true; }

		public void DiscardContents() { }
	}

	// Drawing calls: nothing is drawn.
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null) { }
	}

	// Editor drawing: nothing is drawn.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }

		public static void DrawRay(Vector3 from, Vector3 direction) { }

		public static void DrawCube(Vector3 center, Vector3 size) { }

		public static void DrawWireCube(Vector3 center, Vector3 size) { }

		public static void DrawSphere(Vector3 center, float radius) { }

		public static void DrawWireSphere(Vector3 center, float radius) { }

		public static void DrawIcon(Vector3 center, string name) { }

		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}

	public class Light : Behaviour
	{
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog;
		public static Color fogColor = Color.gray;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
	}

	public class LightProbes : Object
	{
		public float[] coefficients = new float[0];

		public int count { get { return coefficients.Length / 27; } }
	}

	public static class LightmapSettings
	{
		public static LightProbes lightProbes = new LightProbes();
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public TextAnchor anchor;
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
	}

	public class Font : Object
	{
		public Material material;
		public CharacterInfo[] characterInfo = new CharacterInfo[0];
	}

	public partial class GameObject
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public partial class Component
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Camera camera { get { return GetComponent<Camera>(); } }
	}
}
