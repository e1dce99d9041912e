/*
 * Small vector and colour helpers shared by the game's scripts.
 */
using UnityEngine;

public static class BravoMaths
{
	/// <summary>
	/// Tells on which side of _fwd the direction _targetDir lies, seen around the _up axis: 1 when
	/// the cross product of the two points along _up, -1 when it points against it, 0 when the
	/// directions are parallel.
	/// </summary>
	public static float AngleDir(Vector3 _fwd, Vector3 _targetDir, Vector3 _up)
	{
		Vector3 perpendicular = Vector3.Cross(_fwd, _targetDir);
		float direction = Vector3.Dot(perpendicular, _up);

		if (direction > 0f)
		{
			return 1f;
		}
		else if (direction < 0f)
		{
			return -1f;
		}
		return 0f;
	}

	/// <summary>
	/// Angle in degrees from _from to _to, turning around _axis, in the range 0..360. It grows the
	/// way the cross product does: with _from right and _axis forward, up is 90 and down is 270.
	/// </summary>
	public static float ContAngle(Vector3 _from, Vector3 _to, Vector3 _axis)
	{
		float angle = Vector3.Angle(_from, _to);

		if (Vector3.Dot(Vector3.Cross(_from, _to), _axis) < 0f)
		{
			angle = 360f - angle;
		}
		return angle;
	}

	/// <summary>
	/// The part above the floor of the value: 2.75 gives 0.75.
	/// </summary>
	public static float GetFloatDecimalPart(float _value)
	{
		return _value - Mathf.Floor(_value);
	}

	/// <summary>
	/// The colour as six hex digits, RRGGBB, without alpha.
	/// </summary>
	public static string ColorToHex(Color _color)
	{
		int r = Mathf.RoundToInt(Mathf.Clamp01(_color.r) * 255f);
		int g = Mathf.RoundToInt(Mathf.Clamp01(_color.g) * 255f);
		int b = Mathf.RoundToInt(Mathf.Clamp01(_color.b) * 255f);
		return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}
}
