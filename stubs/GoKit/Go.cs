// Stand-in for the GoKit tween library: Go starts tweens and advances them every frame from a hidden,
// kept GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static Go instance;

	private readonly List<AbstractTween> tweens = new List<AbstractTween>();
	private float lastRealtime;

	#region Public methods
	public static Tween to(object _target, float _duration, TweenConfig _config)
	{
		Tween tween = new Tween(_target, _duration, _config);
		tween.play();
		return tween;
	}

	/// <summary>
	/// Runs from the config's values back to the target's current ones.
	/// </summary>
	public static Tween from(object _target, float _duration, TweenConfig _config)
	{
		Tween tween = new Tween(_target, _duration, _config);
		tween.isFrom = true;
		tween.play();
		return tween;
	}

	public static void killAllTweensWithTarget(object _target)
	{
		if (instance == null)
			return;

		foreach (AbstractTween tween in instance.tweens.ToArray())
		{
			Tween single = tween as Tween;
			if (single != null && ReferenceEquals(single.target, _target))
				single.destroy();
		}
	}
	#endregion

	#region Tween list
	internal static void addTween(AbstractTween _tween)
	{
		if (instance == null)
		{
			GameObject owner = new GameObject("GoKit");
			DontDestroyOnLoad(owner);
			instance = owner.AddComponent<Go>();
			instance.lastRealtime = Time.realtimeSinceStartup;
		}

		if (!instance.tweens.Contains(_tween))
			instance.tweens.Add(_tween);
	}

	internal static void removeTween(AbstractTween _tween)
	{
		if (instance != null)
			instance.tweens.Remove(_tween);
	}
	#endregion

	#region MonoBehaviour
	private void Update()
	{
		// Time that ignores timeScale; a zero timeScale leaves only the real clock to measure it.
		float unscaledDeltaTime = Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;

		foreach (AbstractTween tween in tweens.ToArray())
		{
			if (tween.state != AbstractTween.TweenState.Running)
			{
				tweens.Remove(tween);
				continue;
			}

			try
			{
				float deltaTime = tween.updateType == UpdateType.TimeScaleIndependentUpdate ? unscaledDeltaTime : Time.deltaTime;
				if (tween.step(deltaTime) >= 0f)
					tweens.Remove(tween);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				if (tween.state != AbstractTween.TweenState.Running)
					tweens.Remove(tween);
			}
		}
	}
	#endregion
}
