// The customization menu of the MainMenu scene: the skins bundle from the streaming assets, the
// preview on the menu robot, buying, unlocking and equipping, and the game's robot wearing it; the
// bundle tester's buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so the constructor builds a fresh HUD camera,
/// managers, robot and main menu before every test.
/// </summary>
public class CustomizationTests : GameTest
{
	/// <summary>
	/// Every message Unity logs while the test runs, gathered by the callback the constructor
	/// registers first. Tests search it for download, error and analytics lines.
	/// </summary>
	readonly List<string> log = new List<string>();
	/// <summary>
	/// Orthographic camera holding the InputManager; Tap moves it in front of a control so the
	/// screen centre lands on that control.
	/// </summary>
	readonly Camera hud;
	readonly MainMenu mainMenu;
	readonly CustomizationMenu menu;
	/// <summary>
	/// The robot's skinned body; the name of its shared material tells which skin it wears.
	/// </summary>
	readonly Renderer body;
	/// <summary>
	/// Static, so it keeps counting across every Fill call. Each new object sits 3 units further
	/// along x than the one before (3, 6, 9...), so no two objects share a spot and a tap centred
	/// on one does not land on another.
	/// </summary>
	static int placed;

	public CustomizationTests()
	{
		Application.RegisterLogCallback((_m, _s, _t) => log.Add(_m));
		Blackboard.Instance.showTutorial = false;
		hud = Make("HudCamera", go => { go.AddComponent<Camera>().orthographic = true; go.AddComponent<InputManager>(); }).camera;
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		Make("FacebookManager", go => go.AddComponent<BravoFacebookManager>());
		body = MakeRobot();
		mainMenu = Make("MainMenu", go => {
			MainMenu m = go.AddComponent<MainMenu>();
			// Depth 3 fills MainMenu's fields, then their fields, and so on, four levels down.
			// Objects made on the fourth level get none of their own fields filled.
			Fill(m, 3);
			// An empty clip under that name, so the camera has a clip to play when the menu turns
			// it.
			m.camera3D.AddComponent<Animation>().AddClip(new AnimationClip(), "ToCustomizationCamera");
			CustomizationMenu c = m.customizationMenu;
			c.name = "CustomizeParent";
			c.gameObject.SetActive(false);
			c.itemsSeparation = 2;
			c.scrollList.scrollListLayer = "ScrollList";
			c.referenceElement.gameObject.AddComponent<MeshButton>();
			CustomizerChangerEffects changer = c.customizationChanger;
			// The changer's in and out clips are empty and carry no events, so Preview sends the
			// floor hit by hand.
			changer.gameObject.AddComponent<Animation>().clips = new[] { new AnimationClip { name = "CustomizerChangerIn" }, new AnimationClip { name = "CustomizerChangerOut" } };
			foreach (GameObject p in new[] { changer.hitFloor, changer.enableCustomizer, changer.upParticles }) p.AddComponent<ParticleSystem>();
			changer.sparksSpawnPoints = new[] { changer.transform };
		}).GetComponent<MainMenu>();
		menu = mainMenu.customizationMenu;
	}

