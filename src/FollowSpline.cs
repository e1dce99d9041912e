/*
 * Moves this object along a Bezier spline, either advancing at a constant speed each frame or
 * jumping to an offset derived from setSplineTime. The rotation comes from a second look spline
 * when one is assigned, otherwise from the move spline's tangent unless disableLookAt is set.
 * Update does nothing until Initialize has run, through playOnAwake or an outside call.
 */
using UnityEngine;

public class FollowSpline : MonoBehaviour {

	public float movementTime = 1f;
	public float lookTime = 1f;

	public BezierSplineComponent moveBezierSpline;
	public BezierSplineComponent lookBezierSpline;
	public Vector3 upVector = Vector3.up;

	public bool setPositionByTime;
	public float setSplineTime;
	public bool disableLookAt;

	public bool playOnAwake;

	BaseSpline.SplineIterator moveIterator;
	BaseSpline.SplineIterator lookIterator;
	
	float movementSpeed;
	
	Vector3 lookAtPosition = Vector3.zero;

	float lookSpeed;

	bool initialized = false;

	void Awake()
	{
		if(playOnAwake)
			Initialize();
	}

	public void Initialize()
	{
		if(!initialized)
		{
			initialized = true;
			moveIterator = moveBezierSpline.Spline.GetIterator();
			moveIterator.SetTransform(moveBezierSpline.transform);

			// This speed covers the whole spline in movementTime seconds: a spline of length 20
			// with movementTime 4 advances 5 units per second.
			movementSpeed = moveBezierSpline.Spline.Length / movementTime;

			if(lookBezierSpline != null)
			{
				lookIterator = lookBezierSpline.Spline.GetIterator();
				lookSpeed = lookBezierSpline.Spline.Length / lookTime;
			}
		}
	}

	/// <summary>
	/// Only the flag is cleared, so the next Initialize call rebuilds the iterators and recomputes
	/// both speeds.
	/// </summary>
	public void Reset()
	{
		initialized = false;
	}

	void Update () 
	{
		if(!initialized)
			return;

		if(!setPositionByTime)
		{
			moveIterator.Iterate(movementSpeed * Time.deltaTime);
			
			if(lookBezierSpline != null)
			{
				lookIterator.Iterate(lookSpeed * Time.deltaTime);
				lookAtPosition = lookIterator.GetPosition();
				
				// This uses last frame's position, because transform.position is only assigned at
				// the end of Update.
				Vector3 lookAtDirection = (lookAtPosition - transform.position).normalized;
				
				transform.localRotation = Quaternion.LookRotation(lookAtDirection, upVector);
			}
			else if(!disableLookAt)
			{
				transform.localRotation = Quaternion.LookRotation(moveIterator.GetTangent(), upVector);
			}
		}
		else
		{
			// Maps setSplineTime onto the movement timeline: with length 20, movementTime 4 and
			// setSplineTime 2, the offset is 10, halfway along.
			float shiftY = (moveBezierSpline.Spline.Length*setSplineTime)/movementTime;
			moveIterator.SetOffset(shiftY);

			if(lookBezierSpline != null)
			{
				shiftY = (lookBezierSpline.Spline.Length*setSplineTime)/lookTime;

				lookIterator.SetOffset(shiftY);
				lookAtPosition = lookIterator.GetPosition();

				Vector3 lookAtDirection = (lookAtPosition - transform.position).normalized;
				
				transform.localRotation = Quaternion.LookRotation(lookAtDirection, upVector);
			}
			else if(!disableLookAt)
			{
				transform.localRotation = Quaternion.LookRotation(moveIterator.GetTangent(), upVector);
			}
		}

		transform.position = moveIterator.GetPosition();
	}

}
