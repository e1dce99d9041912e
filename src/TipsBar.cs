/*
 * Shows a tip from TipsManager and, for tips linked to a robot upgrade, a buy button for that
 * upgrade's next level. The button's cost, coin icon or rank requirement are refreshed on enable,
 * when the battery or coin bank changes, and after the rank-unlock item is bought. Touching it
 * opens the shop when funds are short; otherwise it spends the cost, raises the level, logs
 * analytics, saves and hides the bar. With no tip the bar hides itself.
 */
using UnityEngine;

public class TipsBar : MonoBehaviour {
	
	public BravoText tipsText;
	public BravoText buyText;
	public BravoText costText;
	public GameObject softCoinsIcon;
	public GameObject hardCoinsIcon;
	public SpriteBorderButton buyButton;
	public Color disableColor;
	public GameObject inAppButton;
	
	public AudioClip purchaseCompleted;
	
	public BravoShopItem unlockRankShopItem;

	private TipsManager.TipDefinition currentTip;
	
	private RobotUpgradesDefinition upgradesDefinition;
	private RobotUpgradesDefinition.UpgradeLevelDefinition currentUpgradeDefinition;

	/// <summary>
	/// Set by UpdateBuyButtonState and read by BuyUpgrade to choose between opening the shop and
	/// buying.
	/// </summary>
	private bool cantPurchaseBecauseOfNoMoney = false;
	
	private RobotUpgradesDefinition.PurchaseUpgradeCheckInfo purchaseInfo;
	
	void OnEnable() {
		// These subscriptions are paired with removals in OnDisable.
		Blackboard.Instance.saveData.onBatteryBankChangedEvent += BankChange;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent += BankChange;
		BravoShop.Instance.onPurchaseSuccesfull += ShopPurchased;
		
		// Both buttons start hidden; only the linked-upgrade branch shows the buy button.
		inAppButton.SetActive(false);
		buyButton.gameObject.SetActive(false);
		
		currentTip = TipsManager.Instance.GetTip();
		
		if(currentTip != null) {
			tipsText.SetText(LocalizationManager.getInstance().GetText(currentTip.name));
			
			if(currentTip.linkedToUpgrade != RunbotSaveGame.ROBOT_UPGRADES.None) {
				upgradesDefinition = Blackboard.Instance.robotUpgradesDefinition;
				currentUpgradeDefinition = upgradesDefinition.GetNextAttributeLevelData(currentTip.linkedToUpgrade);
				
				buyButton.gameObject.SetActive(true);
				
				UpdateBuyButtonState();
				
				// Attached only for linked tips. OnDisable removes it in every case, which is
				// harmless when it was never added.
				buyButton.onTouch += BuyUpgrade;
			}else {
				// With no buy button, the tip text is moved to x 0 of its parent.
				Vector3 v = tipsText.transform.localPosition;
				v.x = 0f;
				tipsText.transform.localPosition = v;
			}
		}else {
			// Deactivating inside OnEnable runs OnDisable, which removes the bank and shop
			// handlers just added.
			gameObject.SetActive(false);
		}
	}
	
	private void ShopPurchased(BravoShopItem _item) {
		// Items are matched by product id; any other purchase leaves the button as is.
		if(_item.premiumItunesProductId == unlockRankShopItem.premiumItunesProductId) {
			UpdateBuyButtonState();
		}
	}
	
	void OnDisable() {
		buyButton.onTouch -= BuyUpgrade;
		Blackboard.Instance.saveData.onBatteryBankChangedEvent -= BankChange;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent -= BankChange;
		if(BravoShop.Instance != null) BravoShop.Instance.onPurchaseSuccesfull -= ShopPurchased;
	}
	
	private void BankChange(int _currentBatteryBank, int _quantity) {
		UpdateBuyButtonState();
	}
	
