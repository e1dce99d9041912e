using System;
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public abstract class BravoShop : MonoBehaviour
{
    private static BravoShop instance;

    public string androiPortalPublicdKey;
    public string contactingStoreMessageKey;
    public string processinPurchaseMessageKey;
    public string thanksYouMessageKey;
    public string errorMessageKey;
    public string restorePurchasesMessageKey;
    public string restorePurchasesMessageKeySuccess;

    public AudioClip purchaseSuccessSound;

    public BravoShopItem[] shopItems;

    public BravoShopPopUp bravoShopPopUp;
    public Camera bravoShopCamera;

    public BravoShopMessagePopUp messagesPopUp;

    private List<GoogleSkuInfo> productListGoogle;
    private List<GooglePurchase> productListAndroid;
    private List<IAPProduct> productList;
    private bool initialized = false;

    private BravoShopMessagePopUp instancedMessagesPopUp;
    private BravoShopPopUp instancedBravoShopPopUp;

    protected string contextWhereOpened;

    public abstract void PurchaseSuccessful(string _productId, BravoShopItem.ShopItemStore _store);
    

    public delegate void ShopReady();
    public event ShopReady onShopReady;

    public delegate void PurchaseCorrect(BravoShopItem _item);
    public event PurchaseCorrect onPurchaseSuccesfull;

    public delegate void ShopClosedHandler();
    public event ShopClosedHandler OnShopCloseEvent;


    

    // GETTERS and SETTERS

    public static BravoShop Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BravoShop)) as BravoShop;
            }
            return instance;
        }
        private set
        {
            instance = value;
        }
    }

    

    void Awake()
    {
        if (instance == null)
        {
            Instance = this;
        }

        for(int i=0;i<shopItems.Length;i++)
        {
            BravoShopItem item = shopItems[i];
            BravoShopItem instanced = Instantiate(item) as BravoShopItem;
            instanced.transform.parent = transform;
            shopItems[i] = instanced;
        }


        DontDestroyOnLoad(gameObject);


        // We open the shop cameras and set it dont destroy on Load
        Camera shopCamera = Instantiate(bravoShopCamera,Vector3.up*50000,Quaternion.identity)as Camera;
        DontDestroyOnLoad(shopCamera.gameObject);

        instancedMessagesPopUp = Instantiate(messagesPopUp) as BravoShopMessagePopUp;
        instancedMessagesPopUp.transform.parent = shopCamera.transform;
        instancedMessagesPopUp.transform.localPosition = new Vector3(0, 0, 1000);
        instancedMessagesPopUp.gameObject.SetActive(false);


        if(bravoShopPopUp!=null)
        {
            instancedBravoShopPopUp = (Instantiate(bravoShopPopUp ) as BravoShopPopUp);
            instancedBravoShopPopUp.transform.parent = shopCamera.transform;
            instancedBravoShopPopUp.transform.localPosition = new Vector3(0, 0, 1300);
            instancedBravoShopPopUp.gameObject.SetActive(false);

        }
       



    }

    void Start()
    {
        Debug.Log("[SHOP] Start");
        Initialize();
    }

    #region DelegateSuscription

    void OnEnable()
    {


#if UNITY_ANDROID
        GoogleIABManager.billingNotSupportedEvent += AndroidBillingNoSupported;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventoryReceived;
        GoogleIABManager.queryInventoryFailedEvent += ProductListFailed;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessfulAndroid;
        GoogleIABManager.purchaseFailedEvent += PurchaseEndAndroid;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumeProductSuccess;

#endif

    }

    void OnDisable()
    {

#if UNITY_ANDROID
        GoogleIABManager.billingNotSupportedEvent -= AndroidBillingNoSupported;
        GoogleIABManager.queryInventorySucceededEvent -= QueryInventoryReceived;
        GoogleIABManager.queryInventoryFailedEvent -= ProductListFailed;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSuccessfulAndroid;
        GoogleIABManager.purchaseFailedEvent -= PurchaseEndAndroid;
        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumeProductSuccess;

#endif

    }
    #endregion


    void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }

    // PUBLIC METHODS
    public void Open(string _menuWhereOpened)
    {
        BravoAnalytics.Instance.LogGAEvent("Open Shop:Scene:" + Application.loadedLevelName);
        BravoAnalytics.Instance.LogGAEvent("Open Shop:Context:" + _menuWhereOpened);
        BravoAnalytics.Instance.LogEventWithParameters("OpenShop", new Dictionary<string, string> { { "Scene", Application.loadedLevelName }, { "Menu" ,_menuWhereOpened} }, true);

        contextWhereOpened = _menuWhereOpened;


        if (instancedBravoShopPopUp != null)
        {
            instancedBravoShopPopUp.Open();
        }

        if (!initialized)
        {
            Initialize();
            OpenMessagePopUp(contactingStoreMessageKey);
        }

    }

    public void Close()
    {
        CloseMessagePopUp(string.Empty, 0f);
        BravoAnalytics.Instance.EndTimedEvent("OpenShop");
        if (OnShopCloseEvent != null) OnShopCloseEvent();

    }

    public BravoShopItem SearchItem(string _id, BravoShopItem.ShopItemStore _storeType)
    {
        BravoShopItem searched = null;



        foreach (BravoShopItem item in shopItems)
        {

            if (_storeType == BravoShopItem.ShopItemStore.ITUNES)
            {
                if (item.premiumItunesProductId == _id)
                {
                    searched = item;
                    break;
                }
            }
            else if (_storeType == BravoShopItem.ShopItemStore.AMAZON)
            {
                if (item.premiumAmazonProductId == _id)
                {
                    searched = item;
                    break;
                }
            }
            else
            {
                if (item.premiumAndroidProductId == _id)
                {
                    searched = item;
                    break;
                }
            }



        }

        if (searched == null)
        {
            Debug.LogError("[ERROR] You are searching for an item: " + _id + " that is not registered in the shop " + _storeType);
        }

        return searched;
    }

    public void RestoreProducts()
    {
        if(!initialized)
        {
            Debug.LogError("[ERROR] You can only restore product is shop has been initialized");
            return;

        }

        OpenMessagePopUp(restorePurchasesMessageKey);

    }

    public void PurchaseInProgress()
    {
        EnableProducts(false);

        if (initialized)
        {
            OpenMessagePopUp(processinPurchaseMessageKey);

        }

    }

    public string[] GetProductsIdsArray(BravoShopItem.ShopItemStore _type)
    {
        string[] array = new string[shopItems.Length];

        for (int i = 0; i < shopItems.Length; i++)
        {
            if (shopItems[i] != null)
            {

                BravoShopItem item = shopItems[i];
                array[i] = item.GetProductId(_type);
                Debug.Log(_type + "" + i + " " + array[i]);

            }

        }

        return array;
    }

    // PRIVATE METHODS
    private void Initialize()
    {
        if (initialized) return;

        Debug.Log("[SHOP] Initializing ANDROID/IOS");

        IAP.init(androiPortalPublicdKey);
        Debug.Log("[SHOP] Requesting Product Data");
                IAP.requestProductData(GetProductsIdsArray(BravoShopItem.ShopItemStore.ITUNES), GetProductsIdsArray(BravoShopItem.ShopItemStore.GOOGLE), (List<IAPProduct> productList) =>
                    {
                        Debug.Log("[SHOP] Product list received");

                    }
                    );
        Debug.Log("[SHOP] Requested Product Data");

    }

    private void EnableProducts(bool _enable)
    {
        if (gameObject.activeSelf)
        {
           {
                foreach (IAPProduct iapProduct in productList)
                {
                    foreach (BravoShopItem item in shopItems)
                    {
                        if (item.GetProductId(BravoShopItem.ShopItemStore.GOOGLE) == iapProduct.productId)
                        {
                            item.IsReadyToBeBought(iapProduct, _enable,this);
                            break;
                        }
                    }

                }


            }
 
        }
    }

    private BravoShopMessagePopUp GetShopMessagePopUp()
    {
        return FindObjectOfType(typeof(BravoShopMessagePopUp)) as BravoShopMessagePopUp;
    }


    // EVENT METHODS
    private void QueryInventoryReceived(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log("[SHOP] PRODUCT LIST RECEIVED : " + skus.Count);
        Debug.Log("[SHOP] PURCHASED PRODUCT LIST RECEIVED : " + purchases.Count);

        productList = new List<IAPProduct>();
        foreach (GoogleSkuInfo sku in skus)
        {
            productList.Add(new IAPProduct(sku));
        }

        productListAndroid = purchases;
        productListGoogle = skus;

        Debug.Log("[SHOP] CHECKING STATE PRODUCTS");
        foreach (GooglePurchase productPurchased in purchases)
        {
            Debug.Log("[SHOP] State of purchase " + productPurchased.packageName + " IS " + productPurchased.purchaseState);

            foreach (BravoShopItem item in shopItems)
            {
                if (item.GetProductId(BravoShopItem.ShopItemStore.GOOGLE) == productPurchased.productId && !item.consumable)
                {
                    if (productPurchased.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
                    {
                        Debug.Log("[SHOP] FOUND PURCHASED NO CONSUMABLE");
                        item.SetAlreadyPurchased(productPurchased.productId, this);
                        break;
                    }
                    else
                    {
                        Debug.Log("[SHOP] NO CONSUMABLE " + productPurchased.packageName + " IS NOT PURCHASED");
                    }
                }
                else if (item.GetProductId(BravoShopItem.ShopItemStore.GOOGLE) == productPurchased.productId && item.consumable)
                {
                    Debug.Log("[SHOP] CONSUMING PRODUCT");
                    item.ConsumeProduct();
                    break;
                }
            }

        }

        Debug.Log("[SHOP] END OF CHECKING STATE PRODUCTS");


        CommonProductListReceived();
    }

    private void CommonProductListReceived()
    {
        initialized = true;

     


        EnableProducts(true);

        if (onShopReady != null) onShopReady();

        Debug.Log("[SHOP] Shop is Ready!");
    }

  



    private void ProductListFailedAmazon()
    {

        Debug.LogError("[ERROR] Retrieving product list from Amazon");
    }

    private void ProductListFailed(string _error)
    {

        Debug.LogError("[ERROR] Product list not received: " + _error);
    }

    private void PurchaseEndAmazon(string _error)
    {
        EnableProducts(true);
        CloseMessagePopUp(_error, 1f);

    }

    private void PurchaseEndAndroid(string _productId, int _int)
    {
        EnableProducts(true);
        CloseMessagePopUp(errorMessageKey, 1f);
    }

    private void PurchaseEndOk(BravoShopItem _item)
    {
        if (onPurchaseSuccesfull != null) onPurchaseSuccesfull(_item);
        EnableProducts(true);
        CloseMessagePopUp(thanksYouMessageKey, 2f);
        SoundManager.Instance.Play2DSound(purchaseSuccessSound);
    }


    private void RestoreEndOK()
    {
        EnableProducts(true);
        CloseMessagePopUp(restorePurchasesMessageKeySuccess, 2f);

    }

    private void RestoreEnd(string _error)
    {
        Debug.LogError("[SHOP] Restore purchases failed: " + _error);
        EnableProducts(true);
        CloseMessagePopUp(errorMessageKey, 2f);

    }

    //ANDROID
    public void PurchaseSuccessfulAndroid(GooglePurchase _googlePurchase)
    {
		BravoShopItem buyOk = SearchItem (_googlePurchase.productId, BravoShopItem.ShopItemStore.GOOGLE);


        if (buyOk == null)
        {
            Debug.LogError("[ERROR] Product: " + _googlePurchase.productId + " not found in the shop");
            return;
        }
        if (buyOk != null && !buyOk.consumable)
        {

            Debug.Log("ITEM PURCHASED: " + _googlePurchase.ToString());
            PurchaseSuccessful(_googlePurchase.productId, BravoShopItem.ShopItemStore.GOOGLE);
            PurchaseEndOk(SearchItem(_googlePurchase.productId, BravoShopItem.ShopItemStore.GOOGLE));
        }


    }

    public void ConsumeProductSuccess(GooglePurchase _googlePurchase)
    {
        BravoShopItem buyOk = SearchItem(_googlePurchase.productId, BravoShopItem.ShopItemStore.GOOGLE);

        if (buyOk == null)
        {
            Debug.LogError("[ERROR] Product: " + _googlePurchase.productId + " not found in the shop");
            return;
        }
        if (buyOk != null && buyOk.consumable)
        {

            Debug.Log("ITEM PURCHASED: " + _googlePurchase.ToString());
            PurchaseSuccessful(_googlePurchase.productId, BravoShopItem.ShopItemStore.GOOGLE);
            PurchaseEndOk(SearchItem(_googlePurchase.productId, BravoShopItem.ShopItemStore.GOOGLE));
        }

    }


    #region OTHERS
    void AndroidBillingNoSupported(string error)
    {
        Debug.Log("Billing NOT SUPPORTED in ANDROID: " + error);
    }

    void onSdkAvailableEvent(bool isTestMode)
    {

    }

    void onGetUserIdResponseEvent(string userId)
    {

    }


    public void OpenMessagePopUp(string _message)
    {
        if (instancedMessagesPopUp != null) instancedMessagesPopUp.Open(_message);
    }

    public void CloseMessagePopUp(string _message, float _delay)
    {
        if (instancedMessagesPopUp != null) instancedMessagesPopUp.Close(_message, _delay);
    }


    #endregion OTHERS




}
