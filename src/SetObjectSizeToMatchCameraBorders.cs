/*
 * Rescales the object so its mesh spans the screen. It projects the mesh bounds' corners through
 * cameraToCenter, then multiplies local x by screen width over projected width plus screenOffset,
 * and local z by the same ratio for height.
 */
using UnityEngine;

public class SetObjectSizeToMatchCameraBorders : MonoBehaviour {
	
	public float screenOffset;
	public Camera cameraToCenter;
	
	void Start() {
		
		MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
		Vector3 newScreenPosition = cameraToCenter.WorldToScreenPoint(meshRenderer.bounds.min);
		Vector3 endScreenPosition = cameraToCenter.WorldToScreenPoint(meshRenderer.bounds.max);
		
		// For example, a 1920-pixel-wide screen with a projected width of 900 and a screenOffset
		// of 60 gives 1920 / 960 = 2, which doubles the x scale.
		float deltaWidth 			= (float)Screen.width / ((endScreenPosition.x - newScreenPosition.x) + screenOffset);
		float deltaHeight 			= (float)Screen.height / ((endScreenPosition.y - newScreenPosition.y) + screenOffset);
		
		transform.localScale 		= new Vector3(transform.localScale.x * deltaWidth, transform.localScale.y , transform.localScale.z * deltaHeight);
	}
}
