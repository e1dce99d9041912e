// Stand-in for the Adjust attribution SDK: the component with its settings, start and event tracking.
// Calls are logged; tracked event tokens are kept in trackedEventTokens.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}

	public enum AdjustLogLevel
	{
		Verbose,
		Info,
		Warn,
		Error
	}

	public class Adjust : MonoBehaviour
	{
		public static readonly List<string> trackedEventTokens = new List<string>();

		public bool startManually = true;
		public bool eventBuffering;
		public bool printAttribution;
		public AdjustLogLevel logLevel = AdjustLogLevel.Info;
		public AdjustEnvironment environment = AdjustEnvironment.Sandbox;

		/// <summary>
		/// Only logs the settings, unlike Adjust's SDK, which starts tracking sessions.
		/// </summary>
		public static void start(AdjustConfig _adjustConfig)
		{
			Debug.Log("[Adjust] start " + _adjustConfig.appToken + " " + _adjustConfig.environment + " log " + _adjustConfig.logLevel
				+ (_adjustConfig.eventBufferingEnabled ? " buffered" : "") + (_adjustConfig.attributionChangedDelegate != null ? " with attribution" : ""));
		}

		/// <summary>
		/// Logs and records the token instead of sending the event to Adjust.
		/// </summary>
		public static void trackEvent(AdjustEvent _adjustEvent)
		{
			string revenue = _adjustEvent.currency != null ? " revenue " + _adjustEvent.revenue + " " + _adjustEvent.currency : "";
			Debug.Log("[Adjust] trackEvent " + _adjustEvent.eventToken + revenue);
			trackedEventTokens.Add(_adjustEvent.eventToken);
		}

		public void responseDelegate(AdjustAttribution _responseData)
		{
			Debug.Log("[Adjust] attribution changed");
		}
	}
}
