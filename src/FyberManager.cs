/*
 * Wraps the SponsorPay plug-in's rewarded video offers. Start initialises the plug-in with the
 * Android app ID and token and subscribes the result callbacks, and WatchVideo requests or plays
 * an offer. With cacheVideo set, an offer is fetched ahead of time and IsVideoAvailable records
 * whether one is ready; otherwise a successful request plays the video at once. When a video
 * finishes, listeners get the reward through OnVideoWatched, either as a fixed 1 or as the coin
 * delta fetched when requestCoins is set.
 */
using UnityEngine;
using SponsorPay;
public class FyberManager : MonoBehaviour {
    public bool requestCoins = false;
    public bool cacheVideo = false;
    public string appIdIos = "YOUR_FYBER_APP_ID_IOS";
    public string appIdAndroid = "YOUR_FYBER_APP_ID_ANDROID";
    public string securityTokenAndroid = "YOUR_FYBER_SECURITY_TOKEN_ANDROID";
    public string securityTokenIOS = "YOUR_FYBER_SECURITY_TOKEN_IOS";
    public static FyberManager Instance;
    private SponsorPayPlugin sponsorPayPlugin;
    /// <summary>
    /// Set to true only in cache mode once an offer is ready; it is cleared by any error, by an
    /// empty response and after each played video.
    /// </summary>
    private bool IsVideoAvailable;

    /// <summary>
    /// Receives the reward: 1 without requestCoins, the server's coin delta with it, and 0 if that
    /// coin request fails.
    /// </summary>
    public delegate void VideoWatchedHandler(double _coinsDelta);
    public event VideoWatchedHandler OnVideoWatched;

	/// <summary>
	/// Raised when an offer request answers that no offers are available.
	/// </summary>
	public delegate void NoVideosAvailableHandler();
	public event NoVideosAvailableHandler OnNoVideosAvailable;

