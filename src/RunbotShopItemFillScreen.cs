/*
 * Shows a single upgrade as a battery-priced refill offer and buys it on touch. Awake ties the
 * item to the save data's bank events, so any bank change redraws it through UpdateItem, and the
 * scene-loading event removes those handlers; Start draws it once. A purchase checks the cached
 * battery cost against the bank, raises the upgrade level, notifies listeners, logs analytics and
 * then charges the cost. An item whose upgrade has no next level hides its own GameObject.
 */
using UnityEngine;
using System.Linq;

public class RunbotShopItemFillScreen : MonoBehaviour
{
	/// <summary>
	/// The handler receives the refill item itself rather than the upgrade type.
	/// </summary>
	public delegate void OnPurchaseSuccessHandler(RunbotShopItemFillScreen _item);
	
	public event OnPurchaseSuccessHandler OnPurchaseSuccess;

	public RunbotSaveGame.ROBOT_UPGRADES upgradeType;

	public MeshButton buyButton;
	public BravoText itemPrice;
	public BravoTextMesh itemDescription;
	public BravoTextMesh itemTitle;

	public AudioClip buyOk;
	public AudioClip buyNoMoney;

	/// <summary>
	/// Enable color for the button to buy.
	/// </summary>
	public Color enableBuyButtonColor = new Color(0, 1, 0, 1);

	/// <summary>
	/// Disabled color for the button to buy.
	/// </summary>
	public Color disableBuyButtonColor = new Color(0.2f, 0.2f, 0.2f, 1);

	/// <summary>
	/// The current battery cost.
	/// </summary>
	private int currentBatteryCost;
	
	/// <summary>
	/// Current upgrade defintion.
	/// </summary>
	private RobotUpgradesDefinition.UpgradeLevelDefinition currentUpgradeDefinition;
	
    /// <summary>
    /// Set at the end of a non-max UpdateItem. Until then, or when an update is forced, the title
    /// and description keys are written.
    /// </summary>
    private bool initialized = false;

	/// <summary>
	/// The bank handlers live from Awake until the scene-loading event, even while the object is
	/// inactive.
	/// </summary>
	private void Awake()
	{
		Blackboard.Instance.onSceneISGoingToBeLoaded += UnSubscribe;
		Blackboard.Instance.saveData.onBatteryBankChangedEvent += BankUpdated;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent += BankUpdated;
	}

	/// <summary>
	/// First draw; later draws come from bank changes.
	/// </summary>
	private void Start()
	{
		UpdateItem();	
	}

	private void OnEnable()
	{
		buyButton.onTouch += BuyButtonPress;
	}
	
	private void OnDisable()
	{
		buyButton.onTouch -= BuyButtonPress;
	}

	public void UpdateItem(bool _forceUpdate = false)
	{
		RobotUpgradesDefinition attributesDefinition = Blackboard.Instance.robotUpgradesDefinition;
		currentUpgradeDefinition = attributesDefinition.GetNextAttributeLevelData(upgradeType);
		
		#region This item is already in max level
		// At max level the item hides its own GameObject. Nothing in this class activates it
		// again, and hiding it also unhooks the button through OnDisable.
		if (currentUpgradeDefinition == null)
		{
			this.gameObject.SetActive(false);
			return;
		}
		#endregion
		else
		{
            if (!this.initialized || _forceUpdate)
            {
				if(this.itemDescription != null)
				{
					this.itemDescription.SetKey(currentUpgradeDefinition.valueDescription);	
				}
				if(this.itemTitle != null)
				{
					this.itemTitle.SetKey(upgradeType.ToString());	
				}
            }
		}
	
		#region This item has cost
		// Only a soft cost is shown and cached here, and no sale price is applied.
		if(currentUpgradeDefinition.costSoft > 0)
		{
			this.currentBatteryCost = currentUpgradeDefinition.costSoft;

			this.itemPrice.SetText(currentUpgradeDefinition.costSoft.ToString());
			
            // The price turns red when the bank is short; otherwise a red price turns white, and
            // other colors are left alone.
            if (currentUpgradeDefinition.costSoft > Blackboard.Instance.saveData.batteryCells)
            {
				this.itemPrice.SetColor(Color.red);
            }
            else
            {
				
		        if (this.itemPrice.GetColor() == Color.red)
		        {
			        this.itemPrice.SetColor(Color.white);	
		        }
                
            }
		}
		#endregion


        this.initialized = true;
	}

