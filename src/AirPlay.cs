/*
 * Each frame, sends the camera named HudCamera to a second display when one exists, rendering that
 * display at 720x1280 and the first at 1024x768. Otherwise both the HUD camera and the main camera
 * draw to the main display at 2048x1536.
 */
using UnityEngine;

public class AirPlay : MonoBehaviour {

	private Camera mainCamera;
	private Camera hudCamera;

	void Update(){
		DualDisplay ();
	}

	void  DualDisplay ()
	{
		// The lookup runs every frame, so a HUD camera that appears or disappears later is picked
		// up.
		GameObject hudObject = GameObject.Find ("HudCamera");
		hudCamera = hudObject != null ? hudObject.camera : null;
		if(hudCamera != null && Display.displays.Length > 1)
		{
			Display hudDisplay = Display.displays[1];
			Display.displays[1].SetRenderingResolution(720, 1280);
			Display.displays[0].SetRenderingResolution(1024, 768);
			hudCamera.SetTargetBuffers(hudDisplay.colorBuffer, hudDisplay.depthBuffer);
			Camera.main.SetTargetBuffers(Display.main.colorBuffer, Display.main.depthBuffer);
		}
		else
		{
			Display.displays[0].SetRenderingResolution(2048, 1536);
			if(hudCamera != null)
				hudCamera.SetTargetBuffers(Display.main.colorBuffer, Display.main.depthBuffer);
			Camera.main.SetTargetBuffers(Display.main.colorBuffer, Display.main.depthBuffer);
		}
	}
}