	public delegate void VideoAborted();
	public event VideoAborted OnVideoAborted;

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        Instance = null;
        // The plug-in outlives the scene: let go of what Start subscribed, so only the live manager answers.
        if (sponsorPayPlugin == null) return;
        sponsorPayPlugin.OnNativeExceptionReceived -= HandleOnNativeExceptionReceived;
        sponsorPayPlugin.OnBrandEngageRequestResponseReceived -= HandleOnBrandEngageRequestResponseReceived;
        sponsorPayPlugin.OnBrandEngageRequestErrorReceived -= HandleOnBrandEngageRequestErrorReceived;
        sponsorPayPlugin.OnBrandEngageResultReceived -= HandleOnBrandEngageResultReceived;
    }

	
	void Start () {
        sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance;
        string appId = string.Empty;

        string securityToken = string.Empty;


        appId = appIdAndroid;
        securityToken = securityTokenAndroid;

        Debug.Log("INITIALIZING FYBER: " + appId);

        sponsorPayPlugin.Start(appId, null,securityToken);
        sponsorPayPlugin.OnNativeExceptionReceived += HandleOnNativeExceptionReceived;
        sponsorPayPlugin.OnBrandEngageRequestResponseReceived += HandleOnBrandEngageRequestResponseReceived;
        sponsorPayPlugin.OnBrandEngageRequestErrorReceived += HandleOnBrandEngageRequestErrorReceived;
        sponsorPayPlugin.OnBrandEngageResultReceived += HandleOnBrandEngageResultReceived;

        //If we want to cache the video, we request it here
        if (cacheVideo) {
            // Prefetches an offer, so the response handler only marks it available and a later
            // WatchVideo can start it without waiting.
            sponsorPayPlugin.RequestBrandEngageOffers(null, requestCoins);
        }
	}


    void HandleOnNativeExceptionReceived(string message) {
        Debug.LogError("[ERROR] Video plugin ERROR: " + message);
        IsVideoAvailable = false;
    }

    void HandleOnBrandEngageRequestErrorReceived(string message) {
        Debug.LogError("[ERROR] Video plugin ERROR Requesting video: " + message);
        IsVideoAvailable = false;
    }

    void HandleOnBrandEngageRequestResponseReceived(bool offersAvailable) {
		
		// Without caching, this response answers a WatchVideo request, so playback starts right
		// away.
		if(offersAvailable){
			Debug.Log("OFFERS AVAILABLE");
			//We show video automatically if we don't cache it, otherwise just set the isVideoAvailable flag
			if (!cacheVideo) {
				sponsorPayPlugin.StartBrandEngage();
			}
			else IsVideoAvailable = true;
		} else {
			IsVideoAvailable = false;
			Debug.LogError("[ERROR] No videos available right now to show");

			// Send event
			if(OnNoVideosAvailable != null){
				OnNoVideosAvailable();
			}
        }
    }

    void HandleOnBrandEngageResultReceived(string message) {
        // The plug-in reports the outcome as a status string. The three values are checked one by
        // one, and any other string just falls through to the reset below.
        if (message == "CLOSE_FINISHED") {
            Debug.Log("ENTIRE VIDEO WATCHED, GIVE REWARD");

            if (requestCoins) {
                // Both coin handlers are attached for this request, and whichever answers removes
                // both, so they do not pile up across videos.
                sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived += HandleOnSuccessfulCurrencyRequestReceived;
                sponsorPayPlugin.OnDeltaOfCoinsRequestFailed += HandleOnDeltaOfCoinsRequestFailed;
                sponsorPayPlugin.RequestNewCoins();
            }
            else if (OnVideoWatched != null) {
                OnVideoWatched(1);
            }
        }

        if (message == "CLOSE_ABORTED") {
            Debug.Log("VIDEO ABORTED");
            if (OnVideoAborted != null) {
                OnVideoAborted();
            }
        }

        if (message == "ERROR") {
            Debug.LogError("[ERROR] Unknown error showing video");
        }
        // Every result, including an unknown message, uses up the cached offer; with caching on,
        // the next one is requested straight away.
        IsVideoAvailable = false;

        if(cacheVideo){
            sponsorPayPlugin.RequestBrandEngageOffers(null, requestCoins);
        }
    }

    void HandleOnDeltaOfCoinsRequestFailed(RequestError error) {
        // Both handlers are detached before notifying, so the next finished video subscribes them
        // afresh without doubling.
        sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived -= HandleOnSuccessfulCurrencyRequestReceived;
        sponsorPayPlugin.OnDeltaOfCoinsRequestFailed -= HandleOnDeltaOfCoinsRequestFailed;
        Debug.LogError("[ERROR] Problem with video provider requesting coins: " + error.Message);
        if (OnVideoWatched != null) {
            // Listeners still get OnVideoWatched on failure, with 0 coins.
            OnVideoWatched(0);
        }
    }

    void HandleOnSuccessfulCurrencyRequestReceived(SuccessfulCurrencyResponse response) {
        sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived -= HandleOnSuccessfulCurrencyRequestReceived;
        sponsorPayPlugin.OnDeltaOfCoinsRequestFailed -= HandleOnDeltaOfCoinsRequestFailed;
        Debug.Log("Success requesting coins!! " + response.DeltaOfCoins + " " + response);
        if (OnVideoWatched != null) {
            OnVideoWatched(response.DeltaOfCoins);
        }
    }

    /// <summary>
    /// Without caching, this requests an offer and the response handler starts playback. With
    /// caching, it plays a ready offer; if none is ready, it requests one, which then only becomes
    /// available, and another call is needed to play it.
    /// </summary>
    public void WatchVideo() {
        //If we don't cache the video, then each time we call this function we request a video and show it if available

        if (!cacheVideo) {
            sponsorPayPlugin.RequestBrandEngageOffers(null, requestCoins);
        }
        //If we cache the video, then depending if there is a video available then we started there
        else {
            if (IsVideoAvailable) {
                sponsorPayPlugin.StartBrandEngage();
            } else {
                sponsorPayPlugin.RequestBrandEngageOffers(null, requestCoins);
            }
        }
    }
}
