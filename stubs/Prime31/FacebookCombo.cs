// Stand-in for the Prime31 Facebook plug-in: the sign-in calls. Nothing here can sign in by itself;
// the session is valid only after FacebookManager.sessionOpened has handed it an access token.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FacebookCombo
	{
		internal static string accessToken;

		public static void init()
		{
			Debug.Log("[Facebook] init");
		}

		public static bool isSessionValid()
		{
			return !string.IsNullOrEmpty(accessToken);
		}

		/// <summary>Empty when signed out.</summary>
		public static string getAccessToken()
		{
			return accessToken ?? string.Empty;
		}

		public static void loginWithReadPermissions(string[] _permissions)
		{
			Debug.Log("[Facebook] loginWithReadPermissions " + string.Join(",", _permissions ?? new string[0]) + ": no sign-in service here");
		}

		public static void loginWithPublishPermissions(string[] _permissions)
		{
			Debug.Log("[Facebook] loginWithPublishPermissions " + string.Join(",", _permissions ?? new string[0]) + ": no sign-in service here");
		}

		public static void logout()
		{
			Debug.Log("[Facebook] logout");
			accessToken = null;
		}

		public static void showAppInviteDialog(string _appLinkUrl, string _previewImageUrl)
		{
			Debug.Log("[Facebook] showAppInviteDialog " + _appLinkUrl);
		}

		public static void showFacebookShareDialog(Dictionary<string, object> _parameters)
		{
			Debug.Log("[Facebook] showFacebookShareDialog with " + (_parameters != null ? _parameters.Count : 0) + " parameters");
		}
	}
}
