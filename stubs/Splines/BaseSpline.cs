// Stand-in for the Bezier spline plug-in: a chain of cubic Bezier segments, measured along its length,
// and an iterator that gives position and tangent at a distance along it.
using System.Collections.Generic;
using UnityEngine;

public class BaseSpline
{
	private const int SAMPLES_PER_SEGMENT = 32;

	private readonly Vector3[] points;
	private readonly int segments;
	// Length travelled up to each sample; sample i sits at curve parameter i / SAMPLES_PER_SEGMENT.
	private readonly float[] lengths;

	internal BaseSpline(List<Vector3> _points)
	{
		// A point list that does not fill its last segment is completed with copies of its last
		// point.
		List<Vector3> padded = new List<Vector3>(_points);
		if (padded.Count == 0)
			padded.Add(Vector3.zero);
		while (padded.Count < 4 || (padded.Count - 1) % 3 != 0)
			padded.Add(padded[padded.Count - 1]);

		points = padded.ToArray();
		segments = (points.Length - 1) / 3;

		lengths = new float[segments * SAMPLES_PER_SEGMENT + 1];
		Vector3 previous = points[0];
		for (int i = 1; i < lengths.Length; i++)
		{
			Vector3 current = positionAt((float)i / SAMPLES_PER_SEGMENT);
			lengths[i] = lengths[i - 1] + (current - previous).magnitude;
			previous = current;
		}
	}

	public float Length
	{
		get { return lengths[lengths.Length - 1]; }
	}

	public SplineIterator GetIterator()
	{
		return new SplineIterator(this);
	}

	#region Curve
	/// <summary>Curve parameter (0 to the number of segments) at a distance along the spline.</summary>
	private float parameterAt(float _offset)
	{
		if (_offset <= 0f)
			return 0f;
		if (_offset >= Length)
			return segments;

		int low = 0;
		int high = lengths.Length - 1;
		while (high - low > 1)
		{
			int middle = (low + high) / 2;
			if (lengths[middle] < _offset)
				low = middle;
			else
				high = middle;
		}

		float span = lengths[high] - lengths[low];
		float part = span > 0f ? (_offset - lengths[low]) / span : 0f;
		return (low + part) / SAMPLES_PER_SEGMENT;
	}

	private void segmentAt(float _parameter, out int _first, out float _t)
	{
		int segment = Mathf.Clamp((int)_parameter, 0, segments - 1);
		_first = segment * 3;
		_t = Mathf.Clamp01(_parameter - segment);
	}

	private Vector3 positionAt(float _parameter)
	{
		int first;
		float t;
		segmentAt(_parameter, out first, out t);

		float u = 1f - t;
		return points[first] * (u * u * u)
			+ points[first + 1] * (3f * u * u * t)
			+ points[first + 2] * (3f * u * t * t)
			+ points[first + 3] * (t * t * t);
	}

	private Vector3 tangentAt(float _parameter)
	{
		int first;
		float t;
		segmentAt(_parameter, out first, out t);

		float u = 1f - t;
		Vector3 derivative = (points[first + 1] - points[first]) * (3f * u * u)
			+ (points[first + 2] - points[first + 1]) * (6f * u * t)
			+ (points[first + 3] - points[first + 2]) * (3f * t * t);

		// Handles that sit on their anchor leave no derivative there, so the nearby chord is used.
		if (derivative.sqrMagnitude < 1e-10f)
		{
			float step = 0.001f;
			derivative = positionAt(Mathf.Min(_parameter + step, segments)) - positionAt(Mathf.Max(_parameter - step, 0f));
		}
		return derivative.normalized;
	}
	#endregion

	public class SplineIterator
	{
		private readonly BaseSpline spline;
		private Transform transform;
		private float offset;

		internal SplineIterator(BaseSpline _spline)
		{
			spline = _spline;
		}

		/// <summary>
		/// With a transform set, positions and tangents come out in world space.
		/// </summary>
		public void SetTransform(Transform _transform)
		{
			transform = _transform;
		}

		/// <summary>
		/// Goes to a distance from the start, held within the spline's length.
		/// </summary>
		public void SetOffset(float _offset)
		{
			offset = Mathf.Clamp(_offset, 0f, spline.Length);
		}

		public void Iterate(float _offset)
		{
			SetOffset(offset + _offset);
		}

		public Vector3 GetPosition()
		{
			Vector3 position = spline.positionAt(spline.parameterAt(offset));
			return transform != null ? transform.TransformPoint(position) : position;
		}

		public Vector3 GetTangent()
		{
			Vector3 tangent = spline.tangentAt(spline.parameterAt(offset));
			return transform != null ? transform.TransformDirection(tangent).normalized : tangent;
		}
	}
}
