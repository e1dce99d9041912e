/*
 * Wraps the Prime31 Facebook plugin as a persistent singleton. It logs the user in with read
 * permissions and then publish permissions, fetches the user's profile and access token, and
 * caches profile pictures. Awake either finishes login at once when a session is already valid, or
 * waits for sessionOpenedEvent, whose handlers chain read permissions, publish permissions and
 * then LoginCompleted. LoginCompleted starts both the profile request and the token read, and
 * whichever finishes while the other is already present raises AllInfoReadyEvent once. Login state
 * lives in static properties, so LogOut resets them for the next login.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class BravoFacebookManager : MonoBehaviour {		
	public delegate void AllInfoReadyHandler();
	public delegate void PictureReadyHandler(string _profileId, Texture2D _pictureTexture);
	public delegate void LogoutHandler();

	public event AllInfoReadyHandler AllInfoReadyEvent;
	public event PictureReadyHandler PictureReadyEvent;
	public event LogoutHandler LogOutEvent;
	/// <summary>
	/// Static so login state can be read without the instance; only this class or a subclass can
	/// set it.
	/// </summary>
	public static bool IsLogged { get; protected set; }
	public static string UserId { get; protected set; }
	public static string UserName { get; protected set; }
	
	public static bool HasAccesToken { get; protected set; }
	/// <summary>
	/// Becomes true once both UserId and the access token are known, and guards SetAllInfoReady so
	/// the event fires once per login.
	/// </summary>
	public static bool AllInfoReady { get; protected set; }
	public static BravoFacebookManager Instance { get; protected set; }

	// SET THESE.
	public string facebookAppId;
	public string facebookSecretToken;
	public bool debug;
	public string urlSchema;

	public string[] readPermissions = new string[]{ "user_about_me", "user_games_activity", "friends_games_activity" };
	public string[] writePermissions = new string[]{ "publish_actions" };
	
	// Instance caches.
		
	private Dictionary<string, Texture2D> profilePictures = new Dictionary<string, Texture2D>();
	
	private string accesToken;
	/// <summary>
	/// Starts false so the first opened session asks for publish permissions; LoginCompleted sets
	/// it true and LogOut does not reset it.
	/// </summary>
	private bool publishPermissionsAccepted;
	
	//___________________ INIT
	
	void Awake() {
		// A second manager destroys its own GameObject, so only the first one holds the static
		// state and the plugin subscriptions.
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		Debug.Log("[FACEBOOK] Init");
		
		FacebookCombo.init();
		
		Facebook.instance.debugRequests = debug;
		IsLogged = FacebookCombo.isSessionValid();
		
		Debug.Log ("[FACEBOOK] isSessionValid? " + IsLogged);
		// With a valid session no login event is awaited; otherwise the read-permission handler
		// reacts to the next opened session.
		if (IsLogged) {
			LoginCompleted();
		} else {
			FacebookManager.sessionOpenedEvent += LoginReadPermissionsSucceded;
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Runs at most once until LogOut clears AllInfoReady; callers invoke it only when both UserId
	/// and the token are present.
	/// </summary>
	public void SetAllInfoReady() {
		if (AllInfoReady == false) {
			Debug.Log("[FACEBOOK] ALL INFO READY");
			AllInfoReady = true;
			if(AllInfoReadyEvent != null) {
				AllInfoReadyEvent();
			}
		}
	}
	
	/// <summary>
	/// Answers through PictureReadyEvent rather than a return value: at once from the cache, or
	/// later from the plugin's fetch callback. A failed fetch only logs an error and raises
	/// nothing.
	/// </summary>
	public void RequestProfilePicture(string _profileId) {
		if (string.IsNullOrEmpty(_profileId)) {
			Debug.LogError("_profileId can not to be null to requesting a picture");
			return;
		}

		// return the picture directly if it is already cached
		if (profilePictures.ContainsKey(_profileId)) {
			if (PictureReadyEvent != null) {
				PictureReadyEvent(_profileId, profilePictures[_profileId]);
			}
		}
		else {
			Facebook.instance.fetchProfileImageForUserId(_profileId, (tex) => {
				if (tex != null) {
					// Add the image to our cache and to the list that will be passed to the progress callback
					if (!profilePictures.ContainsKey(_profileId)) {
						// Two requests for the same id can both miss the cache before either
						// callback runs, so the key is checked again, the first texture is kept,
						// and the event hands out that cached one.
						profilePictures.Add(_profileId, tex);
					}
					if (PictureReadyEvent != null) {
						PictureReadyEvent(_profileId, profilePictures[_profileId]);
					}
				}
				else {
					Debug.LogError("[FACEBOOK] Can not get profile picture: " + _profileId);
				}
			});
		}
	}
	
	/// <summary>
	/// Waits for the download, caches its texture under the profile id unless one is already
	/// stored, then raises PictureReadyEvent with the cached texture.
	/// </summary>
	IEnumerator GetTextureCoroutine(string _url, string _profileId) {	
		
		WWW www = new WWW(_url);
        yield return www;
		
		if (!profilePictures.ContainsKey(_profileId)) {
			profilePictures.Add(_profileId, www.texture);
		}
		if (PictureReadyEvent != null) {
			PictureReadyEvent(_profileId, profilePictures[_profileId]);
		}
	}
	
#region Login Methods
	
	void OnEnable() {
		if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
			return;
		}
		
		// Each enable adds a subscription; OnDisable removes it.
		FacebookManager.sessionOpenedEvent += TestA;
	}
	
	/// <summary>
	/// Unsubscribes on every platform; removing a handler that was never added leaves the event
	/// unchanged.
	/// </summary>
	void OnDisable() {
		FacebookManager.sessionOpenedEvent -= TestA;
	}
	
	private void TestA() {
		Debug.Log("[FACEBOOK] TEST A");
	}
	
	private void TestB() {
		Debug.Log("[FACEBOOK] TEST B");
	}

	
	// Successful login means we're finished... we can request logged in resources
	private void LoginReadPermissionsSucceded() {
		// On the first login it swaps itself for the write-permission handler before asking for
		// publish permissions, so the next session event goes to LoginWritePermissionsSucceded.
		// After a LogOut the flag is still true, so it completes login directly and stays
		// subscribed.
		if (publishPermissionsAccepted) {
			LoginCompleted();
		}
		else {
			FacebookManager.sessionOpenedEvent -= LoginReadPermissionsSucceded;
			FacebookManager.sessionOpenedEvent += LoginWritePermissionsSucceded;
			Debug.Log("[FACEBOOK] REAUTHORIZE!!");
			FacebookCombo.loginWithPublishPermissions(writePermissions);
		}
	}
	
	private void LoginWritePermissionsSucceded() {
		// Unsubscribing first keeps later session events from calling LoginCompleted again.
		FacebookManager.sessionOpenedEvent -= LoginWritePermissionsSucceded;
		LoginCompleted();
	}
	
	/// <summary>
	/// The order of the two requests does not matter, because each one raises readiness only if the
	/// other is already done.
	/// </summary>
	private void LoginCompleted() {
		Debug.Log("LOGIN COMPLETED");

		publishPermissionsAccepted = true;
		IsLogged = true;
		
		RequestUserData();
		GetAccessToken();
	}
	
#endregion
#region Requests	
	
	private void RequestUserData() {
		// A UserId from an earlier request skips the graph call, and readiness is then decided by
		// the token alone.
		if (string.IsNullOrEmpty(UserId)) {
			Facebook.instance.graphRequest("me", HTTPVerb.GET, (error, obj) =>
			{       
				// An error or an empty reply returns without setting UserId, so AllInfoReady stays
				// false for this login.
				if (error != null) {
					return;
				}
				
				if (obj == null) {
					return;
				}
				
				Dictionary<string, object> data = obj as Dictionary<string, object>;
				
				// The reply must contain an id; name, gender and birthday are optional and
				// reported only when present.
				UserId = data["id"].ToString();
				Debug.Log ("[FACEBOOK] GET USER DATA: " + UserId);
				if (data.ContainsKey("name")){
					UserName = data["name"].ToString(); 
				}
				
				BravoAnalytics.Instance.SocialId(UserId);
				
				if (data.ContainsKey("gender")){
					BravoAnalytics.Instance.LogGAEvent("Facebook:User:Gender:" + data["gender"]);
					BravoAnalytics.Instance.SocialGender(data["gender"].ToString());
				}
				
				if (data.ContainsKey("birthday")) {
					// DateTime.Parse uses the current culture, and an unparseable birthday throws
					// inside this callback.
					DateTime birthday = DateTime.Parse(data["birthday"].ToString());
					// Year difference, less one before this year's birthday.
					int age = DateTime.UtcNow.Year - birthday.Year;
					// For example, someone born in June and checked in March 24 calendar years
					// later gets a year difference of 24; this year's birthday has not come yet,
					// so the age becomes 23.
					if (DateTime.UtcNow.Date < birthday.Date.AddYears(age)) {
						age--;
					}
					BravoAnalytics.Instance.LogGAEvent("Facebook:User:Age", (float)age);
					BravoAnalytics.Instance.SocialAge(age);
				}
				
				Debug.Log("me Graph Request finished: ");

				if (HasAccesToken) {
					SetAllInfoReady();
				}
			});
		}
		else {
			if (HasAccesToken) {
				SetAllInfoReady();
			}
		}
	}
	
	private void GetAccessToken() {
		// The token is read once per login; HasAccesToken is true only for a non-empty token, and
		// readiness also needs UserId.
		if (HasAccesToken == false) {
			this.accesToken = FacebookCombo.getAccessToken();
			HasAccesToken = !string.IsNullOrEmpty(accesToken);
			Debug.Log("[FACEBOOK] Access token: " + (HasAccesToken ? "received" : "missing"));
			if (HasAccesToken && !string.IsNullOrEmpty(UserId)) {
				SetAllInfoReady();
			}
		}
		else {
			if (!string.IsNullOrEmpty(UserId)) {
				SetAllInfoReady();
			}
		}
	}
	
#endregion

	/// <summary>
	/// Ends the plugin session and clears every static login value, including AllInfoReady, so the
	/// next login can raise AllInfoReadyEvent again. Cached profile pictures are kept.
	/// </summary>
	public void LogOut() {
		FacebookCombo.logout();
		BravoAnalytics.Instance.LogEvent("FacebookLogout", false);
		if(debug) {
			Debug.Log("USER LOGOUT");
		}
		
		// Re-subscribes so the next login runs the permission flow again.
		FacebookManager.sessionOpenedEvent -= LoginReadPermissionsSucceded;
		// Removing before adding keeps exactly one subscription even if the handler was still
		// attached.
		FacebookManager.sessionOpenedEvent += LoginReadPermissionsSucceded;
		
		IsLogged = false;
		UserId = null;
		UserName = null;
		HasAccesToken = false;
		AllInfoReady = false;
		
		if (LogOutEvent != null) {
			LogOutEvent();
		}
	}
}
