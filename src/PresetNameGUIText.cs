/*
 * Debug-build overlay that each frame rebuilds a GUIText from the current module name, its loaded
 * preset name and the game difficulty. Release builds destroy the object.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class PresetNameGUIText : MonoBehaviour
{
	void Awake ()
	{
		if(!Debug.isDebugBuild)
		{
			Destroy(gameObject);
		}
	}

	void Update () 
	{
		// Cleared first so the text does not grow from frame to frame; each part is appended only
		// when its objects exist.
		guiText.text = string.Empty;
		if(GameDirector.Instance != null && GameDirector.Instance.currentModule != null)
		{
			guiText.text += GameDirector.Instance.currentModule.name;
		}
		if(GameDirector.Instance != null && GameDirector.Instance.currentModule != null && GameDirector.Instance.currentModule.CurrentLoadedPreset != null)
		{
			guiText.text += " \n" + GameDirector.Instance.currentModule.CurrentLoadedPreset.name;
		}
		guiText.text += " \n" +GameMode.Instance.difficulty.currentValue;
	}
}
