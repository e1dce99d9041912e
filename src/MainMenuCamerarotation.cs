/*
 * Orbits the object around pivot about axis at angle degrees per second; for example, an angle of
 * 30 completes a circle in 12 seconds.
 */
using UnityEngine;

public class MainMenuCamerarotation : MonoBehaviour {
	
	public Transform pivot;
	public Vector3 axis;
	public float angle;
	
	private Transform myTransform;
	
	void Awake () {
		myTransform = transform;
	}
	
	void Update () {
		myTransform.RotateAround(pivot.position, axis, angle * Time.deltaTime);	
	}
}
