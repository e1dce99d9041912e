/*
 * Handles a successful store purchase. It finds the item, counts the purchase, sends revenue to
 * Adjust when the price parses and logs several analytics events. It then grants the item's
 * reward, saves, and removes ads if they are enabled. The found item is cast to
 * InAppRunbotShopItem and used without a null check, so the code relies on every product reaching
 * here being that type.
 */
using UnityEngine;

public class RunbotShop : BravoShop 
{
    public override void PurchaseSuccessful(string _productId, BravoShopItem.ShopItemStore _store)
    {    
        BravoShopItem shopItem = SearchItem(_productId, _store);

		InAppRunbotShopItem inAppRunbotShopItem = shopItem as InAppRunbotShopItem;        

        Blackboard.Instance.saveData.numberOfPurchases++;

        // Scene code for analytics: 0 for MainMenu, 1 for any scene name containing Game, 2
        // otherwise.
        float gaScene;
        
        if(Application.loadedLevelName == "MainMenu")
        {
            gaScene = 0;
        }
        else if(Application.loadedLevelName.Contains("Game"))
        {
            gaScene = 1;
        }
        else
        {
            gaScene = 2;
        }

		double parsedPrice = 0;

		// Revenue is sent only when Price parses as a double; otherwise nothing goes to Adjust.
		if(double.TryParse(inAppRunbotShopItem.Price,out parsedPrice))
		{
			com.adjust.sdk.AdjustEvent buySomething = new com.adjust.sdk.AdjustEvent(inAppRunbotShopItem.GetAdjustId());
			buySomething.setRevenue(parsedPrice, inAppRunbotShopItem.CurrencyCode);
			com.adjust.sdk.Adjust.trackEvent(buySomething);
		}

        BravoAnalytics.Instance.LogGAEvent("Inapp Purchase:Product Id:" + shopItem.premiumItunesProductId);
        BravoAnalytics.Instance.LogGAEvent("Inapp Purchase:Player Type:" + Blackboard.Instance.saveData.GetPlayerType());
        BravoAnalytics.Instance.LogGAEvent("Inapp Purchase:Total Purchases",Blackboard.Instance.saveData.numberOfPurchases);
        BravoAnalytics.Instance.LogGAEvent("Inapp Purchase:Rank",Blackboard.Instance.GetPlayerRank());
        BravoAnalytics.Instance.LogGAEvent("Inapp Purchase:Scene:" + gaScene);
        BravoAnalytics.Instance.LogGAEvent("Inapp Purchase:Context:" + contextWhereOpened);

        if (shopItem.inGameItemName == "CoinDoubler")
        {
            Debug.Log("HACKS You got CoinDoubler");
            Blackboard.Instance.saveData.doubleCoinsPurchased = true;
        }
        else if (shopItem.inGameItemName == "XpDoubler")
        {
            Debug.Log("HACKS You got XpDoubler");
            Blackboard.Instance.saveData.doubleXpPurchased = true;
        }
        else if (shopItem.inGameItemName == "RemoveAds")
        {
            Debug.Log("HACKS You got RemoveAds");
            // RemoveAds grants its coin bonus only on the first purchase, because the flag is
            // cleared after every purchase below.
            if (inAppRunbotShopItem.FirstTimeBuyed)
            {
                Blackboard.Instance.saveData.SetBankData(inAppRunbotShopItem.coinType, inAppRunbotShopItem.quantity);
            }
        }
        else if (shopItem.inGameItemName == "XpBoost")
        {
            Debug.Log("HACKS You got XPBoost");
            // Sets experience straight to the amount needed to reach the max level.
            Blackboard.Instance.saveData.playerExperience = Blackboard.Instance.GetComponent<ExperienceModule>().maxExperienceToMaxLevel;
            Debug.Log("HACKS Now XP is " + Blackboard.Instance.saveData.playerExperience);
        }
        else if (inAppRunbotShopItem.quantity > 0 && inAppRunbotShopItem.consumable)
        {
            Blackboard.Instance.saveData.SetBankData(inAppRunbotShopItem.coinType, inAppRunbotShopItem.quantity);
        }
        inAppRunbotShopItem.FirstTimeBuyed = false;

        Blackboard.Instance.SaveGame();

        // Ads are removed after any successful purchase, not only RemoveAds.
        if (Blackboard.Instance.adsEnabled)
        {
            Blackboard.Instance.RemoveAds();
        }
    }
}
