/*
 * Shop button that opens the hack purchase window. On enable it hides itself on a first-time play,
 * or when the first XpBoost, XpDoubler or CoinDoubler entry in inApps is already purchased.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyHacksButton : BravoShopItemButton {

	public PurchaseHackWindow purchaseHacksWindow;
	public List<InAppRunbotShopItem> inApps;

	protected override void OnEnable() {
		base.OnEnable();
		
		// Without a shop instance, neither hiding check runs.
		if(BravoShop.Instance == null)return;
		
		if(Blackboard.Instance.firstTime) {
			gameObject.SetActive(false);
		}
		
		foreach(InAppRunbotShopItem iapri in inApps) {
			if(iapri.inGameItemName == "XpBoost" || iapri.inGameItemName == "XpDoubler" || iapri.inGameItemName == "CoinDoubler") {
				if(iapri.IsPurchased()) {
					gameObject.SetActive(false);
				}
				// The loop stops at the first matching entry, so only that entry's purchase state
				// decides.
				break;
			}
		}
	}

	protected override void Buy (InputManager.TouchCollision _info) {
		// Every open PurchaseHackWindow is closed first, so only the one opened below stays up.
		foreach(PurchaseHackWindow currentWindow in FindObjectsOfType(typeof(PurchaseHackWindow))) {
			(currentWindow as PurchaseHackWindow).Close(null);
		}
		
		purchaseHacksWindow.Open(shopitemTarget);
	}
}
