// Stand-in for the Prime31 Google billing plug-in: purchases and consumption. There is no store
// behind it: a purchase always fails and there is never anything to consume.
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB
	{
		/// <summary>The store's answer code for "billing unavailable".</summary>
		internal const int BILLING_UNAVAILABLE = 3;

		public static void purchaseProduct(string _sku)
		{
			Debug.Log("[GoogleIAB] purchaseProduct " + _sku + ": not paid");
			GoogleIABManager.raisePurchaseFailed("Billing is not available: " + _sku + " was not bought", BILLING_UNAVAILABLE);
		}

		public static void consumeProduct(string _sku)
		{
			Debug.Log("[GoogleIAB] consumeProduct " + _sku + ": not owned");
			GoogleIABManager.raiseConsumePurchaseFailed("Nothing to consume: " + _sku + " is not owned");
		}
	}
}
