// Engine stand-in: the engine's serialization, used twice. Instantiate copies the serialized fields
// of every component of a hierarchy into fresh components, pointing references inside the clone at
// the clone's own objects. Resources builds prefabs and assets from JSON files of serialized field
// values (format in the README: "components", "children", "$type", "@path" references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Type[] baseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object), typeof(ValueType) };

		static bool IsEngineType(Type _t) { return _t.Assembly == typeof(Object).Assembly; }

		/// <summary>The fields the engine would keep: public or [SerializeField], not static, readonly or [NonSerialized]. Engine types keep all their fields.</summary>
		internal static IEnumerable<FieldInfo> Fields(Type _type)
		{
			for (Type t = _type; t != null && !baseTypes.Contains(t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(InstanceFields)) {
					if (IsEngineType(t)) { if (!f.IsLiteral) yield return f; continue; }
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializable(f.FieldType)) continue;
					yield return f;
				}
			}
		}

		static bool IsSerializable(Type _t)
		{
			if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t)) return true;
			// Each level of an array or list is checked on its own, so a jagged array or a list of
			// lists counts as serializable here. For example, int[][] has rank 1 and its element
			// type int[] also has rank 1, so it passes. Unity does not serialize a nested array or
			// list.
			if (_t.IsArray) return _t.GetArrayRank() == 1 && IsSerializable(_t.GetElementType());
			if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(_t.GetGenericArguments()[0]);
			if (IsEngineType(_t)) return !typeof(Delegate).IsAssignableFrom(_t);
			if (_t.IsGenericType || _t.IsInterface || _t.IsAbstract || typeof(Delegate).IsAssignableFrom(_t)) return false;
			return _t.IsDefined(typeof(SerializableAttribute), false);
		}

		#region Instantiate
		internal static Object Clone(Object _original, Vector3? _position, Quaternion? _rotation)
		{
			GameObject sourceRoot = _original as GameObject ?? (_original is Component ? ((Component)_original).gameObject : null);
			if (sourceRoot == null) {
				Object copy = _original.CloneAsset();
				copy.name = _original.name + "(Clone)";
				if (copy is ScriptableObject) ((ScriptableObject)copy).Created();
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool saved = Loop.creatingAssets;
			Loop.creatingAssets = false;
			GameObject root;
			try {
				root = Build(sourceRoot, null, map);
			}
			finally {
				Loop.creatingAssets = saved;
			}
			foreach (var pair in map.ToArray()) {
				if (pair.Key is Component && !(pair.Key is Transform)) { CopyFields(pair.Key, pair.Value, map); FillNulls(pair.Value, 0); }
			}
			root.name = sourceRoot.name + "(Clone)";
			if (_position.HasValue) root.transform.position = _position.Value;
			if (_rotation.HasValue) root.transform.rotation = _rotation.Value;
			if (root.activeInHierarchy) Loop.Activate(root);
			return (Object)map[_original];
		}

		static GameObject Build(GameObject _source, GameObject _parent, Dictionary<object, object> _map)
		{
			GameObject g = new GameObject(_source.name);
			g.activeSelfFlag = _source.activeSelf;
			g.tag = _source.tag;
			g.layer = _source.layer;
			Transform t = g.transform, s = _source.transform;
			if (_parent != null) { t.parentTransform = _parent.transform; _parent.transform.children.Add(t); }
			t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
			_map[_source] = g;
			_map[s] = t;
			foreach (Component c in _source.components.Skip(1)) {
				if (c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = g;
				g.components.Add(copy);
				_map[c] = copy;
			}
			foreach (Transform child in s.children.ToArray()) if (!child.destroyed) Build(child.gameObject, g, _map);
			return g;
		}

		static void CopyFields(object _from, object _to, Dictionary<object, object> _map)
		{
			if (_from is Behaviour) ((Behaviour)_to).enabled = ((Behaviour)_from).enabled;
			foreach (FieldInfo f in Fields(_from.GetType())) f.SetValue(_to, CopyValue(f.GetValue(_from), _map, IsEngineType(f.DeclaringType)));
		}

		static object CopyValue(object _value, Dictionary<object, object> _map, bool _deep)
		{
			if (_value == null) return null;
			Type t = _value.GetType();
			if (t.IsPrimitive || t.IsEnum || _value is string || _value is Delegate || _value is Type) return _value;
			if (_value is Object) {
				object mapped;
				return _map.TryGetValue(_value, out mapped) ? mapped : _value;
			}
			if (t.IsValueType && !_deep) return _value;
			// The engine's own classes (curves, gradients) are copied whole.
			if (IsEngineType(t)) _deep = true;
			object done;
			// Shared references are kept: two fields that point at one plain object in the
			// original point at one copy in the clone, and a cycle resolves to the copy already
			// made instead of recursing. Unity serializes such objects inline, so each field gets
			// its own copy.
			if (_map.TryGetValue(_value, out done)) return done;
			if (_value is Array) {
				Array a = (Array)_value;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				_map[_value] = copy;
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), _map, _deep), i);
				return copy;
			}
			if (_value is IList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(t);
				_map[_value] = copy;
				foreach (object o in (IList)_value) copy.Add(CopyValue(o, _map, _deep));
				return copy;
			}
			if (!_deep && !IsSerializable(t)) return null;
			object result = RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) _map[_value] = result;
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType) {
				foreach (FieldInfo f in bt.GetFields(InstanceFields)) {
					if (!_deep && (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))) continue;
					f.SetValue(result, CopyValue(f.GetValue(_value), _map, _deep));
				}
			}
			return result;
		}
		#endregion

		/// <summary>As the engine's serializer does, a serialized string, array, list or serializable class is never null.</summary>
		internal static void FillNulls(object _target, int _depth)
		{
			if (_depth > 7 || IsEngineType(_target.GetType())) return;
			foreach (FieldInfo f in Fields(_target.GetType())) {
				Type t = f.FieldType;
				object v = f.GetValue(_target);
				if (v == null) {
					if (typeof(Object).IsAssignableFrom(t)) continue;
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) v = Activator.CreateInstance(t, true);
					else v = RuntimeHelpers.GetUninitializedObject(t);
					f.SetValue(_target, v);
				}
				if (!t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !(v is IList)) FillNulls(v, _depth + 1);
			}
		}

		#region Data files
		/// <summary>Resolves "@path" references inside the prefab being built.</summary>
		internal class Context
		{
			internal GameObject root;
			internal string file;
		}

		internal static GameObject BuildPrefab(JsonElement _json, string _name, string _file)
		{
			bool saved = Loop.creatingAssets;
			Loop.creatingAssets = true;
			try {
				var pending = new List<KeyValuePair<object, JsonElement>>();
				GameObject root = BuildObject(_json, null, _name, pending);
				Context ctx = new Context { root = root, file = _file };
				foreach (var p in pending) Apply(p.Key, p.Value, ctx);
				foreach (var p in pending) FillNulls(p.Key, 0);
				return root;
			}
			finally {
				Loop.creatingAssets = saved;
			}
		}

		static GameObject BuildObject(JsonElement _json, GameObject _parent, string _name, List<KeyValuePair<object, JsonElement>> _pending)
		{
			JsonElement v;
			GameObject g = new GameObject(_json.TryGetProperty("name", out v) ? v.GetString() : _name);
			if (_parent != null) { g.transform.parentTransform = _parent.transform; _parent.transform.children.Add(g.transform); }
			if (_json.TryGetProperty("active", out v)) g.activeSelfFlag = v.GetBoolean();
			if (_json.TryGetProperty("tag", out v)) g.tag = v.GetString();
			if (_json.TryGetProperty("layer", out v)) g.layer = v.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(v.GetString()) : v.GetInt32();
			if (_json.TryGetProperty("position", out v)) g.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
			if (_json.TryGetProperty("rotation", out v)) g.transform.localRotation = (Quaternion)Convert(v, typeof(Quaternion), null);
			if (_json.TryGetProperty("scale", out v)) g.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null);
			if (_json.TryGetProperty("components", out v)) {
				foreach (JsonElement c in v.EnumerateArray()) {
					string typeName = c.GetProperty("$type").GetString();
					Type type = Loop.FindType(typeName);
					if (type == null) { Debug.LogError("[Resources] no component type " + typeName); continue; }
					Component comp;
					if (type == typeof(Transform)) comp = g.transform;
					else {
						comp = (Component)Activator.CreateInstance(type, true);
						comp.owner = g;
						g.components.Add(comp);
					}
					_pending.Add(new KeyValuePair<object, JsonElement>(comp, c));
				}
			}
			if (_json.TryGetProperty("children", out v)) {
				foreach (JsonElement c in v.EnumerateArray()) BuildObject(c, g, "GameObject", _pending);
			}
			return g;
		}

		internal static Object BuildAsset(JsonElement _json, Type _type, string _name, string _file)
		{
			Object asset = (Object)Activator.CreateInstance(_type, true);
			asset.name = _name;
			Apply(asset, _json, new Context { file = _file });
			FillNulls(asset, 0);
			if (asset is ScriptableObject) ((ScriptableObject)asset).Created();
			return asset;
		}

		/// <summary>Sets the members named in the JSON object on the target (fields, or writable properties of engine types).</summary>
		static void Apply(object _target, JsonElement _json, Context _ctx)
		{
			Type type = _target.GetType();
			foreach (JsonProperty p in _json.EnumerateObject()) {
				if (p.Name == "$type") continue;
				if (p.Name == "$enabled") { ((Behaviour)_target).enabled = p.Value.GetBoolean(); continue; }
				FieldInfo field = null;
				for (Type t = type; t != null && field == null; t = t.BaseType) field = t.GetField(p.Name, InstanceFields);
				if (field != null) {
					field.SetValue(_target, Convert(p.Value, field.FieldType, _ctx));
					continue;
				}
				PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (prop != null && prop.CanWrite) {
					prop.SetValue(_target, Convert(p.Value, prop.PropertyType, _ctx));
					continue;
				}
				Debug.LogWarning("[Resources] " + (_ctx != null ? _ctx.file : "") + ": " + type.Name + " has no member " + p.Name);
			}
		}

		static readonly Type[] artTypes = { typeof(Material), typeof(Texture), typeof(AudioClip), typeof(Mesh), typeof(Shader), typeof(Font), typeof(AnimationClip), typeof(GUISkin) };
		internal static bool IsArt(Type _t) { return artTypes.Any(a => a.IsAssignableFrom(_t)); }

		/// <summary>A blank asset of the asked type standing in for missing art.</summary>
		internal static Object Placeholder(Type _type, string _name)
		{
			if (_type == typeof(Texture) || _type == typeof(Object)) _type = typeof(Texture2D);
			Object o = _type == typeof(Texture2D) ? new Texture2D(2, 2) : _type == typeof(Shader) ? Shader.Find(_name) : (Object)Activator.CreateInstance(_type, true);
			o.name = _name;
			return o;
		}

		static float[] Numbers(JsonElement _e)
		{
			if (_e.ValueKind == JsonValueKind.Array) return _e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
			List<float> list = new List<float>();
			foreach (string k in new[] { "x", "y", "z", "w" }) { JsonElement v; if (_e.TryGetProperty(k, out v)) list.Add(v.GetSingle()); }
			foreach (string k in new[] { "r", "g", "b", "a" }) { JsonElement v; if (_e.TryGetProperty(k, out v)) list.Add(v.GetSingle()); }
			return list.ToArray();
		}
		static float At(float[] _n, int _i, float _default = 0f) { return _i < _n.Length ? _n[_i] : _default; }

		internal static object Convert(JsonElement _e, Type _t, Context _ctx)
		{
			if (_e.ValueKind == JsonValueKind.Null) return _t.IsValueType ? Activator.CreateInstance(_t) : null;
			if (_t == typeof(string)) return _e.ValueKind == JsonValueKind.String ? _e.GetString() : _e.GetRawText();
			if (_t == typeof(bool)) return _e.ValueKind == JsonValueKind.Number ? _e.GetInt32() != 0 : _e.GetBoolean();
			if (_t.IsEnum) {
				if (_e.ValueKind == JsonValueKind.Number) return Enum.ToObject(_t, _e.GetInt64());
				return Enum.Parse(_t, _e.GetString());
			}
			if (_t.IsPrimitive || _t == typeof(decimal)) return System.Convert.ChangeType(_e.GetDouble(), _t);
			if (_t == typeof(Vector2)) { float[] n = Numbers(_e); return new Vector2(At(n, 0), At(n, 1)); }
			if (_t == typeof(Vector3)) { float[] n = Numbers(_e); return new Vector3(At(n, 0), At(n, 1), At(n, 2)); }
			if (_t == typeof(Vector4)) { float[] n = Numbers(_e); return new Vector4(At(n, 0), At(n, 1), At(n, 2), At(n, 3)); }
			if (_t == typeof(Quaternion)) { float[] n = Numbers(_e); return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(At(n, 0), At(n, 1), At(n, 2)); }
			if (_t == typeof(Color)) {
				if (_e.ValueKind == JsonValueKind.String) {
					string hex = _e.GetString().TrimStart('#');
					Func<int, float> c = i => i + 2 <= hex.Length ? System.Convert.ToInt32(hex.Substring(i, 2), 16) / 255f : 1f;
					return new Color(c(0), c(2), c(4), c(6));
				}
				float[] n = Numbers(_e); return new Color(At(n, 0), At(n, 1), At(n, 2), At(n, 3, 1f));
			}
			if (_t == typeof(Rect)) { float[] n = Numbers(_e); return new Rect(At(n, 0), At(n, 1), At(n, 2), At(n, 3)); }
			if (_t == typeof(LayerMask)) {
				if (_e.ValueKind == JsonValueKind.Number) return (LayerMask)_e.GetInt32();
				int mask = 0;
				foreach (JsonElement n in _e.EnumerateArray()) mask |= 1 << LayerMask.NameToLayer(n.GetString());
				return (LayerMask)mask;
			}
			if (_t == typeof(AnimationCurve)) {
				JsonElement keys = _e.ValueKind == JsonValueKind.Array ? _e : _e.GetProperty("keys");
				return new AnimationCurve(keys.EnumerateArray().Select(k => { float[] n = Numbers(k); return new Keyframe(At(n, 0), At(n, 1), At(n, 2), At(n, 3)); }).ToArray());
			}
			if (typeof(Object).IsAssignableFrom(_t)) return ConvertReference(_e, _t, _ctx);
			if (_t.IsArray) {
				Type et = _t.GetElementType();
				JsonElement[] items = _e.EnumerateArray().ToArray();
				Array a = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], et, _ctx), i);
				return a;
			}
			if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) {
				Type et = _t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(_t);
				foreach (JsonElement item in _e.EnumerateArray()) list.Add(Convert(item, et, _ctx));
				return list;
			}
			object obj = _t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(_t, true) : RuntimeHelpers.GetUninitializedObject(_t);
			Apply(obj, _e, _ctx);
			return obj;
		}

		static object ConvertReference(JsonElement _e, Type _t, Context _ctx)
		{
			if (_e.ValueKind == JsonValueKind.Object) {
				JsonElement typeName;
				Type type = _e.TryGetProperty("$type", out typeName) ? Loop.FindType(typeName.GetString()) : _t;
				Object o = IsArt(type) ? Placeholder(type, "") : (Object)Activator.CreateInstance(type, true);
				Apply(o, _e, _ctx);
				return o;
			}
			string s = _e.GetString();
			if (s.StartsWith("@")) {
				if (_ctx == null || _ctx.root == null) { Debug.LogError("[Resources] reference " + s + " outside a prefab"); return null; }
				string path = s.Substring(1);
				Transform t = path.Length == 0 ? _ctx.root.transform : _ctx.root.transform.Find(path);
				if (t == null) { Debug.LogError("[Resources] " + _ctx.file + ": no object at " + s); return null; }
				if (_t == typeof(GameObject)) return t.gameObject;
				if (_t == typeof(Object)) return t.gameObject;
				Component c = t.gameObject.GetComponent(_t);
				if (c == null) Debug.LogError("[Resources] " + _ctx.file + ": no " + _t.Name + " at " + s);
				return c;
			}
			if (IsArt(_t)) return Placeholder(_t, s);
			Object loaded = Resources.Load(s, _t == typeof(Object) ? typeof(Object) : _t);
			if (loaded == null) Debug.LogError("[Resources] " + (_ctx != null ? _ctx.file : "") + ": no resource " + s + " of type " + _t.Name);
			return loaded;
		}
		#endregion
	}
}