	private void UpdateBuyButtonState() {
		purchaseInfo = Blackboard.Instance.robotUpgradesDefinition.CanBuyUpgrade(currentTip.linkedToUpgrade);
		
		// A null result leaves the previous display unchanged.
		if(purchaseInfo == null)return;
		
		hardCoinsIcon.SetActive(false);
		softCoinsIcon.SetActive(false);
		
		buyText.SetKey("BUY");	
		
		// A rankRequiered of -1 means the rank is met, so the coin icon and cost show. Any other
		// value is the rank needed: it replaces the cost, and the button is tinted and loses its
		// collider so touches do not reach it.
		if(purchaseInfo.rankRequiered == -1) {
			if(purchaseInfo.coinType == RunbotSaveGame.COIN_TYPES.Hard) {
				hardCoinsIcon.SetActive(true);
			}else {
				softCoinsIcon.SetActive(true);
			}
			
			costText.SetText(purchaseInfo.cost);
			
			// Red cost text marks a price the player cannot afford, though the button stays
			// touchable.
			if(purchaseInfo.hasMoney == false) {
				costText.SetColor(new Color(1,0,0,1));
				cantPurchaseBecauseOfNoMoney = true;
			}else {
				costText.SetColor(new Color(1,1,1,1));
				cantPurchaseBecauseOfNoMoney = false;
			}
			
			buyButton.collider.enabled = true;
		}else {
			buyButton.GetComponent<exSpriteBorder>().color = disableColor;
			
			costText.SetText(purchaseInfo.rankRequiered);
			costText.SetColor(new Color(1,0,0,1));
			
			buyText.SetKey("RANK");
			
			// The in-app button is offered only outside the demo version.
			if(!Blackboard.Instance.demoVersion)inAppButton.SetActive(true);
			
			buyButton.collider.enabled = false;
		}
	}
	
	private void BuyUpgrade(InputManager.TouchCollision _touchInfo) {
		if(currentTip.linkedToUpgrade != RunbotSaveGame.ROBOT_UPGRADES.None) {
			if(cantPurchaseBecauseOfNoMoney) {
				BravoShop.Instance.Open("Not enough money TIP");
			}else {
				// The cost is passed as a negative amount to deduct it from the matching bank.
				Blackboard.Instance.saveData.SetBankData(purchaseInfo.coinType,-(purchaseInfo.cost));
				// The returned new level feeds every analytics event below.
				int newLevel = Blackboard.Instance.saveData.IncreaseUpgradeLevel(currentTip.linkedToUpgrade);
				
				
				if(BravoAnalytics.Instance.usingFlurry) {
					BravoAnalytics.Instance.LogFlurryEventWithParameter("BUY UPGRADE", new System.Collections.Generic.Dictionary<string, string>()  { {"Type", currentTip.linkedToUpgrade.ToString()},
																									    										  	{"Level", newLevel.ToString()},
																									    											{"Screen", Application.loadedLevelName}
													}, false);
				}
				
				float originatedFrom = 3;
				int playerRank = (int) Blackboard.Instance.GetComponent<ExperienceModule>().GetRank(Blackboard.Instance.saveData.playerExperience);
				
				BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Type:"+currentTip.linkedToUpgrade);
				BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Level",(float) newLevel);
				BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Screen:"+Application.loadedLevelName);
				BravoAnalytics.Instance.LogGAEvent("Buy Upgrade:Rank",(float) playerRank);
				
				BravoAnalytics.Instance.LogRelationalEvent("Upgrade Purchased", new System.Collections.Generic.Dictionary<string, string>() {
																	{"Upgrade Type", currentTip.linkedToUpgrade.ToString()}
																}, new System.Collections.Generic.Dictionary<string, float>() {
																	{"Upgrade Level",(float) newLevel},
																	{"Originated from",originatedFrom},
																	{"Player Rank",(float) playerRank}
																});
				
				// Saves after both the bank and the upgrade level have changed.
				Blackboard.Instance.SaveGame();
				
				SoundManager.Instance.Play2DSound(purchaseCompleted);
				
				// Hiding the bar runs OnDisable, which detaches all its handlers.
				gameObject.SetActive(false);
			}
		}
	}
}
