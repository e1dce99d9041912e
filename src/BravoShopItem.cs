using UnityEngine;
using Prime31;

public class BravoShopItem : MonoBehaviour {

    public enum ShopItemStore { ITUNES,GOOGLE,AMAZON}

    public delegate void OnStatusChangeHandler(bool _status);

    public string premiumItunesProductId;
    public string premiumAndroidProductId;
    public string premiumAmazonProductId;
    public string inGameItemName;
    public bool consumable=true;


    private bool canBePurchased;
    private bool alreadyPurchased;
    private BravoShop shop;

    public event OnStatusChangeHandler OnStatusChangeEvent;

    public string StoreTitle { get; private set; }
    public string StoreDescription { get; private set; }
    public string Price { get; private set; }
    public string Currency {get; private set;}
    public string CurrencyCode { get; private set; }
    public string FormattedPrice { get; private set; }
    public bool FirstTimeBuyed { get; set; }

	void OnEnable () {

        Prime31.GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessAndroid;
       

	}

    void OnDisable()
    {
        Unsuscribe();
    }


    public string GetProductId(ShopItemStore _store)
    {
        if (_store == ShopItemStore.ITUNES)
        {
            return premiumItunesProductId;
        }else if(_store == ShopItemStore.GOOGLE)
        {
            return premiumAndroidProductId;
        }else if(_store == ShopItemStore.AMAZON)
        {
            return premiumAmazonProductId;
        }

        Debug.LogError("Store not supported: " + _store);
        return null;
    }

    public void IsReadyToBeBought(IAPProduct _productInfo,bool _enable,BravoShop _shop)
    {
        shop = _shop;
        StoreTitle = _productInfo.title;
        StoreDescription = _productInfo.description;
        Price = _productInfo.price;
        CurrencyCode = _productInfo.currencyCode;
        FormattedPrice = _productInfo.price + " " + _productInfo.currencyCode;



        ChangePurchaseStatus(_enable);

    }

    public void SetAlreadyPurchased(string _productId,BravoShop _shop)
    {
        if (consumable)
        {
            Debug.LogError("Consumable Items can not be already buyed, only no consumable items must be set as already buyed");
        }
        Debug.Log("HACKS ALREADY BUYED: "+ _productId);
        ChangePurchaseStatus(false);
        alreadyPurchased = true;
        shop = _shop;


            SetAsBuyedIfNotConsumable();
  


    }

    public bool IsPurchased()
    {
        if (consumable)
        {
            return false;
        }
        string key = string.Empty;
              key = GetProductId(ShopItemStore.GOOGLE);
        Debug.Log("HACKS Get Key: " + key + " = " + PlayerPrefs.HasKey(key));
        return PlayerPrefs.HasKey(key);
    }

    public bool CanBePurchased()
    {
        return canBePurchased;
    }

    public void SetAsBuyedIfNotConsumable()
    {
        if (consumable)
        {
            return;
        }
        string key = string.Empty;

        key = GetProductId(ShopItemStore.GOOGLE);


        Debug.Log(" -------------------------------------------------------------------------:"+ PlayerPrefs.GetString(key));

        Debug.Log("[Hacks] PlayerPrefs has key " + key+ "? "+ PlayerPrefs.HasKey(key));
        if (!PlayerPrefs.HasKey(key))
        {
            FirstTimeBuyed = true;
            Debug.Log("Hacks] PlayerPrefs " + key );
            PlayerPrefs.SetString(key, key);
            PlayerPrefs.Save();

        }

        if (Blackboard.Instance.adsEnabled)
        {
            Blackboard.Instance.RemoveAds();
        }
    }

    public void Buy()
    {
        

        string key = GetProductId(ShopItemStore.GOOGLE);
        Debug.Log("SHOP HACKS. Trying to buy "+ key);
        if (canBePurchased)
        {
            if (alreadyPurchased || IsPurchased())
            {
                Debug.LogError("HACKS You can not buy a product that is already purchased: " + key);
                return;
            }

            Debug.LogError("SHOP HACKS. You can buy item " + key);

#if UNITY_ANDROID

            GoogleIABManager.purchaseFailedEvent += PurchaseFailedAndroid;
            shop.PurchaseInProgress();
            GoogleIAB.purchaseProduct(GetProductId(ShopItemStore.GOOGLE));
#endif
        }

    }



    private void PurchaseSuccessAndroid(GooglePurchase _googlePurchase)
    {
        if (_googlePurchase.productId == GetProductId(ShopItemStore.GOOGLE))
        {
            Debug.Log("[HACKS] PURCHAAAAAAAAAAAAAAAAAAAAAAAAAAAAASED: " + _googlePurchase.productId);
           
            Unsuscribe();

            if(consumable)
            {
                ConsumeProduct();
            }else
            {
                SetAsBuyedIfNotConsumable();
            }


        }
    }

    public void ConsumeProduct()
    {
        if(!consumable)
        {
            Debug.LogError("Only consumable products can be consumed");
            return;
        }

        GoogleIABManager.consumePurchaseSucceededEvent += ConsumeProductSucces;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumeProductFailed;
        GoogleIAB.consumeProduct(GetProductId(ShopItemStore.GOOGLE));
    }

    private void PurchaseFailed(string _error)
    {
        Unsuscribe();
        Debug.LogError("[SHOP] Purchase failed : " + name+" " + _error);

    }

    private void PurchaseFailedAndroid(string _error, int _int)
    {
        Unsuscribe();
        Debug.LogError("[SHOP] Purchase failed : " + GetProductId(ShopItemStore.GOOGLE) + " " + _error);


    }

    private void PurchaseCancelled(string _error)
    {
        Unsuscribe();
        Debug.LogError("[SHOP] Purchase cancelled : " + GetProductId(ShopItemStore.ITUNES) + " " + _error);


    }


    private void ConsumeProductSucces( GooglePurchase _purchase)
    {
        Debug.Log("[SHOP] product consumed : " + _purchase.productId + " ");

        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumeProductSucces;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumeProductFailed;


    }

    private void ConsumeProductFailed( string _error)
    {
        Debug.LogError("[SHOP] Product consumed failed: "  + _error + " ");

        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumeProductSucces;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumeProductFailed;


    }
   
	private void Unsuscribe()
	{
        #if UNITY_ANDROID
            GoogleIABManager.purchaseSucceededEvent -= PurchaseSuccessAndroid;
            GoogleIABManager.purchaseFailedEvent -= PurchaseFailedAndroid;
        #endif

    }

	private void ChangePurchaseStatus(bool _enable)
	{
        string key = GetProductId(ShopItemStore.GOOGLE);
		
        canBePurchased = _enable;
        if (OnStatusChangeEvent != null) OnStatusChangeEvent(_enable);
	}



   
}
