/*
 * Plays a lightning strike. It flashes a HUD overlay and whitens the skybox tint, then reveals
 * each beam's children one by one with a random thunder sound per beam. Finally it restores the
 * tint and hides the pieces in the same order.
 */
using UnityEngine;
using System.Collections;

public class Thunder : MonoBehaviour {
	public GameObject[] beams;
	public AudioClip[] thunderClips;
	public GameObject hudThunder;
	
	private Color originalSkyboxColor;
	// Use this for initialization
	public void Awake() {
		// Stores the tint once so each strike can restore it afterwards.
		originalSkyboxColor = RenderSettings.skybox.GetColor("_Tint");
	}
	
	//*********** PUBLIC METHODS	
	public void launchThunder() {
		StartCoroutine(launchThunderCoroutine());
	}
	
	//*********** COROUTINES
	IEnumerator launchThunderCoroutine() {
		// The overlay rises to half alpha over 0.2 s, and the second tween, delayed by 0.2 s,
		// fades it back out.
		iTween.FadeTo(hudThunder, iTween.Hash("alpha", 0.5f, "time", 0.2f));
		iTween.FadeTo(hudThunder, iTween.Hash("alpha", 0f, "time", 0.2f, "delay", 0.2f));
		foreach(GameObject beam in beams) {
			beam.SetActive(true);
			
			RenderSettings.skybox.SetColor("_Tint", Color.white);
			
			if (thunderClips.Length > 0) {
				// Random.Range with ints excludes the upper bound, so the index always falls
				// inside the array.
				SoundManager.Instance.Play2DSound(thunderClips[Random.Range(0, thunderClips.Length)]);
			}
			
			for(int i = 0; i < beam.transform.childCount; i++){
				// Children appear 0.06 s apart: two beams with three children each take about 0.36
				// s to show and 0.48 s to hide, the extra time being a pause before each beam is
				// switched off.
				yield return new WaitForSeconds(0.06f);
				beam.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
		
		// The tint returns only after every beam is fully shown, so the sky stays white for the
		// whole reveal.
		RenderSettings.skybox.SetColor("_Tint", originalSkyboxColor);
		foreach(GameObject beam in beams) {
			for(int i = 0; i < beam.transform.childCount; i++){
				yield return new WaitForSeconds(0.06f);
				beam.transform.GetChild(i).gameObject.SetActive(false);
			}
			
			yield return new WaitForSeconds(0.06f);
			
			beam.SetActive(false);
		}
	}
}
