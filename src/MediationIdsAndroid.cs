/*
 * Holds ten fixed JSON strings, each a complete ads configuration for the ad type and network
 * named in its constant. All ten share one layout: a single publisher with id 0, picked with
 * weight 100 in both the default and the interstitial-default lists, an empty per-country list,
 * and four parameters keyed banner, fullBanner, leaderboard and interstitial. Banner constants put
 * their unit value in the three banner keys and leave interstitial holding only the shared prefix.
 * Interstitial constants do the opposite. Every constant uses the same publisher name and id, so
 * the unit values are the only thing that tells them apart.
 */
using UnityEngine;


/// <summary>
/// No instance is needed, because const members are read through the type, as
/// MediationIdsAndroid.ADS_JSON_BANNER_ADMOB, and the class declares nothing else.
/// </summary>
public class MediationIdsAndroid : MonoBehaviour {

	/// <summary>
	/// Banner form: banner, fullBanner and leaderboard all carry one repeated unit value, so every
	/// banner size maps to the same unit, while interstitial carries only the prefix. Every quote
	/// inside the literal is escaped as \", so an edit that loses one ends the string early and
	/// breaks the build.
	/// </summary>
	public const string ADS_JSON_BANNER_ADMOB = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-0000000000000000/BANNER_ADMOB_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-0000000000000000/BANNER_ADMOB_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-0000000000000000/BANNER_ADMOB_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";

	/// <summary>
	/// Interstitial form, the mirror of the banner form: only the interstitial key carries a unit
	/// value, and the three banner keys hold the bare prefix.
	/// </summary>
	public const string ADS_JSON_INT_ADMOB = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-0000000000000000/INT_ADMOB_ID\"}]}]}}";
    
	/// <summary>
	/// Interstitial form, identical to ADS_JSON_INT_ADMOB, publisher entry and weights included,
	/// except for the interstitial value.
	/// </summary>
	public const string ADS_JSON_INT_FACEBOOK = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-0000000000000000/INT_FACEBOOK_ID\"}]}]}}";

	/// <summary>
	/// Banner form: every key, the publisher entry and the weights match ADS_JSON_BANNER_ADMOB, and
	/// only the three banner values differ.
	/// </summary>
	public const string ADS_JSON_BANNER_FACEBOOK = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-0000000000000000/BANNER_FACEBOOK_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-0000000000000000/BANNER_FACEBOOK_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-0000000000000000/BANNER_FACEBOOK_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";

	/// <summary>
	/// Banner form: as in the other banner constants, the three banner keys hold one repeated
	/// value, so changing the unit means editing all three.
	/// </summary>
	public const string ADS_JSON_BANNER_STARTAPP = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-0000000000000000/BANNER_STARTAPP_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-0000000000000000/BANNER_STARTAPP_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-0000000000000000/BANNER_STARTAPP_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";     

	/// <summary>
	/// Interstitial form: only its interstitial value sets it apart from the other interstitial
	/// constants.
	/// </summary>
	public const string ADS_JSON_INT_STARTAPP = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-0000000000000000/INT_STARTAPP_ID\"}]}]}}";
     
	/// <summary>
	/// Interstitial form, laid out exactly like ADS_JSON_INT_ADMOB.
	/// </summary>
	public const string ADS_JSON_INT_INMOBI = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-0000000000000000/INT_INMOBI_ID\"}]}]}}";
 
	/// <summary>
	/// Interstitial form that differs from ADS_JSON_INT_INMOBI only in the interstitial value.
	/// </summary>
	public const string ADS_JSON_INT_INMOBICUSTOM = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-0000000000000000/INT_INMOBICUSTOM_ID\"}]}]}}";
     
	/// <summary>
	/// Banner form; together with ADS_JSON_INT_INMOBI it supplies both ad types for that name.
	/// </summary>
	public const string ADS_JSON_BANNER_INMOBI = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-0000000000000000/BANNER_INMOBI_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-0000000000000000/BANNER_INMOBI_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-0000000000000000/BANNER_INMOBI_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";
    
	/// <summary>
	/// Banner form that differs from ADS_JSON_BANNER_INMOBI only in the three banner values.
	/// </summary>
	public const string ADS_JSON_BANNER_INMOBICUSTOM = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-0000000000000000/BANNER_INMOBICUSTOM_ID\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-0000000000000000/BANNER_INMOBICUSTOM_ID\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-0000000000000000/BANNER_INMOBICUSTOM_ID\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-\"}]}]}}";
    
	/// <summary>
	/// Interstitial form with no banner counterpart among these constants; like every interstitial
	/// form, its banner keys hold just the prefix.
	/// </summary>
	public const string ADS_JSON_INT_CHARTBOOST = "{\"ads\": {\"publicityDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityInterstitialDefault\": [{\"id\": 0,\"weight\": 100}],\"publicityByCountry\": [],\"publicityPublishers\": [{\"id\": 0,\"name\": \"AdmobMediation\",\"publisherID\": \"none\",\"hasInterstitial\": true,\"parameters\": [{\"key\": \"banner\",\"value\": \"ca-app-pub-\"},{\"key\": \"fullBanner\", \"value\": \"ca-app-pub-\"},{\"key\": \"leaderboard\",\"value\": \"ca-app-pub-\"},{\"key\": \"interstitial\",\"value\": \"ca-app-pub-0000000000000000/INT_CHARTBOOST_ID\"}]}]}}";
}
