// Stand-in for the iTween library: ValueTo, FadeTo and RotateTo run as a component on the target that
// advances every frame, linear from the value found when it starts (after its delay) to the asked one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private enum TweenKind
	{
		Value,
		Fade,
		Rotate
	}

	private TweenKind kind;
	private Hashtable args;
	private float duration;
	private float delayLeft;
	private bool ignoreTimeScale;
	private float elapsed;
	private bool started;
	private bool stopped;
	private float lastRealtime;

	// Value
	private float fromValue;
	private float toValue;
	// Fade
	private Renderer[] renderers;
	private float[] fromAlphas;
	private float toAlpha;
	// Rotate
	private bool isLocal;
	private Quaternion fromRotation;
	private Quaternion toRotation;

	#region Public methods
	public static Hashtable Hash(params object[] _args)
	{
		Hashtable hash = new Hashtable();
		if (_args.Length % 2 != 0)
		{
			Debug.LogError("[iTween] Hash needs name and value pairs");
			return hash;
		}

		for (int i = 0; i < _args.Length; i += 2)
			hash[_args[i].ToString().ToLowerInvariant()] = _args[i + 1];
		return hash;
	}

	/// <summary>
	/// Sends "onupdate" with the value between "from" and "to" every frame, to "onupdatetarget"
	/// or else to the target.
	/// </summary>
	public static void ValueTo(GameObject _target, Hashtable _args)
	{
		launch(_target, TweenKind.Value, _args);
	}

	/// <summary>
	/// Takes the colour alpha of the target's renderers (and its children's) to "alpha".
	/// </summary>
	public static void FadeTo(GameObject _target, Hashtable _args)
	{
		launch(_target, TweenKind.Fade, _args);
	}

	/// <summary>
	/// Turns the target to the euler angles "rotation", in local space when "islocal".
	/// </summary>
	public static void RotateTo(GameObject _target, Hashtable _args)
	{
		launch(_target, TweenKind.Rotate, _args);
	}

	public static void Stop(GameObject _target)
	{
		foreach (iTween tween in _target.GetComponents<iTween>())
			tween.finish();
	}
	#endregion

	private static void launch(GameObject _target, TweenKind _kind, Hashtable _args)
	{
		iTween tween = _target.AddComponent<iTween>();
		tween.kind = _kind;
		tween.args = _args;
		tween.duration = getFloat(_args, "time", 1f);
		tween.delayLeft = getFloat(_args, "delay", 0f);
		tween.ignoreTimeScale = _args.ContainsKey("ignoretimescale") && Convert.ToBoolean(_args["ignoretimescale"]);
		tween.lastRealtime = Time.realtimeSinceStartup;
	}

	private static float getFloat(Hashtable _args, string _name, float _default)
	{
		return _args.ContainsKey(_name) ? Convert.ToSingle(_args[_name]) : _default;
	}

	#region MonoBehaviour
	private void Update()
	{
		if (stopped || args == null)
			return;

		float deltaTime = Time.deltaTime;
		if (ignoreTimeScale)
			deltaTime = Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;

		if (delayLeft > 0f)
		{
			delayLeft -= deltaTime;
			if (delayLeft > 0f)
				return;
			deltaTime = -delayLeft;
			delayLeft = 0f;
		}

		if (!started)
		{
			started = true;
			begin();
		}

		elapsed += deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		apply(t);

		// A finished tween sends no "oncomplete" message, and no "looptype" repeats it. iTween
		// itself supports both.
		if (t >= 1f)
			finish();
	}
	#endregion

	private void begin()
	{
		switch (kind)
		{
			case TweenKind.Value:
				fromValue = getFloat(args, "from", 0f);
				toValue = getFloat(args, "to", 0f);
				break;

			case TweenKind.Fade:
				bool includeChildren = !args.ContainsKey("includechildren") || Convert.ToBoolean(args["includechildren"]);
				renderers = includeChildren ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
				fromAlphas = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
					fromAlphas[i] = renderers[i].material.color.a;
				toAlpha = getFloat(args, "alpha", 0f);
				break;

			case TweenKind.Rotate:
				isLocal = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
				fromRotation = isLocal ? transform.localRotation : transform.rotation;
				toRotation = Quaternion.Euler(args.ContainsKey("rotation") ? (Vector3)args["rotation"] : Vector3.zero);
				break;
		}
	}

	/// <summary>
	/// Progress goes in unchanged, so every tween here is linear and any "easetype" is ignored.
	/// iTween itself eases, by default with easeOutExpo.
	/// </summary>
	private void apply(float _t)
	{
		switch (kind)
		{
			case TweenKind.Value:
				float value = fromValue + (toValue - fromValue) * _t;
				GameObject receiver = args.ContainsKey("onupdatetarget") ? (GameObject)args["onupdatetarget"] : gameObject;
				if (args.ContainsKey("onupdate"))
					receiver.SendMessage((string)args["onupdate"], value);
				break;

			case TweenKind.Fade:
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] == null)
						continue;
					Color color = renderers[i].material.color;
					color.a = fromAlphas[i] + (toAlpha - fromAlphas[i]) * _t;
					renderers[i].material.color = color;
				}
				break;

			case TweenKind.Rotate:
				Quaternion rotation = _t >= 1f ? toRotation : Quaternion.Slerp(fromRotation, toRotation, _t);
				if (isLocal)
					transform.localRotation = rotation;
				else
					transform.rotation = rotation;
				break;
		}
	}

	private void finish()
	{
		stopped = true;
		enabled = false;
		Destroy(this);
	}
}
