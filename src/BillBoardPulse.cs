/*
 * Turns this object toward the main camera each frame and pulses its scale between the original
 * scale and minScaleMultiplier times it.
 */
using UnityEngine;

public class BillBoardPulse : MonoBehaviour {

	public float pulseSpeed = 10f;
	public float minScaleMultiplier = 0.5f;

	private Vector3 originalScale;
	private bool scaleUp = false;
	private Transform cameraTransform;
	private Transform myTransform;

	// Use this for initialization
	void Start () {
		cameraTransform = Camera.main.transform;
		myTransform = transform;
		originalScale = myTransform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		if(cameraTransform != null){
			myTransform.LookAt(cameraTransform.position, -Vector3.up);
		}

		// The direction flips on the x component only. At or above the original x it shrinks, and
		// at or below the minimum it grows; for example, x 2 with multiplier 0.5 pulses between 1
		// and 2.
		if(myTransform.localScale.x >= (originalScale.x)){
			scaleUp = false;
		}

		if(myTransform.localScale.x <= (originalScale.x * minScaleMultiplier)){
			scaleUp = true;
		}

		if(scaleUp){
			myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, originalScale, Time.deltaTime * pulseSpeed);
		} else {
			// Shrinking heads toward zero, but the check above reverses it once x reaches the
			// minimum.
			myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, Vector3.zero, Time.deltaTime * pulseSpeed);
		}
	}
}
