// Stand-in for the Prime31 Facebook plug-in: the sign-in calls. Nothing here signs in by itself: a
// login call opens the session a frame later, as a user who accepts would (FacebookManager).
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FacebookCombo
	{
		public static void init()
		{
			Debug.Log("[Facebook] init");
		}

		public static bool isSessionValid()
		{
			return !string.IsNullOrEmpty(FacebookManager.service.accessToken);
		}

		/// <summary>Empty when signed out.</summary>
		public static string getAccessToken()
		{
			return FacebookManager.service.accessToken ?? string.Empty;
		}

		public static void loginWithReadPermissions(string[] _permissions)
		{
			Debug.Log("[Facebook] loginWithReadPermissions " + string.Join(",", _permissions ?? new string[0]));
			FacebookManager.service.login(_permissions);
		}

		public static void loginWithPublishPermissions(string[] _permissions)
		{
			Debug.Log("[Facebook] loginWithPublishPermissions " + string.Join(",", _permissions ?? new string[0]));
			FacebookManager.service.login(_permissions);
		}

		/// <summary>Ends the session; the service still remembers the permissions granted.</summary>
		public static void logout()
		{
			Debug.Log("[Facebook] logout");
			FacebookManager.service.accessToken = null;
		}

		public static void showAppInviteDialog(string _appLinkUrl, string _previewImageUrl)
		{
			Debug.Log("[Facebook] showAppInviteDialog " + _appLinkUrl);
		}

		public static void showFacebookShareDialog(Dictionary<string, object> _parameters)
		{
			Debug.Log("[Facebook] showFacebookShareDialog with " + (_parameters != null ? _parameters.Count : 0) + " parameters");
			FacebookManager.service.share();
		}
	}
}
