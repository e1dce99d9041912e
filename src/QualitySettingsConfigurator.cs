/*
 * Holds the game-wide quality tier as a persistent singleton. Awake picks Ultra or High from the
 * GPU and device names and the graphics memory, then lets a tier saved in PlayerPrefs override
 * that choice. ChangeQuality and SetQuality update the tier, raise onQualityChange for listeners
 * such as QualityAutoConfig, and save the tier together with the HasSetUpQuality flag that
 * FPSQualityAutoSetting checks.
 */
using UnityEngine;

public class QualitySettingsConfigurator : MonoBehaviour 
{
	/// <summary>
	/// Ranking follows the numeric values, not the order of declaration: Medium (1) sits below
	/// AndroidHigh (2), so stepping and comparisons go Low, Medium, AndroidHigh, High, Extreme,
	/// Ultra.
	/// </summary>
	public enum Quality
	{
		Low = 0,
		AndroidHigh = 2,
		Medium = 1,
		High = 3,
		Extreme = 4,
		Ultra = 5,
		}
	[HideInInspector]
	public Quality currentQualitySetting;

	private static QualitySettingsConfigurator instance;

	#region Events
	public delegate void QualityChange();
	public event QualityChange onQualityChange;

	public static QualitySettingsConfigurator Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject();
				instance = obj.AddComponent<QualitySettingsConfigurator>();
				DontDestroyOnLoad(obj);
			}
			if(instance == null) 
			{ 
				Debug.LogError("You must create a GameObject with QualitySettingsConfigurator script attached to the scene"); 
			}
			return instance;
		}
	}
	#endregion

	public static void Initialize ()
	{
		instance = QualitySettingsConfigurator.Instance;
	}

	void Awake ()
	{
		if(
		   !SystemInfo.graphicsDeviceName.Contains("PowerVR SGX")
		   && !SystemInfo.deviceName.Contains("MTK6589")
		   && !SystemInfo.deviceName.Contains("MediaTek")
		   && !SystemInfo.deviceName.Contains("Foxnovo")
		   && !SystemInfo.graphicsDeviceName.Contains("Mali-400 MP")
		  )
		{
			currentQualitySetting = Quality.Ultra;
		}
		else
		{
			currentQualitySetting = Quality.High;
		}

		// Below 214 MB of graphics memory the tier is High, even on devices that passed the name
		// checks.
		if(SystemInfo.graphicsMemorySize < 214)
		{
			currentQualitySetting = Quality.High;
		}

		Debug.Log ("graphics CurrentQuality " +currentQualitySetting);
		// Runs after detection, so a saved tier wins over the detected one.
		LoadQualitySettings ();

		Everyplay.SetDisableSingleCoreDevices(true);
	}

	private Quality DetectQuality ()
	{
		Quality returnResult = Quality.Ultra;
		returnResult = Quality.Ultra;
		SaveQualitySettings(returnResult);
		return returnResult;
	}

	public void SetResolutionByQuality(bool _isMenu)
	{
	}

	public void ChangeQuality (bool _increase)
	{
		if(_increase)
		{
			// Steps by enum value: Medium (1) goes to AndroidHigh (2).
			currentQualitySetting ++;
		}
		else
		{
			currentQualitySetting --;
			// Lowering from Low gives -1, which is clamped back to Low.
			if(currentQualitySetting == (Quality)(-1))
			{
				currentQualitySetting = Quality.Low;
			}
		}
		// Listeners run before the save and read the new tier from currentQualitySetting.
		if(onQualityChange != null)
		{
			onQualityChange();
		}
		SaveQualitySettings(currentQualitySetting);
	}

	public void SetQuality (Quality _q)
	{
		currentQualitySetting = _q;
		if(onQualityChange != null)
		{
			onQualityChange();
		}
		SaveQualitySettings(currentQualitySetting);
	}

	public bool isIpad ()
	{
		return false;
	}

	public bool UseHdTextures()
	{
		bool hdtextures = false;
		if (Application.isEditor) 
		{
			hdtextures = false;
		}
		return hdtextures;
	}

	void SaveQualitySettings (Quality _qualite)
	{
		PlayerPrefs.SetString("QualitySettings", _qualite.ToString());
		PlayerPrefs.SetInt("HasSetUpQuality", 1);
		Debug.Log("Changed quality to: " + _qualite);
	}

	void LoadQualitySettings ()
	{
		if(PlayerPrefs.GetInt("HasSetUpQuality") == 0)
		{
		}
		else
		{	
			string loadedQuality = PlayerPrefs.GetString("QualitySettings");
			
			foreach(Quality value in System.Enum.GetValues(typeof(Quality)))
			{
				// Matches by name. A stored string that matches no tier leaves the detected value
				// in place.
				if(value.ToString() == loadedQuality)
				{	
					currentQualitySetting = value;
				} 
			}
		}
	}
}
