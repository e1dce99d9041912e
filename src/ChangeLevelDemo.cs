/*
 * Draws two buttons across the top-left of the screen, each loading a named scene when pressed.
 */
using UnityEngine;

public class ChangeLevelDemo : MonoBehaviour {

	void OnGUI () {
		if(GUI.Button (new Rect(0, 0, Screen.width/10, Screen.height/10), "Fly")){
			Application.LoadLevel("FlightTest");
		}
		if(GUI.Button (new Rect(Screen.width/10, 0, Screen.width/10, Screen.height/10), "Azoteas")){
			Application.LoadLevel("Ciudad_Azoteas");
		}

	}
}
