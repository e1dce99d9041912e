/*
 * Wraps an ads plugin behind a persistent singleton. Awake reads server settings, subscribes to
 * later server updates and asks the plugin for its ad config, unless the server turns Android ads
 * off. Game code calls ShowBanner, CacheFullScreenAd and ShowFullScreenAd, and each first checks
 * Blackboard flags such as purchase state; the full-screen path also enforces a cooldown. The
 * OnInterstitial handlers keep the state: a display starts the cooldown and logs analytics, while
 * a dismiss or failure clears isShowingInterstitial and raises onInterstitialDismiss.
 */
using UnityEngine;
using System.Collections;
using com.adjust.sdk;

public class AdsManager : MonoBehaviour
{
	#region Constants

	const int BANNER_PETITION_TIME_OUT = 8;
	const float TIME_TO_ASK_FOR_NEW_BANNER_AFTER_TIMEOUT = 10.0f;	

	#endregion
	
	#region Variables
	/// <summary>
	/// Cooldown between full-screen ads in minutes, since OnInterstitialDisplayed passes it to
	/// AddMinutes: the default 0.5 gives 30 seconds. Server data replaces it in Awake and
	/// CheckServerData.
	/// </summary>
	public float timeToPassBetweenFullScreenAds = 0.5f;

	/// <summary>
	/// Holds default(DateTime) until the first display, so the first request always passes the
	/// cooldown check.
	/// </summary>
	private System.DateTime nextDateTimeToOpenFullScreenAd;
	private bool hasCachedIntersitial = false;
		
	private bool enableCacheFullScreenAd = true;

	private LoadServerData loadServerData;              // For checking server info.

	private static AdsManager instance = null;
	
	/// <summary>
	/// True from a display callback until a dismiss or failure callback.
	/// </summary>
	public bool isShowingInterstitial { get; private set; }
	
	public delegate void InterstitialEvent();
	
	public event InterstitialEvent onInterstitialShown;
	
	public event InterstitialEvent onInterstitialDismiss;
	
	#endregion
	
	#region Properties
	public static AdsManager Instance
	{
		get
		{
			if(instance == null) 
			{
				// Creating the GameObject with the component type runs Awake at once, and Awake
				// itself assigns instance and marks the object to survive scene loads.
				instance = new GameObject("AdsManager", typeof(AdsManager)).GetComponent<AdsManager>();
				
				Debug.Log("[ADS] AdsManager instanced");
			}
			if(instance == null) { Debug.LogError("You must create a GameObject with AdsManager script attached to the scene"); }
			return instance;
		}
	}
	#endregion
	
	#region MonoBehaviour
	void Awake()
	{
		Debug.Log("[AdsManager.Awake] OK");

		// The last Awake wins: a second AdsManager in a scene replaces the static reference
		// without destroying the first.
		instance = this;
		
		DontDestroyOnLoad(gameObject);

		isShowingInterstitial = false;
		
		// Have a listener for when we receive new server info.
		loadServerData = LoadServerData.Instance;
		if (loadServerData != null)
		{
			// Later server loads only update the full-screen cooldown, through CheckServerData;
			// the Android switch below is read just this once.
			loadServerData.onLoadedServerData += new LoadServerData.HasLoadedServerData(CheckServerData);
		}

		if (LoadServerData.Instance != null && LoadServerData.Instance.serverDataSave != null && LoadServerData.Instance.serverDataSave.UseServerDataProperty) 
		{
			timeToPassBetweenFullScreenAds = LoadServerData.Instance.serverDataSave.IntersitialOpenTimeProperty;
			
			bool enableAndroid = false;	
			enableAndroid = LoadServerData.Instance.serverDataSave.EnableAndroidAdsProperty;
			
			// Android ads off on the server: no config is asked for, so no ad is served.
			if (enableAndroid == false) 
			{
				return;
			}
		} 

		// Ask for the config json
		string url = "http://ads.example/Android/config_app.json";
		// Reached when server data is off or missing, or when it allows Android ads.
		GAdsLibManager.LoadAdsConfig(url);
	}
#endregion

	public void ForceBannerRefresh ()
	{
		Debug.Log ("[AdsManager.ForceBannerRefresh] OK");

		this.ShowBanner(true);
	}

	public static void Initialize ()
	{
		instance = AdsManager.Instance;
	}

	public void ShowBanner(bool _enable)
	{
		if (!Blackboard.Instance.enableBanner)
			return;
		
		Debug.Log("[AdsManager.ShowBanner] OK");		
				
		GAdsLibManager.StartServingAds(GAdsLibManager.AdPosition.Top, GAdsLibManager.AdSize.Android, true);	
	}

