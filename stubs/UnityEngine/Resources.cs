// Engine stand-in: Resources reads the Resources folder copied beside the build (a text file is a
// TextAsset, a JSON file of "components"/"children" is a prefab, a JSON file with "$type" is an
// asset such as a ScriptableObject, art is a blank placeholder of the asked type); WWW fetches over
// HttpClient or reads a file:// or plain path; an AssetBundle is a JSON file of named assets in
// the same formats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The environment variable that may name another Resources folder.</summary>
		public const string ResourcesPathVariable = "RESOURCES_PATH";
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string Root {
			get {
				string path = Environment.GetEnvironmentVariable(ResourcesPathVariable);
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
			}
		}

		public static Object Load(string _path) { return Load(_path, typeof(Object)); }
		public static Object Load(string _path, Type _type)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(_path) ?? "");
			string name = Path.GetFileName(_path);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)) {
				if (Path.GetFileNameWithoutExtension(file) != name) continue;
				Object o = LoadFile(file, _type);
				if (o != null) return o;
			}
			return null;
		}

		public static Object[] LoadAll(string _path) { return LoadAll(_path, typeof(Object)); }
		public static Object[] LoadAll(string _path, Type _type)
		{
			string dir = Path.Combine(Root, _path);
			if (!Directory.Exists(dir)) {
				Object single = Load(_path, _type);
				return single != null ? new[] { single } : new Object[0];
			}
			List<Object> found = new List<Object>();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
				Object o = LoadFile(file, _type);
				if (o != null) found.Add(o);
			}
			return found.ToArray();
		}

		public static void UnloadAsset(Object _asset)
		{
			// Only drops the cached entries that hold this object, so the next Load of that file
			// builds a new object, and the object itself is left untouched. Unity's UnloadAsset
			// instead frees the asset from memory.
			foreach (var p in cache.Where(p => p.Value == _asset).ToList()) cache.Remove(p.Key);
		}
		internal static void ClearCache() { cache.Clear(); }

		/// <summary>The asset in the file, as the asked type, loaded once.</summary>
		static Object LoadFile(string _file, Type _type)
		{
			string key = _file + "|" + _type.FullName;
			Object cached;
			if (cache.TryGetValue(key, out cached) && cached != null) return cached;
			Object o = Assets.FromBytes(File.ReadAllBytes(_file), Path.GetExtension(_file), Path.GetFileNameWithoutExtension(_file), _type, _file);
			if (o != null) cache[key] = o;
			return o;
		}
	}

	/// <summary>Turns a file's bytes into the asset it holds.</summary>
	internal static class Assets
	{
		static readonly string[] textExtensions = { ".txt", ".xml", ".csv", ".bytes", ".html", ".htm", ".yaml", ".md" };
		static readonly Dictionary<string, Type> artExtensions = new Dictionary<string, Type> {
			{ ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) }, { ".psd", typeof(Texture2D) },
			{ ".mat", typeof(Material) }, { ".wav", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) },
			{ ".anim", typeof(AnimationClip) }, { ".ttf", typeof(Font) }, { ".shader", typeof(Shader) }, { ".fbx", typeof(Mesh) },
		};

		internal static Object FromBytes(byte[] _bytes, string _extension, string _name, Type _type, string _file)
		{
			string ext = _extension.ToLowerInvariant();
			Object result = null;
			if (_type == typeof(TextAsset) || textExtensions.Contains(ext)) {
				result = new TextAsset { name = _name, text = Encoding.UTF8.GetString(_bytes), bytes = _bytes };
			}
			else if (ext == ".json") {
				string text = Encoding.UTF8.GetString(_bytes);
				result = FromJson(text, _name, _type, _file);
			}
			else {
				Type art;
				Type kind = Serialization.IsArt(_type) ? _type : artExtensions.TryGetValue(ext, out art) ? art : null;
				if (kind != null) result = Serialization.Placeholder(kind, _name);
			}
			if (result is GameObject && typeof(Component).IsAssignableFrom(_type)) return ((GameObject)result).GetComponent(_type);
			return result != null && _type.IsInstanceOfType(result) ? result : null;
		}

		internal static Object FromJson(string _text, string _name, Type _type, string _file)
		{
			JsonDocument doc = JsonDocument.Parse(_text, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			JsonElement root = doc.RootElement;
			JsonElement typeName;
			if (root.ValueKind == JsonValueKind.Object && (root.TryGetProperty("components", out _) || root.TryGetProperty("children", out _))) {
				return Serialization.BuildPrefab(root, _name, _file);
			}
			if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out typeName)) {
				Type t = Loop.FindType(typeName.GetString());
				if (t == null) { Debug.LogError("[Resources] " + _file + ": no type " + typeName.GetString()); return null; }
				if (Serialization.IsArt(t)) return Serialization.Placeholder(t, _name);
				return Serialization.BuildAsset(root, t, _name, _file);
			}
			return new TextAsset { name = _name, text = _text, bytes = Encoding.UTF8.GetBytes(_text) };
		}
	}

	/// <summary>A bundle of named assets: a JSON object {"name": asset, ...} whose values are a text (a TextAsset) or JSON in the Resources formats.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, JsonElement> entries = new Dictionary<string, JsonElement>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		internal string source;

		internal static AssetBundle FromBytes(byte[] _bytes, string _source)
		{
			AssetBundle bundle = new AssetBundle { source = _source, name = Path.GetFileNameWithoutExtension(_source) };
			using (JsonDocument doc = JsonDocument.Parse(_bytes)) {
				foreach (JsonProperty p in doc.RootElement.EnumerateObject()) bundle.entries[p.Name] = p.Value.Clone();
			}
			return bundle;
		}

		public bool Contains(string _name) { return entries.ContainsKey(_name); }
		public Object Load(string _name) { return Load(_name, typeof(Object)); }
		public Object Load(string _name, Type _type)
		{
			JsonElement e;
			if (!entries.TryGetValue(_name, out e)) return null;
			string key = _name + "|" + _type.FullName;
			Object o;
			if (loaded.TryGetValue(key, out o)) return o;
			if (e.ValueKind == JsonValueKind.String) {
				string text = e.GetString();
				o = new TextAsset { name = _name, text = text, bytes = Encoding.UTF8.GetBytes(text) };
				if (!_type.IsInstanceOfType(o)) o = Serialization.IsArt(_type) ? Serialization.Placeholder(_type, _name) : null;
			}
			else {
				o = Assets.FromJson(e.GetRawText(), _name, _type, source + "#" + _name);
				if (o is GameObject && typeof(Component).IsAssignableFrom(_type)) o = ((GameObject)o).GetComponent(_type);
				if (o != null && !_type.IsInstanceOfType(o)) o = null;
			}
			if (o != null) loaded[key] = o;
			return o;
		}
		public void Unload(bool _unloadAllLoadedObjects)
		{
			if (_unloadAllLoadedObjects) foreach (Object o in loaded.Values) Object.DestroyImmediate(o);
			loaded.Clear();
			entries.Clear();
		}
	}


	/// <summary>A GET (or a POST when data is given) over HttpClient, or a read of a local file; done when the task ends.</summary>
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<byte[]> task;
		readonly int startFrame = Time.frameCount;
		AssetBundle bundle;
		public string url { get; private set; }

		public WWW(string _url) : this(_url, (byte[])null, null) { }
		public WWW(string _url, byte[] _postData) : this(_url, _postData, null) { }
		public WWW(string _url, byte[] _postData, Dictionary<string, string> _headers)
		{
			url = _url;
			task = Fetch(_url, _postData, _headers);
		}

		static async Task<byte[]> Fetch(string _url, byte[] _postData, Dictionary<string, string> _headers)
		{
			Uri uri;
			if (!Uri.TryCreate(_url, UriKind.Absolute, out uri) || uri.IsFile) {
				string path = uri != null && uri.IsFile ? uri.LocalPath : _url;
				return File.ReadAllBytes(path);
			}
			if (uri.Scheme != "http" && uri.Scheme != "https") throw new InvalidOperationException("unsupported URL " + _url);
			HttpRequestMessage request = new HttpRequestMessage(_postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (_postData != null) request.Content = new ByteArrayContent(_postData);
			if (_headers != null) {
				foreach (var h in _headers) {
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// The version is ignored and nothing is cached, so each call starts a new fetch. Unity
		/// keeps a versioned copy and serves it to later calls that pass the same version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string _url, int _version) { return new WWW(_url); }

		/// <summary>As in the engine, never on the frame the request was made.</summary>
		public bool isDone { get { return task.IsCompleted && Time.frameCount > startFrame; } }
		/// <summary>
		/// Jumps from 0 to 1 when isDone turns true, with no values in between. Unity reports the
		/// downloaded fraction as the fetch goes on.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error {
			get {
				if (!task.IsCompleted || !task.IsFaulted) return null;
				Exception e = task.Exception.GetBaseException();
				return e.Message;
			}
		}
		public byte[] bytes { get { return isDone && error == null ? task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// Always a new blank 2×2 texture, whatever was downloaded. Unity decodes the fetched PNG
		/// or JPG into the texture.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AssetBundle assetBundle {
			get {
				if (bundle == null && isDone && error == null) {
					try { bundle = AssetBundle.FromBytes(bytes, url); }
					catch (JsonException e) { Debug.LogError("The asset bundle '" + url + "' can't be loaded: " + e.Message); }
				}
				return bundle;
			}
		}
		public void Dispose() { }
	}
}
