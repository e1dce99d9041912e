/*
 * Orbits around rotationCenter about world up; the static flag pauses every instance at once.
 */
using UnityEngine;

public class CFX_Demo_RotateCamera : MonoBehaviour {

	public Transform rotationCenter;
	public static bool rotating = true;
	public float speed = 30.0f;
	
	void Update () {
		if(rotating)
			transform.RotateAround(rotationCenter.position, Vector3.up, speed * Time.deltaTime);
	}
}
