// Stand-in for the GoKit tween library: one member of the target that a tween moves, reached by
// reflection (a float, Vector3 or Color property or field), or shaken around its value.
using System;
using System.Reflection;
using UnityEngine;

internal sealed class TweenProperty
{
	private const BindingFlags MEMBER_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

	// What the config asked for.
	private readonly string propertyName;
	private readonly object endValue;
	private readonly bool isRelative;
	private readonly bool isShake;
	private readonly int frameMod;

	// Filled when the tween starts on its target.
	private PropertyInfo propertyInfo;
	private FieldInfo fieldInfo;
	private object from;
	private object to;
	private int shakeFrame;

	internal TweenProperty(string _propertyName, object _endValue, bool _isRelative)
	{
		propertyName = _propertyName;
		endValue = _endValue;
		isRelative = _isRelative;
	}

	/// <summary>
	/// Shakes the Vector3 member by up to _magnitude, fading out over the tween, every _frameMod
	/// frames.
	/// </summary>
	internal TweenProperty(string _propertyName, Vector3 _magnitude, int _frameMod)
	{
		propertyName = _propertyName;
		endValue = _magnitude;
		isShake = true;
		frameMod = Math.Max(1, _frameMod);
	}

	internal TweenProperty copy()
	{
		return (TweenProperty)MemberwiseClone();
	}

	internal void begin(object _target, bool _isFrom)
	{
		propertyInfo = null;
		fieldInfo = null;
		from = null;
		shakeFrame = 0;

		// A field of the given name is also accepted here, whereas GoKit's property tweens look
		// the name up only as a property.
		for (Type type = _target.GetType(); type != null && propertyInfo == null && fieldInfo == null; type = type.BaseType)
		{
			PropertyInfo property = type.GetProperty(propertyName, MEMBER_FLAGS);
			if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
				propertyInfo = property;
			else
				fieldInfo = type.GetField(propertyName, MEMBER_FLAGS);
		}

		Type memberType = propertyInfo != null ? propertyInfo.PropertyType : fieldInfo != null ? fieldInfo.FieldType : null;
		if (memberType == null || memberType != endValue.GetType())
		{
			Debug.LogError("[GoKit] " + _target.GetType().Name + " has no " + endValue.GetType().Name + " member named " + propertyName);
			propertyInfo = null;
			fieldInfo = null;
			return;
		}

		from = getValue(_target);
		to = isRelative ? add(from, endValue) : endValue;

		if (_isFrom && !isShake)
		{
			object swap = from;
			from = to;
			to = swap;
		}
	}

	internal void apply(object _target, float _t, bool _isEnd)
	{
		if (from == null)
			return;

		if (isShake)
		{
			if (_isEnd)
			{
				setValue(_target, from);
			}
			else if (shakeFrame++ % frameMod == 0)
			{
				Vector3 magnitude = (Vector3)endValue * (1f - _t);
				Vector3 offset = new Vector3(UnityEngine.Random.Range(-1f, 1f) * magnitude.x,
				                             UnityEngine.Random.Range(-1f, 1f) * magnitude.y,
				                             UnityEngine.Random.Range(-1f, 1f) * magnitude.z);
				setValue(_target, (Vector3)from + offset);
			}
			return;
		}

		if (_t <= 0f)
			setValue(_target, from);
		else if (_t >= 1f)
			setValue(_target, to);
		else
			setValue(_target, lerp(from, to, _t));
	}

	private object getValue(object _target)
	{
		return propertyInfo != null ? propertyInfo.GetValue(_target, null) : fieldInfo.GetValue(_target);
	}

	private void setValue(object _target, object _value)
	{
		if (propertyInfo != null)
			propertyInfo.SetValue(_target, _value, null);
		else
			fieldInfo.SetValue(_target, _value);
	}

	private static object add(object _a, object _b)
	{
		if (_a is float)
			return (float)_a + (float)_b;
		if (_a is Vector3)
			return (Vector3)_a + (Vector3)_b;
		return (Color)_a + (Color)_b;
	}

	private static object lerp(object _from, object _to, float _t)
	{
		if (_from is float)
			return (float)_from + ((float)_to - (float)_from) * _t;
		if (_from is Vector3)
			return (Vector3)_from + ((Vector3)_to - (Vector3)_from) * _t;
		return (Color)_from + ((Color)_to - (Color)_from) * _t;
	}
}
