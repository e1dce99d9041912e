using UnityEngine;
using System;
 
public class GAdsLibBindingAndroid : MonoBehaviour
{
	#region - Public methods -
    /// <summary>
    /// Load the config data in the AdsLib.
    /// </summary>
    /// <param name="configUrl">URL where the data config is stored.</param>
    public static void LoadAdsConfig(String configUrl)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _loadAdsConfig(configUrl);
        }
    }
    
    public static void LoadAds(string jsonString)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _loadAds(jsonString);
        }
    }
    
    /// <summary>
    /// Load the data config from json string.
    /// </summary>
    /// <param name="jsonString">Json string containing the config data.</param>
    public static void LoadAdsTest(string jsonString)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _loadAdsConfigCustom(jsonString);
        }
    }

    /// <summary>
    /// Starts the serving ads.
    /// </summary>
    /// <param name="bannerPosition">Banner position.</param>
    /// <param name="bannerSize">Banner size.</param>
    /// <param name="_universal">_universal?</param>
    public static void StartServingAds(GAdsLibManager.AdPosition bannerPosition, GAdsLibManager.AdSize bannerSize, bool _universal)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            int gravity = 0;
            switch(bannerPosition)
            {
            case GAdsLibManager.AdPosition.Top:
                gravity = Gravity.TOP | Gravity.CENTER;
                break;
            case GAdsLibManager.AdPosition.TopLeft:
                gravity = Gravity.TOP | Gravity.LEFT;
                break;
            case GAdsLibManager.AdPosition.TopRight:
                gravity = Gravity.TOP | Gravity.RIGHT;
                break;
            case GAdsLibManager.AdPosition.Bottom:
                gravity = Gravity.BOTTOM | Gravity.CENTER;
                break;
            case GAdsLibManager.AdPosition.BottomLeft:
                gravity = Gravity.BOTTOM | Gravity.LEFT;
                break;
            case GAdsLibManager.AdPosition.BottomRight:
                gravity = Gravity.BOTTOM | Gravity.RIGHT;
                break;
            case GAdsLibManager.AdPosition.Center:
                gravity = Gravity.CENTER;
                break;  
            case GAdsLibManager.AdPosition.CenterLeft:
                gravity = Gravity.CENTER | Gravity.LEFT;
                break;
            case GAdsLibManager.AdPosition.CenterRight:
                gravity = Gravity.CENTER | Gravity.RIGHT;
                break;
            case GAdsLibManager.AdPosition.Default:
            default:
                gravity = Gravity.BOTTOM | Gravity.CENTER;
                break;
            }
            
            _startServingAds(gravity, (int)bannerSize, _universal);
        }
    }

    public static void StartServingAds(int x, int y, GAdsLibManager.AdSize bannerSize, bool _universal)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
			Debug.Log("STAR SERVING ADS");
            _startServingAds(x,y,(int)bannerSize,_universal);
        }
    }

    /// <summary>
    /// Stops the serving ads.
    /// </summary>
    public static void StopServingAds()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _stopServingAds();
        }
    }

    /// <summary>
    /// Shows the interstitial.
    /// </summary>
    public static void ShowInterstitial()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _showInterstitial();            
        }
    }
    
    public static void ShowInterstitial(string gameObjectName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _showInterstitial(gameObjectName);
        }
    }

    /// <summary>
    /// Cache an interstitial for fast display
    /// </summary>
    public static void CacheInterstitial()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _cacheInterstitial();            
        }
    }
	
	public static bool IsInterstitialCached()
    {
		bool cached = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            cached = _isInterstitialCached();            
        }
		return cached;
    }
    
    public static void ShowCachedInterstitial()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _showCachedInterstitial();            
        }
    }
    
    public static void ShowCachedInterstitial(string gameObjectName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _showCachedInterstitial(gameObjectName);
        }
    }

#endregion
    #region privateMethods
    
    private static void _startServingAds (int bannerPosition, int bannerSize, bool _universal)
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("startServingAds", context, bannerPosition);
    }
    
    private static void _startServingAds (int x, int y, int bannerSize, bool _universal)
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("startServingAds", context);
    }
    
    private static void _stopServingAds ()
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("stopServingAds", context);
    }
    
    private static void _showInterstitial ()
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("showInterstitial", context);
    }
	
	private static void _showInterstitial (string gameObjectName)
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("showInterstitial", context, gameObjectName);
    }
    
    private static void _cacheInterstitial ()
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("cacheInterstitial", context);
    }
	
	private static bool _isInterstitialCached ()
    {
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        bool isCached = adsLibBinding.CallStatic<bool>("isInterstitialCached");
		return isCached;
    }
    
    private static void _showCachedInterstitial ()
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("showCachedInterstitial", context);
    }
	
	private static void _showCachedInterstitial (string gameObjectName)
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("showCachedInterstitial", context, gameObjectName);
    }
    
    private static void _loadAds (string jsonString)
    {
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("loadAds", jsonString);
    }
    
    private static void _loadAdsConfigCustom (string jsonString)
    {
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();
        
        adsLibBinding.CallStatic("loadAdsConfigCustom", jsonString);        
    }
    
    private static void _loadAdsConfig (String configUrl)
    {
        AndroidJavaObject context = GetContext();
        AndroidJavaClass adsLibBinding = GetAdsLibBinding();        
        bool _universal = false;
        
        adsLibBinding.CallStatic("loadAdsConfig", context, configUrl, _universal);        
    }

    private static AndroidJavaClass GetAdsLibBinding ()
    {
        AndroidJavaClass adsLibBinding = new AndroidJavaClass("com.gi.adslibrary.AdsLibBinding");
        return adsLibBinding;
    }
    
    private static AndroidJavaObject GetContext ()
    {
        AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject context = unityClass.GetStatic<AndroidJavaObject> ("currentActivity");
        return context;
    }

    public class Gravity
    {
        public static int TOP {
            get {
                return GetGravity("TOP");
            }
        }
        
        public static int BOTTOM {
            get {
                return GetGravity ("BOTTOM");
            }
        }
        
        public static int LEFT {
            get {
                return GetGravity("LEFT");
            }
        }
        
        public static int RIGHT {
            get {
                return GetGravity("RIGHT");
            }
        }

        public static int CENTER {
            get {
                return GetGravity("CENTER");
            }
        }

        private static int GetGravity(string gravityName) 
        {
			#if !UNITY_IPHONE
            int gravity = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass gravityClass = new AndroidJavaClass("android.view.Gravity");
                gravity = gravityClass.GetStatic<int>(gravityName);
            }
            
            return gravity;
			#else
			return 0;
			#endif
        }
    }

#endregion
}
