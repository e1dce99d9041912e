// Stand-in for the Prime31 Facebook plug-in: the Graph requests. Each answers on the next frame from
// what the service holds (FacebookManager): "me" is the player, "<app id>/scores" the scores that the
// player and the friends posted, best first. Reads need the session, posts the publish permission.
using System;
using System.Collections.Generic;
using System.Linq;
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

		/// <summary>
		/// Nothing in this stub leaves the device: a path other than "me" or one ending in
		/// "/scores" gets an "Unknown path" error, unlike the plug-in, which sends any path to the
		/// Graph API.
		/// </summary>
		public void graphRequest(string _path, HTTPVerb _verb, Action<string, object> _completionHandler)
		{
			Debug.Log("[Facebook] graphRequest " + _verb + " " + _path);
			FacebookManager service = FacebookManager.service;
			service.later(() => {
				object result = null;
				string error = refusal(service, false);
				if (error == null && _path == "me")
					result = user(service, service.playerId);
				else if (error == null && _path.EndsWith("/scores"))
					result = scores(service);
				else if (error == null)
					error = "Unknown path: " + _path;
				if (_completionHandler != null)
					_completionHandler(error, result);
			});
		}

		public void postImage(byte[] _image, string _message, Action<string, object> _completionHandler)
		{
			Debug.Log("[Facebook] postImage " + (_image != null ? _image.Length : 0) + " bytes: " + _message);
			FacebookManager service = FacebookManager.service;
			service.later(() => {
				string error = refusal(service, true);
				// Only bytes that begin with the PNG signature count as an image in this stub,
				// though the Graph API also takes photo formats such as JPEG.
				bool png = _image != null && _image.Length > 8 && _image[0] == 0x89 && _image[1] == 'P' && _image[2] == 'N' && _image[3] == 'G';
				if (error == null && !png)
					error = "The upload is not an image";
				if (_completionHandler != null)
					_completionHandler(error, error != null ? null : new Dictionary<string, object> { { "id", service.newPostId() } });
			});
		}

		public void postScore(int _score, Action<bool> _completionHandler)
		{
			Debug.Log("[Facebook] postScore " + _score);
			FacebookManager service = FacebookManager.service;
			service.later(() => {
				bool posted = refusal(service, true) == null;
				if (posted)
					service.scores[service.playerId] = _score;
				if (_completionHandler != null)
					_completionHandler(posted);
			});
		}

		/// <summary>A blank picture for the player or a friend; null for anyone else.</summary>
		public void fetchProfileImageForUserId(string _userId, Action<Texture2D> _completionHandler)
		{
			Debug.Log("[Facebook] fetchProfileImageForUserId " + _userId);
			FacebookManager service = FacebookManager.service;
			service.later(() => {
				if (_completionHandler != null)
					_completionHandler(service.users.ContainsKey(_userId) ? new Texture2D(50, 50) { name = _userId } : null);
			});
		}

		private static string refusal(FacebookManager _service, bool _publish)
		{
			if (string.IsNullOrEmpty(_service.accessToken))
				return "An active access token is needed";
			if (_publish && !_service.permissions.Contains("publish_actions"))
				return "The publish_actions permission is needed";
			return null;
		}

		private static Dictionary<string, object> user(FacebookManager _service, string _id)
		{
			return new Dictionary<string, object> { { "id", _id }, { "name", _service.users[_id] } };
		}

		private static Dictionary<string, object> scores(FacebookManager _service)
		{
			List<object> data = new List<object>();
			foreach (KeyValuePair<string, int> score in _service.scores.OrderByDescending(_pair => _pair.Value))
				data.Add(new Dictionary<string, object> { { "user", user(_service, score.Key) }, { "score", score.Value } });
			return new Dictionary<string, object> { { "data", data } };
		}
	}
}
