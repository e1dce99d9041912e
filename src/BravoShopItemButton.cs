using UnityEngine;

public class BravoShopItemButton : MonoBehaviour {

    public BravoShopItem shopitemTarget;
    public SpriteBorderButton buyButton;
    public bool disabledIfBuyed;

    public BravoText priceText;

   
    private BravoShopItem instancedShopitem;

    private void Awake()
    {
        if (priceText != null)
        {

            priceText.SetText("---");
        }
    }
  

    protected virtual void OnEnable()
    {
        buyButton.onTouch += Buy;

        if (BravoShop.Instance != null)
        {
            BravoShop.Instance.onPurchaseSuccesfull += ItemPurchase;
        }
        Initialize();
         
        
    }

    

	private void OnDisable() 
	{
        buyButton.onTouch -= Buy;
        if (BravoShop.Instance != null)
        {
            BravoShop.Instance.onPurchaseSuccesfull -= ItemPurchase;
            if (instancedShopitem != null) instancedShopitem.OnStatusChangeEvent -= ShopitemStatusChange;

        }
		
	}

    private void Initialize()
    {
        if (GetInstancedShopitem() == null) return;

        if (disabledIfBuyed && GetInstancedShopitem().IsPurchased())
        {
            gameObject.SetActive(false);
            return;
        }




        if (GetInstancedShopitem().CanBePurchased())
        {
            buyButton.Enable = true;
        }
        else
        {

            buyButton.Enable = false;
        }


        GetInstancedShopitem().OnStatusChangeEvent += ShopitemStatusChange;
        SetPrice();
        
        
    }

   


    #region PUBLIC METHODS
    protected virtual void Buy(InputManager.TouchCollision _touch)
    {
        Debug.Log("Pressed buy item button");
        GetInstancedShopitem().Buy();
    }
	

    private void ShopitemStatusChange(bool _status)
    {
        Debug.Log("Item " + shopitemTarget.name + " Status Changed to " + _status);
		buyButton.Enable = _status;
        if(_status)SetPrice();
    }

   
    private void ItemPurchase(BravoShopItem _item)
    {


        if (_item == GetInstancedShopitem())
        {
            if (disabledIfBuyed)
            {
                gameObject.SetActive(false);
            }

        }


    }


    public void ChangeIgtem(BravoShopItem _item)
    {
        if (instancedShopitem != null) instancedShopitem.OnStatusChangeEvent -= ShopitemStatusChange;
        instancedShopitem = null;
        shopitemTarget = _item;
        Initialize();
    }

    public BravoShopItem GetInstancedShopitem()
    {
        BravoShopItem.ShopItemStore key = BravoShopItem.ShopItemStore.ITUNES;

#if UNITY_ANDROID
        key = BravoShopItem.ShopItemStore.GOOGLE;

#endif
        if (instancedShopitem != null) return instancedShopitem;

        if (BravoShop.Instance != null)
        {
            instancedShopitem = BravoShop.Instance.SearchItem(shopitemTarget.GetProductId(key), key); 

        }
        if (instancedShopitem == null)
        {

            Debug.LogError("[ERROR] Shop must have the item: " + shopitemTarget.premiumItunesProductId + " saved");
        }
        return instancedShopitem;

    }

    public bool CanBePurchased()
    {
        return GetInstancedShopitem().CanBePurchased();

    }

    public bool IsPurchased()
    {
        if(GetInstancedShopitem()!=null)
        {
            Debug.Log("HACKS FOUND ITEM. CAN BE PURCHASED " + shopitemTarget.inGameItemName);
            return GetInstancedShopitem().IsPurchased(); 
        
        }
        else
        {
            Debug.Log("HACKS NOT FOUND ITEM. NOT PURCHASED " + shopitemTarget.inGameItemName);

            return false;
        }
    }

    public void Active()
    {
        
                if (!disabledIfBuyed || (disabledIfBuyed && !IsPurchased()))
                {
                    gameObject.SetActive(true);

                }
            
        
    }

    private void SetPrice()
    {
        if (GetInstancedShopitem().CanBePurchased() && priceText != null)
        {
            priceText.SetText(GetInstancedShopitem().Price);
            Debug.Log("Set price as " + GetInstancedShopitem().Price);


        }
    }
    #endregion PUBLIC METHODS


}
