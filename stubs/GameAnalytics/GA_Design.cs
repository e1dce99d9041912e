// Stand-in for the GameAnalytics SDK: design events are logged and their ids kept in sentEvents.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GA_Design
	{
		public static readonly List<string> sentEvents = new List<string>();

		public static void NewEvent(string _eventName)
		{
			Debug.Log("[GameAnalytics] NewEvent " + _eventName);
			sentEvents.Add(_eventName);
		}

		public static void NewEvent(string _eventName, float _eventValue)
		{
			Debug.Log("[GameAnalytics] NewEvent " + _eventName + " " + _eventValue);
			sentEvents.Add(_eventName);
		}
	}
}
