// Stand-in for the ads library's native side: the Java class com.gi.adslibrary.AdsLibBinding that
// GAdsLibBindingAndroid reaches through AndroidJavaClass. No ad network here and nothing is fetched:
// once it has a config (a URL or a JSON text) it serves blank ads. The banner shows until stopped; an
// interstitial is cached, shown, and stays on screen until the user closes it (CloseInterstitial, called
// by the host). Callbacks go by message name to the object named in the call: OnInterstitialDisplayed,
// OnInterstitialDismissed, OnInterstitialFailed (no ad to show) and OnInterstitialFailedCached (a cached
// one asked for with none cached).
using UnityEngine;

namespace com.gi.adslibrary
{
	public class AdsLibBinding : MonoBehaviour
	{
		static AdsLibBinding native;

		string config;
		bool banner;
		bool cached;
		bool showing;
		string listener;

		/// <summary>The library lives as long as the program: a kept object, gone at a fresh start.</summary>
		static AdsLibBinding Native {
			get {
				if (native == null) {
					native = new GameObject("AdsLibBinding").AddComponent<AdsLibBinding>();
					DontDestroyOnLoad(native.gameObject);
				}
				return native;
			}
		}

		public static bool BannerShown { get { return Native.banner; } }
		public static bool InterstitialShown { get { return Native.showing; } }

		#region Called through AndroidJavaClass
		public static void loadAdsConfig(AndroidJavaObject _context, string _url, bool _universal) { Load(_url); }
		public static void loadAdsConfigCustom(string _json) { Load(_json); }
		public static void loadAds(string _json) { Load(_json); }
		public static void startServingAds(AndroidJavaObject _context, int _gravity) { ShowBanner(); }
		public static void startServingAds(AndroidJavaObject _context) { ShowBanner(); }
		public static void stopServingAds(AndroidJavaObject _context)
		{
			Native.banner = false;
			Debug.Log("[AdsLib] banner hidden");
		}
		public static void cacheInterstitial(AndroidJavaObject _context)
		{
			Native.cached = Native.config != null;
			Debug.Log("[AdsLib] interstitial " + (Native.cached ? "cached" : "not cached: no config"));
		}
		public static bool isInterstitialCached() { return Native.cached; }
		public static void showInterstitial(AndroidJavaObject _context) { Show(null, Native.config != null, "OnInterstitialFailed"); }
		public static void showInterstitial(AndroidJavaObject _context, string _gameObjectName) { Show(_gameObjectName, Native.config != null, "OnInterstitialFailed"); }
		public static void showCachedInterstitial(AndroidJavaObject _context) { ShowCached(null); }
		public static void showCachedInterstitial(AndroidJavaObject _context, string _gameObjectName) { ShowCached(_gameObjectName); }
		#endregion

		/// <summary>The user closes the interstitial on screen.</summary>
		public static void CloseInterstitial()
		{
			if (!Native.showing) return;
			Native.showing = false;
			Send(Native.listener, "OnInterstitialDismissed", "closed");
		}

		static void Load(string _config)
		{
			Native.config = string.IsNullOrEmpty(_config) ? null : _config;
			Debug.Log("[AdsLib] config " + (Native.config != null ? "set" : "missing"));
		}

		static void ShowBanner()
		{
			Native.banner = Native.config != null;
			Debug.Log("[AdsLib] banner " + (Native.banner ? "shown" : "not shown: no config"));
		}

		static void ShowCached(string _listener)
		{
			bool had = Native.cached;
			Native.cached = false;
			Show(_listener, had, "OnInterstitialFailedCached");
		}

		static void Show(string _listener, bool _hasAd, string _failure)
		{
			if (!_hasAd || Native.showing) {
				Send(_listener, _failure, "no ad");
				return;
			}
			Native.showing = true;
			Native.listener = _listener;
			Send(_listener, "OnInterstitialDisplayed", "shown");
		}

		static void Send(string _gameObjectName, string _message, string _text)
		{
			Debug.Log("[AdsLib] " + _message + " to " + (_gameObjectName ?? "nobody"));
			GameObject target = _gameObjectName != null ? GameObject.Find(_gameObjectName) : null;
			if (target != null) target.SendMessage(_message, _text, SendMessageOptions.DontRequireReceiver);
		}
	}
}