	/// <summary>Gives each unset object field of _c an object of its own, as the scene does: a child named after the field, in a box of its own, apart from the others. A field of an owner's type gets that owner.</summary>
	internal static void Fill(Component _c, int _depth, params Component[] _owners)
	{
		// Each level appends its component. A field deeper down whose type matches an ancestor is
		// then pointed back at that ancestor instead of getting a new object, which keeps
		// back-references from recursing without end.
		_owners = _owners.Append(_c).ToArray();
		foreach (FieldInfo f in _c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type t = f.FieldType;
			object v = f.GetValue(_c);
			// Unity's overloaded equality makes a missing or destroyed object equal null, so Unity
			// objects are checked through that cast. Fields that are already set are left as they
			// are.
			if (v is UnityEngine.Object ? (UnityEngine.Object)v != null : v != null) continue;
			// Arrays become empty arrays and strings become empty strings. Neither is a GameObject
			// or a Component, so the check below skips both.
			if (t.IsArray) f.SetValue(_c, Array.CreateInstance(t.GetElementType(), 0));
			if (t == typeof(string)) f.SetValue(_c, "");
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
			// Owners are listed from the outermost down, so when several match, the outermost
			// wins. A field typed Component, for example, gets the root.
			Component owner = _owners.FirstOrDefault(t.IsInstanceOfType);
			if (owner != null) { f.SetValue(_c, owner); continue; }
			// Each field gets two objects: a box named "<field>Box" under the component, and
			// inside it the object named after the field, which receives the component.
			GameObject go = Screens.Child(f.Name, Screens.Child(f.Name + "Box", _c.transform).transform);
			go.transform.position = new Vector3(++placed * 3, 0, 0);
			if (t == typeof(GameObject)) { f.SetValue(_c, go); continue; }
			// A BravoText field receives a BravoTextMesh, with a TextMesh beside it on the same
			// object.
			if (t == typeof(BravoText)) { go.AddComponent<TextMesh>(); t = typeof(BravoTextMesh); }
			// A GameObject can hold only one renderer, so the textured MeshRenderer is added only
			// where the field is not itself a renderer. Transform fields get one too.
			if (!typeof(Renderer).IsAssignableFrom(t)) go.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(2, 2);
			// A Transform cannot be added with AddComponent, so the object's own transform is used
			// instead.
			Component added = t == typeof(Transform) ? go.transform : go.AddComponent(t);
			f.SetValue(_c, added);
			// Transforms are not descended into. Each recursion takes one from the depth, and at
			// zero the new component's fields stay unfilled.
			if (_depth > 0 && !(added is Transform)) Fill(added, _depth - 1, _owners);
		}
	}

	/// <summary>The robot tagged Player: its upgrade parts, its skinned body and the bones its armor parts go on.</summary>
	internal static Renderer MakeRobot()
	{
		// Tagged Player so that FindWithTag finds it after a scene load.
		return Make("Robot", go => {
			go.tag = "Player";
			// At depth 0 the parts get objects of their own, but the parts' own fields are not
			// filled.
			Fill(go.AddComponent<ConfigureRobotParts>(), 0);
			// The body starts with the default material, which is the one a reset brings back.
			Screens.Child("Body", go.transform).AddComponent<SkinnedMeshRenderer>().sharedMaterial = (Material)Resources.Load(SkinsManager.DEFAULT_MATERIAL, typeof(Material));
			// Armour parts go under these bones and are found at "Spine/<armor>Spine" from the
			// robot root, which is the body's parent.
			Screens.Child("Head", Screens.Child("Spine", go.transform).transform);
		}).GetComponentInChildren<SkinnedMeshRenderer>();
	}

	/// <summary>A finger down and up on the control, through the HUD camera's InputManager.</summary>
	void Tap(Component _c)
	{
		// The control needs a collider to be hit at the screen centre.
		if (_c.GetComponent<Collider>() == null) _c.gameObject.AddComponent<BoxCollider>();
		// The camera moves ten units back along z, centred on the control, so the ray from the
		// screen centre of the orthographic camera meets it.
		hud.transform.position = _c.transform.position + Vector3.back * 10;
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		// The button is down for one frame and up for the next, because each state needs its own
		// step to be seen.
		Input.SetMouseButton(0, true);
		Loop.Step(Frame);
		Input.SetMouseButton(0, false);
		Loop.Step(Frame);
	}

	/// <summary>The main menu's customize button: the menu opens once the camera has turned to it.</summary>
	void OpenMenu()
	{
		Loop.Step(Frame);
		Tap(mainMenu.customizeButton);
		// RunUntil reports whether the condition held within 2 seconds of frame steps.
		Assert.True(Loop.RunUntil(() => menu.gameObject.activeSelf, 2f, Frame));
	}

	/// <summary>The items of the solid colour skins, listed through the skins button and their category.</summary>
	void ShowSkins()
	{
		OpenMenu();
		// customizationMenu is the list inside the menu, which is shown once the bundle is loaded.
		Assert.True(Loop.RunUntil(() => menu.customizationMenu.activeSelf, 1f, Frame));
		Tap(menu.skinsCategoryButton);
		Tap(Item("SubstanceSolidColor"));
	}

	/// <summary>Touches an item: the robot drops into the changer, whose animation hits the floor (its event), and comes back out wearing the item.</summary>
	void Preview(string _item)
	{
		Tap(Item(_item));
		// Sent by hand in place of the animation event; the swap to the touched item begins here.
		menu.customizationChanger.gameObject.SendMessage("HitFloor");
		// 1.2 seconds lets the changer bring the robot back up.
		Loop.Run(1.2f, Frame);
	}

