// Stand-in for the Prime31 Google billing plug-in: the events the store answers with. Only this
// stand-in's own billing calls raise them, and those always answer unpaid.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleIABManager
	{
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void raiseQueryInventorySucceeded(List<GooglePurchase> _purchases, List<GoogleSkuInfo> _skus)
		{
			if (queryInventorySucceededEvent != null)
				queryInventorySucceededEvent(_purchases, _skus);
		}

		internal static void raisePurchaseFailed(string _error, int _response)
		{
			if (purchaseFailedEvent != null)
				purchaseFailedEvent(_error, _response);
		}

		internal static void raiseConsumePurchaseFailed(string _error)
		{
			if (consumePurchaseFailedEvent != null)
				consumePurchaseFailedEvent(_error);
		}
	}
}
