// Stand-in for the Prime31 Facebook plug-in: the Graph requests. There is no network service behind
// them, so each one logs and answers with an error (or nothing) at once.
using System;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public bool debugRequests;

		public void graphRequest(string _path, Action<string, object> _completionHandler)
		{
			graphRequest(_path, HTTPVerb.GET, _completionHandler);
		}

		public void graphRequest(string _path, HTTPVerb _verb, Action<string, object> _completionHandler)
		{
			Debug.Log("[Facebook] graphRequest " + _verb + " " + _path);
			if (_completionHandler != null)
				_completionHandler(unavailable(), null);
		}

		public void postImage(byte[] _image, string _message, Action<string, object> _completionHandler)
		{
			Debug.Log("[Facebook] postImage " + (_image != null ? _image.Length : 0) + " bytes: " + _message);
			if (_completionHandler != null)
				_completionHandler(unavailable(), null);
		}

		public void postScore(int _score, Action<bool> _completionHandler)
		{
			Debug.Log("[Facebook] postScore " + _score);
			if (_completionHandler != null)
				_completionHandler(false);
		}

		public void fetchProfileImageForUserId(string _userId, Action<Texture2D> _completionHandler)
		{
			Debug.Log("[Facebook] fetchProfileImageForUserId " + _userId);
			if (_completionHandler != null)
				_completionHandler(null);
		}

		private static string unavailable()
		{
			return FacebookCombo.isSessionValid() ? "no Facebook service here" : "not signed in";
		}
	}
}
