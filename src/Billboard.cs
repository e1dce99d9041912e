using UnityEngine;

public class Billboard : MonoBehaviour {
	public Transform cameraTransform;
	private Transform myTransform;
	
	// Use this for initialization
	void Start () {
	    // Falls back to the main camera; if there is none then, the billboard stays still.
	    if (cameraTransform == null && Camera.main != null) {
            this.cameraTransform = Camera.main.transform;
	    }
	    this.myTransform = this.transform;
	}
	
	// Update is called once per frame
	void Update () {
		if (cameraTransform != null) {
            // Using -Vector3.up as the up hint flips the object upside down relative to a normal
            // LookAt.
            myTransform.LookAt(this.cameraTransform.position, -Vector3.up);
		}
	}
}