	/// <summary>
	/// Finds the item by object name; a name that is not found makes GetComponent throw
	/// NullReferenceException.
	/// </summary>
	static CustomizationItem Item(string _name) { return GameObject.Find(_name).GetComponent<CustomizationItem>(); }

	/// <summary>
	/// FindObjectsOfType returns active objects only, so this lists the items currently shown.
	/// </summary>
	static string[] Items() { return UnityEngine.Object.FindObjectsOfType<CustomizationItem>().Select(i => i.name).ToArray(); }

	static RunbotSaveGame Save { get { return Blackboard.Instance.saveData; } }

	[Fact]
	public void OpeningTheMenuGetsTheBundleOnceShowingProgressThenListsItsCategoriesAndItems()
	{
		// On the first opening the pop-up shows 0% before any progress, then gives way to the
		// list.
		OpenMenu();
		Assert.True(menu.downloadingBundlePopUp.activeSelf);
		Assert.Equal("0%", menu.progressText.GetText());
		Assert.True(Loop.RunUntil(() => menu.customizationMenu.activeSelf, 1f, Frame));
		Assert.False(menu.downloadingBundlePopUp.activeSelf);
		Tap(menu.backButton);
		Assert.False(menu.gameObject.activeSelf);
		Loop.Run(1f, Frame);

		OpenMenu();
		// On the second opening the bundle is already kept, so there is no pop-up, and across both
		// openings only one download message is logged.
		Assert.False(menu.downloadingBundlePopUp.activeSelf);
		Assert.Single(log, l => l.Contains("Downloading asset bundle from"));
		Tap(menu.skinsCategoryButton);
		Assert.Equal(new[] { "SubstanceSolidColor" }, Items());
		Tap(Item("SubstanceSolidColor"));
		// Inside the group, the default skin is listed first, followed by the three solid colours.
		Assert.Equal(new[] { "DefaultSkin", "SolidGold", "SolidBlue", "SolidBlack" }, Items());
	}

	[Fact]
	public void AFailedDownloadIsLoggedAndTakesTheMenuBack()
	{
		// With the bundle URL pointed at dataPath, the download fails, as the logged error shows.
		Blackboard.Instance.onlineAssetBundleUrl = dataPath;
		OpenMenu();
		Assert.True(Loop.RunUntil(() => !menu.gameObject.activeSelf, 1f, Frame));
		Assert.Contains(log, l => l.StartsWith("WWW download had an error:"));
		Assert.True(mainMenu.mainMenuParent.activeSelf);
		Assert.Null(SkinsManager.Instance.GetAssetBundle());
	}

	[Fact]
	public void TouchingAnItemPutsItOnTheMenuRobotWithoutBuyingItAndEscapeStepsBackThenLeaves()
	{
		BackButtonManager back = BackButtonManager.Instance;
		Save.batteryCells = 1000;
		ShowSkins();
		Preview("SolidBlue");
		Assert.Equal("SolidBlue", body.sharedMaterial.name);
		// Robot/Menu is the menu shader; the game's robot gets Robot/Game.
		Assert.Equal("Robot/Menu", body.sharedMaterial.shader.name);
		Assert.True(menu.buyButton.Enable);
		Assert.Equal("500", menu.priceText.GetText());
		Assert.Equal(1000, Save.batteryCells);
		Assert.False(Save.IsCustomizationItemBuyed("SolidBlue"));

		// The back button manager tracks the customization state. The first Escape returns to the
		// group list and, after the floor hit, puts the default material back without saving any
		// body skin.
		Assert.Same(back.customizeMainMenuState, back.Fsm.GetCurrentState());
		Key(KeyCode.Escape);
		menu.customizationChanger.gameObject.SendMessage("HitFloor");
		Assert.Equal(SkinsManager.DEFAULT_MATERIAL, body.sharedMaterial.name);
		Assert.Null(Save.currentBodySkin);
		Assert.Equal(new[] { "SubstanceSolidColor" }, Items());
		Key(KeyCode.Escape);
		Assert.False(menu.gameObject.activeSelf);
		Assert.Same(back.mainMenuState, back.Fsm.GetCurrentState());
	}

