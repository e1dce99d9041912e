// Stand-in for the GameAnalytics SDK: design events are logged.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GA_Design
	{
		public static void NewEvent(string _eventName)
		{
			Debug.Log("[GameAnalytics] NewEvent " + _eventName);
		}

		public static void NewEvent(string _eventName, float _eventValue)
		{
			Debug.Log("[GameAnalytics] NewEvent " + _eventName + " " + _eventValue);
		}
	}
}
