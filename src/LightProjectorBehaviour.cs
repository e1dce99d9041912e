/*
 * Moves a light so it hovers yOffset above the player, easing its rotation toward the player and
 * turning its halo toward the camera. StartFollowing places it near the player and begins
 * tracking. StopFollowing picks a spot about 10 units away; Update drifts there and then stops
 * moving it.
 */
using UnityEngine;

public class LightProjectorBehaviour : MonoBehaviour {

	public float lookAtSpeed = 1;
	public float followSpeed = 3;
	public float yOffset = 10;
	
	private Transform 	playerTransform;
	private Transform 	myTransform;
	private Vector3		targetPosition;
	
	public Transform halo;
	
	private Transform 	cameraTransform;
	
	
	/// <summary>
	/// False until StartFollowing is called, so Update does nothing before then.
	/// </summary>
	private bool isFollowing;

	void Start () {
		playerTransform = GameMode.Instance.runbotPlayer.transform;
		myTransform = transform;
		cameraTransform = Camera.main.transform;
	}
	
	void Update () {
		if(isFollowing) {
			Vector3 toPlayerVector = (playerTransform.position - myTransform.position);
			
			transform.rotation = Quaternion.Lerp(transform.rotation,Quaternion.LookRotation(toPlayerVector),Time.deltaTime*lookAtSpeed);
			
			// A zero targetPosition means tracking the player. Any other value is the leave point
			// set by StopFollowing, and the light counts as arrived within 1 unit (squared
			// distance 1).
			if(targetPosition.sqrMagnitude == 0) {
				myTransform.position = Vector3.Lerp(myTransform.position,playerTransform.position+Vector3.up*yOffset,Time.deltaTime*followSpeed);
			} else if((targetPosition - myTransform.position).sqrMagnitude > 1f) {
				myTransform.position = Vector3.Lerp(myTransform.position,targetPosition,Time.deltaTime*followSpeed);
			}else {
				isFollowing = false;
			}
		
			// toPlayerVector serves as the halo's up direction while it faces the camera.
			halo.LookAt(cameraTransform,toPlayerVector);
		}
	}
	
	public void StartFollowing() {
		isFollowing = true;
		targetPosition = Vector3.zero;
		
		// Offsets up to 2 units in a random direction, then the height is overwritten to the hover
		// height.
		Vector3 initialPosition = playerTransform.position+ Random.onUnitSphere*2;
		initialPosition.y = playerTransform.position.y+yOffset;
		
		myTransform.position = initialPosition; 
	}
	
	public void	StopFollowing() {
		targetPosition = playerTransform.position + Random.onUnitSphere*10;
		targetPosition.y = playerTransform.position.y+yOffset;
	}
}
