using UnityEngine;
using System;

/// <summary>
/// Central method of the GAdsLib. Manage the access to te specific code for each platform.
/// </summary>
public class GAdsLibManager : MonoBehaviour
{
    #region definedEnums

    public enum AdPosition
	{
		Top = 0,
		TopLeft = 1,
		TopRight = 2,
		Bottom = 10,
		BottomLeft = 11,
		BottomRight = 12,
		Center = 20,
		CenterLeft = 21,
		CenterRight = 22,
		Default = 99
	};
    public enum AdSize {iPhonePortrait=0,iPhoneLandscape=1,iPadPortrait=2,iPadLandscape=3,Android=4};

    #endregion
    #region - Singleton -

    private static GAdsLibManager _instance;

    private GAdsLibManager ()
    {
        Init ();
    }

    private static GAdsLibManager GetInstance ()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType(typeof(GAdsLibManager)) as GAdsLibManager;
            if (_instance == null)
            {
                _instance = new GameObject("GAdsLibManager").AddComponent<GAdsLibManager>();
            }
            _instance.Init();
        }

        return _instance;
    }

    #endregion

    private String configUrl;
    public String configUrlIphone;
    public String configUrlIpad;
    public String configUrlAndroid;
	public String configUrlAmazon;

    public static GAdsLibManager Instance {
        get {
            return GetInstance ();
        }
    }

    public string ConfigUrl {
        get {
            return configUrl;
        }
        set {
            Debug.Log ("[GAdsLibManager] Setting custom URL to: " + value);
            configUrl = value;
        }
    }

    private void Init ()
    {
        #if UNITY_IPHONE
        if (iPhone.generation == iPhoneGeneration.iPad1Gen || iPhone.generation == iPhoneGeneration.iPad2Gen || iPhone.generation == iPhoneGeneration.iPad3Gen || iPhone.generation == iPhoneGeneration.iPad4Gen) {
            configUrl = configUrlIpad;
        } else {
            configUrl = configUrlIphone;
        }
        #endif  
    }

    #region - Public methods -
    /// <summary>
    /// Loads the ads config.
    /// </summary>
    /// <param name="configUrl">Config URL.</param>
    public static void LoadAdsConfig (String configUrl)
    {
        Debug.Log ("[GAdsLibManager] Configuring ads in Android with URL: " + configUrl);
        GAdsLibBindingAndroid.LoadAdsConfig (configUrl);
    }
    
	public static void LoadAds (String jsonString)
    {
        GAdsLibBindingAndroid.LoadAds (jsonString);
    }
    
    /// <summary>
    /// Loads the ads config test.
    /// </summary>
    /// <param name="jsonString">Json string.</param>
    public static void LoadAdsTest (String jsonString)
    {
        GAdsLibBindingAndroid.LoadAdsTest(jsonString);
    }

    /// <summary>
    /// Starts the serving ads.
    /// </summary>
    /// <param name="bannerPosition">Banner position.</param>
    /// <param name="bannerSize">Banner size.</param>
    /// <param name="_universal">If set to <c>true</c> universal.</param>
    public static void StartServingAds(AdPosition bannerPosition, AdSize bannerSize, bool _universal)
    {
		#if UNITY_IPHONE
        GAdsLibBinding.StartServingAds (bannerPosition, bannerSize, _universal);
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        GAdsLibBindingAndroid.StartServingAds (bannerPosition, bannerSize, _universal);
		#endif
    }

    public static void StartServingAds(int x, int y, AdSize bannerSize, bool _universal)
    {
		#if UNITY_IPHONE
        GAdsLibBinding.StartServingAds (x,y,bannerSize,_universal);
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        GAdsLibBindingAndroid.StartServingAds (x,y,bannerSize,_universal);
		#endif
    }

    /// <summary>
    /// Stops the serving ads.
    /// </summary>
    public static void StopServingAds()
    {
		#if UNITY_IPHONE
        GAdsLibBinding.StopServingAds ();
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        GAdsLibBindingAndroid.StopServingAds ();
		#endif
    }

    /// <summary>
    /// Shows the interstitial.
    /// </summary>
    public static void ShowInterstitial ()
    {		
		#if UNITY_IPHONE
        GAdsLibBinding.ShowInterstitial ();
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        Debug.Log ("[GAdsLibManager] Showing interstitial");
        GAdsLibBindingAndroid.ShowInterstitial ();
		#endif
    }
    
    public static void ShowInterstitial (string gameObjectName)
    {		
		#if UNITY_IPHONE
        GAdsLibBinding.ShowInterstitial (gameObjectName);
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        Debug.Log ("[GAdsLibManager] Showing interstitial with feedback");
        GAdsLibBindingAndroid.ShowInterstitial (gameObjectName);
		#endif
    }

    /// <summary>
    /// Cache a Interstitial for fast display.
    /// </summary>
    public static void CacheInterstitial ()
    {
		#if UNITY_IPHONE
		Debug.Log("[GAdsLibManager] Cache interstitial without feedback");
        GAdsLibBinding.CacheInterstitial ();
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        Debug.Log ("[GAdsLibManager] Cache interstitial");
        GAdsLibBindingAndroid.CacheInterstitial ();
		#endif
    }
    
    public static void CacheInterstitial (string gameObjectName)
    {
		#if UNITY_IPHONE
		Debug.Log("[GAdsLibManager] Cache interstitial with feedback");
        GAdsLibBinding.CacheInterstitial (gameObjectName);
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        Debug.Log ("[GAdsLibManager] Cache interstitial with feedback");
        GAdsLibBindingAndroid.CacheInterstitial ();
		#endif
    }
	
	public static bool IsInterstitialCached ()
    {
		#if UNITY_IPHONE
        return GAdsLibBinding.IsInterstitialCached ();
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        return GAdsLibBindingAndroid.IsInterstitialCached ();
		#endif
		return false;
    }

    /// <summary>
    /// Shows a previously cached inetrstitial.
    /// </summary>
    public static void ShowCachedInterstitial ()
    {
		#if UNITY_IPHONE
		GAdsLibBinding.ShowCachedInterstitial ();
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        Debug.Log ("[GAdsLibManager] Show cached interstitial");
        GAdsLibBindingAndroid.ShowCachedInterstitial ();
		#endif
    }
    
    public static void ShowCachedInterstitial (string gameObjectName)
    {
		#if UNITY_IPHONE
		GAdsLibBinding.ShowCachedInterstitial ();
		#endif
		#if UNITY_ANDROID && !UNITY_AMAZON
        Debug.Log ("[GAdsLibManager] Show cached interstitial with feedback");
        GAdsLibBindingAndroid.ShowCachedInterstitial (gameObjectName);
		#endif
    }
    #endregion
    
    #region publicBindingUse
    #region Flurry
    public static void LogFlurryEvent(string flurryEvent)
    {
        if(string.IsNullOrEmpty(flurryEvent))
        {
            Debug.LogError("[GAdsLibManager] Flurry event null or empty");
            return;
        }
        GAdsLibBinding.LogFlurryEvent(flurryEvent);
    }
    #endregion
    #endregion
}