	[Fact]
	public void SignedInTheShareButtonPostsAnOwnedItemButNotOneStillForSale()
	{
		// The share button gets a FacebookPost whose action button is the share button itself.
		menu.shareButton.gameObject.AddComponent<FacebookPost>().facebookActionButton = menu.shareButton;
		FacebookTests.LogIn();
		ShowSkins();
		Preview("SolidBlue");
		Tap(menu.shareButton);
		Loop.Step(Frame);
		// SolidBlue is not owned, so sharing it logs nothing. The default skin is owned, so
		// sharing it logs both analytics events.
		Assert.DoesNotContain(log, l => l.Contains("Share"));
		Preview("DefaultSkin");
		Tap(menu.shareButton);
		Loop.Step(Frame);
		Assert.Contains("[GameAnalytics] NewEvent Customization:Share:Rank 1", log);
		Assert.Contains("[GameAnalytics] NewEvent Facebook:Post:Posted:True", log);
		FacebookTests.SignedOut.Forget();
	}

	[Fact]
	public void BuyingWithBatteriesChargesTheSalePriceMarksItOwnedSavesAndCountsTheMission()
	{
		Save.batteryCells = 300;
		// At half price, 500 shows as 250, with 500 kept as the old price.
		Save.onSalePrices["SolidBlue"] = 0.5f;
		BravoMission spent = BravoMissionManager.Instance.Get("SPEND_BETTERIES_ON_SKINS");
		spent.enabled = true;
		ShowSkins();
		Preview("SolidBlue");
		Assert.Equal("250", menu.priceText.GetText());
		Assert.Equal("500", menu.oldPriceText.GetText());

		Tap(menu.buyButton);
		// 300 - 250 leaves 50, and the mission counts the 250 paid.
		Assert.Equal(50, Save.batteryCells);
		Assert.True(Save.IsCustomizationItemBuyed("SolidBlue"));
		Assert.Equal(250, spent.GetCurrentQuantity());
		// The save is read back from the store under the root key, which shows the purchase was
		// written out.
		Assert.Contains("SolidBlue", new DataStore<RunbotSaveGame>().Retrieve("root").customization);
	}

	[Fact]
	public void ALockedItemUnlocksNowForCoresAndWithoutThemTheShopOpens()
	{
		Make("Shop", go => {
			RunbotShop shop = go.AddComponent<RunbotShop>();
			// Depth 1 gives the shop its objects and their objects. The shop pop-up starts hidden
			// so that its opening can be seen.
			Fill(shop, 1);
			shop.bravoShopPopUp.gameObject.SetActive(false);
		});
		BravoMission spent = BravoMissionManager.Instance.Get("SPEND_POWERCORES_ON_SKINS");
		spent.enabled = true;
		ShowSkins();
		Preview("SolidBlack");
		Assert.True(menu.lockedBar.activeSelf);
		// SolidBlack is locked: it cannot be bought with batteries, only unlocked now for 8 power
		// cores.
		Assert.False(menu.buyButton.Enable);
		Assert.Equal("8", menu.unlockNowPrice.GetText());

		Tap(menu.unlockNowButton);
		// FindObjectOfType sees active objects only, so finding one means the shop pop-up was
		// opened.
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<BravoShopPopUp>());
		Assert.False(Save.IsCustomizationItemBuyed("SolidBlack"));

