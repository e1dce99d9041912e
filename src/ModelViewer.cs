/*
 * Draws a vertical slider that runs from 2 at the top to 0 at the bottom. It sets the orbital
 * camera's distance to the starting distance times that value, so 1 keeps the distance and 0.5
 * halves it.
 */
using UnityEngine;

public class ModelViewer : MonoBehaviour {
	
	private OrbitalCamera	orbitCamera;
	private float			originalDistance;
	private float			sliderValue		= 1f;
	
	void Start () {
		orbitCamera 		= GetComponent<OrbitalCamera>();
		originalDistance 	= orbitCamera.distance;
	}
	
	void OnGUI () {
		sliderValue = GUI.VerticalSlider(new Rect(30, Screen.height / 8, Screen.width / 2, Screen.width / 2), sliderValue, 2f, 0f);
		orbitCamera.distance = originalDistance * sliderValue;
	}
}
