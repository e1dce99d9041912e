/*
 * Moves the main BravoCamera to a fixed spot and turns off following when the Player enters this
 * trigger.
 */
using UnityEngine;

public class CameraChangePositionTrigger : MonoBehaviour {
	public Transform cameraPosition;
	public Transform cameraTarget;
	public float targetFov;
	
	private BravoCamera myCamera;
	
	void Awake(){
		myCamera = Camera.main.GetComponent<BravoCamera>();
	}
	
	void OnTriggerEnter(Collider _col){
		if(_col.gameObject.CompareTag("Player")){
			SetupCamera(myCamera);
		}
	}
	
	public void SetupCamera(BravoCamera _camera){
		_camera.followTarget = false;
		_camera.transform.position = cameraPosition.position;
		// With cameraTarget set, look-at tracking is turned off and the camera faces it; otherwise
		// it faces its own look-at target once and tracking stays on.
		if(cameraTarget != null){
			_camera.lookAtTarget = false;
			_camera.transform.LookAt(cameraTarget.position);
		}
		else{
			_camera.transform.LookAt(_camera.targetToLookAt.position);
		}
	}
	
	public void Restore(){
	}	
	
	void OnDrawGizmos(){
		// Gizmos draw only when both transforms are set.
		if(cameraPosition == null || cameraTarget == null){
			return;
		}
		//follow position
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(cameraPosition.position, 0.4f);
		
		//lookAt position
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(cameraTarget.position, 0.4f);
		Gizmos.DrawLine(cameraPosition.position, cameraTarget.position);
	}
}
