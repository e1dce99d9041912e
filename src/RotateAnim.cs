/*
 * Spins the object each frame by speed degrees per second around its local axes.
 */
using UnityEngine;

public class RotateAnim : MonoBehaviour {

	public Vector3 speed;

	private Transform myTransform;

	void Start ()
	{
		myTransform = transform;
	}

	void Update () 
	{
		myTransform.Rotate(speed * Time.deltaTime);
	}
}
