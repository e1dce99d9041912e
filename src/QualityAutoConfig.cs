/*
 * Applies the shared quality tier to Unity rendering: quality level, shader LOD cap, fog, and the
 * optional MobileBloom, Color3Grading and SunShafts components on the same object. It runs once in
 * Awake and again whenever QualitySettingsConfigurator raises onQualityChange, so changes from the
 * FPS benchmark or from SetQuality take effect immediately. Debug builds also log the device and
 * GPU details that the configurator's detection reads.
 */
using UnityEngine;

public class QualityAutoConfig : MonoBehaviour 
{
	private QualitySettingsConfigurator qualitySettingConfigurator;

	void Awake ()
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log ("deviceName: " + SystemInfo.deviceName);
			Debug.Log ("deviceModel: " + SystemInfo.deviceModel);
			Debug.Log ("graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
			Debug.Log ("graphicsDeviceID " + SystemInfo.graphicsDeviceID);
			Debug.Log ("graphicsMemorySize " + SystemInfo.graphicsMemorySize);
			Debug.Log ("graphicsPixelFillrate " + SystemInfo.graphicsPixelFillrate);
			Debug.Log ("graphicsShaderLevel " + SystemInfo.graphicsShaderLevel);
			Debug.Log ("graphicsDeviceVendorID " + SystemInfo.graphicsDeviceVendorID);
			Debug.Log ("graphicsDeviceVendor " + SystemInfo.graphicsDeviceVendor);
		}
	
		// Set in Awake, which Unity runs before OnEnable, so the subscription below has a target.
		qualitySettingConfigurator = QualitySettingsConfigurator.Instance;
		ChangeQuality();
	}

	void OnEnable ()
	{
		qualitySettingConfigurator.onQualityChange += QualitySettingChanged;
	}

	void OnDisable ()
	{
		qualitySettingConfigurator.onQualityChange -= QualitySettingChanged;
	}

	void QualitySettingChanged ()
	{
		ChangeQuality();
	}
	
	void ChangeQuality ()
	{
		MobileBloom mobileBloom = GetComponent<MobileBloom>();
		Color3Grading colorGrading = GetComponent<Color3Grading>();
		SunShafts sunShafts = GetComponent<SunShafts>();

		// Reads the configurator's current value rather than taking an argument, so it matches
		// whatever was last set or loaded.
		QualitySettingsConfigurator.Quality quality = QualitySettingsConfigurator.Instance.currentQualitySetting;
		Debug.Log ("FPSQualityAutoSetting ChangeQuality to " + quality.ToString());
		// By value the tiers run Low, Medium, AndroidHigh, High, Extreme, Ultra. Low and Medium
		// use Unity level 2 with shaders capped at LOD 400; the rest use level 3, or level 4 for
		// Ultra, with no cap. Only Ultra turns on SunShafts.
		switch(quality)
		{
			case QualitySettingsConfigurator.Quality.Low :
				QualitySettings.SetQualityLevel(2);
				Shader.globalMaximumLOD = 400;
				EnablePostProcess(mobileBloom, false);
				EnablePostProcess(colorGrading, false);
				EnablePostProcess(sunShafts, false);
				RenderSettings.fog = false;
				break;
			case QualitySettingsConfigurator.Quality.AndroidHigh :
				QualitySettings.SetQualityLevel(3);
				Shader.globalMaximumLOD = int.MaxValue;
				EnablePostProcess(mobileBloom, true);
				EnablePostProcess(colorGrading, true);
				EnablePostProcess(sunShafts, false);
				RenderSettings.fog = false;
				break;
			case QualitySettingsConfigurator.Quality.Medium :
				QualitySettings.SetQualityLevel(2);
				Shader.globalMaximumLOD = 400;
				EnablePostProcess(mobileBloom, false);
				EnablePostProcess(colorGrading, true);
				EnablePostProcess(sunShafts, false);
				// Set after SetQualityLevel, because applying a level also applies that level's
				// own anti-aliasing and would replace this value.
				QualitySettings.antiAliasing = 0;
				RenderSettings.fog = false;
				break;
			case QualitySettingsConfigurator.Quality.High :	
				QualitySettings.SetQualityLevel(3);
				Shader.globalMaximumLOD = int.MaxValue;
				EnablePostProcess(mobileBloom, false);
				EnablePostProcess(colorGrading, false);
				EnablePostProcess(sunShafts, false);
				RenderSettings.fog = false;
				break;	
			case QualitySettingsConfigurator.Quality.Extreme :	
				QualitySettings.SetQualityLevel(3);
				Shader.globalMaximumLOD = int.MaxValue;
				EnablePostProcess(mobileBloom, true);
				EnablePostProcess(colorGrading, true);
				EnablePostProcess(sunShafts, false);
				RenderSettings.fog = false;
				break;								
			case QualitySettingsConfigurator.Quality.Ultra :	
				QualitySettings.SetQualityLevel(4);
				Shader.globalMaximumLOD = int.MaxValue;
				EnablePostProcess(mobileBloom, true);
				EnablePostProcess(colorGrading, true);
				EnablePostProcess(sunShafts, true);
				RenderSettings.fog = false;
				break;
		}
	}

	/// <summary>
	/// Missing effect components are skipped, so objects without them can still use this script.
	/// </summary>
	void EnablePostProcess (MonoBehaviour postProcess, bool enable)
	{
		if(postProcess != null)
		{
			postProcess.enabled = enable;
		}
	}
}
