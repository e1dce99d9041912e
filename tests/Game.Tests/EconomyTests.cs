// The economy: upgrades bought in the upgrades menu, the in-app shop on the billing stand-in, and
// the daily rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prime31;
using UnityEngine;
using static Screens;
using Xunit;

/// <summary>
/// Each test builds only the scene pieces it needs (the upgrades menu, the in-app shop or the daily
/// rewards) on a player past the tutorial.
/// </summary>
public class EconomyTests : GameTest
{
	#region Scene pieces
	/// <summary>The Blackboard of a player past the tutorial.</summary>
	internal static Blackboard Player()
	{
		Blackboard b = Blackboard.Instance;
		b.showTutorial = false;
		b.firstTime = false;
		return b;
	}

	/// <summary>The save of such a player, of that rank and with that money.</summary>
	internal static RunbotSaveGame Player(int _rank, int _batteries, int _coins = 0)
	{
		Blackboard b = Player();
		// Experience is set for rank + 0.5, halfway into the rank: rank 3 gets GetLevelExp(3.5),
		// which the upgrades menu shows as "3".
		b.saveData.playerExperience = b.experienceModule.GetLevelExp(_rank + 0.5f);
		// Soft is the battery balance and Hard is the coin balance, as batteryCells and bravoCoins
		// read back later.
		b.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, _batteries);
		b.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, _coins);
		return b.saveData;
	}

	/// <summary>A touch down and up on the control, as the InputManager hands them on to a control it can hit.</summary>
	internal static void Tap(UIControl _control)
	{
		// The touch is skipped if the object is inactive or its collider is off. Otherwise down
		// and up go straight to the control's handlers, with no touch data.
		if (!_control.gameObject.activeInHierarchy || !_control.collider.enabled) return;
		_control.OnTouchDown(null);
		_control.OnTouchUp(null);
	}

	#endregion

	#region Upgrades
	static RunbotSaveGame.ROBOT_UPGRADES[] Upgrades(params RunbotShopItem[] _rows)
	{
		// Upgrade types in row order, so that a list's rows can be compared in one assertion.
		return _rows.Select(r => r.upgradeType).ToArray();
	}

	static RunbotShopItem[] Rows(ScrollList _list)
	{
		// A row without a RunbotShopItem gives null here.
		return _list.scrollableElements.Select(e => e.GetComponent<RunbotShopItem>()).ToArray();
	}

	/// <summary>The upgrades menu as the main menu scene holds it, with the shop manager it asks.</summary>
	internal static UpgradesMenu Menu()
	{
		// Both managers are made before the menu.
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		Make("UpgradesShopManager", go => go.AddComponent<UpgradesShopManager>());
		// One camera shared by the three scroll lists below.
		Camera camera = new GameObject("HudCamera").AddComponent<Camera>();
		return Make("UpgradesParent", go => {
			UpgradesMenu m = go.AddComponent<UpgradesMenu>();
			Transform t = go.transform;
			m.backButton = Button("Back", t);
			m.playButton = Button("Play", t);
			m.energyButton = Button("Energy", t);
			m.defenseButton = Button("Defense", t);
			m.hacksButton = Button("Hacks", t);
			m.systemButton = Button("Systems", t);
			m.buyMoreCoinsButton = Button("BuyMoreCoins", t);
			m.sectionEnergy = Child("EnergySection", t);
			m.sectionDefense = Child("DefenseSection", t);
			m.sectionWeapons = Child("WeaponsSection", t);
			m.sectionSystems = Child("SystemsSection", t);
			m.energyScrollList = List(m.sectionEnergy.transform, camera);
			m.defenseScrollList = List(m.sectionDefense.transform, camera);
			m.systemsScrollList = List(m.sectionSystems.transform, camera);
			GameObject recharge = Child("RechargePopUp", t);
			// The recharge pop-up starts hidden; buying a rechargeable upgrade shows it with the
			// matching kit.
			recharge.SetActive(false);
			RechargeItemPopUp popUp = m.rechargeItemPopUp = recharge.AddComponent<RechargeItemPopUp>();
			popUp.itemDescription = Text("Description", recharge.transform);
			popUp.reactiveArmor = Child("ReactiveArmor", recharge.transform);
			popUp.autoShoot = Child("AutoShoot", recharge.transform);
			popUp.jetpack = Child("Jetpack", recharge.transform);
			popUp.magneticField = Child("MagneticField", recharge.transform);
			popUp.autoShield = Child("AutoShield", recharge.transform);
			popUp.closeButton = Button("Close", recharge.transform);
			m.rankBar = Child("RankBar", t).AddComponent<exSpriteBorder>();
			m.rankBar.width = 100;
			m.rankTextNumbers = Text("Rank", t);
			m.particleOnPartMount = Child("MountParticles", t);
			m.particleOnUpgrade = Child("UpgradeParticles", t);
			m.particleOnUpgrade.AddComponent<ParticleSystem>();
			// The template row that is later handed to GetAllAvailibleUpgrades.
			m.referenceItem = UpgradeRow(t);
		}).GetComponent<UpgradesMenu>();
	}

	/// <summary>
	/// A category badge with a Number child whose TextMesh holds the count it shows, wrapped in a
	/// black colour tag.
	/// </summary>
	static UpgradesAvailableBadge Badge(RunbotSaveGame.SHOP_CATEGORIES _category)
	{
		return Make(_category + "Badge", go => {
			go.AddComponent<MeshRenderer>();
			GameObject number = Child("Number", go.transform);
			number.AddComponent<TextMesh>();
			number.AddComponent<MeshRenderer>();
			go.AddComponent<UpgradesAvailableBadge>().category = _category;
		}).GetComponent<UpgradesAvailableBadge>();
	}

	[Fact]
	public void AnUpgradeBoughtInItsTabRaisesItsLevelTakesTheMoneyAndIsSaved()
	{
		// Rank 3 with 1000 batteries; at this rank the energy badge counts 2.
		RunbotSaveGame save = Player(3, 1000);
		BravoMission spent = BravoMissionManager.Instance.Get("SPEND_BATTERIES_ON_UPGRADES");
		spent.enabled = true;
		UpgradesAvailableBadge badge = Badge(RunbotSaveGame.SHOP_CATEGORIES.ENERGY);
		Assert.Equal("<color=#000000FF>2</color>", badge.GetComponentInChildren<TextMesh>().text);

		UpgradesMenu menu = Menu();
		RunbotShopItem[] energy = Rows(menu.energyScrollList);
		Assert.Equal(new[] { RunbotSaveGame.ROBOT_UPGRADES.EnergyPowerCore, RunbotSaveGame.ROBOT_UPGRADES.EnergyBateryCells, RunbotSaveGame.ROBOT_UPGRADES.EnergyConversor,
			RunbotSaveGame.ROBOT_UPGRADES.EnergyCineticGenerator, RunbotSaveGame.ROBOT_UPGRADES.EnergyOverdrive }, Upgrades(energy));
		// Energy, defense and systems list 5, 3 and 5 upgrades.
		Assert.Equal(3, Rows(menu.defenseScrollList).Length);
		Assert.Equal(5, Rows(menu.systemsScrollList).Length);
		// The first power core level costs 300. The third row, the conversor, is still locked at
		// rank 3.
		Assert.Equal("300", energy[0].itemPrice.GetText());
		Assert.True(energy[2].lockPad.activeSelf);
		Assert.Equal("3", menu.rankTextNumbers.GetText());

		// 1000 - 300 leaves 700; the first level light comes on and the mission counts 300.
		Tap(energy[0].buyButton);
		Assert.Equal(1, save.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.EnergyPowerCore));
		Assert.Equal(700, save.batteryCells);
		Assert.Equal(300, spent.GetAccumulatedQuantity());
		Assert.True(energy[0].upgradeLevels[0].activeSelf);
		// With level 1 owned, the row locks again and its price hides until rank 6, the number it
		// shows.
		Assert.True(energy[0].lockPad.activeSelf && !energy[0].itemPrice.gameObject.activeSelf);
		Assert.Equal("6", energy[0].rankNumber.GetText());
		// With one fewer upgrade to buy, the badge drops to 1.
		Assert.Equal("<color=#000000FF>1</color>", badge.GetComponentInChildren<TextMesh>().text);

		// After Loop.Quit, the values read are those the quit kept: level 1 and 700 batteries.
		Loop.Quit();
		Assert.Equal(1, Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.EnergyPowerCore));
		Assert.Equal(700, Blackboard.Instance.saveData.batteryCells);
	}

	[Fact]
	public void SalesRanksMoneyRechargesAndPartsFollowTheUpgradeRules()
	{
		// Rank 6, 750 batteries and 10 coins, with the battery cells upgrade at half price.
		RunbotSaveGame save = Player(6, 750, 10);
		save.onSalePrices["EnergyBateryCells"] = 0.5f;
		BravoMission spent = BravoMissionManager.Instance.Get("SPEND_BATTERIES_ON_UPGRADES");
		spent.enabled = true;
		// An empty shop, present for the moment at the end when money runs short.
		Shop(new InAppRunbotShopItem[0]);
		ConfigureRobotParts robot = Make("Robot", go => {
			go.tag = "Player";
			ConfigureRobotParts parts = go.AddComponent<ConfigureRobotParts>();
			// Every public field of ConfigureRobotParts gets a child named after it, among them
			// upgradeHead, which buying the head part switches on.
			foreach (FieldInfo part in typeof(ConfigureRobotParts).GetFields()) part.SetValue(parts, Child(part.Name, go.transform));
		}).GetComponent<ConfigureRobotParts>();
		UpgradesMenu menu = Menu();
		Loop.Step(Frame);
		RunbotShopItem[] energy = Rows(menu.energyScrollList);

		// On sale: shown and charged at the sale price. The mission counts what was paid, not the next level's 1000.
		Assert.Equal("150", energy[1].itemPrice.GetText());
		Tap(energy[1].buyButton);
		// 750 - 150 leaves 600; the power core then takes 300, leaving 300, and its next level
		// costs 1000.
		Assert.Equal(600, save.batteryCells);
		Tap(energy[0].buyButton);
		Assert.Equal(300, save.batteryCells);
		Assert.Equal("1000", energy[0].itemPrice.GetText());
		Assert.Equal(150 + 300, spent.GetAccumulatedQuantity());

		// Above the player's rank: refused.
		Tap(energy[4].buyButton);
		// Overdrive, the fifth energy row, is above rank 6, so its level and the batteries stay
		// unchanged.
		Assert.Equal(0, save.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.EnergyOverdrive));
		Assert.Equal(300, save.batteryCells);

		// A rechargeable upgrade is charged for its level and its recharge kit shown; a part goes on the robot.
		List<GameObject> available = UpgradesShopManager.Instance.GetAllAvailibleUpgrades(menu.referenceItem, "Available Upgrades");
		// The returned rows are switched on by hand, because Tap skips inactive objects.
		available.ForEach(row => row.SetActive(true));
		// Rows are named after their upgrade, so they are picked by name.
		Tap(available.Find(row => row.name == "DefenseAutoShield").GetComponent<RunbotShopItem>().buyButton);
		// One charge is bought, and the recharge pop-up shows the auto shield kit.
		Assert.Equal(1, save.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield));
		Assert.True(menu.rechargeItemPopUp.gameObject.activeSelf && menu.rechargeItemPopUp.autoShield.activeSelf);
		Assert.False(robot.upgradeHead.activeSelf);
		Tap(available.Find(row => row.name == "VisualHead").GetComponent<RunbotShopItem>().buyButton);
		Assert.True(robot.upgradeHead.activeSelf);
		// The auto shield and the head part together took all 10 coins.
		Assert.Equal(0, save.bravoCoins);

		// Not enough money: the shop opens.
		Assert.Null(BackButtonManager.Instance.getShopMenu());
		// The conversor costs more than the 300 batteries left, so nothing is bought and the shop
		// menu now exists.
		Tap(energy[2].buyButton);
		Assert.Equal(0, save.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.EnergyConversor));
		Assert.NotNull(BackButtonManager.Instance.getShopMenu());
	}
	#endregion

	#region In-app shop
	static InAppRunbotShopItem Item(string _name, string _sku, bool _consumable, int _quantity = 0, RunbotSaveGame.COIN_TYPES _coins = RunbotSaveGame.COIN_TYPES.Soft)
	{
		// The SKU is what store answers are matched against, the adjust id "adjust-<sku>" is what
		// the tracker records, and quantity of the coin type is what a purchase grants.
		InAppRunbotShopItem item = new GameObject(_name).AddComponent<InAppRunbotShopItem>();
		item.inGameItemName = _name;
		item.premiumAndroidProductId = _sku;
		item.androidAdjustId = "adjust-" + _sku;
		item.consumable = _consumable;
		item.quantity = _quantity;
		item.coinType = _coins;
		return item;
	}

	/// <summary>The shop as the scene holds it: the items, camera and pop-ups it copies, the pop-up listing item buttons.</summary>
	static RunbotShop Shop(InAppRunbotShopItem[] _items, params InAppRunbotShopItem[] _listed)
	{
		GameObject camera = new GameObject("ShopCamera");
		camera.AddComponent<Camera>();
		GameObject message = Make("Message", go => go.AddComponent<BravoShopMessagePopUp>().messageText = Text("Text", go.transform));
		message.SetActive(true);
		GameObject popUp = new GameObject("ShopPopUp");
		// The shop pop-up starts hidden; each listed item gets a button child inside it.
		popUp.SetActive(false);
		popUp.AddComponent<BravoShopPopUp>().closeButton = Button("Close", popUp.transform);
		foreach (InAppRunbotShopItem item in _listed) ItemButton<BravoShopItemButton>(item, popUp.transform);
		RunbotShop shop = Make("Shop", go => {
			RunbotShop s = go.AddComponent<RunbotShop>();
			// The shop holds its own copy of the array, so later changes to the caller's array do
			// not reach it.
			s.shopItems = (BravoShopItem[])_items.Clone();
			s.bravoShopCamera = camera.camera;
			s.messagesPopUp = message.GetComponent<BravoShopMessagePopUp>();
			s.bravoShopPopUp = popUp.GetComponent<BravoShopPopUp>();
			s.contactingStoreMessageKey = "CONTACTING";
			s.processinPurchaseMessageKey = "PROCESSING";
			s.thanksYouMessageKey = "THANKS";
			s.errorMessageKey = "ERROR";
			s.restorePurchasesMessageKey = "RESTORING";
		}).GetComponent<RunbotShop>();
		// What the shop copied stays as the scene's templates, out of sight.
		foreach (InAppRunbotShopItem item in _items) item.gameObject.SetActive(false);
		message.SetActive(false);
		// One frame lets the new objects run their Start before the shop is used.
		Loop.Step(Frame);
		return shop;
	}

	static T ItemButton<T>(InAppRunbotShopItem _item, Transform _parent) where T : BravoShopItemButton
	{
		// A child "<item>Button" pointing at the item, with a buy button and a price text under
		// it.
		T b = Child(_item.name + "Button", _parent).AddComponent<T>();
		b.shopitemTarget = _item;
		b.buyButton = Button("Buy", b.transform);
		b.priceText = Text("Price", b.transform);
		return b;
	}

	/// <summary>
	/// A paying store, played by the test alone: it raises the billing plug-in's answers that the
	/// stand-in, which always answers unpaid, never gives.
	/// </summary>
	static void StoreAnswers(string _event, params object[] _args)
	{
		// The private static event field of GoogleIABManager named _event holds its handlers; when
		// none is subscribed, nothing is raised.
		Delegate handlers = (Delegate)typeof(GoogleIABManager).GetField(_event, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// DynamicInvoke needs _args to match the event's parameters in number and type.
		if (handlers != null) handlers.DynamicInvoke(_args);
	}

	static GooglePurchase Paid(string _sku)
	{
		// A receipt in the Purchased state for that SKU.
		return new GooglePurchase { productId = _sku, packageName = "game", purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
	}

	static GoogleSkuInfo Priced(string _sku, string _price)
	{
		GoogleSkuInfo sku = new GoogleSkuInfo();
		// GoogleSkuInfo's fields are private, so each is set by reflection: the title is the SKU,
		// the description is empty and the currency is EUR.
		foreach (var field in new[] { ("productId", _sku), ("title", _sku), ("description", ""), ("price", _price), ("priceCurrencyCode", "EUR") })
			typeof(GoogleSkuInfo).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sku, field.Item2);
		return sku;
	}

	[Fact]
	public void TheShopListsItsItemsAndAnUnpaidPurchaseGrantsNothing()
	{
		Loop.RegisterScene("MainMenu", () => { });
		Application.LoadLevel("MainMenu");
		Blackboard blackboard = Player();
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		InAppRunbotShopItem coins = Item("Coins", "coins", true, 1000);
		// Coins is both a shop item and an item listed in the pop-up.
		RunbotShop shop = Shop(new[] { coins }, coins);
		bool closed = false;
		shop.OnShopCloseEvent += () => closed = true;

		shop.Open("Test");
		BravoShopPopUp popUp = BackButtonManager.Instance.getShopMenu();
		BravoShopItemButton listed = popUp.GetComponentInChildren<BravoShopItemButton>();
		Assert.True(listed.buyButton.Enable);
		// No inventory was queried, so the listed price is empty.
		Assert.Equal("", listed.priceText.GetText());

		int batteries = blackboard.saveData.batteryCells;
		// The purchase comes back unpaid: the ERROR message shows, nothing is granted or counted,
		// and the button stays usable.
		Tap(listed.buyButton);
		BravoShopMessagePopUp message = UnityEngine.Object.FindObjectOfType<BravoShopMessagePopUp>();
		Assert.Equal("ERROR", message.messageText.GetKey());
		Assert.Equal(batteries, blackboard.saveData.batteryCells);
		Assert.Equal(0, blackboard.saveData.numberOfPurchases);
		Assert.True(listed.buyButton.Enable);
		// Just over a second later, the message has closed itself.
		Loop.Run(1.1f, Frame);
		Assert.False(message.gameObject.activeSelf);

		// Restore answers with its message only.
		Make("Restore", go => go.AddComponent<BravoShopRestoreButton>().restoreButton = Button("Button", go.transform)).SetActive(true);
		Tap(UnityEngine.Object.FindObjectOfType<BravoShopRestoreButton>().restoreButton);
		Assert.Equal("RESTORING", message.messageText.GetKey());
		Assert.True(message.gameObject.activeSelf);

		// Escape closes the pop-up, raises OnShopCloseEvent and returns to the main menu state.
		Key(KeyCode.Escape);
		Assert.False(popUp.gameObject.activeSelf);
		Assert.True(closed);
		Assert.Same(BackButtonManager.Instance.mainMenuState, BackButtonManager.Instance.Fsm.GetCurrentState());
	}

	[Fact]
	public void APaidPurchaseGrantsWhatItSellsAndIsRemembered()
	{
		Blackboard blackboard = Player();
		RunbotSaveGame save = blackboard.saveData;
		InAppRunbotShopItem coinDoubler = Item("CoinDoubler", "coin_doubler", false);
		InAppRunbotShopItem xpDoubler = Item("XpDoubler", "xp_doubler", false);
		InAppRunbotShopItem[] items = { coinDoubler, xpDoubler, Item("RemoveAds", "remove_ads", false, 50, RunbotSaveGame.COIN_TYPES.Hard),
			Item("Coins", "coins", true, 1000), Item("XpBoost", "xp_boost", true) };
		RunbotShop shop = Shop(items);
		List<GoogleSkuInfo> listing = new List<GoogleSkuInfo>();
		foreach (InAppRunbotShopItem item in items) listing.Add(Priced(item.premiumAndroidProductId, "1.99"));
		// The inventory answer: nothing owned yet, and every item priced 1.99.
		StoreAnswers("queryInventorySucceededEvent", new List<GooglePurchase>(), listing);

		GameObject window = new GameObject("HacksWindow");
		window.SetActive(false);
		PurchaseHackWindow hackWindow = window.AddComponent<PurchaseHackWindow>();
		hackWindow.closeButton = Button("Close", window.transform);
		hackWindow.coinsMultiplier = ItemButton<BravoShopItemButton>(coinDoubler, window.transform);
		hackWindow.coinsMultiplier.disabledIfBuyed = true;
		hackWindow.xpMultiplier = ItemButton<BravoShopItemButton>(xpDoubler, window.transform);
		// Both buttons start hidden; the hacks window shows the ones for the in-apps it is given.
		hackWindow.coinsMultiplier.gameObject.SetActive(false);
		hackWindow.xpMultiplier.gameObject.SetActive(false);
		// A factory, so that a new hacks button can be made after the restart to see how it
		// starts.
		Func<BuyHacksButton> hacksButton = () => Make("Hacks", go => {
			BuyHacksButton b = go.AddComponent<BuyHacksButton>();
			b.shopitemTarget = coinDoubler;
			b.buyButton = Button("Buy", go.transform);
			b.purchaseHacksWindow = hackWindow;
			b.inApps = new List<InAppRunbotShopItem> { coinDoubler };
		}).GetComponent<BuyHacksButton>();
		Tap(hacksButton().buyButton);
		Assert.True(window.activeSelf);
		Assert.True(hackWindow.coinsMultiplier.gameObject.activeSelf && hackWindow.coinsMultiplier.buyButton.Enable);
		Assert.Equal("1.99", hackWindow.coinsMultiplier.priceText.GetText());
		// Only the coin doubler is in the button's inApps, so the XP doubler stays hidden.
		Assert.False(hackWindow.xpMultiplier.gameObject.activeSelf);

		int coinsBefore = save.bravoCoins, batteriesBefore = save.batteryCells;
		// Cleared so that the token list checked below holds only this test's purchases.
		com.adjust.sdk.Adjust.trackedEventTokens.Clear();
		StoreAnswers("purchaseSucceededEvent", Paid("coin_doubler"));
		Assert.True(save.doubleCoinsPurchased);
		// The coin doubler's purchase closes the hacks window.
		Assert.False(window.activeSelf);
		Assert.False(blackboard.adsEnabled);
		StoreAnswers("purchaseSucceededEvent", Paid("remove_ads"));
		// Remove ads grants 50 of the Hard coin type.
		Assert.Equal(coinsBefore + 50, save.bravoCoins);
		// A consumable is granted once the store has consumed it.
		StoreAnswers("purchaseSucceededEvent", Paid("coins"));
		Assert.Equal(batteriesBefore, save.batteryCells);
		StoreAnswers("consumePurchaseSucceededEvent", Paid("coins"));
		// The 1000 batteries are granted on the consume answer.
		Assert.Equal(batteriesBefore + 1000, save.batteryCells);
		StoreAnswers("purchaseSucceededEvent", Paid("xp_boost"));
		StoreAnswers("consumePurchaseSucceededEvent", Paid("xp_boost"));
		// The XP boost fills experience to the maximum.
		Assert.Equal(blackboard.experienceModule.maxExperienceToMaxLevel, save.playerExperience);
		// Four purchases, each tracked with its adjust token in purchase order.
		Assert.Equal(4, save.numberOfPurchases);
		Assert.Equal(new[] { "adjust-coin_doubler", "adjust-remove_ads", "adjust-coins", "adjust-xp_boost" }, com.adjust.sdk.Adjust.trackedEventTokens);

		// The store tells of the owned item again after a restart: nothing more is granted.
		Loop.Quit();
		blackboard = Player();
		Assert.Equal(coinsBefore + 50, blackboard.saveData.bravoCoins);
		Assert.True(blackboard.saveData.doubleCoinsPurchased);
		// The shop is built again for the new session; a repeated remove_ads answer leaves the
		// coins as they were.
		shop = Shop(new[] { Item("RemoveAds", "remove_ads", false, 50, RunbotSaveGame.COIN_TYPES.Hard), coinDoubler = Item("CoinDoubler", "coin_doubler", false) });
		StoreAnswers("purchaseSucceededEvent", Paid("remove_ads"));
		Assert.Equal(coinsBefore + 50, blackboard.saveData.bravoCoins);
		// The coin doubler counts as purchased from the save alone, and a new hacks button for it
		// hides itself.
		Assert.True(shop.SearchItem("coin_doubler", BravoShopItem.ShopItemStore.GOOGLE).IsPurchased());
		Assert.False(hacksButton().gameObject.activeSelf);
	}
	#endregion

	#region Daily rewards
	/// <summary>The main menu's daily rewards: the pop-up with a slot a day and its buttons, the bar of today's score.</summary>
	internal static RunbotDailyRewards DailyRewards()
	{
		return Make("DailyReward", go => {
			RunbotDailyRewards d = go.AddComponent<RunbotDailyRewards>();
			GameObject popUp = d.dailyRewardPopUp = Child("PopUp", go.transform);
			d.backButton = Button("Back", popUp.transform);
			d.collectCurrentRewardButton = Button("Collect", popUp.transform);
			d.collectParticles = Child("Particles", popUp.transform).AddComponent<ParticleSystem>();
			d.weeklyRewardCounterText = Child("Week", popUp.transform).AddComponent<TextMesh>();
			d.fillBar = Child("WeekBar", popUp.transform).AddComponent<exSpriteBorder>();
			d.fillBar.width = 60;
			d.dailyRewardBarContainer = Child("TodayBar", go.transform);
			d.currentDayRewardBar = Child("Bar", d.dailyRewardBarContainer.transform).AddComponent<exSpriteBorder>();
			d.currentDayText = Text("Score", d.dailyRewardBarContainer.transform);
			d.dailyRewardContainerMoveHelper = d.dailyRewardBarContainer;
			GameObject info = Child("Info", d.dailyRewardBarContainer.transform);
			info.AddComponent<exSprite>();
			info.AddComponent<MeshRenderer>();
			d.dailyRewardBarInfoButton = info.AddComponent<SpriteButton>();
			d.rewardMuliplierWhenMaxScore = 3;
			d.scoreForMaxRewardMultipier = 5000;
			// Every day pays 100 batteries, and every week pays 200.
			d.dailyRewardsDefinition = Enumerable.Range(0, 7).Select(i => new RunbotDailyRewards.Reward { batteries = 100 }).ToArray();
			d.weeklyRewards = Enumerable.Range(0, 7).Select(i => new RunbotDailyRewards.WeeklyReward { batteries = 200 }).ToArray();
			// Seven slots, Day1 to Day7, numbered 1 to 7; the slot for day n is found at index n -
			// 1.
			d.dailyRewards = Enumerable.Range(1, 7).Select(day => {
				GameObject slot = Child("Day" + day, popUp.transform);
				DailyReward r = slot.AddComponent<DailyReward>();
				r.day = day;
				foreach (string part in new[] { "collectItem", "iconBattery", "iconBravoCoins", "cross", "tick", "interrogation", "particleEffectOnCollect" })
					typeof(DailyReward).GetField(part).SetValue(r, Child(part, slot.transform));
				r.quantity = Text("Quantity", slot.transform);
				r.quantityPowerCores = Text("PowerCores", slot.transform);
				r.lastDayRunScore = Text("LastDay", slot.transform);
				r.runBar = Child("RunBar", slot.transform).AddComponent<exSpriteBorder>();
				r.dayRewardLine = slot.AddComponent<LineRenderer>();
				r.collectButton = Child("Collect", slot.transform).AddComponent<MeshButton>();
				return r;
			}).ToArray();
		}).GetComponent<RunbotDailyRewards>();
	}

	[Fact]
	public void TodaysRewardIsPaidOnceFromTheDayAndTheScoreRecorded()
	{
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		Blackboard blackboard = Player();
		// A run ends on the day after the session began: its score is recorded for the day it ends.
		int today = DateTime.UtcNow.DayOfYear;
		// Yesterday's day number is set as the last played day.
		blackboard.saveData.lastYearDayNumber = today - 1;
		blackboard.SaveDailyRewardData(2500);
		// Saving the run's score moves the last day to today.
		Assert.Equal(today, blackboard.saveData.lastYearDayNumber);
		// The next day the reward counts that score as yesterday's.
		blackboard.saveData.lastYearDayNumber = today - 1;
		blackboard.SaveGame();

		// In the next session the save is read back, and yesterday's score is 2500.
		Loop.Quit();
		RunbotSaveGame save = Player().saveData;
		Assert.Equal(2500, save.lastDayTotalScore);
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		RunbotDailyRewards rewards = DailyRewards();
		Loop.Step(Frame);
		// currentDay, from 1 to 7, picks the slot to collect.
		int day = rewards.currentDay;
		DailyReward slot = rewards.dailyRewards[day - 1];
		Assert.True(slot.collectItem.activeSelf);
		// With a reward to collect, the back button manager sits in the daily reward state.
		Assert.Same(BackButtonManager.Instance.dailyRewardMainMenuState, BackButtonManager.Instance.Fsm.GetCurrentState());

		// 100 batteries doubled by half the score for the most (200 for the week on Sunday).
		Tap(rewards.collectCurrentRewardButton);
		Assert.Equal(200, save.batteryCells);
		// The collect date is kept in PlayerPrefs under a key for each day, as the string of
		// DateTime.Today.
		Assert.Equal(DateTime.Today.ToString(), PlayerPrefs.GetString("DailyRewardDateTime" + day));
		Assert.False(slot.collectItem.activeSelf);
		// On day 7 the slot shows no tick, and the week counter reads 0/6 instead of 1/6.
		Assert.Equal(day != 7, slot.tick.activeSelf);
		Assert.Equal(day != 7 ? "1/6" : "0/6", rewards.weeklyRewardCounterText.text);
		Assert.True(rewards.backButton.gameObject.activeSelf && !rewards.collectCurrentRewardButton.gameObject.activeSelf);

		// Later the same day the pop-up stays shut and the back key pays nothing.
		Loop.Quit();
		Player();
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		rewards = DailyRewards();
		Loop.Step(Frame);
		// The batteries are read back from the new session's save.
		Assert.False(rewards.dailyRewardPopUp.activeSelf);
		Key(KeyCode.Escape);
		Assert.Equal(200, Blackboard.Instance.saveData.batteryCells);
	}
	#endregion
}
