/*
 * Shows this object only if the shop item, found by its iTunes product id, is already bought;
 * otherwise it stays hidden.
 */
using UnityEngine;

public class CheckActiveMultipliers : MonoBehaviour {

	public BravoShopItem shopItem;
	
	public void EnableMultiplierIcon()
	{
		// Hiding first means each early return below leaves the icon off.
		gameObject.SetActive(false);

		if(BravoShop.Instance == null)
			return;

		if(shopItem == null)
		{
			Debug.LogError("Item for original version not asigned");
			return;
		}
		
		BravoShopItem item = BravoShop.Instance.SearchItem(shopItem.GetProductId(BravoShopItem.ShopItemStore.ITUNES), BravoShopItem.ShopItemStore.ITUNES);
		if(item == null)
		{
			Debug.LogError("Item: " + shopItem.GetProductId(BravoShopItem.ShopItemStore.ITUNES) + " not found in the shop");
			return;
		}
		
		if(item != null && item.IsPurchased())
			gameObject.SetActive(true);
	}
}
