/*
 * Runs the upgrades screen: four tab buttons switch which shop section is shown, and back and play
 * leave through the main menu script. Awake fills three scroll lists with clones of a hidden
 * template and shows the energy tab. OnEnable and OnDisable attach and detach the touch and
 * purchase handlers, so those handlers live only while the screen is active. Each successful
 * purchase refreshes the rank bar and every upgrades badge in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradesMenu : MonoBehaviour {
	
	public SpriteBorderButton backButton;
	public SpriteBorderButton playButton;
	public SpriteBorderButton energyButton;
	public SpriteBorderButton defenseButton;
	public SpriteBorderButton hacksButton;
	public SpriteBorderButton systemButton;
	public SpriteBorderButton buyMoreCoinsButton;
	
	public MainMenu mainMenuScript;
	
	//Sections of the shop
	public GameObject sectionEnergy;
	public GameObject sectionDefense;
	public GameObject sectionWeapons;
	public GameObject sectionSystems;
	public GameObject sectionVisual;
	public ScrollList energyScrollList;
	public ScrollList defenseScrollList;
	public ScrollList systemsScrollList;
	/// <summary>
	/// Holds the four sections that ConfigureShopView toggles; sectionVisual is not in it, so tab
	/// changes never touch that object.
	/// </summary>
	List<GameObject> shopSections;
	
	public GameObject tutorialHelper;
	
	public RechargeItemPopUp rechargeItemPopUp;
	
	public Color tabHighlightColor = Color.blue;
	public Color originalTabColor = Color.grey;
	
	public UIControl onlyEnabledButton;
	List<UIControl> enabledUIControls = new List<UIControl>();
	
	public exSpriteBorder rankBar;
	public BravoTextMesh rankTextNumbers;
	
	public GameObject particleOnPartMount;
	
	public GameObject particleOnUpgrade;
	
	/// <summary>
	/// Full width of the rank bar, read in Awake before SetExperience first changes it; every later
	/// bar width is a fraction of this value.
	/// </summary>
	float rankBarOriginalWidth;
	
	public RunbotShopItem referenceItem;

	void Awake ()
	{
		shopSections = new List<GameObject>{sectionEnergy, sectionDefense, sectionWeapons, sectionSystems};
		// Hides the template before it is cloned; clones copy its inactive state, which is why
		// InitializeUpgradesSection activates each one.
		referenceItem.gameObject.SetActive(false);
		
		// Only the defense, energy and systems sections get scroll lists here; the hacks tab shows
		// the weapons section, which this code does not fill.
		InitializeUpgradesSection(RunbotSaveGame.SHOP_CATEGORIES.DEFENSIVE, defenseScrollList);
		InitializeUpgradesSection(RunbotSaveGame.SHOP_CATEGORIES.ENERGY, energyScrollList);
		InitializeUpgradesSection(RunbotSaveGame.SHOP_CATEGORIES.SYSTEMS, systemsScrollList);

		rankBarOriginalWidth = this.rankBar.width;
		
		SetExperience();

		//muestro los primeros
		ConfigureShopView(sectionEnergy);
		HighLightTab(energyButton);
	}
	
	void OnEnable()
	{
		// Switches the back button manager to its upgrades state each time the screen is shown.
		BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.upgradesMainMenuState);
		
		if(Blackboard.Instance.premiumVersion)
		{
			this.buyMoreCoinsButton.gameObject.SetActive(false);
		}
		
		// OnDisable removes each handler with a new delegate for the same method, which C#
		// delegate equality matches, so toggling the screen never stacks duplicate handlers.
		backButton.onTouch += new SpriteBorderButton.TouchHandler(BackToMainMenu);
		playButton.onTouch += new SpriteBorderButton.TouchHandler(Play);
		energyButton.onTouch += new SpriteBorderButton.TouchHandler(ShopEnergy);
		defenseButton.onTouch += new SpriteBorderButton.TouchHandler(ShopDefense);
		hacksButton.onTouch += new SpriteBorderButton.TouchHandler(ShopHacks);
		systemButton.onTouch += new SpriteBorderButton.TouchHandler(ShopSystem);
		buyMoreCoinsButton.onTouch += new SpriteBorderButton.TouchHandler(BuyMoreCoins);
		//------------
		
		//suscribimos a la tienda
		if(BravoShop.Instance != null)
		{
			BravoShop.Instance.onPurchaseSuccesfull += PurchaseSuccesfull;			
		}
	}
	
	void BackToMainMenu (InputManager.TouchCollision _collisionInfo) 
	{
		BackToMain();
	}
	
	/// <summary>
	/// Deactivating the object runs OnDisable at once and detaches every handler, and only then is
	/// the main menu told that the screen closed without starting play. Play does the same with
	/// true but leaves the back button state unchanged.
	/// </summary>
	public void BackToMain()
	{
		BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.mainMenuState);
		
		this.gameObject.SetActive(false);
		mainMenuScript.BackFromUpgrades(false);
		
		RestoreTapColors();
		
		rechargeItemPopUp.Close(null);
	}
	
	void Play (InputManager.TouchCollision _collisionInfo) 
	{		
		this.gameObject.SetActive(false);
		
		RestoreTapColors();
		
		rechargeItemPopUp.Close(null);
		
		mainMenuScript.BackFromUpgrades(true);
	}
	
	//--- SHOP LAYOUT
	void ShopEnergy (InputManager.TouchCollision _collisionInfo) 
	{
		BravoAnalytics.Instance.LogGAEvent("Upgrades Tab:Energy");
		
		//Send the facebook analytics trace
		BravoAnalytics.Instance.LogEventWithParameters("Upgrades Tab Clicked", new Dictionary<string, string>(){ {"Tab", "Energy" } }, false);
		
		ConfigureShopView(sectionEnergy);
		RestoreTapColors();
		HighLightTab(energyButton);
	}
	
	void ShopDefense (InputManager.TouchCollision _collisionInfo) 
	{
		BravoAnalytics.Instance.LogGAEvent("Upgrades Tab:Defense");
		
		//Send the facebook analytics trace
		BravoAnalytics.Instance.LogEventWithParameters("Upgrades Tab Clicked", new Dictionary<string, string>(){ {"Tab", "Defense" } }, false);
		
		ConfigureShopView(sectionDefense);
		RestoreTapColors();
		HighLightTab(defenseButton);
	}
	
	void ShopHacks (InputManager.TouchCollision _collisionInfo) 
	{
		BravoAnalytics.Instance.LogGAEvent("Upgrades Tab:Hacks");
		
		//Send the facebook analytics trace
		BravoAnalytics.Instance.LogEventWithParameters("Upgrades Tab Clicked", new Dictionary<string, string>(){ {"Tab", "Hacks" } }, false);
		
		ConfigureShopView(sectionWeapons);
		RestoreTapColors();
		HighLightTab(hacksButton);
	}
	
	void ShopSystem (InputManager.TouchCollision _collisionInfo) 
	{
		BravoAnalytics.Instance.LogGAEvent("Upgrades Tab:Systems");
		
		//Send the facebook analytics trace
		BravoAnalytics.Instance.LogEventWithParameters("Upgrades Tab Clicked", new Dictionary<string, string>(){ {"Tab", "Systems" } }, false);
		
		ConfigureShopView(sectionSystems);
		RestoreTapColors();
		HighLightTab(systemButton);
	}
	
	public void BuyMoreCoins(InputManager.TouchCollision _collisionInfo) 
	{
		if(Blackboard.Instance.premiumVersion)
		{
			// Matches the button being hidden in premium builds, so this public method opens no
			// store there.
			return;	
		}
		BravoShop.Instance.Open("Upgrades menu");
	}
	
	void ConfigureShopView(GameObject _shopListToShow)
	{
		// Compares instance IDs so only the matching section is active and the other three are
		// off; a section that is not in shopSections leaves all four off.
		RestoreTapColors();
		
		foreach(GameObject go in shopSections)
		{
			if(go.GetInstanceID() == _shopListToShow.GetInstanceID())
				go.SetActive(true);
			else
				go.SetActive(false);
		}
	}
	//---
	
	void InitializeUpgradesSection(RunbotSaveGame.SHOP_CATEGORIES _category, ScrollList _scrollList)
	{
		// Each returned object is a new clone of referenceItem for one upgrade in the category, in
		// the order the save data lists them.
		List<GameObject> upgradesForCategory = UpgradesShopManager.Instance.GetUpgradesOfType(referenceItem, _category, "Upgrades Menu");
		
		for(int i = 0; i < upgradesForCategory.Count; i++)
		{
			GameObject go = upgradesForCategory[i];
			
			//cambiar fondos alternativos gris - blanco
			if(i%2 != 0)
			{
				// Odd rows hide this child, so rows 0, 2 and 4 keep it and the colours alternate.
				go.transform.FindChild("BaseColorVariation").gameObject.SetActive(false);
			}
			
			go.SetActive(true);
			// Rows stack downward 300 units apart from the template's position: row 0 stays in
			// place and row 3 sits 900 units below.
			go.transform.position += Vector3.down*i*300f;//espaciado vertical,
		}
		
		//inicializar scroller
		_scrollList.InitializeScrollList(upgradesForCategory);
	}
	
	void PurchaseSuccesfull(BravoShopItem _bravoShopItem)
	{
		SetExperience();
	}
	
	public void SetExperience()
	{
		//display the player rank
		float playerRank = (int)(Blackboard.Instance.experienceModule.GetRank(Blackboard.Instance.saveData.playerExperience));
		rankTextNumbers.SetText(playerRank);
		
		//update the bar for tihs level
		if(playerRank < Blackboard.Instance.experienceModule.topLevel)
		{
			float percentatge = Blackboard.Instance.experienceModule.GetLevelProgress(Blackboard.Instance.saveData.playerExperience);

			rankBar.width = rankBarOriginalWidth*percentatge;
		}
		else
		{
			rankBar.width = rankBarOriginalWidth;
		}
		
		Blackboard.Instance.saveData.NumberOfPurchasableItems();
		
		// UpdateBadge recounts from save data and ignores both arguments, so passing zeros is
		// enough to refresh each badge in the scene.
		Object[] upgradesAvailibleBadge = FindObjectsOfType(typeof(UpgradesAvailableBadge));
		foreach(Object badge in upgradesAvailibleBadge)
		{			
			(badge as UpgradesAvailableBadge).UpdateBadge(0,0);
		}
	}
		
	void HighLightTab(SpriteBorderButton _tab)
	{
		// Paints every active exSpriteBorder under the tab. RestoreTapColors resets all four tabs
		// first, so only the tab highlighted last stands out.
		foreach(exSpriteBorder sprite in _tab.GetComponentsInChildren<exSpriteBorder>())
		{
			sprite.color = this.tabHighlightColor;
		}
	}
	
	void RestoreTapColors()
	{
		foreach(exSpriteBorder sprite in this.energyButton.GetComponentsInChildren<exSpriteBorder>())
		{
			sprite.color = this.originalTabColor;
		}
		foreach(exSpriteBorder sprite in this.defenseButton.GetComponentsInChildren<exSpriteBorder>())
		{
			sprite.color = this.originalTabColor;
		}
		foreach(exSpriteBorder sprite in this.hacksButton.GetComponentsInChildren<exSpriteBorder>())
		{
			sprite.color = this.originalTabColor;
		}
		foreach(exSpriteBorder sprite in this.systemButton.GetComponentsInChildren<exSpriteBorder>())
		{
			sprite.color = this.originalTabColor;
		}
	}
	
	public void EnableRobotPart()
	{
		// Needs an object tagged Player that carries ConfigureRobotParts; one particle copy spawns
		// at each part UpdateParts returns, using the prefab's own rotation.
		ConfigureRobotParts configureRobotPartsScript = GameObject.FindGameObjectWithTag("Player").GetComponent<ConfigureRobotParts>();
		List<GameObject> newParts = configureRobotPartsScript.UpdateParts();
		
		foreach(GameObject part in newParts)
		{
			GameObject go = GameObject.Instantiate(particleOnPartMount,part.transform.position, particleOnPartMount.transform.rotation) as GameObject;
		}
	}
	
	//base on what has been bought, updates popup, gets into tutorial, etc.
	public void UpgradeMade(RunbotShopItem _item)
	{
		// The particle plays for every upgrade; only the five listed types also open the recharge
		// pop-up, initialized with that same type.
		particleOnUpgrade.particleSystem.Play();
		
		//revive
		if(_item.upgradeType == RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor)
		{
			rechargeItemPopUp.Initialize(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor);
		}
		//rocket recharge
		else if(_item.upgradeType == RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles)
		{
			rechargeItemPopUp.Initialize(RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles);
		}
		//botMate
		else if(_item.upgradeType == RunbotSaveGame.ROBOT_UPGRADES.SystemsJetpack)
		{
			rechargeItemPopUp.Initialize(RunbotSaveGame.ROBOT_UPGRADES.SystemsJetpack);
		}
		else if(_item.upgradeType == RunbotSaveGame.ROBOT_UPGRADES.SystemMagneticField)
		{
			rechargeItemPopUp.Initialize(RunbotSaveGame.ROBOT_UPGRADES.SystemMagneticField);
		}
		else if(_item.upgradeType == RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield)
		{
			rechargeItemPopUp.Initialize(RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield);
		}
	}
	
	void OnDisable()
	{
		backButton.onTouch -= new SpriteBorderButton.TouchHandler(BackToMainMenu);
		playButton.onTouch -= new SpriteBorderButton.TouchHandler(Play);
		energyButton.onTouch -= new SpriteBorderButton.TouchHandler(ShopEnergy);
		defenseButton.onTouch -= new SpriteBorderButton.TouchHandler(ShopDefense);
		hacksButton.onTouch -= new SpriteBorderButton.TouchHandler(ShopHacks);
		systemButton.onTouch -= new SpriteBorderButton.TouchHandler(ShopSystem);
		buyMoreCoinsButton.onTouch -= new SpriteBorderButton.TouchHandler(BuyMoreCoins);
		
		//desuscribimos a la tienda
		if(BravoShop.Instance != null)
		{
			BravoShop.Instance.onPurchaseSuccesfull -= PurchaseSuccesfull;
		}
	}
}
