/*
 * Draws a Reset button that reloads the current scene by its index.
 */
using UnityEngine;

public class ResetLevel : MonoBehaviour {
	
	void OnGUI()
	{
		if(GUILayout.Button("Reset"))
		{
			Application.LoadLevel(Application.loadedLevel);
		}
	}
}
