// Stand-in for the Prime31 cross-store billing plug-in: set-up and the product query. The store
// lists the asked Android products, with no price, and reports none of them as bought.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class IAP
	{
		/// <summary>The key is not kept: there is no store to check purchases with it.</summary>
		public static void init(string _androidPublicKey)
		{
			Debug.Log("[IAP] init");
		}

		public static void requestProductData(string[] _iosProductIdentifiers, string[] _androidSkus, Action<List<IAPProduct>> _completionHandler)
		{
			Debug.Log("[IAP] requestProductData: " + (_androidSkus != null ? _androidSkus.Length : 0) + " products, none bought");

			List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
			List<IAPProduct> products = new List<IAPProduct>();
			if (_androidSkus != null)
			{
				foreach (string sku in _androidSkus)
				{
					GoogleSkuInfo info = new GoogleSkuInfo { productId = sku, title = sku, description = string.Empty, price = string.Empty, priceCurrencyCode = string.Empty };
					skus.Add(info);
					products.Add(new IAPProduct(info));
				}
			}

			GoogleIABManager.raiseQueryInventorySucceeded(new List<GooglePurchase>(), skus);
			if (_completionHandler != null)
				_completionHandler(products);
		}
	}
}
