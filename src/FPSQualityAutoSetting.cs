/*
 * Measures frame rate once per install and steps the shared quality setting down until the device
 * keeps up. After a short delay it counts frames over a window of timeToGatherPerformanceInfo
 * seconds. Too few frames lowers quality through QualitySettingsConfigurator and starts a new
 * window; enough frames disables the component.
 */
using UnityEngine;
using System.Collections;

public class FPSQualityAutoSetting : MonoBehaviour 
{
	public float minAcceptableFramerate = 300;
	public float timeToGatherPerformanceInfo = 4;

	float currentFramerate;
	float frameCount;
	float timeToStartGathering;

	void Awake ()
	{
		// QualitySettingsConfigurator writes HasSetUpQuality whenever it saves a quality, so later
		// launches skip the benchmark.
		if(PlayerPrefs.GetInt("HasSetUpQuality") == 1)
		{
			Destroy (this);
		}
		StartCoroutine(WaitForEverythingIsLoaded());
	}

	bool enableQualityCheck = false;
	void Update () 
	{
		if(!enableQualityCheck)
			return;
		
		frameCount ++;
		if(Time.timeSinceLevelLoad > timeToStartGathering + timeToGatherPerformanceInfo)
		{
			// Example: 300 fps over 4 seconds needs 1200 frames in the window.
			float minTotalFramesToConsiderQualityOk = minAcceptableFramerate * timeToGatherPerformanceInfo;
			if(frameCount < minTotalFramesToConsiderQualityOk)
			{
				Debug.Log ("Decrease Quality FPSQualityAutoSetting");
				ChangeQuality(false);
			}
			else
			{
				Debug.Log ("Quality low enough FPSQualityAutoSetting");
				this.enabled = false;
			}
		}
	}

	void ChangeQuality (bool _increase)
	{
		QualitySettingsConfigurator.Instance.ChangeQuality(_increase);
		// Reset so that the next window counts only frames rendered at the new quality.
		frameCount = 0;
		timeToStartGathering = Time.timeSinceLevelLoad;
	}

	IEnumerator WaitForEverythingIsLoaded()
	{
		// The short delay lets the first frames after loading pass before counting starts.
		yield return new WaitForSeconds(0.3f);
		Debug.Log ("Start checking FPSQualityAutoSetting");
		timeToStartGathering = Time.timeSinceLevelLoad;
		enableQualityCheck = true;
	}
}
