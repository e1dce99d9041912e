/*
 * Test screen that loads the remote ad configuration by URL in Awake, then offers public handlers
 * to show a bottom banner or to show, cache and show cached interstitials, logging a Flurry event
 * after each interstitial action.
 */
using UnityEngine;

public class AdsTest : MonoBehaviour {
	
	private void Awake()
	{
		LoadAdsConfig();
	}
	
	private void LoadAdsConfig(){
		string url = "http://ads.example/Android/config_com.example.adlibtest.json";
		GAdsLibManager.LoadAdsConfig(url);		
	}
	
	public void ShowBanner(){
		GAdsLibManager.StartServingAds(GAdsLibManager.AdPosition.Bottom, GAdsLibManager.AdSize.Android, true);
	}
	
	public void ShowInterstitial(){
		GAdsLibManager.ShowInterstitial();
		GAdsLibManager.LogFlurryEvent("show_interstitial");
	}
	
	public void CacheInterstitial(){
		GAdsLibManager.CacheInterstitial();	
		GAdsLibManager.LogFlurryEvent("cache_interstitial");
	}
	
	/// <summary>
	/// The cache check only picks the log line; ShowCachedInterstitial runs either way.
	/// </summary>
	public void ShowCachedInterstitial(){
		if (GAdsLibManager.IsInterstitialCached()){
			Debug.Log(" *** Interstitial cached. Showing right now...");				
		}
		else {
			Debug.Log(" *** Warning: Interstitial not cached");
		}
		
		GAdsLibManager.ShowCachedInterstitial();
		GAdsLibManager.LogFlurryEvent("show_cached_interstitial");
	}
	
	/// <summary>
	/// Only logs the message it receives, as OnInterstitialDismissed does.
	/// </summary>
	public void OnInterstitialDisplayed(string message){
		Debug.Log(" *** OnInterstitialDisplayed: " + message);
	}
	
	public void OnInterstitialDismissed(string message){
		Debug.Log(" *** OnInterstitialDismissed: " + message);
	}
}
