// Stand-in for the Prime31 Facebook plug-in: the object through which the native side reports the
// sign-in and share dialogs as events. It also holds what the service knows here: the player, the
// friends a test adds, the scores posted, the permissions granted and the session's token. It makes
// itself on first use and is kept across scene loads, so a fresh start of the program (no objects)
// is signed out. A dialog or request answers on the next frame, as a user who accepts would, or as
// one who cancels while userCancels is set.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class FacebookManager : MonoBehaviour
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;

		private static FacebookManager instance;

		internal string accessToken;
		internal readonly HashSet<string> permissions = new HashSet<string>();
		internal readonly Dictionary<string, string> users = new Dictionary<string, string>();
		internal readonly Dictionary<string, int> scores = new Dictionary<string, int>();
		internal string playerId = "10001";
		private int posts;
		private bool cancels;

		internal static FacebookManager service
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("FacebookManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<FacebookManager>();
					instance.users[instance.playerId] = Environment.UserName;
				}
				return instance;
			}
		}

		/// <summary>
		/// Not the plug-in's (for tests): from now on the user cancels the login and share dialogs.
		/// </summary>
		public static bool userCancels
		{
			get { return service.cancels; }
			set { service.cancels = value; }
		}

		/// <summary>
		/// Not the plug-in's (for tests): a friend of the player who plays the game and has posted _score.
		/// </summary>
		public static void addFriend(string _id, string _name, int _score)
		{
			service.users[_id] = _name;
			service.scores[_id] = _score;
		}

		/// <summary>
		/// Only a fresh start of the program destroys this kept object: the plug-in starts anew.
		/// </summary>
		private void OnDestroy()
		{
			sessionOpenedEvent = null;
			loginFailedEvent = null;
			shareDialogSucceededEvent = null;
			shareDialogFailedEvent = null;
		}

		internal void later(Action _answer)
		{
			StartCoroutine(answer(_answer));
		}

		private IEnumerator answer(Action _answer)
		{
			yield return null;
			_answer();
		}

		/// <summary>
		/// A session was opened with this access token; from now on the session is valid.
		/// </summary>
		public void sessionOpened(string _accessToken)
		{
			Debug.Log("[Facebook] sessionOpened");
			service.accessToken = _accessToken;
			if (sessionOpenedEvent != null)
				sessionOpenedEvent();
		}

		internal void login(string[] _permissions)
		{
			later(() => {
				if (cancels)
				{
					Debug.Log("[Facebook] login cancelled");
					if (loginFailedEvent != null)
						loginFailedEvent(new P31Error { message = "The user cancelled the login" });
					return;
				}
				permissions.UnionWith(_permissions ?? new string[0]);
				sessionOpened(accessToken ?? "local-" + Guid.NewGuid().ToString("N"));
			});
		}

		internal string newPostId()
		{
			return playerId + "_" + ++posts;
		}

		internal void share()
		{
			later(() => {
				if (cancels)
				{
					if (shareDialogFailedEvent != null)
						shareDialogFailedEvent(new P31Error { message = "The user cancelled the share" });
				}
				else if (shareDialogSucceededEvent != null)
					shareDialogSucceededEvent(newPostId());
			});
		}
	}
}
