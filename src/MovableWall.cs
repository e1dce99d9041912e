/*
 * Obstacle whose inner wall, after an initial delay, slides back and forth along its local left
 * axis at a set speed. Initialize restores its start position, delay, sampling state and
 * direction.
 */
using UnityEngine;


public class MovableWall : Obstacle {

	public Transform movableWall;
	public float velocity;
	public float delay;


	private Vector3 previousPosition;
	private float accumulatedDisplacement;
	private Vector3 originalPosition;
	private float timeCounter;

	private float direction = 1f;
	/// <summary>
	/// Distance the wall travels, in local units, before it reverses.
	/// </summary>
	private float maxDistance = 6f;


	void Awake() {
		originalPosition = movableWall.transform.localPosition;
	}

	// Update is called once per frame
	void Update () {
	    
		timeCounter -= Time.deltaTime;
		
		if (timeCounter >= 0f) return;
		
		// Zero marks an unsampled position, as set by Initialize, so the first moving frame
		// records the current position.
		if (previousPosition == Vector3.zero) {
			previousPosition = movableWall.localPosition;
		}

		movableWall.localPosition += Vector3.left * (velocity * Time.deltaTime) * direction;

		accumulatedDisplacement += Vector3.Distance(movableWall.localPosition, previousPosition);

		// For example, with velocity 4 the wall moves 4 units per second. After more than 6 units,
		// about 1.5 s, the direction flips and the count restarts, so the wall swings between its
		// start and a point 6 units away.
		if (accumulatedDisplacement > maxDistance) {
			direction *= -1f;
			accumulatedDisplacement = 0f;
		}

		previousPosition = movableWall.localPosition;
		
		if (Application.isEditor && Input.GetKeyDown(KeyCode.LeftCommand)) {
			transform.Rotate(Vector3.up * 90.0f);
            Initialize();
		}
	}

	
	public override void Initialize() {
		base.Initialize();

		movableWall.GetComponent<Obstacle>().Initialize();
		movableWall.transform.localPosition = originalPosition;
		accumulatedDisplacement = 0f;
		timeCounter = delay;
		previousPosition = Vector3.zero;
		direction = 1f;
	}
}
