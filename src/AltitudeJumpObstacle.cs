/*
 * Obstacle that adds only a jump force vector hidden from the inspector.
 */
using UnityEngine;

public class AltitudeJumpObstacle : Obstacle {

	[HideInInspector]
	public Vector3 jumpForce;
}
