// The parts of the menus' and the HUD's screens, made as their scenes hold them: shared by the tests of
// the upgrades, missions, customization and game-over screens.
using System.Linq;
using UnityEngine;

internal static class Screens
{
	/// <summary>
	/// Every other helper builds on this one. The parent is set before localPosition, so the offset
	/// is taken relative to the parent. If the offset were set first and the object then
	/// reparented, Unity would keep the world position and change the offset.
	/// </summary>
	internal static GameObject Child(string _name, Component _parent, float _x = 0, float _y = 0)
	{
		GameObject go = new GameObject(_name);
		if (_parent != null) go.transform.parent = _parent.transform;
		go.transform.localPosition = new Vector3(_x, _y, 0);
		return go;
	}

	/// <summary>
	/// Returns the component rather than the object, so callers can fill its fields and pass it on
	/// as the parent of further children.
	/// </summary>
	internal static T Add<T>(string _name, Component _parent, float _x = 0, float _y = 0) where T : Component
	{
		return Child(_name, _parent, _x, _y).AddComponent<T>();
	}

	/// <summary>An object made inactive: a screen of the scene hidden until opened.</summary>
	internal static T Hidden<T>(string _name, Component _parent, float _x = 0, float _y = 0) where T : Component
	{
		// Helper for screens that stay hidden until a test opens them.
		GameObject go = Child(_name, _parent, _x, _y);
		// The object is made inactive before the component is added, so Unity holds back the
		// component's Awake and OnEnable until a test activates the screen.
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	internal static SpriteBorderButton Button(string _name, Component _parent, float _x = 0, float _y = 0)
	{
		GameObject go = Child(_name, _parent, _x, _y);
		// The renderer with a textured material, the sprite border and the 2x2x1 collider are all
		// added before SpriteBorderButton. They already exist when its Awake runs on the active
		// object, and the box gives clicks something to hit.
		go.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(2, 2) { name = _name };
		go.AddComponent<exSpriteBorder>();
		go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		return go.AddComponent<SpriteBorderButton>();
	}

	internal static BravoTextMesh Text(string _name, Component _parent)
	{
		GameObject go = Child(_name, _parent);
		// The MeshRenderer and TextMesh are added ahead of BravoTextMesh for the same reason as in
		// Button.
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>();
		return go.AddComponent<BravoTextMesh>();
	}

	internal static ExperienceBar Bar(Component _parent)
	{
		ExperienceBar bar = Add<ExperienceBar>("Bar", _parent);
		bar.spriteBorder = Add<exSpriteBorder>("Fill", bar);
		// Gives the fill a non-zero width of 100 to start from.
		bar.spriteBorder.width = 100;
		bar.particleEffect = Add<ParticleSystem>("Particles", bar).transform;
		return bar;
	}

	internal static ScrollList List(Component _parent, Camera _camera)
	{
		ScrollList list = Add<ScrollList>("List", _parent);
		list.inputCamera = _camera;
		// Root, upper and lower are plain children of the list, so their positions start at the
		// list's own origin.
		list.scrollableRoot = Child("Root", list).transform;
		list.upperLimit = Child("Upper", list).transform;
		list.lowerLimit = Child("Lower", list).transform;
		list.scrollListLayer = "ScrollList";
		// An empty array rather than null, so code that walks the elements finds none.
		list.scrollableElements = new GameObject[0];
		return list;
	}

	/// <summary>The upgrade row that the menus, the panels and the rank window copy or show.</summary>
	internal static RunbotShopItem UpgradeRow(Component _parent, string _name = "UpgradeRow")
	{
		RunbotShopItem row = Hidden<RunbotShopItem>(_name, _parent);
		// This child is made by name only and kept in no field.
		Child("BaseColorVariation", row);
		row.buyButton = Add<MeshButton>("Buy", row);
		row.itemPrice = Text("Price", row);
		// The old price sits one level deeper, under a "Sale" child, not directly under the row.
		row.oldPriceWhenSale = Text("OldPrice", Child("Sale", row).transform);
		row.buyText = Text("BuyText", row);
		row.unlockAtText = Text("UnlockAt", row);
		row.rankNumber = Text("Rank", row);
		row.itemDescription = Text("Description", row);
		row.itemTitle = Text("Title", row);
		row.buttonBuyBorder = Add<exSpriteBorder>("Border", row);
		row.itemIcon = Add<exSprite>("Icon", row);
		// The icon gets a fresh, empty atlas so it is never left without one.
		row.itemIcon.atlas = ScriptableObject.CreateInstance<exAtlas>();
		row.bateryCellsIcon = Child("BatteryIcon", row);
		row.bravoCoinsIcon = Child("CoinIcon", row);
		row.buyEnableItem = Child("Affordable", row);
		row.particleEffectOnBuy = Child("BuyParticles", row);
		row.lockPad = Child("LockPad", row);
		// Six level markers, Level0 to Level5, in index order.
		row.upgradeLevels = Enumerable.Range(0, 6).Select(i => Child("Level" + i, row)).ToArray();
		return row;
	}

	internal static MissionsMenuRow MissionRow(string _name, Component _parent, float _y = 0)
	{
		MissionsMenuRow r = Add<MissionsMenuRow>(_name, _parent, 0, _y);
		r.missionDescriptionText = Text("Description", r);
		// Skip sits at x 5 and Reward at x 7. Their 2-wide colliders span 4 to 6 and 6 to 8, so
		// they meet without overlapping.
		r.skipButton = Button("Skip", r, 5, 0);
		r.getRewardButton = Button("Reward", r, 7, 0);
		// This text shares the name "Reward" with the button above, so a lookup by that name under
		// the row is ambiguous.
		r.rewardQuantityText = Text("Reward", r);
		r.skipQuantityText = Text("SkipCost", r);
		r.batteryIconReward = Child("BatteryIcon", r);
		r.bravoCoinIconReward = Child("CoinIcon", r);
		r.progressBar = Bar(r);
		// Empty arrays rather than null, so recolouring the row touches nothing.
		r.bordersToChangeColor = new exSpriteBorder[0];
		r.spritesToChangeColor = new exSprite[0];
		r.completedParticles = Add<ParticleSystem>("Completed", r);
		return r;
	}

	/// <summary>The missions panel of the pause and game-over screens, with its three rows, hidden until opened.</summary>
	internal static GameOverMissionsPanel MissionsPanel(Component _parent)
	{
		GameOverMissionsPanel p = Hidden<GameOverMissionsPanel>("MissionsPanel", _parent);
		p.title = Text("Title", p);
		p.previousMultiplier = Text("Previous", p);
		p.nextMultiplier = Text("Next", p);
		p.progressBar = Bar(p);
		// The rows are stacked at y 0, -3 and -6.
		p.missionRows = new[] { MissionRow("Row0", p), MissionRow("Row1", p, -3), MissionRow("Row2", p, -6) };
		return p;
	}
}
