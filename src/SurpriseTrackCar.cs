/*
 * Surprise obstacle that sends a car along a spline. RandomInitialization gives the FollowSpline
 * its movement time, starts it and plays policeSound. Awake records the car's starting local pose
 * so that Reset can restore it after resetting the follower, and Reset also puts the trigger at
 * triggerDistance ahead.
 */
using UnityEngine;

public class SurpriseTrackCar : SurpriseObstacle
{
	public BezierSplineComponent spline;
	public FollowSpline car;
	public float triggerDistance;
	public float time;
	public AudioClip policeSound;
	public SurpriseTrigger surpriseTrigger;

	private Vector3 originalPosition;
	private Quaternion originalRotation;

	private void Awake()
	{
		originalPosition = car.transform.localPosition;
		originalRotation = car.transform.localRotation;
	}

	public override void RandomInitialization()
	{
		car.movementTime = time;
		car.Initialize();
		SoundManager.Instance.Play3DSound ( policeSound, car.audio );
	}
	
	public override void Reset()
	{
		car.Reset();
		car.transform.localPosition = originalPosition;
		car.transform.localRotation = originalRotation;
		surpriseTrigger.transform.localPosition = Vector3.forward * triggerDistance;
	}
}
