/*
 * When a Player-tagged collider enters this trigger, calls the named parameterless RunbotCamera
 * method on the main camera after delay seconds.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour {

	public string cameraMethodName;
	public float delay;
	private RunbotCamera runbotCamera;
	
	void Awake(){
		runbotCamera	= Camera.main.GetComponent<RunbotCamera> ();
	}
	
	void OnTriggerEnter(Collider _col){
		if(_col.gameObject.CompareTag ("Player")){
			runbotCamera.Invoke(cameraMethodName, delay);
		}
	}
	
}
