/*
 * Copies the followed camera's rotation, but not its position, every frame, and defaults to the
 * main camera when none is assigned.
 */
using UnityEngine;

public class Skybox : MonoBehaviour {
	
	public Transform cameraToFollow;
	
	private Transform myTransform;
	
	private Vector3 lastTargetCameraPosition;
	
	void Start () {
		myTransform = transform;
		if(cameraToFollow == null){
			cameraToFollow = Camera.main.transform;	
		}		
	}
	
	void Update () {
		myTransform.rotation = cameraToFollow.rotation;
	}
}
