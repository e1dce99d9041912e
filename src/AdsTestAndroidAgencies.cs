/*
 * Manual test screen for mediated ads where each public handler passes an inline JSON to
 * LoadAdsTest and then immediately serves from it. Every JSON names a single publisher,
 * AdmobMediation, that carries one network's ad unit. Banner handlers put the unit only in the
 * banner, fullBanner and leaderboard keys and then request a bottom banner. Interstitial handlers
 * put it only in the interstitial key and then show an interstitial. The Chartboost handler is the
 * only one that caches first and shows after a coroutine delay.
 */
using UnityEngine;
using System.Collections;

public class AdsTestAndroidAgencies : MonoBehaviour {
	
	/// <summary>
	/// Loads the scene named "Scene" by name, so that scene must be in the build settings.
	/// </summary>
	public void BackToMainScene(){
		Application.LoadLevel("Scene");
	}
	
	/// <summary>
	/// The JSON has one publisher, id 0, listed with weight 100 as the only entry in both
	/// publicityDefault and publicityInterstitialDefault, and publicityByCountry is an empty list.
	/// </summary>
	public void ShowBannerAdmob(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_ADMOB_UNIT_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_ADMOB_UNIT_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_ADMOB_UNIT_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";
		
		// LoadAdsTest takes the JSON text itself, unlike LoadAdsConfig in AdsTest, which takes a
		// URL.
		GAdsLibManager.LoadAdsTest(jsonConfig);
		// Requests a bottom banner with the Android size; every banner handler here and
		// AdsTest.ShowBanner pass the same three arguments.
		GAdsLibManager.StartServingAds(GAdsLibManager.AdPosition.Bottom, GAdsLibManager.AdSize.Android, true);		
	}
	
	/// <summary>
	/// Same steps as ShowBannerAdmob; only the unit id in the three banner keys differs, and the
	/// publisher name stays AdmobMediation.
	/// </summary>
	public void ShowBannerFacebook(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_FACEBOOK_UNIT_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_FACEBOOK_UNIT_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_FACEBOOK_UNIT_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";
		
		GAdsLibManager.LoadAdsTest(jsonConfig);
		GAdsLibManager.StartServingAds(GAdsLibManager.AdPosition.Bottom, GAdsLibManager.AdSize.Android, true);		
	}
	
	/// <summary>
	/// Same as ShowBannerAdmob with the INMOBI unit id in the banner keys.
	/// </summary>
	public void ShowBannerInmobi(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_INMOBI_UNIT_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_INMOBI_UNIT_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_INMOBI_UNIT_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";
		
		GAdsLibManager.LoadAdsTest(jsonConfig);
		GAdsLibManager.StartServingAds(GAdsLibManager.AdPosition.Bottom, GAdsLibManager.AdSize.Android, true);		
	}
	
	/// <summary>
	/// Same as ShowBannerInmobi but with the separate INMOBI_CUSTOM unit id.
	/// </summary>
	public void ShowBannerInmobiCustom(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_INMOBI_CUSTOM_UNIT_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_INMOBI_CUSTOM_UNIT_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_INMOBI_CUSTOM_UNIT_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";
		
		GAdsLibManager.LoadAdsTest(jsonConfig);
		GAdsLibManager.StartServingAds(GAdsLibManager.AdPosition.Bottom, GAdsLibManager.AdSize.Android, true);		
	}
	
	/// <summary>
	/// Same as ShowBannerAdmob with the STARTAPP unit id in the banner keys.
	/// </summary>
	public void ShowBannerStartapp(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_STARTAPP_UNIT_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_STARTAPP_UNIT_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_STARTAPP_UNIT_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";
		
		GAdsLibManager.LoadAdsTest(jsonConfig);
		GAdsLibManager.StartServingAds(GAdsLibManager.AdPosition.Bottom, GAdsLibManager.AdSize.Android, true);		
	}
	
