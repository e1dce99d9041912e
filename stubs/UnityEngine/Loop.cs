// Engine stand-in, not an engine API: the frame loop that the host (the Player, the tests) drives.
// It keeps the scene's objects, sends Awake/OnEnable/Start/Update/LateUpdate/OnGUI/OnDisable/OnDestroy,
// steps coroutines and Invoke timers, destroys objects at the end of the frame and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives a simulated player loop for the host. Step advances time and snapshots Input, then
	/// sends each live behaviour Start, FixedUpdate and Update. It then runs invoke timers and
	/// coroutines, then LateUpdate and OnGUI, and finally end-of-frame coroutines and due destroys.
	/// A level requested inside a frame loads only after that frame ends. Reset clears the scene,
	/// the destroy queue, and the time, input and Random state for a fresh start.
	/// </summary>
	public static class Loop
	{
		internal class InvokeTimer
		{
			internal string methodName;
			internal float at;
			internal float repeatRate;
		}

		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static string pendingLevel;
		static bool inFrame;
		internal static bool creatingAssets;

		/// <summary>True once the game called Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		#region Scenes
		/// <summary>Lets the host say what a scene holds: the builder makes its objects when the scene loads.</summary>
		public static void RegisterScene(string _name, Action _build)
		{
			if (!sceneNames.Contains(_name)) sceneNames.Add(_name);
			sceneBuilders[_name] = _build;
		}
		/// <summary>Lets the host make a prefab that a scene's field names: what _build makes lies outside the scene until Instantiate copies it.</summary>
		public static T MakePrefab<T>(Func<T> _build)
		{
			creatingAssets = true;
			try { return _build(); }
			finally { creatingAssets = false; }
		}
		internal static string SceneName(int _index) { return _index >= 0 && _index < sceneNames.Count ? sceneNames[_index] : null; }
		internal static int SceneIndex(string _name) { return sceneNames.IndexOf(_name); }

		internal static void RequestLevel(string _name)
		{
			pendingLevel = _name;
			if (!inFrame) LoadPendingLevel();
		}

		static void LoadPendingLevel()
		{
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in sceneObjects.ToArray()) {
				if (go.transform.parent == null && !go.keptOnLoad && !go.destroyed) DestroyNow(go);
			}
			Application.loadedLevelName = level;
			Application.loadedLevel = SceneIndex(level);
			Time.levelLoadTime = Time.time;
			Action build;
			if (sceneBuilders.TryGetValue(level, out build)) build();
			Debug.Log("[Engine] Level '" + level + "' loaded");
			foreach (GameObject go in sceneObjects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Messages.Send(c, "OnLevelWasLoaded", Application.loadedLevel);
			}
		}
		#endregion

		#region Frames
		/// <summary>Runs one frame of _deltaTime seconds (scaled by Time.timeScale for the game).</summary>
		public static void Step(float _deltaTime)
		{
			inFrame = true;
			try {
				Time.Advance(_deltaTime);
				Input.BeginFrame();
				foreach (Behaviour b in Live()) Start(b);
				// FixedUpdate runs exactly once per Step whatever _deltaTime is, while Unity runs
				// it zero or more times per frame on a fixed timestep.
				foreach (Behaviour b in Live()) Call(b, "FixedUpdate");
				foreach (Behaviour b in Live()) { Start(b); Call(b, "Update"); }
				RunInvokes();
				RunCoroutines(false);
				foreach (Behaviour b in Live()) Call(b, "LateUpdate");
				GUI.BeginPass();
				foreach (Behaviour b in Live()) Call(b, "OnGUI");
				GUI.pressed = null;
				RunCoroutines(true);
				RunDestroyQueue();
			}
			finally {
				inFrame = false;
			}
			if (pendingLevel != null) LoadPendingLevel();
			Input.EndFrame();
		}

		/// <summary>Runs frames of _deltaTime until _seconds of unscaled time have passed.</summary>
		public static void Run(float _seconds, float _deltaTime = 1f / 30f)
		{
			for (float t = 0; t < _seconds - 1e-6f; t += _deltaTime) Step(_deltaTime);
		}

		/// <summary>Runs frames until the condition holds or _maxSeconds have passed; returns the condition.</summary>
		public static bool RunUntil(Func<bool> _condition, float _maxSeconds, float _deltaTime = 1f / 30f)
		{
			for (float t = 0; t < _maxSeconds; t += _deltaTime) {
				if (_condition()) return true;
				Step(_deltaTime);
			}
			return _condition();
		}

		/// <summary>Ends the session: sends OnApplicationQuit, saves PlayerPrefs, destroys every object and resets time.</summary>
		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
			Reset();
		}

		/// <summary>Sends OnApplicationPause(_paused) to every active script, as the device does.</summary>
		public static void Pause(bool _paused) { SendToAll("OnApplicationPause", _paused); }

		/// <summary>Destroys every object (kept ones too) and starts time again: a fresh start of the program.</summary>
		public static void Reset()
		{
			// Again while the teardown's own messages make objects (a singleton asked for after it went).
			while (sceneObjects.Exists(g => g.transform.parent == null && !g.destroyed))
				foreach (GameObject go in sceneObjects.ToArray()) if (go.transform.parent == null && !go.destroyed) DestroyNow(go);
			sceneObjects.Clear();
			foreach (ScriptableObject o in ScriptableObject.made) DestroyNow(o);
			ScriptableObject.made.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
			QuitRequested = false;
			Application.loadedLevelName = "";
			Application.loadedLevel = -1;
			Resources.ClearCache();
			PlayerPrefs.Reload();
			Input.Reset();
			Time.Reset();
			Random.Reset();
			Application.isEditor = Debug.isDebugBuild = false;
		}

		static void SendToAll(string _message, object _value)
		{
			foreach (GameObject go in sceneObjects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Messages.Send(c, _message, _value);
			}
		}

		internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.Where(g => !g.destroyed).ToArray(); }

		/// <summary>The enabled behaviours on active objects, in creation order.</summary>
		static IEnumerable<Behaviour> Live()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in sceneObjects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is Behaviour && ((Behaviour)c).enabled && c.awoken) list.Add((Behaviour)c);
			}
			foreach (Behaviour b in list) if (!b.destroyed && b.enabled && b.owner.activeInHierarchy) yield return b;
		}

		static void Start(Behaviour _b)
		{
			MonoBehaviour m = _b as MonoBehaviour;
			if (m == null || m.started) return;
			m.started = true;
			Messages.Send(m, "Start", null);
		}

		static void Call(Behaviour _b, string _message)
		{
			if (Messages.Find(_b.GetType(), _message, 0) != null) Messages.Send(_b, _message, null);
		}

		static void RunInvokes()
		{
			foreach (GameObject go in sceneObjects.ToArray()) {
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour m = c as MonoBehaviour;
					if (m == null || m.destroyed || m.invokes.Count == 0) continue;
					foreach (InvokeTimer timer in m.invokes.ToArray()) {
						if (m.destroyed || !m.invokes.Contains(timer) || Time.time < timer.at) continue;
						if (timer.repeatRate > 0) timer.at += timer.repeatRate;
						else m.invokes.Remove(timer);
						MethodInfo method = Messages.Find(m.GetType(), timer.methodName, 0);
						if (method == null) {
							Debug.LogError("Trying to Invoke method: " + m.GetType().Name + "." + timer.methodName + " couldn't be called.");
							m.invokes.Remove(timer);
							continue;
						}
						Messages.Send(m, timer.methodName, null);
					}
				}
			}
		}
		#endregion

		#region Coroutines
		internal static void Advance(Coroutine _c)
		{
			_c.advancedFrame = Time.frameCount;
			bool more;
			try {
				more = _c.routine.MoveNext();
			}
			catch (Exception e) {
				Debug.LogException(e, _c.owner);
				more = false;
			}
			if (!more) { Finish(_c); return; }
			object wait = _c.routine.Current;
			_c.waitingOn = wait;
			if (wait is WaitForSeconds) _c.resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
			else if (wait is IEnumerator) {
				_c.nested = _c.owner.StartCoroutine((IEnumerator)wait);
			}
			else if (wait is Coroutine) _c.nested = (Coroutine)wait;
		}

		static void Finish(Coroutine _c)
		{
			_c.done = true;
			_c.owner.coroutines.Remove(_c);
		}

		internal static void Stop(Coroutine _c)
		{
			if (_c.done) return;
			Finish(_c);
		}

		static bool Ready(Coroutine _c, bool _endOfFrame)
		{
			object w = _c.waitingOn;
			if (w is WaitForEndOfFrame) return _endOfFrame;
			if (_endOfFrame) return false;
			if (_c.advancedFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= _c.resumeAt;
			if (w is IEnumerator || w is Coroutine) return _c.nested == null || _c.nested.done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void RunCoroutines(bool _endOfFrame)
		{
			foreach (GameObject go in sceneObjects.ToArray()) {
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour m = c as MonoBehaviour;
					if (m == null || m.coroutines.Count == 0) continue;
					foreach (Coroutine co in m.coroutines.ToArray()) {
						if (co.done || m.destroyed || !go.activeInHierarchy) continue;
						if (Ready(co, _endOfFrame)) Advance(co);
					}
				}
			}
		}
		#endregion

		#region Life cycle
		internal static void Register(GameObject _go) { sceneObjects.Add(_go); }

		/// <summary>Awake, then OnEnable, for a component on an active object.</summary>
		internal static void Wake(Component _c)
		{
			if (!_c.awoken) {
				_c.awoken = true;
				if (_c is MonoBehaviour) Messages.Send(_c, "Awake", null);
			}
			Behaviour b = _c as Behaviour;
			if (b != null && !b.destroyed && b.enabled && !b.enabledCalled && b.owner.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour _b)
		{
			_b.enabledCalled = true;
			if (_b is MonoBehaviour) Messages.Send(_b, "OnEnable", null);
		}

		internal static void Disable(Behaviour _b)
		{
			if (!_b.enabledCalled) return;
			_b.enabledCalled = false;
			if (_b is MonoBehaviour) Messages.Send(_b, "OnDisable", null);
		}

		/// <summary>Wakes every component of the hierarchy that has become active.</summary>
		internal static void Activate(GameObject _go)
		{
			List<Component> all = new List<Component>();
			foreach (Transform t in _go.transform.AllDescendants()) {
				if (t.gameObject.activeInHierarchy) all.AddRange(t.gameObject.components);
			}
			foreach (Component c in all) if (!c.destroyed && c.owner.activeInHierarchy) Wake(c);
		}

		/// <summary>OnDisable for every enabled behaviour of the hierarchy, and its coroutines stop.</summary>
		internal static void Deactivate(GameObject _go)
		{
			foreach (Transform t in _go.transform.AllDescendants()) {
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components.ToArray()) {
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed) continue;
					if (b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
					Disable(b);
				}
			}
		}

		internal static void ScheduleDestroy(Object _obj, float _delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(_obj, Time.time + _delay));
		}

		static void RunDestroyQueue()
		{
			for (int guard = 0; guard < 100; guard++) {
				var due = destroyQueue.Where(p => p.Value <= Time.time).ToList();
				if (due.Count == 0) return;
				foreach (var p in due) destroyQueue.Remove(p);
				foreach (var p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object _obj)
		{
			if (_obj.destroyed) return;
			GameObject go = _obj as GameObject;
			Component comp = _obj as Component;
			if (comp is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (go != null) {
				if (go.activeInHierarchy) Deactivate(go);
				List<Transform> all = go.transform.AllDescendants().ToList();
				foreach (Transform t in all) {
					foreach (Component c in t.gameObject.components.ToArray()) {
						if (c.awoken && c is MonoBehaviour) Messages.Send(c, "OnDestroy", null);
						if (c is MonoBehaviour) { ((MonoBehaviour)c).invokes.Clear(); }
						c.destroyed = true;
					}
					t.gameObject.destroyed = true;
					sceneObjects.Remove(t.gameObject);
				}
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				return;
			}
			if (comp != null) {
				Behaviour b = comp as Behaviour;
				if (b != null && comp.owner.activeInHierarchy) {
					if (b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
					Disable(b);
				}
				if (comp.awoken && comp is MonoBehaviour) Messages.Send(comp, "OnDestroy", null);
				if (comp is MonoBehaviour) ((MonoBehaviour)comp).invokes.Clear();
				comp.destroyed = true;
				comp.owner.components.Remove(comp);
				return;
			}
			_obj.destroyed = true;
		}
		#endregion

		#region Types
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		/// <summary>A type of the loaded assemblies by its name or full name (for AddComponent(string) and the data files).</summary>
		public static Type FindType(string _name)
		{
			Type found;
			if (types.TryGetValue(_name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] all;
				try { all = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				found = all.FirstOrDefault(t => t.FullName == _name) ?? all.FirstOrDefault(t => t.Name == _name && typeof(Object).IsAssignableFrom(t));
				if (found != null) break;
			}
			if (found != null) types[_name] = found;
			return found;
		}
		#endregion
	}
}
