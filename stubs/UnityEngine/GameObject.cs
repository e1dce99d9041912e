// Engine stand-in: GameObject, Component and Behaviour. Components by type or name, the shortcut
// properties, active state with Awake/OnEnable/OnDisable, tags and SendMessage by reflection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keptOnLoad;
		/// <summary>An asset (a prefab loaded from Resources) lives outside the scene and gets no messages.</summary>
		internal bool isAsset;
		string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string _name) : this(_name, new Type[0]) { }
		public GameObject(string _name, params Type[] _components)
		{
			name = _name;
			isAsset = Loop.creatingAssets;
			Component t = new Transform();
			t.owner = this;
			components.Add(t);
			if (!isAsset) Loop.Register(this);
			foreach (Type c in _components) AddComponent(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		/// <summary>
		/// Any int is kept as the layer in this stub, unlike Unity, which accepts only layers 0 to
		/// 31 and reports an error otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept as the tag in this stub, unlike Unity, which throws when a tag that
		/// is not defined in the Tag Manager is set.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }
		public bool CompareTag(string _tag) { return tagName == _tag; }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy {
			get {
				if (destroyed || isAsset) return false;
				Transform p = transform.parent;
				return activeSelfFlag && (p == null || p.gameObject.activeInHierarchy);
			}
		}
		[Obsolete("Use activeSelf, activeInHierarchy or SetActive")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool _value)
		{
			if (activeSelfFlag == _value) return;
			bool wasActive = activeInHierarchy;
			if (wasActive && !_value) Loop.Deactivate(this);
			activeSelfFlag = _value;
			if (!wasActive && activeInHierarchy) Loop.Activate(this);
		}

		#region Components
		public Component AddComponent(Type _type)
		{
			foreach (RequireComponent req in _type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 }) {
					if (t != null && GetComponent(t) == null) AddComponent(t);
				}
			}
			Component c = (Component)Activator.CreateInstance(_type, true);
			c.owner = this;
			components.Add(c);
			if (activeInHierarchy) Loop.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string _className)
		{
			Type t = Loop.FindType(_className);
			if (t == null) {
				Debug.LogError("Can't add component because class '" + _className + "' doesn't exist!");
				return null;
			}
			return AddComponent(t);
		}

		public Component GetComponent(Type _type)
		{
			foreach (Component c in components) if (!c.destroyed && _type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string _type)
		{
			foreach (Component c in components) if (!c.destroyed && c.GetType().Name == _type) return c;
			return null;
		}
		public Component[] GetComponents(Type _type) { return components.Where(c => !c.destroyed && _type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() where T : Component { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type _type) { return GetComponentsInChildren(_type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type _type) { return GetComponentsInChildren(_type, false); }
		public Component[] GetComponentsInChildren(Type _type, bool _includeInactive)
		{
			List<Component> found = new List<Component>();
			foreach (Transform t in transform.AllDescendants()) {
				if (!_includeInactive && !t.gameObject.activeInHierarchy && !(isAsset && t.gameObject.activeSelf)) continue;
				found.AddRange(t.gameObject.GetComponents(_type));
			}
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive) where T : Component { return GetComponentsInChildren(typeof(T), _includeInactive).Cast<T>().ToArray(); }
		/// <summary>
		/// This stub also returns components on inactive objects, unlike Unity, whose
		/// GetComponentInParent without includeInactive returns only components on active objects.
		/// </summary>
		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		#endregion

		#region Finding
		/// <summary>Finds an active object by name, or by a path such as "Parent/Child" ("/" first: from a root).</summary>
		public static GameObject Find(string _name)
		{
			if (_name.Contains("/")) {
				string path = _name.TrimStart('/');
				string first = path.Split('/')[0];
				string rest = path.Substring(first.Length).TrimStart('/');
				foreach (GameObject root in Loop.SceneObjects().Where(g => g.transform.parent == null && g.name == first)) {
					Transform t = rest.Length == 0 ? root.transform : root.transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				if (_name.StartsWith("/")) return null;
				foreach (GameObject go in Loop.SceneObjects()) {
					if (go.name != first || !go.activeInHierarchy) continue;
					Transform t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Loop.SceneObjects().FirstOrDefault(g => g.name == _name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string _tag) { return FindGameObjectWithTag(_tag); }
		public static GameObject FindGameObjectWithTag(string _tag) { return Loop.SceneObjects().FirstOrDefault(g => g.tag == _tag && g.activeInHierarchy); }
		#endregion

		#region Messages
		public void SendMessage(string _methodName) { SendMessage(_methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string _methodName, object _value) { SendMessage(_methodName, _value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string _methodName, object _value, SendMessageOptions _options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed && Messages.Send(c, _methodName, _value)) received = true;
			}
			if (!received && _options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + _methodName + " has no receiver!");
			}
		}
		#endregion

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which poses the object and its children as the
		/// clip does at that time.
		/// </summary>
		public void SampleAnimation(AnimationClip _clip, float _time) { }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string _tag) { return owner.CompareTag(_tag); }

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive) where T : Component { return owner.GetComponentsInChildren<T>(_includeInactive); }
		public T GetComponentInParent<T>() where T : Component { return owner.GetComponentInParent<T>(); }

		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Camera camera { get { return owner.camera; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Animation animation { get { return owner.animation; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }
		public GUIText guiText { get { return owner.guiText; } }

	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;
		/// <summary>Whether OnEnable has run without a matching OnDisable.</summary>
		internal bool enabledCalled;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (owner == null || !owner.activeInHierarchy || !awoken) return;
				if (value) Loop.Enable(this);
				else Loop.Disable(this);
			}
		}
	}
}
