// Engine stand-in: renderers, materials, textures, meshes, lights and cameras as data holders. No
// pixels are drawn. Cameras project with a plain perspective or orthographic projection so that a
// screen point can be turned into a ray (a touch hits a button) and back.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		/// <summary>
		/// A shader is made for any name, whereas Unity returns null when no shader of that name
		/// exists.
		/// </summary>
		public static Shader Find(string _name) { return new Shader { name = _name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader { get; set; }

		public Material(Material _source)
		{
			name = _source.name;
			shader = _source.shader;
			foreach (var p in _source.properties) properties[p.Key] = p.Value;
		}
		public Material(Shader _shader) { shader = _shader; }
		/// <summary>
		/// The contents are ignored, whereas Unity built the material's shader from this source
		/// text.
		/// </summary>
		public Material(string _contents) { shader = new Shader(); }
		internal Material() { shader = new Shader(); }

		T Get<T>(string _name, T _default) { object v; return properties.TryGetValue(_name, out v) && v is T ? (T)v : _default; }
		/// <summary>
		/// _Color and _MainTex always count as present, and other names only once set, whereas in
		/// Unity the answer depends on the properties the shader declares.
		/// </summary>
		public bool HasProperty(string _name) { return properties.ContainsKey(_name) || _name == "_Color" || _name == "_MainTex"; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color GetColor(string _name) { return Get(_name, Color.white); }
		public void SetColor(string _name, Color _value) { properties[_name] = _value; }
		public float GetFloat(string _name) { return Get(_name, 0f); }
		public void SetFloat(string _name, float _value) { properties[_name] = _value; }
		public int GetInt(string _name) { return (int)Get(_name, 0f); }
		public void SetInt(string _name, int _value) { properties[_name] = (float)_value; }
		public Texture GetTexture(string _name) { return Get<Texture>(_name, null); }
		public void SetTexture(string _name, Texture _value) { properties[_name] = _value; }
		public void SetVector(string _name, Vector4 _value) { properties[_name] = _value; }
		internal override Object CloneAsset() { return new Material(this); }
	}

	public class ProceduralMaterial : Material
	{
		internal ProceduralMaterial() { }
		ProceduralMaterial(ProceduralMaterial _source) : base(_source) { }
		internal override Object CloneAsset() { return new ProceduralMaterial(this); }
		/// <summary>
		/// isProcessing is always false and RebuildTextures does nothing, whereas Unity regenerates
		/// the procedural textures, which can take time.
		/// </summary>
		public bool isProcessing { get { return false; } }
		public void RebuildTextures() { }
		public void SetProceduralFloat(string _name, float _value) { SetFloat(_name, _value); }
		public void SetProceduralEnum(string _name, int _value) { SetFloat(_name, _value); }
		public void SetProceduralTexture(string _name, Texture2D _value) { SetTexture(_name, _value); }
		public Texture GetProceduralTexture(string _name) { return GetTexture(_name); }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
	}

	/// <summary>A blank texture: pixels are kept but never drawn; EncodeToPNG writes a real PNG of them.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; private set; }
		public Texture2D(int _width, int _height) : this(_width, _height, TextureFormat.ARGB32, true) { }
		public Texture2D(int _width, int _height, TextureFormat _format, bool _mipmap)
		{
			width = Math.Max(1, _width); height = Math.Max(1, _height); format = _format;
			pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color _color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = _color; }
		/// <summary>Reads the screen: the stand-in draws nothing, so the pixels read are blank.</summary>
		public void ReadPixels(Rect _source, int _destX, int _destY) { ReadPixels(_source, _destX, _destY, true); }
		public void ReadPixels(Rect _source, int _destX, int _destY, bool _recalculateMipMaps)
		{
			for (int y = 0; y < (int)_source.height; y++) for (int x = 0; x < (int)_source.width; x++) SetPixel(_destX + x, _destY + y, Color.black);
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) {
					Color c = pixels[y * width + x];
					raw.WriteByte((byte)(Mathf.Clamp01(c.r) * 255)); raw.WriteByte((byte)(Mathf.Clamp01(c.g) * 255));
					raw.WriteByte((byte)(Mathf.Clamp01(c.b) * 255)); raw.WriteByte((byte)(Mathf.Clamp01(c.a) * 255));
				}
			}
			MemoryStream zipped = new MemoryStream();
			using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Fastest, true)) raw.WriteTo(z);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, width); WriteInt(header, 4, height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", zipped.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteInt(byte[] _b, int _at, int _v) { _b[_at] = (byte)(_v >> 24); _b[_at + 1] = (byte)(_v >> 16); _b[_at + 2] = (byte)(_v >> 8); _b[_at + 3] = (byte)_v; }
		static void Chunk(Stream _s, string _type, byte[] _data)
		{
			byte[] len = new byte[4]; WriteInt(len, 0, _data.Length);
			_s.Write(len, 0, 4);
			byte[] body = new byte[4 + _data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)_type[i];
			Array.Copy(_data, 0, body, 4, _data.Length);
			_s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4]; WriteInt(c, 0, (int)~crc);
			_s.Write(c, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }
		public RenderTexture(int _width, int _height, int _depth) { width = _width; height = _height; depth = _depth; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		Bounds meshBounds = new Bounds(Vector3.zero, Vector3.one);
		/// <summary>
		/// These bounds stay a unit box unless set, whereas Unity recalculates a mesh's bounds when
		/// its vertices are assigned.
		/// </summary>
		public Bounds bounds { get { return meshBounds; } set { meshBounds = value; } }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		internal override Object CloneAsset()
		{
			Mesh m = new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), normals = (Vector3[])normals.Clone(), uv = (Vector2[])uv.Clone(), colors = (Color[])colors.Clone(), triangles = (int[])triangles.Clone() };
			m.meshBounds = meshBounds;
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh meshValue;
		public Mesh sharedMesh { get; set; }
		/// <summary>The first read makes a copy of the shared mesh for this filter, as the engine does.</summary>
		public Mesh mesh {
			get { if (meshValue == null) { meshValue = sharedMesh != null ? (Mesh)sharedMesh.CloneAsset() : new Mesh(); sharedMesh = meshValue; } return meshValue; }
			set { meshValue = value; sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material[] sharedMaterialList = new Material[0];
		bool instanced;
		public bool enabled { get; set; } = true;

		public Material sharedMaterial {
			get { return sharedMaterialList.Length > 0 ? sharedMaterialList[0] : null; }
			set { if (sharedMaterialList.Length == 0) sharedMaterialList = new Material[1]; sharedMaterialList[0] = value; instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])sharedMaterialList.Clone(); } set { sharedMaterialList = (Material[])value.Clone(); instanced = false; } }
		/// <summary>The first read gives this renderer copies of its materials, as the engine does.</summary>
		public Material material {
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; instanced = true; }
		}
		void Instance()
		{
			if (instanced) return;
			if (sharedMaterialList.Length == 0) sharedMaterialList = new[] { new Material() };
			for (int i = 0; i < sharedMaterialList.Length; i++) sharedMaterialList[i] = sharedMaterialList[i] != null ? (Material)sharedMaterialList[i].CloneAsset() : new Material();
			instanced = true;
		}

		public Bounds bounds {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				Bounds local = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z)));
				}
				return world;
			}
		}
		public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
	}
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public float startWidth { get; private set; } = 1f;
		public float endWidth { get; private set; } = 1f;
		public Color startColor { get; private set; } = Color.white;
		public Color endColor { get; private set; } = Color.white;
		public void SetVertexCount(int _count) { Array.Resize(ref positions, Math.Max(0, _count)); }
		public void SetPosition(int _index, Vector3 _position) { positions[_index] = _position; }
		public Vector3 GetPosition(int _index) { return positions[_index]; }
		public void SetWidth(float _start, float _end) { startWidth = _start; endWidth = _end; }
		public void SetColors(Color _start, Color _end) { startColor = _start; endColor = _end; }
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public int cullingMask { get; set; } = -1;
	}
	public class LensFlare : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
	public class Projector : Behaviour
	{
		public Material material { get; set; }
		public float orthographicSize { get; set; } = 10f;
		public float farClipPlane { get; set; } = 100f;
		public float nearClipPlane { get; set; } = 0.1f;
	}
	public class Skybox : Behaviour
	{
		public Material material { get; set; }
	}


	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		/// <summary>The viewport in normalized coordinates (0..1 of the screen).</summary>
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }

		public static Camera main {
			get {
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		/// <summary>
		/// This returns the main camera, whereas Unity's current is the camera now rendering and
		/// null outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }

		public int pixelWidth { get { return Math.Max(1, (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width))); } }
		public int pixelHeight { get { return Math.Max(1, (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height))); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>
		/// Render draws nothing and SetTargetBuffers ignores its buffers, whereas Unity renders the
		/// view into the camera's target.
		/// </summary>
		public void Render() { }
		public void SetTargetBuffers(RenderBuffer _color, RenderBuffer _depth) { }

		#region Projection
		public Vector3 ScreenToViewportPoint(Vector3 _p) { Rect r = pixelRect; return new Vector3((_p.x - r.x) / r.width, (_p.y - r.y) / r.height, _p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 _p) { Rect r = pixelRect; return new Vector3(r.x + _p.x * r.width, r.y + _p.y * r.height, _p.z); }

		/// <summary>The point in camera space (z forward) at viewport point _v and depth _v.z.</summary>
		Vector3 ViewportToCameraSpace(Vector3 _v)
		{
			float nx = _v.x * 2f - 1f, ny = _v.y * 2f - 1f;
			if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, _v.z);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(nx * t * aspect * _v.z, ny * t * _v.z, _v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 _v) { return transform.position + transform.rotation * ViewportToCameraSpace(_v); }
		public Vector3 ScreenToWorldPoint(Vector3 _p) { return ViewportToWorldPoint(ScreenToViewportPoint(_p)); }
		public Vector3 WorldToViewportPoint(Vector3 _p)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (_p - transform.position);
			float nx, ny;
			if (orthographic) { nx = c.x / (orthographicSize * aspect); ny = c.y / orthographicSize; }
			else {
				float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				float z = Math.Abs(c.z) < 1e-6f ? 1e-6f : c.z;
				nx = c.x / (z * t * aspect); ny = c.y / (z * t);
			}
			return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 _p) { return ViewportToScreenPoint(WorldToViewportPoint(_p)); }
		public Ray ViewportPointToRay(Vector3 _v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(_v.x, _v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(_v.x, _v.y, farClipPlane));
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 _p) { return ViewportPointToRay(ScreenToViewportPoint(_p)); }
		#endregion
	}

	public class Font : Object
	{
		public Material material { get; set; } = new Material();
	}

}
