// Stand-in for the SponsorPay (Fyber) rewarded video SDK: there is no ad network here, so an offer
// request answers that no video is available and a coin request fails.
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

		/// <summary>Returns the credentials token that later calls would use.</summary>
		public string Start(string _appId, string _userId, string _securityToken)
		{
			Debug.Log("[SponsorPay] Start " + _appId);
			return _appId + "-" + (_userId ?? "user");
		}

		public void RequestBrandEngageOffers(string _currencyName, bool _queryVCS)
		{
			Debug.Log("[SponsorPay] RequestBrandEngageOffers: no offers");
			if (OnBrandEngageRequestResponseReceived != null)
				OnBrandEngageRequestResponseReceived(false);
		}

		public void StartBrandEngage()
		{
			Debug.Log("[SponsorPay] StartBrandEngage");
		}

		public void RequestNewCoins()
		{
			Debug.Log("[SponsorPay] RequestNewCoins: no currency server");
			if (OnDeltaOfCoinsRequestFailed != null)
				OnDeltaOfCoinsRequestFailed(new RequestError { Message = "no currency server" });
		}
	}
}
