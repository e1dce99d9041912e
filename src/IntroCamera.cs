/*
 * Moves the camera at a constant local velocity while aiming it at lookAt, and can drag lookAt
 * along by the same step. LeftControl pauses the motion, and Space toggles Time.timeScale between
 * 1 and timeScale.
 */
using UnityEngine;

public class IntroCamera : MonoBehaviour {
	
	public Vector3 constantVelocity = Vector3.zero;
	public Transform lookAt;
	public bool moveLookAtWithConstantVelocity = false;
	public float timeScale;
	
	private bool			stop				= false;
	private Transform 		myTransform			= null;
	
	void Start () {
		myTransform = transform;
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.LeftControl)){
			stop = !stop;
		}
		
		if(Input.GetKeyDown(KeyCode.Space)){
			if(Time.timeScale == timeScale){
				Time.timeScale = 1;
			}else{
				Time.timeScale = timeScale;
			}
		}
		
		if(!stop){			
			// Time.deltaTime is scaled, so lowering Time.timeScale also slows this drift.
			Vector3 temp = constantVelocity * Time.deltaTime;
			myTransform.Translate(temp);
			if(moveLookAtWithConstantVelocity && lookAt != null){
				lookAt.Translate(temp);
			}
			
			if(lookAt != null){
				myTransform.LookAt(lookAt);
			}
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		if(lookAt != null){
			Gizmos.DrawLine(transform.position, lookAt.position);
		}
	}
}
