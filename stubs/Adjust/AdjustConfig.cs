// Stand-in for the Adjust attribution SDK: the settings handed to Adjust.start.
using System;

namespace com.adjust.sdk
{
	public class AdjustConfig
	{
		internal readonly string appToken;
		internal readonly AdjustEnvironment environment;
		internal AdjustLogLevel logLevel;
		internal bool eventBufferingEnabled;
		internal Action<AdjustAttribution> attributionChangedDelegate;

		public AdjustConfig(string _appToken, AdjustEnvironment _environment)
		{
			appToken = _appToken;
			environment = _environment;
		}

		public void setLogLevel(AdjustLogLevel _logLevel)
		{
			logLevel = _logLevel;
		}

		public void setEventBufferingEnabled(bool _eventBufferingEnabled)
		{
			eventBufferingEnabled = _eventBufferingEnabled;
		}

		/// <summary>
		/// _sceneName is ignored here, unlike Adjust's SDK, which uses it to route attribution
		/// callbacks.
		/// </summary>
		public void setAttributionChangedDelegate(Action<AdjustAttribution> _attributionChangedDelegate, string _sceneName = "Adjust")
		{
			attributionChangedDelegate = _attributionChangedDelegate;
		}
	}
}
