/*
 * Pulses the scale between the starting scale and minScaleMultiplier of it, moving pulseSpeed
 * units per second.
 */
using UnityEngine;

public class ScalePulseAnim : MonoBehaviour {

	private Transform myTransform;
	private Vector3 originalScale;

	public float pulseSpeed = 10;
	public float minScaleMultiplier = 0.5f;

	private bool scaleUp;

	void Start ()
	{
		myTransform = transform;
		originalScale = myTransform.localScale;
	}

	void Update () 
	{
		// Only X decides when to turn. With an original scale of 1 and a multiplier of 0.5,
		// shrinking heads toward zero but flips at X 0.5, then grows back to 1.
		if(myTransform.localScale.x >= originalScale.x)
		{
			scaleUp = false;
		}
		if(myTransform.localScale.x <= originalScale.x * minScaleMultiplier)
		{
			scaleUp = true;
		}
		if(scaleUp)
		{
			myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, originalScale, Time.deltaTime * pulseSpeed);
		}
		else
		{
			myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, Vector3.zero, Time.deltaTime * pulseSpeed);
		}
	}
}
