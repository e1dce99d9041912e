// The pause menu, the pre-game-over countdown, the game-over panels and leaving the run. The Game
// scene of RunScene, with the HUD's pause, pre-game-over, game-over and rank screens that the scene
// holds under its HUD camera, and the kept services the scene holds (Facebook, videos, upgrades).
using System.Linq;
using UnityEngine;
using Xunit;

public class GameOverTests : GameTest
{
	RunScene s;
	PreGameOver pre;
	GameOverHud over;

	#region Scene
	static GameObject Child(string _name, Component _parent, float _x = 0, float _y = 0)
	{
		GameObject go = new GameObject(_name);
		if (_parent != null) go.transform.parent = _parent.transform;
		go.transform.localPosition = new Vector3(_x, _y, 0);
		return go;
	}

	static T Add<T>(string _name, Component _parent, float _x = 0, float _y = 0) where T : Component
	{
		return Child(_name, _parent, _x, _y).AddComponent<T>();
	}

	static SpriteBorderButton Button(string _name, Component _parent, float _x, float _y)
	{
		GameObject go = Child(_name, _parent, _x, _y);
		go.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(2, 2) { name = _name };
		go.AddComponent<exSpriteBorder>();
		go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		return go.AddComponent<SpriteBorderButton>();
	}

	static BravoTextMesh Text(string _name, Component _parent)
	{
		GameObject go = Child(_name, _parent);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>();
		return go.AddComponent<BravoTextMesh>();
	}

	static ExperienceBar Bar(Component _parent)
	{
		ExperienceBar bar = Add<ExperienceBar>("Bar", _parent);
		bar.spriteBorder = Add<exSpriteBorder>("Fill", bar);
		bar.spriteBorder.width = 100;
		bar.particleEffect = Add<ParticleSystem>("Particles", bar).transform;
		return bar;
	}

