/*
 * Bobs the object vertically by adding a sine-shaped step to its position each FixedUpdate while
 * bobbing is on, scaled by bobbingPercentage clamped to 0 to 1.
 */
using UnityEngine;

public class CameraBobbing : MonoBehaviour {
	//make the object bob up and down
	public float bobbingPercentage;
	public bool bobbing;
	
	Transform myTransform;
	private float timer = 0.0f;
	public float bobbingSpeed = 0.18f;
	public float bobbingAmount = 0.2f;


	void Awake () {
		myTransform = transform;
	}

	void FixedUpdate () {
		if(bobbing){
			//Animate the bobbing
			float waveslice = 0.0f;

			// A percentage of 0 resets the phase, so motion restarts at sin 0; at speed 0.18 a
			// cycle takes about 35 steps.
			if(bobbingPercentage == 0){//player is still, reset timer
				timer = 0f;
			}
			else{
				waveslice = Mathf.Sin(timer);
				timer = timer + bobbingSpeed;
				if (timer > Mathf.PI * 2){
					timer = timer - (Mathf.PI * 2);
				}
			}
			
			if(waveslice != 0){
				float totalAxisAmount = waveslice*bobbingAmount;
				float myPercentage = bobbingPercentage;
				
				myPercentage = Mathf.Clamp(myPercentage,0,1);//make the bobbing percentage always between 1 and 0
				
				totalAxisAmount = myPercentage * totalAxisAmount;
				myTransform.position = myTransform.position + new Vector3(0,totalAxisAmount,0);
			}
		}
	}
}
