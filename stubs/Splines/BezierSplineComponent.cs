// Stand-in for the Bezier spline plug-in: the component that holds a spline's control points, in its
// own local space.
using System.Collections.Generic;
using UnityEngine;

public class BezierSplineComponent : MonoBehaviour
{
	/// <summary>
	/// Anchor, two handles, anchor, two handles, anchor... When empty, the local positions of the
	/// child transforms are taken in order.
	/// </summary>
	public List<Vector3> controlPoints = new List<Vector3>();

	public BaseSpline Spline
	{
		get
		{
			List<Vector3> points = new List<Vector3>(controlPoints);
			if (points.Count == 0)
			{
				for (int i = 0; i < transform.childCount; i++)
					points.Add(transform.GetChild(i).localPosition);
			}
			return new BaseSpline(points);
		}
	}
}