	/// <summary>An object made inactive, as a prefab or a hidden screen of the scene.</summary>
	static T Hidden<T>(string _name, Component _parent, float _x = 0, float _y = 0) where T : Component
	{
		GameObject go = Child(_name, _parent, _x, _y);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static GameOverMissionsPanel MissionsPanel(Component _parent)
	{
		GameOverMissionsPanel p = Hidden<GameOverMissionsPanel>("MissionsPanel", _parent);
		p.title = Text("Title", p);
		p.previousMultiplier = Text("Previous", p);
		p.nextMultiplier = Text("Next", p);
		p.progressBar = Bar(p);
		p.missionRows = new MissionsMenuRow[3];
		for (int i = 0; i < 3; i++) {
			MissionsMenuRow r = p.missionRows[i] = Add<MissionsMenuRow>("Row" + i, p, 0, -3 * i);
			r.missionDescriptionText = Text("Description", r);
			r.skipButton = Button("Skip", r, 5, 0);
			r.getRewardButton = Button("Reward", r, 7, 0);
			r.rewardQuantityText = Text("Reward", r);
			r.skipQuantityText = Text("SkipCost", r);
			r.batteryIconReward = Child("BatteryIcon", r);
			r.bravoCoinIconReward = Child("CoinIcon", r);
			r.progressBar = Bar(r);
			r.bordersToChangeColor = new exSpriteBorder[0];
			r.spritesToChangeColor = new exSprite[0];
			r.completedParticles = Add<ParticleSystem>("Completed", r);
		}
		return p;
	}

	/// <summary>The upgrade row that the panels and the rank window copy or show.</summary>
	static RunbotShopItem Row(Component _parent, string _name = "UpgradeRow")
	{
		RunbotShopItem row = Hidden<RunbotShopItem>(_name, _parent);
		Child("BaseColorVariation", row);
		row.buyButton = Child("Buy", row).AddComponent<MeshButton>();
		row.itemPrice = Text("Price", row);
		row.oldPriceWhenSale = Text("OldPrice", Child("Sale", row).transform);
		row.buyText = Text("BuyText", row);
		row.unlockAtText = Text("UnlockAt", row);
		row.rankNumber = Text("Rank", row);
		row.itemDescription = Text("Description", row);
		row.itemTitle = Text("Title", row);
		row.buttonBuyBorder = Add<exSpriteBorder>("Border", row);
		row.itemIcon = Add<exSprite>("Icon", row);
		row.itemIcon.atlas = ScriptableObject.CreateInstance<exAtlas>();
		row.bateryCellsIcon = Child("BatteryIcon", row);
		row.bravoCoinsIcon = Child("CoinIcon", row);
		row.particleEffectOnBuy = Child("BuyParticles", row);
		row.lockPad = Child("LockPad", row);
		row.upgradeLevels = Enumerable.Range(0, 6).Select(i => Child("Level" + i, row)).ToArray();
		return row;
	}

	static ScrollList List(Component _parent, Camera _camera)
	{
		ScrollList list = Add<ScrollList>("List", _parent);
		list.gameObject.AddComponent<BoxCollider>();
		list.inputCamera = _camera;
		list.scrollableRoot = Child("Root", list).transform;
		list.upperLimit = Child("Upper", list).transform;
		list.lowerLimit = Child("Lower", list).transform;
		list.scrollListLayer = "ScrollList";
		list.scrollableElements = new GameObject[0];
		return list;
	}

	/// <summary>The pause menu's contents, the pre-game-over, game-over and rank screens, hidden until opened.</summary>
	void MakeScreens()
	{
		GameHud hud = s.hud;
		// The kept services that the scene holds.
		Child("BravoFacebookManager", null).AddComponent<BravoFacebookManager>();
		Child("FyberManager", null).AddComponent<FyberManager>();
		Child("UpgradesShopManager", null).AddComponent<UpgradesShopManager>();
		Child("TipsManager", null).AddComponent<TipsManager>().tipDefinitions = new TipsManager.TipDefinition[0];
		hud.facebookScores = Hidden<FacebookScores>("FacebookScores", hud);

		// The screens sit in front of the HUD camera, away from the world's colliders.
		PauseMenu p = hud.pauseMenu;
		p.transform.localPosition = new Vector3(0, 0, 10);
		p.continueButton = Button("Continue", p, -4, 0);
		p.retryButton = Button("Retry", p, 0, 0);
		p.exitButton = Button("Exit", p, 4, 0);
		p.menuPauseElements = Child("Elements", p);
		p.missionPanelAnchor = Child("MissionsAnchor", p, 0, 5).transform;
		p.countDown = Text("CountDown", p);
		p.missionPanel = MissionsPanel(p);
	}

	void Build()
	{
		s = RunScene.Build();
		MakeScreens();
		s.StartRun();
	}

	/// <summary>No error logged but the missing texts of the localization, which ship with the boot job.</summary>
	void NoErrors()
	{
		Assert.Empty(s.errors.Where(e => !e.Contains("Localization/texts file not found")));
	}

	static void Escape()
	{
		Input.SetKey(KeyCode.Escape, true);
		Loop.Step(Frame);
		Input.SetKey(KeyCode.Escape, false);
		Loop.Step(Frame);
	}
	#endregion

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PauseStopsTimeAndShowsTheMissionsContinueCountsDownAndRetryOrExitLeave(bool _retry)
	{
		Build();
		PauseMenu pause = s.hud.pauseMenu;
		s.Tap(s.hud.pauseButton);
		Assert.True(pause.gameObject.activeSelf);
		Assert.False(s.hud.hudParent.gameObject.activeSelf);
		Assert.True(Time.timeScale < 0.001f);
		RunbotSaveGame save = Blackboard.Instance.saveData;
		float played = save.totalPlayedSeconds;
		Loop.Run(1f, Frame);
		Assert.Equal(played, save.totalPlayedSeconds, 3);
		GameOverMissionsPanel missions = pause.GetComponentInChildren<GameOverMissionsPanel>();
		Assert.All(missions.missionRows, r => Assert.True(r.skipButton.gameObject.activeSelf));
		Assert.NotEqual("", missions.missionRows[0].skipQuantityText.GetText());

		// Continue counts three seconds of real time down, then play resumes.
		s.Tap(pause.continueButton);
		Assert.True(pause.countDown.gameObject.activeSelf);
		Assert.StartsWith("2.", pause.countDown.GetText());
		Assert.False(pause.menuPauseElements.activeSelf);
		Loop.Run(3f, Frame);
		Assert.False(pause.gameObject.activeSelf);
		Assert.True(s.hud.hudParent.gameObject.activeSelf);
		Assert.True(Time.timeScale > 0.99f);
		played = save.totalPlayedSeconds;
		Loop.Run(1f, Frame);
		Assert.True(save.totalPlayedSeconds > played + 0.9f);

		// The back key pauses the game, and in the pause continues.
		Escape();
		Assert.True(pause.gameObject.activeSelf && pause.menuPauseElements.activeSelf);
		Escape();
		Assert.True(pause.countDown.gameObject.activeSelf);
		Loop.Run(3f, Frame);
		Assert.False(pause.gameObject.activeSelf);

		GameMode game = s.gameMode;
		s.Tap(s.hud.pauseButton);
		s.Tap(_retry ? pause.retryButton : pause.exitButton);
		Assert.True(Time.timeScale > 0.99f);
		Loop.Run(2f, Frame);
		Assert.True(game == null);
		if (_retry) Assert.Contains(Application.loadedLevelName, new[] { "Game", "GameNight" });
		else Assert.Equal("MainMenu", Application.loadedLevelName);
		NoErrors();
	}
}
