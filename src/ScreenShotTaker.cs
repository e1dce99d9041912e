/*
 * Debug helper: holding key 1 saves screenshots named after the local time and scaled by
 * resolutionMultiplier, and each press of key 2 pauses or resumes the game by toggling
 * Time.timeScale between 0 and 1.
 */
using System;
using UnityEngine;
using System.Collections;

public class ScreenShotTaker : MonoBehaviour {
    public int resolutionMultiplier = 1;
	
	void Update () {
        // GetKey is true on every frame the key is held, so holding it starts one capture per
        // frame; the 2 key uses GetKeyDown and toggles once per press.
        if (Input.GetKey(KeyCode.Alpha1)) {
            StartCoroutine(ScreenshotEncode());
			print("ScreenShot Taken!");
		}
		
	    if (Input.GetKeyDown(KeyCode.Alpha2)) {
	        if (Time.timeScale == 0) {
	            Time.timeScale = 1;
	        }
	        else {
	            Time.timeScale = 0;
	        }
	    }
	
	}
		
	IEnumerator ScreenshotEncode(){
	    // Waiting for the end of the frame means the capture contains the fully rendered frame.
	    yield return new WaitForEndOfFrame();
      
		string dateTime = DateTime.Now.ToString();
        // Slashes and colons in the culture-dependent date text are replaced so the result can be
        // used as a file name.
        dateTime = dateTime.Replace("/", "_");
        dateTime = dateTime.Replace(":", ",");
        
	    Application.CaptureScreenshot("Screenshot" + dateTime + ".png", resolutionMultiplier);
		print("Screenshot" + dateTime + ".png");
	}

    /// <summary>
    /// Captures at once, without waiting for the end of the frame.
    /// </summary>
    public void TakeScreenshot() {
        string dateTime = DateTime.Now.ToString();
        dateTime = dateTime.Replace("/", "_");
        dateTime = dateTime.Replace(":", ",");

        Application.CaptureScreenshot("Screenshot" + dateTime + ".png", resolutionMultiplier);
        print("Screenshot" + dateTime + ".png");
    }
}
