// Stand-in for the SponsorPay (Fyber) rewarded video SDK: the video service. A started plug-in finds
// an offer when asked; the offer plays as a blank video of videoLength seconds of real time (stepped by
// the plug-in's object) and ends with CLOSE_FINISHED, or with CLOSE_ABORTED when the user closes it
// early (CloseVideo, called by the host). A finished video credits coinsPerVideo, the currency the app
// is set to earn on the service (set by the host); a coin request answers with what was credited since
// the last one.
using System;
using UnityEngine;

namespace SponsorPay
{
	public class SponsorPayPlugin
	{
		public event Action<string> OnNativeExceptionReceived;
		public event Action<bool> OnBrandEngageRequestResponseReceived;
		public event Action<string> OnBrandEngageRequestErrorReceived;
		public event Action<string> OnBrandEngageResultReceived;
		public event Action<SuccessfulCurrencyResponse> OnSuccessfulCurrencyRequestReceived;
		public event Action<RequestError> OnDeltaOfCoinsRequestFailed;

		public float videoLength = 15f;
		public double coinsPerVideo;

		string credentials;
		bool offer;
		float played = -1f;
		double credited;

		/// <summary>Returns the credentials token that later calls would use.</summary>
		public string Start(string _appId, string _userId, string _securityToken)
		{
			Debug.Log("[SponsorPay] Start " + _appId);
			credentials = _appId + "-" + (_userId ?? "user");
			return credentials;
		}

		public void RequestBrandEngageOffers(string _currencyName, bool _queryVCS)
		{
			if (credentials == null) {
				Debug.Log("[SponsorPay] RequestBrandEngageOffers: not started");
				if (OnBrandEngageRequestErrorReceived != null) OnBrandEngageRequestErrorReceived("not started");
				return;
			}
			offer = true;
			Debug.Log("[SponsorPay] RequestBrandEngageOffers: offer found");
			if (OnBrandEngageRequestResponseReceived != null) OnBrandEngageRequestResponseReceived(true);
		}

		public void StartBrandEngage()
		{
			if (!offer || played >= 0f) {
				End("ERROR");
				return;
			}
			offer = false;
			played = 0f;
			Debug.Log("[SponsorPay] StartBrandEngage: playing a " + videoLength + " s video");
		}

		/// <summary>The user closes the video before its end.</summary>
		public void CloseVideo()
		{
			if (played >= 0f) End("CLOSE_ABORTED");
		}

		internal void Step(float _deltaTime)
		{
			if (played < 0f) return;
			played += _deltaTime;
			if (played >= videoLength) {
				credited += coinsPerVideo;
				End("CLOSE_FINISHED");
			}
		}

		void End(string _result)
		{
			played = -1f;
			Debug.Log("[SponsorPay] video result " + _result);
			if (OnBrandEngageResultReceived != null) OnBrandEngageResultReceived(_result);
		}

		public void RequestNewCoins()
		{
			if (credentials == null) {
				if (OnDeltaOfCoinsRequestFailed != null) OnDeltaOfCoinsRequestFailed(new RequestError { Message = "not started" });
				return;
			}
			double delta = credited;
			credited = 0;
			Debug.Log("[SponsorPay] RequestNewCoins: " + delta);
			if (OnSuccessfulCurrencyRequestReceived != null)
				OnSuccessfulCurrencyRequestReceived(new SuccessfulCurrencyResponse { DeltaOfCoins = delta });
		}
	}
}