	IEnumerator CheckIfAdsEnable()
	{
		// Waits 10 seconds, then asks for the banner again only if Blackboard still has ads
		// enabled.
		yield return new WaitForSeconds(TIME_TO_ASK_FOR_NEW_BANNER_AFTER_TIMEOUT);
		if (Blackboard.Instance.adsEnabled) 
		{
			this.ShowBanner(true);
		}		
	}

	public void ShowFullScreenAd(bool _forceShowWithoutCaching, bool _ignoreLastFullScreenTime)
	{
		if (Blackboard.Instance.saveData.isPurchased || !Blackboard.Instance.enableIntersitials)
		{
			Debug.Log("[AdsManager.ShowFullScreenAd] purchased: " + Blackboard.Instance.saveData.isPurchased + ", enabled: " + Blackboard.Instance.enableIntersitials);
			return;
		}
		
		// _ignoreLastFullScreenTime skips only the cooldown, not the purchase and enable checks
		// above.
		if (!_ignoreLastFullScreenTime && System.DateTime.UtcNow < nextDateTimeToOpenFullScreenAd)
		{
			Debug.Log("[AdsManager.ShowFullScreenAd] too soon...");
			return;
		}
		
		Debug.Log ("[AdsManager.ShowFullScreenAd] OK");

		// The flag is inverted: forcing without caching shows a fresh interstitial, and otherwise
		// the cached one is shown, so CacheFullScreenAd should have run first for the cached path.
		this.ShowInterstitial(!_forceShowWithoutCaching);
	}

	void ShowInterstitial (bool _fromCache)
	{
		if (_fromCache)
		{
			GAdsLibManager.ShowCachedInterstitial(this.gameObject.name);
		}
		else 
		{
			GAdsLibManager.ShowInterstitial(this.gameObject.name);
		}
	}
	
	public void CacheFullScreenAd()
	{
		// Same gate as ShowFullScreenAd, so buyers and disabled interstitials never cause a cache
		// request.
		if (Blackboard.Instance.saveData.isPurchased || !Blackboard.Instance.enableIntersitials)
		{
			Debug.Log("[AdsManager.CacheFullScreenAd] purchased: " + Blackboard.Instance.saveData.isPurchased + ", enabled: " + Blackboard.Instance.enableIntersitials);			
			return;
		}
		
		if (enableCacheFullScreenAd)
		{
			Debug.Log("[AdsManager.CacheFullScreenAd] OK");
			GAdsLibManager.CacheInterstitial();
		}
	}
	
	public Vector3 GetHudOffset ()
	{
		return new Vector3(0.0f, 5.0f, 0.0f);
	}	

  	/// <summary>
  	/// Pairs with the subscription made in Awake, so LoadServerData does not call back into a
  	/// disabled or destroyed manager.
  	/// </summary>
  	void OnDisable()
  	{
		// Unsubscribe to prevent errors.
		if (loadServerData != null)
		{
			loadServerData.onLoadedServerData -= new LoadServerData.HasLoadedServerData(CheckServerData);
		}
  	}	

	void CheckServerData ()
	{
		Debug.Log("[AdsManager.CheckServerData] OK");
		// Copied without the UseServerDataProperty check that Awake applies.
		timeToPassBetweenFullScreenAds = loadServerData.serverDataSave.IntersitialOpenTimeProperty;
	}

	public void OnInterstitialDisplayed (string _message)
	{
		Debug.Log("[AdsManager.OnInterstitialDisplayed] OK");
		
		isShowingInterstitial = true;

		enableCacheFullScreenAd = true;	// We can show again

		// Next full screen in minutes
		nextDateTimeToOpenFullScreenAd = System.DateTime.UtcNow.AddMinutes(timeToPassBetweenFullScreenAds);

		AdjustEvent adjustEvent = new AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
		Adjust.trackEvent(adjustEvent);
		
		BravoAnalytics.Instance.LogGAEvent("Interstitial Shown");

		BravoAnalytics.Instance.LogEvent("Intersitial Showed", false);
		
		if (onInterstitialShown != null)
		{
			onInterstitialShown();
		}
	}
	
	public void OnInterstitialDismissed (string _message)
	{
		Debug.Log("[AdsManager.OnInterstitialDismissed] " + _message);
		
		isShowingInterstitial = false;
		
		if (onInterstitialDismiss != null)
		{
			onInterstitialDismiss();
		}
	}
	
	public void OnInterstitialFailed (string _message)
	{
		Debug.Log("[AdsManager.OnInterstitialFailed] " + _message);
		
		// A failed show is treated as a dismissal, so isShowingInterstitial resets and listeners
		// waiting for the ad to close are still notified.
		OnInterstitialDismissed(_message);
	}
	
	public void OnInterstitialFailedCached (string _message)
	{
		// Only logs: a failed cache leaves the showing state and the cooldown as they were.
		Debug.Log("[AdsManager.OnInterstitialFailedCached] " + _message);
	}
}
