// Stand-in for the GoKit tween library: a single tween that moves the members named in its config on
// one target, with delay, easing, iterations and ping-pong loops.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tween : AbstractTween
{
	public EaseType easeType;

	internal readonly object target;
	internal bool isFrom;

	private readonly float duration;
	private readonly float delay;
	private readonly int iterations;
	private readonly LoopType loopType;
	private readonly List<TweenProperty> properties = new List<TweenProperty>();

	private float delayLeft;
	private float elapsed;
	private bool started;

	public Tween(object _target, float _duration, TweenConfig _config, Action<AbstractTween> _onComplete = null)
	{
		target = _target;
		duration = _duration;
		delay = _config.delay;
		iterations = _config.iterations;
		loopType = _config.loopType;
		easeType = _config.easeType;
		updateType = _config.updateType;
		onCompleteHandler = _onComplete != null ? _onComplete : _config.onCompleteHandler;

		// A config may be shared by many tweens, so each tween works on its own copies.
		foreach (TweenProperty property in _config.properties)
			properties.Add(property.copy());

		delayLeft = delay;
	}

	#region AbstractTween
	internal override float step(float _deltaTime)
	{
		UnityEngine.Object engineTarget = target as UnityEngine.Object;
		if (target == null || (!ReferenceEquals(engineTarget, null) && engineTarget == null))
		{
			// The target was destroyed: the tween ends quietly.
			state = TweenState.Destroyed;
			return 0f;
		}

		if (delayLeft > 0f)
		{
			delayLeft -= _deltaTime;
			if (delayLeft > 0f)
				return -1f;
			_deltaTime = -delayLeft;
			delayLeft = 0f;
		}

		if (!started)
		{
			started = true;
			foreach (TweenProperty property in properties)
				property.begin(target, isFrom);
		}

		elapsed += _deltaTime;

		if (iterations > 0 && elapsed >= duration * iterations)
		{
			// An even number of ping-pong runs ends back on the start values.
			bool endsOnStart = loopType == LoopType.PingPong && iterations % 2 == 0;
			foreach (TweenProperty property in properties)
				property.apply(target, endsOnStart ? 0f : 1f, true);

			float left = elapsed - duration * iterations;
			complete();
			return left;
		}

		float t = 1f;
		if (duration > 0f)
		{
			int iteration = (int)(elapsed / duration);
			t = (elapsed - iteration * duration) / duration;
			if (loopType == LoopType.PingPong && iteration % 2 == 1)
				t = 1f - t;
		}

		t = ease(easeType, t);
		foreach (TweenProperty property in properties)
			property.apply(target, t, false);

		return -1f;
	}

	internal override void reset()
	{
		delayLeft = delay;
		elapsed = 0f;
		started = false;
	}
	#endregion

	private static float ease(EaseType _easeType, float _t)
	{
		if (_t <= 0f)
			return 0f;
		if (_t >= 1f)
			return 1f;

		switch (_easeType)
		{
			case EaseType.ExpoIn:
				return Mathf.Pow(2f, 10f * (_t - 1f));
			case EaseType.ExpoOut:
				return 1f - Mathf.Pow(2f, -10f * _t);
			case EaseType.ExpoInOut:
				if (_t < 0.5f)
					return 0.5f * Mathf.Pow(2f, 20f * _t - 10f);
				return 1f - 0.5f * Mathf.Pow(2f, -20f * _t + 10f);
			case EaseType.CircOut:
				return Mathf.Sqrt(1f - (_t - 1f) * (_t - 1f));
			default:
				return _t;
		}
	}
}