	/// <summary>
	/// In the interstitial variant the unit sits only in the interstitial key, while banner,
	/// fullBanner and leaderboard carry just the prefix.
	/// </summary>
	public void ShowInterstitialAdmob(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_ADMOB_UNIT_ID\"}]}]}}";
		GAdsLibManager.LoadAdsTest(jsonConfig);		
		// Shows right after the load with no CacheInterstitial step or wait, unlike
		// ShowInterstitialChartboost.
		GAdsLibManager.ShowInterstitial();
		// Logged right after the show call returns, whatever that call did.
		GAdsLibManager.LogFlurryEvent("show_interstitial");
	}
		
	/// <summary>
	/// Same flow as ShowInterstitialAdmob with the FACEBOOK interstitial unit.
	/// </summary>
	public void ShowInterstitialFacebook(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_FACEBOOK_UNIT_ID\"}]}]}}";
		GAdsLibManager.LoadAdsTest(jsonConfig);		
		GAdsLibManager.ShowInterstitial();
		GAdsLibManager.LogFlurryEvent("show_interstitial");
	}
	
	/// <summary>
	/// Same flow as ShowInterstitialAdmob with the STARTAPP interstitial unit.
	/// </summary>
	public void ShowInterstitialStartApp(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_STARTAPP_UNIT_ID\"}]}]}}";
		GAdsLibManager.LoadAdsTest(jsonConfig);		
		GAdsLibManager.ShowInterstitial();
		GAdsLibManager.LogFlurryEvent("show_interstitial");
	}
	
	/// <summary>
	/// This is the only handler that caches before showing: it loads the config, starts caching,
	/// and leaves the show to WaitForCache.
	/// </summary>
	public void ShowInterstitialChartboost(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_CHARTBOOST_UNIT_ID\"}]}]}}";
		GAdsLibManager.LoadAdsTest(jsonConfig);		
		GAdsLibManager.CacheInterstitial();
				
		// StartCoroutine returns at the first yield, so the lines below run in this same frame,
		// about 7 seconds before the show.
		StartCoroutine(WaitForCache());
		
		// This uses the same event name as the direct handlers, so event names alone can't tell
		// this path apart from them.
		GAdsLibManager.LogFlurryEvent("show_interstitial");
	}
	
	/// <summary>
	/// Shows after a fixed delay without checking IsInterstitialCached, so a cache that takes
	/// longer than the wait is not waited for.
	/// </summary>
	private IEnumerator WaitForCache()
	{		
		// Together with the second print, e.g. 12.0 then about 19.0, the log shows the real delay.
		print(Time.time);
		
		// WaitForSeconds counts scaled time, so with Time.timeScale at 0 the coroutine never
		// resumes, and it stops if this GameObject is deactivated or destroyed.
		yield return new WaitForSeconds (7f);  // waiting for chartboost cache
		
		// Uses plain ShowInterstitial, not the ShowCachedInterstitial that AdsTest calls for
		// cached ads.
		GAdsLibManager.ShowInterstitial();
		
		print(Time.time);
	}
	
	
	/// <summary>
	/// Same flow as ShowInterstitialAdmob with the INMOBI interstitial unit.
	/// </summary>
	public void ShowInterstitialInmobi(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_INMOBI_UNIT_ID\"}]}]}}";
		GAdsLibManager.LoadAdsTest(jsonConfig);		
		GAdsLibManager.ShowInterstitial();
		GAdsLibManager.LogFlurryEvent("show_interstitial");
	}
	
	/// <summary>
	/// Same flow as ShowInterstitialAdmob with the INMOBI_CUSTOM interstitial unit.
	/// </summary>
	public void ShowInterstitialInmobiCustom(){
		// Admob Mediation
		string jsonConfig = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_INMOBI_CUSTOM_UNIT_ID\"}]}]}}";
		GAdsLibManager.LoadAdsTest(jsonConfig);		
		GAdsLibManager.ShowInterstitial();
		GAdsLibManager.LogFlurryEvent("show_interstitial");
	}
}
