/*
 * Counts elapsed time each frame and deactivates the object once it has lived LifeTime seconds,
 * resetting the counter so the object can be reused; with LifeTime left at 0 the first Update
 * deactivates it.
 */
using UnityEngine;

public abstract class AbstractMovement : MonoBehaviour {
	
	protected Transform myTransform;
	
	private float timeCounter;
	
	public float LifeTime {
		get; set;
	}
	
	void Awake(){
		myTransform = transform;
	}

	protected virtual void Update () {
		if(timeCounter >= LifeTime){
			timeCounter = 0f;
			gameObject.SetActive(false);
		}
		timeCounter += Time.deltaTime;
	}
}
