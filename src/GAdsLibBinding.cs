/*
 * Thin static bridge from C# to the native iOS ad and analytics functions. Each public method
 * first checks that the running platform is RuntimePlatform.IPhonePlayer and only then calls its
 * matching native function, so on every other platform the call does nothing. IsInterstitialCached
 * then reports false. Enum arguments cross the boundary as plain ints, and the overloads that take
 * a GameObject name hand that string to the native side unchanged.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class GAdsLibBinding : MonoBehaviour
{
    #region iOS binding
    /// <summary>
    /// "__Internal" makes the runtime resolve these externs from symbols linked into the app binary
    /// itself, so each native function must be compiled into the iOS build under exactly this name.
    /// </summary>
    [DllImport ("__Internal")]
    private static extern void _startServingAdsWithPosition (int bannerPosition, int bannerSize, bool _universal);
    
    [DllImport ("__Internal")]
    private static extern void _startServingAds (int x, int y, int bannerSize, bool _universal);
    
    [DllImport ("__Internal")]
    private static extern void _stopServingAds ();
    
    [DllImport ("__Internal")]
    private static extern void _showIntersital ();
	
	[DllImport ("__Internal")]
	private static extern void _showIntersitalWithCallBack (string gameObjectName);
	
    [DllImport ("__Internal")]
    private static extern void _cacheIntersital ();
	
	[DllImport ("__Internal")]
	private static extern void _cacheIntersitalWithCallBack (string gameObjectName);
	
	[DllImport ("__Internal")]
	private static extern bool _isInterstitialCached();
    
    [DllImport ("__Internal")]
    private static extern void _showCachedIntersital ();
	
	[DllImport ("__Internal")]
	private static extern void _showCachedIntersitalWithCallBack (string gameObjectName);
    #endregion
    #region FlurryBinding
    [DllImport ("__Internal")]
    private static extern void _logFlurryEvent (string gameObjectName);
    #endregion
	
    #region - Public methods -

    public static void LoadAdsConfig (String configUrl)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_loadAdsConfig(configUrl);
		}
    }
    
    public static void LoadAds (String jsonString)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_loadAds(jsonString);
		}
    }
    
    /// <summary>
    /// The enum values go through unchanged and are not converted into a layout value here. For
    /// example, AdPosition.BottomRight reaches the native side as 12, Default as 99, and
    /// AdSize.iPadLandscape as 3.
    /// </summary>
    public static void StartServingAds(GAdsLibManager.AdPosition bannerPosition, GAdsLibManager.AdSize bannerSize, bool _universal)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_startServingAdsWithPosition ((int)bannerPosition, (int)bannerSize, _universal);	
		}
    }

    /// <summary>
    /// x and y are passed straight through with no scaling or bounds check. Whatever units and
    /// origin the native banner code expects apply to them.
    /// </summary>
    public static void StartServingAds(int x, int y, GAdsLibManager.AdSize bannerSize, bool _universal)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_startServingAds (x,y,(int)bannerSize,_universal);
		}
    }

    public static void StopServingAds ()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_stopServingAds ();	
		}
    }
    
    public static void ShowInterstitial ()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_showIntersital ();
		}
    }
    
    /// <summary>
    /// Unlike the overload without arguments, this one forwards gameObjectName to the native call.
    /// A null or empty name is not checked here.
    /// </summary>
    public static void ShowInterstitial (string gameObjectName)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_showIntersitalWithCallBack (gameObjectName);
		}
    }

    public static void CacheInterstitial ()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_cacheIntersital ();
		}
    }
	
	public static void CacheInterstitial (string gameObjectName)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_cacheIntersitalWithCallBack (gameObjectName);
		}
    }
	
	public static bool IsInterstitialCached ()
    {
		// Starting at false means that off iOS the result is false without any native call, so a
		// caller cannot tell "not cached" from "not supported".
		bool cached = false;
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	cached = _isInterstitialCached ();
		}
		return cached;
    }

    public static void ShowCachedInterstitial ()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_showCachedIntersital ();
		}
    }
	
	/// <summary>
	/// Mirrors the overload without arguments but uses the native entry point that also receives
	/// gameObjectName.
	/// </summary>
	public static void ShowCachedInterstitial (string gameObjectName)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_showCachedIntersitalWithCallBack (gameObjectName);
		}
    }

    #endregion
    #region IOS stubs
    private static void _loadAds(String jsonString){}
    private static void _loadAdsConfig(String configUrl){}
    #endregion
    #region FlurryBinding implemetation
    /// <summary>
    /// The event string is passed unchanged to the native function. No null or empty check happens
    /// at this level.
    /// </summary>
    public static void LogFlurryEvent(string flurryEvent)
    {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
    	{
        	_logFlurryEvent(flurryEvent);
		}
    }
    #endregion
}
