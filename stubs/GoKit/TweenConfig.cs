// Stand-in for the GoKit tween library: the builder that names what a tween moves and how (delay,
// iterations, loop, easing, update type, completion handler).
using System;
using System.Collections.Generic;
using UnityEngine;

public class TweenConfig
{
	public LoopType loopType = LoopType.RestartFromBeginning;

	internal readonly List<TweenProperty> properties = new List<TweenProperty>();
	internal float delay;
	internal int iterations = 1;
	internal EaseType easeType = EaseType.Linear;
	internal UpdateType updateType = UpdateType.Update;
	internal Action<AbstractTween> onCompleteHandler;

	#region Members to tween
	public TweenConfig floatProp(string _propertyName, float _endValue, bool _isRelative = false)
	{
		properties.Add(new TweenProperty(_propertyName, _endValue, _isRelative));
		return this;
	}

	public TweenConfig vector3Prop(string _propertyName, Vector3 _endValue, bool _isRelative = false)
	{
		properties.Add(new TweenProperty(_propertyName, _endValue, _isRelative));
		return this;
	}

	public TweenConfig colorProp(string _propertyName, Color _endValue, bool _isRelative)
	{
		properties.Add(new TweenProperty(_propertyName, _endValue, _isRelative));
		return this;
	}

	public TweenConfig position(Vector3 _endValue, bool _isRelative = false)
	{
		return vector3Prop("position", _endValue, _isRelative);
	}

	public TweenConfig localPosition(Vector3 _endValue, bool _isRelative = false)
	{
		return vector3Prop("localPosition", _endValue, _isRelative);
	}

	/// <summary>Euler angles, tweened per axis, so a turn of more than 360 degrees spins that far.</summary>
	public TweenConfig rotation(Vector3 _endValue, bool _isRelative = false)
	{
		return vector3Prop("eulerAngles", _endValue, _isRelative);
	}

	public TweenConfig localRotation(Vector3 _endValue, bool _isRelative)
	{
		return vector3Prop("localEulerAngles", _endValue, _isRelative);
	}

	public TweenConfig scale(Vector3 _endValue, bool _isRelative = false)
	{
		return vector3Prop("localScale", _endValue, _isRelative);
	}

	public TweenConfig scale(float _endValue, bool _isRelative)
	{
		return vector3Prop("localScale", new Vector3(_endValue, _endValue, _endValue), _isRelative);
	}

	public TweenConfig shake(Vector3 _shakeMagnitude, ShakeType _shakeType, int _frameMod, bool _useLocalProperties = true)
	{
		string propertyName = _shakeType == ShakeType.Scale ? "localScale" : _useLocalProperties ? "localPosition" : "position";
		properties.Add(new TweenProperty(propertyName, _shakeMagnitude, _frameMod));
		return this;
	}
	#endregion

	#region Settings
	public TweenConfig setDelay(float _seconds)
	{
		delay = _seconds;
		return this;
	}

	/// <summary>-1 repeats for ever.</summary>
	public TweenConfig setIterations(int _iterations)
	{
		iterations = _iterations;
		return this;
	}

	public TweenConfig setEaseType(EaseType _easeType)
	{
		easeType = _easeType;
		return this;
	}

	public TweenConfig setUpdateType(UpdateType _updateType)
	{
		updateType = _updateType;
		return this;
	}

	/// <summary>
	/// The stub's config carries only this completion handler; GoKit's config also offers other
	/// callbacks, such as onBegin and onUpdate.
	/// </summary>
	public TweenConfig onComplete(Action<AbstractTween> _onComplete)
	{
		onCompleteHandler = _onComplete;
		return this;
	}
	#endregion
}
