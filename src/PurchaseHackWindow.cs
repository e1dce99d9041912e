/*
 * Shows a pop-up offering one multiplier item, chosen by comparing the requested item with each
 * button's target. The pop-up and the shop close together when the close button is touched or any
 * purchase succeeds.
 */
using UnityEngine;

public class PurchaseHackWindow : MonoBehaviour
{
    public BravoShopItemButton coinsMultiplier;
    public BravoShopItemButton xpMultiplier;
    
    public SpriteBorderButton closeButton;

    /// <summary>
    /// Close deactivates the object, so this runs on every close and detaches the purchase handler
    /// attached in Open.
    /// </summary>
    void OnDisable()
    {   
            BravoShop.Instance.onPurchaseSuccesfull -= this.PurchaseSuccesfull;
    }


    public void Open(BravoShopItem _itemToBuy)
    {
        gameObject.SetActive(true);
        closeButton.onTouch += Close;
        // An item that matches neither button opens the window with neither button shown.
        if (_itemToBuy == coinsMultiplier.shopitemTarget)
        {                    
            coinsMultiplier.gameObject.SetActive(true);
        }
        else if (_itemToBuy == xpMultiplier.shopitemTarget)
        {
            xpMultiplier.gameObject.SetActive(true);
        }
        BravoShop.Instance.onPurchaseSuccesfull += this.PurchaseSuccesfull;
    }

    public void Close(InputManager.TouchCollision _info)
    {
        gameObject.SetActive(false);
        
        coinsMultiplier.gameObject.SetActive(false);
        xpMultiplier.gameObject.SetActive(false);
        
        closeButton.onTouch -= Close;
        BravoShop.Instance.Close();
        
    }
    
    private void PurchaseSuccesfull(BravoShopItem _item)
    {
        Close(null);
    }
}
