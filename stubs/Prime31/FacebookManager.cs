// Stand-in for the Prime31 Facebook plug-in: the events of the sign-in and share dialogs, and the
// callback by which the native side reports an opened session.
using System;
using UnityEngine;

namespace Prime31
{
	public class FacebookManager : MonoBehaviour
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;

		/// <summary>
		/// A session was opened with this access token; from now on the session is valid.
		/// </summary>
		public void sessionOpened(string _accessToken)
		{
			Debug.Log("[Facebook] sessionOpened");
			FacebookCombo.accessToken = _accessToken;
			if (sessionOpenedEvent != null)
				sessionOpenedEvent();
		}
	}
}
