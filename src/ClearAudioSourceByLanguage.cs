/*
 * Removes the audio event's clip on enable when the loaded language is Japanese.
 */
using UnityEngine;

public class ClearAudioSourceByLanguage : MonoBehaviour {
	private void OnEnable(){
		if(LocalizationManager.getInstance().getLanguageLoaded() == "Japanese"){
			GetComponent<USPlayAudioEvent>().audioClip = null;
		}
	}
}