	private void UnSubscribe()
	{
		Blackboard.Instance.onSceneISGoingToBeLoaded -= UnSubscribe;
		Blackboard.Instance.saveData.onBatteryBankChangedEvent -= BankUpdated;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent -= BankUpdated;
	}

	private void BankUpdated(int _currentMoney, int _quantity)
	{
		UpdateItem();
	}

	/// <summary>
	/// Buy button function
	/// </summary>
	/// <param name="_collisionInfo">_collision info.</param>
    private void BuyButtonPress(InputManager.TouchCollision _collisionInfo)
    {
        // There is no rank check and no coin path here, so any cached battery cost that the bank
        // covers buys the level.
        if (currentBatteryCost > 0 && currentBatteryCost <= Blackboard.Instance.saveData.batteryCells)
        {
			PurchaseSuccesfull();
            Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, -currentBatteryCost);
        }
        else
        {   
			// The store may be absent, so it is checked before it is opened.
			if( BravoShop.Instance != null)
			{
				BravoShop.Instance.Open("No enough money in refill");
			}
			
            SoundManager.Instance.Play2DSound(this.buyNoMoney);
        }

    }
	
	/// <summary>
	/// Raises and recharges the upgrade, then notifies listeners before logging analytics; the
	/// caller charges the bank after this returns.
	/// </summary>
	private void PurchaseSuccesfull()
	{
		SoundManager.Instance.Play2DSound(this.buyOk);

		int level = Blackboard.Instance.saveData.IncreaseUpgradeLevel(upgradeType);

		if (Blackboard.Instance.saveData.IsRechargable(upgradeType))
		{
			int upgradeLevel = Blackboard.Instance.saveData.GetUpgradeLevel(upgradeType);
			Blackboard.Instance.saveData.UpdateCharge(upgradeType, upgradeLevel);
		}

        if (OnPurchaseSuccess != null) 
		{
			OnPurchaseSuccess(this);	
		}

		#region analytics
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Type:" + upgradeType);
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Level", level);
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Screen:" + Application.loadedLevelName);
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Rank", Blackboard.Instance.GetPlayerRank());
		
		if(BravoAnalytics.Instance.usingFlurry)
		{
			BravoAnalytics.Instance.LogFlurryEventWithParameter("BUY UPGRADE", new System.Collections.Generic.Dictionary<string, string>()
			                                             {
				{"Type",upgradeType.ToString()},
				{"Level",level.ToString()},
				{"Screen",Application.loadedLevelName}
			}, false);
		}
		#endregion 

		#region New Analytics call
		// Same screen codes as the main shop item: 0 for MainMenu, 1 for scene names containing
		// Game, 2 otherwise.
		float originatedFrom = 0;
		
		if (Application.loadedLevelName.Equals("MainMenu"))
		{
			originatedFrom = 0f;
		}
		else if (Application.loadedLevelName.Contains("Game"))
		{
			originatedFrom = 1f;
		}
		else
		{
			originatedFrom = 2f;
		}
		int playerRank = (int)Blackboard.Instance.GetComponent<ExperienceModule>().GetRank(Blackboard.Instance.saveData.playerExperience);
		
		BravoAnalytics.Instance.LogRelationalEvent("Upgrade Purchased", 
		                                           new System.Collections.Generic.Dictionary<string, string>()
		                                           { {"Upgrade Type", upgradeType.ToString()}
		}, new System.Collections.Generic.Dictionary<string, float>() {
			{"Upgrade Level", level},
			{"Originated from", originatedFrom},
			{"Player Rank", playerRank}
		});
		#endregion
	}
}
