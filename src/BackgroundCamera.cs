/*
 * Copies the main camera's rotation onto this object every frame, so it turns with the view.
 */
using UnityEngine;

public class BackgroundCamera : MonoBehaviour {

	private Camera mainCamera;

	void Start () 
	{
		mainCamera = Camera.main;
	}
	
	void Update () {

		transform.rotation = mainCamera.transform.rotation;
	}
}
