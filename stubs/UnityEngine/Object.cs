// Engine stand-in: the base of every engine object, with the engine's null semantics (a destroyed
// object compares equal to null), destruction at the end of the frame, objects kept across scene
// loads, instantiation of whole hierarchies and the object finders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;
		readonly int instanceId = nextInstanceId++;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return instanceId; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object _other) { return this == (_other as Object); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object _o) { return ReferenceEquals(_o, null) || _o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (IsNull(a) && IsNull(b)) return true;
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object _o) { return !IsNull(_o); }

		#region Destruction
		public static void Destroy(Object _obj) { Destroy(_obj, 0f); }
		public static void Destroy(Object _obj, float _delay)
		{
			if (IsNull(_obj)) return;
			Loop.ScheduleDestroy(_obj, _delay);
		}
		public static void DestroyImmediate(Object _obj) { DestroyImmediate(_obj, false); }
		/// <summary>
		/// _allowDestroyingAssets is ignored and the object is destroyed at once, whereas Unity
		/// refuses to destroy an asset unless this argument is true.
		/// </summary>
		public static void DestroyImmediate(Object _obj, bool _allowDestroyingAssets)
		{
			if (IsNull(_obj)) return;
			Loop.DestroyNow(_obj);
		}
		public static void DontDestroyOnLoad(Object _target)
		{
			GameObject go = _target as GameObject ?? (_target is Component ? ((Component)_target).gameObject : null);
			if (go == null) return;
			go.transform.root.gameObject.keptOnLoad = true;
		}
		#endregion

		#region Instantiation
		public static Object Instantiate(Object _original)
		{
			if (IsNull(_original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Serialization.Clone(_original, null, null);
		}
		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			if (IsNull(_original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Serialization.Clone(_original, _position, _rotation);
		}

		/// <summary>Copy of a plain asset (material, mesh, scriptable object...).</summary>
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			typeof(Object).GetField("instanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(copy, nextInstanceId++);
			copy.destroyed = false;
			return copy;
		}
		#endregion

		#region Finders
		public static Object[] FindObjectsOfType(Type _type)
		{
			if (typeof(GameObject).IsAssignableFrom(_type)) return Loop.SceneObjects().Where(g => g.activeInHierarchy).ToArray();
			List<Object> found = new List<Object>();
			foreach (GameObject go in Loop.SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (!c.destroyed && _type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type _type) { return FindObjectsOfType(_type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindSceneObjectsOfType(Type _type) { return FindObjectsOfType(_type); }
		#endregion
	}

}
