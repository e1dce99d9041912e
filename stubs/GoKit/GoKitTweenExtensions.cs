// Stand-in for the GoKit tween library: the Transform shortcuts that start a "from" tween.
using UnityEngine;

public static class GoKitTweenExtensions
{
	public static Tween localPositionFrom(this Transform _self, float _duration, Vector3 _endValue, bool _isRelative = false)
	{
		return Go.from(_self, _duration, new TweenConfig().localPosition(_endValue, _isRelative));
	}

	public static Tween scaleFrom(this Transform _self, float _duration, Vector3 _endValue, bool _isRelative = false)
	{
		return Go.from(_self, _duration, new TweenConfig().scale(_endValue, _isRelative));
	}
}
