// Engine stand-in: ScriptableObject, TextAsset, the attributes the scripts carry, PlayerPrefs (a
// real store kept in a file under Application.persistentDataPath) and the Android bridge, which
// hands a call to a stand-in of the Java class when stubs/ has one and logs the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>The instances made in code; a fresh start (Loop.Reset) destroys them.</summary>
		internal static readonly List<ScriptableObject> made = new List<ScriptableObject>();

		public static ScriptableObject CreateInstance(Type _type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(_type, true);
			o.name = "";
			made.Add(o);
			o.Created();
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		internal void Created()
		{
			MethodCall("Awake");
			MethodCall("OnEnable");
		}
		void MethodCall(string _name)
		{
			var m = GetType().GetMethod(_name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null) return;
			try { m.Invoke(this, null); }
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
		public byte[] bytes { get; internal set; } = new byte[0];
		public override string ToString() { return text; }
	}

	#region Attributes
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string _menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type _requiredComponent) { m_Type0 = _requiredComponent; }
		public RequireComponent(Type _requiredComponent, Type _requiredComponent2) { m_Type0 = _requiredComponent; m_Type1 = _requiredComponent2; }
		public RequireComponent(Type _requiredComponent, Type _requiredComponent2, Type _requiredComponent3) { m_Type0 = _requiredComponent; m_Type1 = _requiredComponent2; m_Type2 = _requiredComponent3; }
	}
	#endregion

	/// <summary>Kept in PlayerPrefs.json under the persistent data folder: read on first use, written by Save() and at quit.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> store;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Store {
			get {
				string path = FilePath;
				if (store == null || loadedFrom != path) {
					loadedFrom = path;
					store = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
				}
				return store;
			}
		}
		static void Set(string _key, object _value) { Store[_key] = JsonSerializer.SerializeToElement(_value); }

		public static bool HasKey(string _key) { return Store.ContainsKey(_key); }
		public static void SetInt(string _key, int _value) { Set(_key, _value); }
		public static void SetFloat(string _key, float _value) { Set(_key, _value); }
		public static void SetString(string _key, string _value) { Set(_key, _value ?? ""); }
		public static int GetInt(string _key) { return GetInt(_key, 0); }
		public static int GetInt(string _key, int _default)
		{
			JsonElement v;
			return Store.TryGetValue(_key, out v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : _default;
		}
		public static float GetFloat(string _key, float _default)
		{
			JsonElement v;
			return Store.TryGetValue(_key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : _default;
		}
		public static string GetString(string _key) { return GetString(_key, ""); }
		public static string GetString(string _key, string _default)
		{
			JsonElement v;
			return Store.TryGetValue(_key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : _default;
		}
		public static void Save()
		{
			if (store == null) return;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
		}
		/// <summary>Forgets what is in memory, so the next read comes from the file (a new start of the program).</summary>
		internal static void Reload() { store = null; }
	}

	/// <summary>The Android bridge: no Java here. A static call reaches the stand-in class of the same full
	/// name in stubs/ when there is one (the ads library's); otherwise it is logged and returns nothing.</summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string _className, params object[] _args) { className = _className; Debug.Log("[Android] new " + _className); }
		public void CallStatic(string _method, params object[] _args) { Native(_method, _args); }
		public T CallStatic<T>(string _method, params object[] _args) { object r = Native(_method, _args); return r is T ? (T)r : Default<T>(_method); }
		object Native(string _method, object[] _args)
		{
			Debug.Log("[Android] " + className + "." + _method);
			Type type = typeof(AndroidJavaObject).Assembly.GetType(className);
			var m = type == null ? null : Array.Find(type.GetMethods(), x => x.IsStatic && x.Name == _method && x.GetParameters().Length == _args.Length);
			try { return m == null ? null : m.Invoke(null, _args); }
			catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
		}
		public T Get<T>(string _field) { return Default<T>(_field); }
		public T GetStatic<T>(string _field) { return Default<T>(_field); }
		public void Set<T>(string _field, T _value) { }
		public void Dispose() { }
		static T Default<T>(string _name)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(_name);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className) { }
	}
}