		Save.bravoCoins = 10;
		Tap(menu.unlockNowButton);
		// 10 - 8 leaves 2 cores, and the mission counts the 8 spent.
		Assert.Equal(2, Save.bravoCoins);
		Assert.True(Save.IsCustomizationItemBuyed("SolidBlack"));
		Assert.Equal(8, spent.GetCurrentQuantity());
	}

	[Fact]
	public void EquippedSkinsAndArmorAreSavedAndWornByTheGamesRobotAtTheNextRun()
	{
		Save.batteryCells = 1000;
		Save.bravoCoins = 10;
		// SolidBlue is owned from the start, so it can be equipped without buying it.
		Save.customization.Add("SolidBlue");
		OpenMenu();
		Assert.True(Loop.RunUntil(() => menu.customizationMenu.activeSelf, 1f, Frame));
		Tap(menu.armorsCategoryButton);
		Preview("Armor1");
		Tap(menu.buyButton);
		Tap(menu.backToCategory);
		Tap(menu.skinsCategoryButton);
		Tap(Item("SubstanceSolidColor"));
		Preview("SolidGold");
		Tap(menu.buyButton);
		// Armor1 and SolidGold between them take all 10 coins.
		Assert.Equal(0, Save.bravoCoins);
		// In the other mode the previewed skin dresses the armour, not the body.
		Tap(menu.toggleModeButton);
		Preview("SolidBlue");
		Assert.Equal("SolidBlue", body.transform.parent.Find("Spine/Armor1Spine").renderer.sharedMaterial.name);
		// Previewing saves nothing; the equip button writes the body skin, armour skin and armour
		// together.
		Assert.Null(Save.currentArmorSkin);
		Tap(menu.equipButton);
		Assert.Equal(new[] { "SolidGold", "SolidBlue", "Armor1" }, new[] { Save.currentBodySkin, Save.currentArmorSkin, Save.currentArmor });

		// The run: GameMode wakes and puts the kept SkinsManager on the scene's robot in game mode.
		Loop.RegisterScene("Game", () => SkinsManager.Instance.Initialize(MakeRobot().transform.parent, true));
		Application.LoadLevel("Game");
		// The robot built in the new scene wears the saved body skin with the game shader, and its
		// armour part wears the saved armour skin.
		Renderer worn = GameObject.FindWithTag("Player").GetComponentInChildren<SkinnedMeshRenderer>();
		Assert.Equal("SolidGold", worn.sharedMaterial.name);
		Assert.Equal("Robot/Game", worn.sharedMaterial.shader.name);
		Transform part = worn.transform.parent.Find("Spine/Armor1Spine");
		Assert.Equal("SolidBlue", part.renderer.sharedMaterial.name);
	}
}

/// <summary>
/// Drives the AssetBundleTester through its GUI buttons on a robot made the same way as the menu's.
/// </summary>
public class AssetBundleTesterTests : GameTest
{
	static string Worn(Renderer _body) { return _body.sharedMaterial.name; }

	static bool HasArmor(Renderer _body, string _armor) { return _body.transform.parent.Find("Spine/" + _armor + "Spine") != null; }

	/// <summary>Presses the tester's GUI button for the next OnGUI pass.</summary>
	static void Press(string _button)
	{
		GUI.Press(_button);
		// One step at 30 frames a second runs the OnGUI pass that sees the press.
		Loop.Step(1f / 30f);
	}

	[Fact]
	public void ItsButtonsGetTheBundleCycleTheSkinsLoadTheArmorsResetAndShowProgress()
	{
		Renderer body = CustomizationTests.MakeRobot();
		Make("Tester", go => {
			AssetBundleTester tester = go.AddComponent<AssetBundleTester>();
			tester.playerRenderer = body;
			// playerRenderer is set before Fill runs, and Fill leaves set fields alone, so the
			// tester keeps the robot's body.
			CustomizationTests.Fill(tester, 0);
		});
		Loop.Step(Frame);
		// Before the bundle is downloaded, no Armor1 button is drawn.
		Assert.DoesNotContain("Armor1", GUI.shown);
		// The first press of Next starts the download; the tester then shows that it is done and
		// which shader is in use.
		Press("Next: 0");
		Assert.True(Loop.RunUntil(() => GUI.shown.Contains("Downloaded"), 1f, Frame));
		Assert.Contains("Robot/Menu", GUI.shown);

		List<string> worn = new List<string>();
		// Each label pressed is the one the tester shows at that moment. After 2 it goes back to
		// 0, cycling through three skins.
		foreach (string next in new[] { "Next: 0", "Next: 1", "Next: 2", "Next: 0" }) {
			Press(next);
			worn.Add(Worn(body));
		}
		Assert.Equal(new[] { "SolidBlue", "SolidBlack", "SolidGold", "SolidBlue" }, worn);

		Press("Armor1");
		Assert.True(HasArmor(body, "Armor1"));
		Press("Armor3");
		// One more frame passes before the old part is checked as gone.
		Loop.Step(Frame);
		Assert.True(HasArmor(body, "Armor3") && !HasArmor(body, "Armor1"));
		// In armour mode the next skin dresses the armour and leaves the body as it was.
		Press("BodyMode");
		Press("Next: 1");
		Assert.Equal("SolidBlack", body.transform.parent.Find("Spine/Armor3Spine").renderer.sharedMaterial.name);
		Assert.Equal("SolidBlue", Worn(body));
		Press("Reset Body Skin");
		Assert.Equal(SkinsManager.DEFAULT_MATERIAL, Worn(body));
		Press("Remove armor");
		Loop.Step(Frame);
		Assert.False(HasArmor(body, "Armor3"));
	}
}
