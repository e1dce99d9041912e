/*
 * Obstacle that spins constantly at angularVelocity degrees per second around its own axes.
 * Initialize sets either a fixed starting rotation or a random yaw between 0 and 360.
 */
using UnityEngine;

public class ObstacleAirCircular : Obstacle {
    public Vector3 initialRotation;
    public Vector3 angularVelocity;
    public bool randomInitialRotation;
	
	private Transform myTransform;
	
	void Awake() {
		// This Awake hides the base one, so it calls base.Awake to keep the group lookup and
		// particle pooling.
		base.Awake();
		myTransform = transform;
	}
	
	void Update() {
		myTransform.Rotate(angularVelocity * Time.deltaTime, Space.Self);
	}	
	
	public override void Initialize () {
		base.Initialize ();

		if (!randomInitialRotation) {
			transform.localEulerAngles = initialRotation;
		} else {
			transform.localEulerAngles = Vector3.up * UnityEngine.Random.Range(0f, 360f);
		}
	}
}
