/*
 * Keeps a shop button in step with its item's purchase state. When enabled, a purchased item shows
 * its upgrade level and hides the buy button. An unpurchased item listens for successful purchases
 * and status changes, and tints the buy button with enabledColor or disabledColor depending on
 * whether it can be bought. A purchase of the matching item hides the button, shakes the level
 * display and spawns a particle effect.
 */
using UnityEngine;

public class RunbotShopInAppItem : MonoBehaviour 
{
    public exSpriteBorder buyButton;
    public GameObject upgradeLevel;
    public GameObject particleEffectOnBuy;
    
    public Color enabledColor = new Color(0,1,0,1);
    public Color disabledColor = new Color(0.5f,0.5f,0.5f,1);

    private BravoShopItemButton shopItemButton;
    
    private void Awake()
    {
        shopItemButton = GetComponent<BravoShopItemButton>();
    }
    
    private void OnEnable()
    {
        // Without a shop instance nothing is set up, so the button keeps whatever state it had.
        if (BravoShop.Instance == null)
            return;

        Debug.Log("HACKS trying to enable button " + shopItemButton.shopitemTarget.inGameItemName + " " + shopItemButton.IsPurchased());

        if (shopItemButton.IsPurchased())
        {
            Debug.Log("HACKS IS PURCHASED. DISABLING... " + shopItemButton.shopitemTarget.inGameItemName);
            DisableButtonsOnPurchase();
        }
        else
        {
            Debug.Log("HACKS IS NOT PURCHASED " + shopItemButton.shopitemTarget.inGameItemName);
			if(BravoShop.Instance != null)
			{
				BravoShop.Instance.onPurchaseSuccesfull += ItemPurchase;
			}
            shopItemButton.GetInstancedShopitem().OnStatusChangeEvent += ShopitemStatusChange;

            upgradeLevel.SetActive(false);
			ToggleBuyButton(shopItemButton.CanBePurchased());
        }
    }

    private void OnDisable()
    {
        // Both handlers are removed even if the item was purchased and they were never added;
        // removing an absent delegate does nothing.
        if (BravoShop.Instance != null)
        {
            BravoShop.Instance.onPurchaseSuccesfull -= ItemPurchase;

            shopItemButton.GetInstancedShopitem().OnStatusChangeEvent -= ShopitemStatusChange;
        }
    }
    
    private void ItemPurchase(BravoShopItem _item)
    {
        Debug.Log("Item Button Purchased: " + _item.StoreTitle);

        BravoShopItemButton itemButton = GetComponent<BravoShopItemButton>();
        // Every subscribed button receives each purchase, so only the one with the same in-game
        // name reacts.
        if (itemButton.shopitemTarget.inGameItemName == _item.inGameItemName)
        {
            DisableButtonsOnPurchase();

            Go.to(upgradeLevel.transform, 0.5f, new TweenConfig().shake(new Vector3(1.5f, 1.5f, 0), ShakeType.Scale, 1, false));
            // Placed one unit back along the world z axis from the level display.
            Instantiate(particleEffectOnBuy, upgradeLevel.transform.position - Vector3.forward, particleEffectOnBuy.transform.rotation);
        }
    }

	private void ShopitemStatusChange(bool _status)
	{
		ToggleBuyButton(_status);
	}
    
    private void ToggleBuyButton(bool _enable)
    {
		if(_enable)
		{
			buyButton.color = enabledColor;
		}
		else
		{
			buyButton.color = disabledColor;
		}
    }

    private void DisableButtonsOnPurchase()
    {
        buyButton.gameObject.SetActive(false);
        upgradeLevel.SetActive(true);
    }
}
