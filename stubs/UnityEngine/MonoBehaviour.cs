// Engine stand-in: MonoBehaviour with coroutines (stepped each frame by the Loop) and Invoke timers
// by method name, plus the yield instructions the coroutines wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float _seconds) { seconds = _seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress here is only 0 before the operation is done and 1 after, whereas Unity reports
		/// values in between while the operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		internal object waitingOn;
		internal float resumeAt;
		internal int advancedFrame;
		internal Coroutine nested;
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Loop.InvokeTimer> invokes = new List<Loop.InvokeTimer>();
		internal bool started;

		public static void print(object _message) { Debug.Log(_message); }

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator _routine) { return StartCoroutine(_routine, null); }
		Coroutine StartCoroutine(IEnumerator _routine, string _methodName)
		{
			if (_routine == null) return null;
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { routine = _routine, owner = this, methodName = _methodName };
			coroutines.Add(c);
			Loop.Advance(c);
			return c;
		}
		public Coroutine StartCoroutine(string _methodName) { return StartCoroutine(_methodName, null); }
		public Coroutine StartCoroutine(string _methodName, object _value)
		{
			MethodInfo m = Messages.Find(GetType(), _methodName, _value == null ? 0 : 1);
			if (m == null) m = Messages.Find(GetType(), _methodName, -1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + _methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { _value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args), _methodName);
		}
		public void StopCoroutine(string _methodName) { foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == _methodName) Loop.Stop(c); }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) Loop.Stop(c); }
		#endregion

		#region Invoke
		public void Invoke(string _methodName, float _time) { AddInvoke(_methodName, _time, -1f); }
		void AddInvoke(string _methodName, float _time, float _repeatRate)
		{
			invokes.Add(new Loop.InvokeTimer { methodName = _methodName, at = Time.time + _time, repeatRate = _repeatRate });
		}
		public void CancelInvoke(string _methodName) { invokes.RemoveAll(i => i.methodName == _methodName); }
		#endregion
	}

	/// <summary>Finds and calls the engine's messages (Awake, Update, OnTriggerEnter...) by reflection, whatever their access.</summary>
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The method of that name taking the given number of parameters (-1: any count up to one).</summary>
		internal static MethodInfo Find(Type _type, string _name, int _parameters)
		{
			string key = _type.FullName + ":" + _name + ":" + _parameters;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = _type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Flags)) {
					if (m.Name != _name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (_parameters >= 0 ? n == _parameters : n <= 1) { found = m; break; }
				}
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		/// <summary>Calls the message if the component has it; an exception is logged and the frame goes on.</summary>
		internal static bool Send(Component _target, string _name, object _value)
		{
			MethodInfo m = Find(_target.GetType(), _name, -1);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { _value };
			if (ps.Length == 1 && _value == null && ps[0].ParameterType.IsValueType) args[0] = Activator.CreateInstance(ps[0].ParameterType);
			try {
				object result = m.Invoke(_target, args);
				if (result is IEnumerator && _target is MonoBehaviour && _target.gameObject.activeInHierarchy) ((MonoBehaviour)_target).StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e, _target);
			}
			catch (ArgumentException e) {
				Debug.LogException(e, _target);
			}
			return true;
		}
	}
}
