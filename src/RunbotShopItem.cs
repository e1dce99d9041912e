/*
 * Drives one shop entry for a robot upgrade. It shows the next level's title, description, icon,
 * price and level pips, and buys that level when its button is touched. UpdateItem reads the next
 * level definition and caches the battery or coin cost that BuyButtonPress checks, so a press
 * before the first UpdateItem only plays the no-money sound. Awake hooks the save data's bank
 * events to BankUpdated, which reruns UpdateItem with the last context, and the scene-loading
 * event unhooks them. A successful buy animates the next pip, raises the saved level, sends
 * analytics, raises OnPurchaseSuccess and then charges the bank.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Runbot shop item. A componente that manages a button for shop windows for Runbot game
/// </summary>
public class RunbotShopItem : MonoBehaviour
{
	#region Events
	/// <summary>
	/// Signature for OnPurchaseSuccess; receives the upgrade type whose level was just raised.
	/// </summary>
	public delegate void OnPurchaseSuccessHandler(RunbotSaveGame.ROBOT_UPGRADES _upgradeType);
	
	/// <summary>
	/// Raised at the end of PurchaseSuccesfull, which runs before the bank is charged; it is null
	/// when nothing listens, and the caller checks for that.
	/// </summary>
	public event OnPurchaseSuccessHandler OnPurchaseSuccess;
	#endregion
	
	#region Variables

	/// <summary>
	/// The upgrade type.
	/// </summary>
	public RunbotSaveGame.ROBOT_UPGRADES upgradeType;

	/// <summary>
	/// The buy button.
	/// </summary>
	public MeshButton buyButton;

	/// <summary>
	/// The item price.
	/// </summary>
	public BravoText itemPrice;

	/// <summary>
	/// The old price when sale.
	/// </summary>
	public BravoText oldPriceWhenSale;

	/// <summary>
	/// The buy text.
	/// </summary>
	public BravoText buyText;

	/// <summary>
	/// The unlock at text.
	/// </summary>
	public BravoText unlockAtText;

	/// <summary>
	/// The rank number.
	/// </summary>
	public BravoText rankNumber;

	/// <summary>
	/// The item description.
	/// </summary>
	public BravoTextMesh itemDescription;

	/// <summary>
	/// The item title.
	/// </summary>
	public BravoTextMesh itemTitle;

	/// <summary>
	/// The button buy border.
	/// </summary>
	public exSpriteBorder buttonBuyBorder;

	/// <summary>
	/// The item icon.
	/// </summary>
	public exSprite itemIcon;

	/// <summary>
	/// The bateryCellsIcon.
	/// </summary>
	public GameObject bateryCellsIcon;
	
	/// <summary>
	/// The Bravo Coin Icon.
	/// </summary>
	public GameObject bravoCoinsIcon;

	/// <summary>
	/// Shown in the main menu when the item is affordable.
	/// </summary>
	public GameObject buyEnableItem;

	/// <summary>
	/// Particle effect to play on purchase.
	/// </summary>
	public GameObject particleEffectOnBuy;

	/// <summary>
	/// The lock pad.
	/// </summary>
	public GameObject lockPad;

	/// <summary>
	/// Level pips. UpdateItem lights the first N for saved level N, and AnimUpgradeLevel indexes
	/// slot N, so the array needs at least one entry per purchasable level.
	/// </summary>
	public GameObject[] upgradeLevels;

	/// <summary>
	/// Clip to play when we buy an item.
	/// </summary>
	public AudioClip buyOk;

	/// <summary>
	/// Clip to play when we want to buy an item and no money is available.
	/// </summary>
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
	/// Context from where this is called. Will be used for analytics
	/// </summary>
	private string context = "Unknow";

	/// <summary>
	/// The current battery cost.
	/// </summary>
	private int currentBatteryCost;

	/// <summary>
	/// The current bravo coins cost.
	/// </summary>
	private int	currentBravoCoinsCost;
	
	/// <summary>
	/// Current upgrade defintion.
	/// </summary>
	private RobotUpgradesDefinition.UpgradeLevelDefinition currentUpgradeDefinition;

    /// <summary>
    /// Set only at the end of a non-max UpdateItem. While it is false, or when an update is forced,
    /// UpdateItem rewrites the title and description keys.
    /// </summary>
    private bool initialized = false;
	#endregion
	
	#region Mono
	private void Awake()
	{
		// Subscribed in Awake rather than OnEnable, so the item keeps refreshing while disabled
		// until the scene-loading event calls UnSubscribe.
		Blackboard.Instance.onSceneISGoingToBeLoaded += UnSubscribe;
		Blackboard.Instance.saveData.onBatteryBankChangedEvent += BankUpdated;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent += BankUpdated;
	}

	private void OnEnable()
	{
		// Paired with the removal in OnDisable, so the press handler is attached once per enable.
		buyButton.onTouch += BuyButtonPress;
		// The sale labels start hidden; SetPrice shows them again only for an item on sale.
		oldPriceWhenSale.transform.parent.gameObject.SetActive(false);
		oldPriceWhenSale.gameObject.SetActive(false);

		// The affordable marker is used only in the MainMenu scene; UpdateItem also checks the
		// scene before turning it on.
		if (!(Application.loadedLevelName.Equals("MainMenu")) && buyEnableItem != null)
		{
			buyEnableItem.SetActive(false);
		}
	}
	
	private void OnDisable()
	{
		buyButton.onTouch -= BuyButtonPress;
	}
	#endregion
	
	#region Functions
	/// <summary>
	/// Refreshes every visual part from the saved level, the player's rank and the bank, and caches
	/// the costs that BuyButtonPress relies on. _context is kept for BankUpdated refreshes and
	/// analytics; _forceUpdate rewrites the localized title and description keys even after the
	/// first run.
	/// </summary>
	public void UpdateItem(string _context, bool _forceUpdate = false)
	{
		RobotUpgradesDefinition attributesDefinition = Blackboard.Instance.robotUpgradesDefinition;
		// Null when the upgrade has no further level, which selects the max-level branch below.
		currentUpgradeDefinition = attributesDefinition.GetNextAttributeLevelData(upgradeType);
		context = _context;

		if(itemIcon != null)
		{
			itemIcon.SetSprite(itemIcon.atlas, itemIcon.atlas.GetIndexByName(attributesDefinition.GetUpgradeAttribute(upgradeType).iconName));
		}
		else
		{
			Debug.LogError("[ERROR] No icon setted for RunbotShopItem");
		}
		
		// Hidden on every refresh; SetPrice re-enables it only when the item is on sale.
		if(oldPriceWhenSale != null)
		{
			oldPriceWhenSale.gameObject.SetActive(false);
			oldPriceWhenSale.transform.parent.gameObject.SetActive(false);
		}

		// Reset all pips, then light one per owned level, so level 3 lights indices 0 to 2.
		foreach (GameObject obj in upgradeLevels)
		{
			obj.SetActive(false);
		}

		for (int i = 0; i < Blackboard.Instance.saveData.GetUpgradeLevel(upgradeType); i++)
		{
			upgradeLevels[i].SetActive(true);
		}
		#region This item is already in max level
		if (currentUpgradeDefinition == null)
		{
			buyText.SetText("MAX!");

			buyText.SetColor(Color.green);
			buttonBuyBorder.color = disableBuyButtonColor;

			if (!initialized || _forceUpdate)
			{
				// At max level there is no next level, so the description comes from the current
				// level's data.
				itemDescription.SetKey(attributesDefinition.GetAttributeLevelData(upgradeType).valueDescription);
				itemTitle.SetKey(upgradeType.ToString());
			}

			if (buyEnableItem != null)
			{
				buyEnableItem.SetActive(false);	
			}

			this.bateryCellsIcon.SetActive(false);
			this.bravoCoinsIcon.SetActive(false);

			if (unlockAtText != null)
			{
				this.unlockAtText.gameObject.SetActive(false);
				this.rankNumber.gameObject.SetActive(false);
			}
			
			if(itemPrice != null)
			{
				this.itemPrice.gameObject.SetActive(false);
			}
			// Returns before initialized is set, so while the item is maxed its title and
			// description are rewritten on each refresh.
			return;
		}
		#endregion
		else
		{
            if (!initialized || _forceUpdate)
            {
                itemDescription.SetKey(currentUpgradeDefinition.valueDescription);
                itemTitle.SetKey(upgradeType.ToString());
            }
		}
	
		#region This item need Rank and NOT rank enough	
		// Locked when the next level needs a higher rank than the player's experience gives, for
		// example rankRequired 5 against rank 3.
		if (currentUpgradeDefinition.rankRequired > Blackboard.Instance.experienceModule.GetRank(Blackboard.Instance.saveData.playerExperience))
		{
			// lockPad and rankNumber are toggled only when an unlock label exists.
			if(unlockAtText != null)
			{
				unlockAtText.gameObject.SetActive(true);
				rankNumber.gameObject.SetActive(true);

				unlockAtText.SetColor(new Color(1, 0, 0, 1));
				rankNumber.SetText(currentUpgradeDefinition.rankRequired.ToString());
				lockPad.SetActive(true);
			}
			
			// The cached costs are left untouched here; BuyButtonPress rejects the press with its
			// own rank check first.
			buttonBuyBorder.color = disableBuyButtonColor;
			if (buyEnableItem != null)
			{
				buyEnableItem.SetActive(false);	
			}
			buyText.gameObject.SetActive(false);
			itemPrice.gameObject.SetActive(false);
			this.bateryCellsIcon.SetActive(false);
			this.bravoCoinsIcon.SetActive(false);
		}
		#endregion
		#region This item need Rank and I have that rank
        else
        {
			if( unlockAtText != null)
			{
				unlockAtText.gameObject.SetActive(false);
				rankNumber.gameObject.SetActive(false);
				lockPad.SetActive(false);
			}

			buttonBuyBorder.color = enableBuyButtonColor;

			// A positive soft cost selects a battery price; otherwise the level is priced in
			// coins.
			if(currentUpgradeDefinition.costSoft > 0)
			{
				buyText.gameObject.SetActive(true);
				itemPrice.gameObject.SetActive(true);

                // On sale, the sale price replaces costSoft as the cached battery cost, so both
                // the affordability check and the later charge use it.
                currentBatteryCost = Blackboard.Instance.saveData.IsItemOnSale(upgradeType.ToString()) ? Blackboard.Instance.saveData.GetOnSalePrice(upgradeType, true) : currentUpgradeDefinition.costSoft;

                // The price turns red when the bank is short, for example a cost of 120 with 100
                // cells; otherwise it is white and, in MainMenu, the affordable marker is shown.
                if (currentBatteryCost > Blackboard.Instance.saveData.batteryCells)
                {
                    SetPrice();
                    this.itemPrice.SetColor(Color.red);

                    if (buyEnableItem != null)
                    {
                        buyEnableItem.SetActive(false);	
                    }
                }
                else
                {
                    SetPrice();
                    this.itemPrice.SetColor(Color.white);

                    if (buyEnableItem != null && Application.loadedLevelName.Equals("MainMenu"))
                    {
                        this.buyEnableItem.SetActive(true);	
                    }
                }

				this.bateryCellsIcon.SetActive(true);
				this.bravoCoinsIcon.SetActive(false);
			}
			else
			{
				buyText.gameObject.SetActive(true);
				itemPrice.gameObject.SetActive(true);

                // Zeroed so BuyButtonPress skips the battery branch and reaches the coin branch.
                currentBatteryCost = 0;
                currentBravoCoinsCost = currentUpgradeDefinition.costHard;

                // Affordability here compares costHard itself with the coin bank.
                if (currentUpgradeDefinition.costHard > Blackboard.Instance.saveData.bravoCoins)
                {
                    SetPrice();
                    this.itemPrice.SetColor(Color.red);

                    if (buyEnableItem != null)
                    {
                        buyEnableItem.SetActive(false);	
                    }
                }
                else
                {
                    if (buyEnableItem != null && Application.loadedLevelName.Equals("MainMenu"))
                    {
                        this.buyEnableItem.SetActive(true);	
                    }

                    // Only a red price is reset to white; any other color is kept.
                    if (this.itemPrice.GetColor() == Color.red)
                    {
                        this.itemPrice.SetColor(Color.white);	
                    }

                    SetPrice();
				}

				this.bateryCellsIcon.SetActive(false);
				this.bravoCoinsIcon.SetActive(true);
			}
        }
		#endregion


        this.initialized = true;
	}

	/// <summary>
	/// Shakes the pip whose index equals the saved level and spawns the purchase particles at it.
	/// It runs before IncreaseUpgradeLevel, so at level 2 it animates index 2, the pip the next
	/// refresh lights.
	/// </summary>
	private void AnimUpgradeLevel()
	{
		Go.to(this.upgradeLevels[Blackboard.Instance.saveData.GetUpgradeLevel(upgradeType)].transform, 0.5f, new TweenConfig()
		     .shake(new Vector3(1.5f, 1.5f), ShakeType.Scale, 1));
		// The spawn point is shifted one unit along negative z from the pip.
		Instantiate(this.particleEffectOnBuy, this.upgradeLevels[Blackboard.Instance.saveData.GetUpgradeLevel(upgradeType)].transform.position - Vector3.forward, this.particleEffectOnBuy.transform.rotation);
	}

	/// <summary>
	/// Removes all three handlers added in Awake, including itself, so a scene load leaves none of
	/// this item's handlers on the shared Blackboard.
	/// </summary>
	private void UnSubscribe()
	{
		Blackboard.Instance.onSceneISGoingToBeLoaded -= UnSubscribe;
		Blackboard.Instance.saveData.onBatteryBankChangedEvent -= BankUpdated;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent -= BankUpdated;
	}

	/// <summary>
	/// Both bank events land here. The amounts are ignored, and the item redraws with the last
	/// context without forcing the keys.
	/// </summary>
	private void BankUpdated(int _currentMoney, int _quantity)
	{
		UpdateItem(context);
	}

	/// <summary>
	/// Buy button function
	/// </summary>
	/// <param name="_collisionInfo">_collision info.</param>
    private void BuyButtonPress(InputManager.TouchCollision _collisionInfo)
    {
		#region Check rank level
		// A null definition means max level, so the press is refused with the no-money sound.
		if (this.currentUpgradeDefinition != null)
		{
			bool rankRequired = this.currentUpgradeDefinition.rankRequired <= Blackboard.Instance.experienceModule.GetRank(Blackboard.Instance.saveData.playerExperience);
			if (!rankRequired)
			{
				SoundManager.Instance.Play2DSound(this.buyNoMoney);
				return;
			}
		}
		else
		{
			SoundManager.Instance.Play2DSound(this.buyNoMoney);
			return;
		}
		#endregion

		#region Buy with Battery
		// PurchaseSuccesfull runs before the bank is charged. The bank change event then refreshes
		// the item, which by then shows the next level, so the price paid is kept first.
		if (this.currentBatteryCost > 0 && this.currentBatteryCost <= Blackboard.Instance.saveData.batteryCells)
		{
			int paid = this.currentBatteryCost;
			PurchaseSuccesfull();
			Blackboard.Instance.saveData.SetBankData (RunbotSaveGame.COIN_TYPES.Soft, -paid);

			// Adds the amount paid to the spend-batteries mission counter.
			BravoMissionManager.Instance.IncreaseValue("SPEND_BATTERIES_ON_UPGRADES", paid);		
		}
		#endregion
		#region Buy with BravoCoins
		else if (this.currentBravoCoinsCost > 0 && this.currentBravoCoinsCost <= Blackboard.Instance.saveData.bravoCoins)
		{
			// Coins are charged only when the battery branch did not apply, which UpdateItem
			// ensures by zeroing the battery cost for coin-priced levels.
			PurchaseSuccesfull();
			Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, -this.currentBravoCoinsCost);
		}
		#endregion
		else
		{
			// Neither currency covers the cost, so the store opens and the failure sound plays.
			BravoShop.Instance.Open("No enough money");
			SoundManager.Instance.Play2DSound(this.buyNoMoney);
			
			// Expects an UpgradesMenu in the scene; without one nothing more happens.
			UpgradesMenu upgradeMenu = FindObjectOfType(typeof(UpgradesMenu)) as UpgradesMenu;
			if (upgradeMenu != null)
			{
				upgradeMenu.BuyMoreCoins(null);
			}
		}

    }
	
	/// <summary>
	/// Runs the success side effects and saves the new level; the caller charges the bank after
	/// this returns.
	/// </summary>
	private void PurchaseSuccesfull()
	{
		AnimUpgradeLevel();

		SoundManager.Instance.Play2DSound(this.buyOk);

		Debug.Log("Comprado :" + upgradeType);
		// Returns the raised level, which every analytics event below reports.
		int level = Blackboard.Instance.saveData.IncreaseUpgradeLevel(upgradeType);

		#region analytics
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Type:" + upgradeType);
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Level", level);
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Screen:" + Application.loadedLevelName);
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Rank", Blackboard.Instance.GetPlayerRank());
		BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Context:" + this.context);
		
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
		// Screen code for analytics: 0 for MainMenu, 1 for any scene name containing Game, 2
		// otherwise.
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
		
		// Only when an UpgradesParent object exists. Equipable levels enable the robot part; the
		// others pass this item to the menu. Both read the definition set by the last UpdateItem.
		if (GameObject.Find("UpgradesParent") != null)
		{
			if (this.currentUpgradeDefinition.equipable)
			{
				GameObject.Find("UpgradesParent").GetComponent<UpgradesMenu>().EnableRobotPart();
			}
			else
			{
				GameObject.Find("UpgradesParent").GetComponent<UpgradesMenu>().UpgradeMade(this);
			}
		}
		
		// Rechargeable upgrades get their charge updated for the new level.
		if (Blackboard.Instance.saveData.IsRechargable(upgradeType))
		{
			int upgradeLevel = Blackboard.Instance.saveData.GetUpgradeLevel(upgradeType);
			Blackboard.Instance.saveData.UpdateCharge(upgradeType, upgradeLevel);
		}

        if (OnPurchaseSuccess != null) 
		{
			OnPurchaseSuccess(this.upgradeType);	
		}
	}
	
	/// <summary>
	/// Writes the price text. The list price is the larger of the two costs, since a level is
	/// priced in one currency, so costSoft 0 and costHard 40 give 40. On sale, the list price goes
	/// to the old-price label and the sale price to the main label.
	/// </summary>
	private void SetPrice()
	{
		
		float itemPrice = Mathf.Max((int)currentUpgradeDefinition.costSoft, (int)currentUpgradeDefinition.costHard);
		
		if(Blackboard.Instance.saveData.IsItemOnSale(upgradeType.ToString()))
		{
			this.oldPriceWhenSale.gameObject.SetActive(true);
			this.oldPriceWhenSale.transform.parent.gameObject.SetActive(true);

			this.oldPriceWhenSale.SetText(itemPrice);
			
			this.itemPrice.SetText(Blackboard.Instance.saveData.GetOnSalePrice(upgradeType, true));
		}
		else
		{
			this.itemPrice.SetText(itemPrice);
		}
	}
	#endregion
}
