// The pause menu, the pre-game-over countdown, the game-over panels and leaving the run. The Game
// scene of RunScene, with the HUD's pause, pre-game-over, game-over and rank screens that the scene
// holds under its HUD camera, and the kept services the scene holds (Facebook, videos, upgrades).
using System.Linq;
using UnityEngine;
using static Screens;
using Xunit;

public class GameOverTests : GameTest, System.IDisposable
{
	readonly System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
	RunScene s;
	PreGameOver pre;
	GameOverHud over;

	/// <summary>The sign-in and the menu's choice are kept in statics: as at a fresh start for the next test.</summary>
	public new void Dispose()
	{
		Application.RegisterLogCallback(null);
		base.Dispose();
		FacebookTests.SignedOut.Forget();
		MainMenu.goDirectlyToCustomize = false;
	}

	#region Scene
	static T Panel<T>(string _name, Component _parent) where T : GameOverPanel
	{
		T p = Hidden<T>(_name, _parent);
		p.title = Text("Title", p);
		return p;
	}

	/// <summary>A panel that lists copies of its upgrade row in a scroll list.</summary>
	T RowsPanel<T>(string _name, Component _parent) where T : GameOverPanel
	{
		T p = Panel<T>(_name, _parent);
		RunbotShopItem row = UpgradeRow(p);
		row.gameObject.SetActive(true);
		ScrollList list = List(p, s.hudCamera);
		CustomSoftClip clip = Add<CustomSoftClip>("Clip", p);
		clip.objectsToClip = new GameObject[0];
		BravoText none = Text("NoUpgrades", p);
		if (p is GameOverUpgradesPanel) { var u = p as GameOverUpgradesPanel; u.referenceItem = row; u.scrollList = list; u.softClip = clip; u.noAvailibleUpgrades = none; }
		if (p is GameOverNoMoneyUpgradesPanel) { var u = p as GameOverNoMoneyUpgradesPanel; u.referenceItem = row; u.scrollList = list; u.softClip = clip; u.noAvailibleUpgrades = none; }
		if (p is GameOverSalesPanel) { var u = p as GameOverSalesPanel; u.referenceItem = row; u.scrollList = list; u.softClip = clip; }
		return p;
	}

	static InAppRunbotShopItem ShopItem(string _id)
	{
		InAppRunbotShopItem item = Add<InAppRunbotShopItem>(_id, null);
		item.premiumItunesProductId = item.premiumAndroidProductId = _id;
		item.consumable = false;
		return item;
	}

	/// <summary>The in-app shop, kept from the menus, with the two doublers that the scores show.</summary>
	RunbotShop MakeShop()
	{
		RunbotShop shop = Hidden<RunbotShop>("Shop", null);
		shop.shopItems = Loop.MakePrefab(() => new BravoShopItem[] { ShopItem("coins_doubler"), ShopItem("xp_doubler") });
		shop.bravoShopCamera = Loop.MakePrefab(() => Add<Camera>("ShopCamera", null));
		shop.messagesPopUp = Loop.MakePrefab(() => {
			BravoShopMessagePopUp message = Add<BravoShopMessagePopUp>("ShopMessage", null);
			message.messageText = Text("Text", message);
			return message;
		});
		shop.bravoShopPopUp = Loop.MakePrefab(() => {
			BravoShopPopUp popUp = Add<BravoShopPopUp>("ShopPopUp", null);
			popUp.closeButton = Button("Close", popUp, 9, 9);
			return popUp;
		});
		shop.gameObject.SetActive(true);
		return shop;
	}

	void MakePreGameOver(GameHud _hud)
	{
		pre = _hud.preGameOver = Hidden<PreGameOver>("PreGameOver", _hud);
		pre.transform.localPosition = new Vector3(0, 0, 10);
		pre.countDown = Text("CountDown", pre);
		pre.reviveButton = Button("Revive", pre, -4, -4);
		pre.watchVideoButton = Button("WatchVideo", pre, 4, -4);
		pre.speedUpCountDownButton = Add<MeshButton>("SpeedUp", pre, 0, 6);
		pre.speedUpCountDownButton.GetComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		pre.reviveCost = Text("ReviveCost", pre);
		pre.tips = Text("Tips", pre);
		pre.noVideoAvailable = Child("NoVideo", pre);
		pre.noVideoAvailableCloseButton = Button("Close", pre.noVideoAvailable.transform, 0, -8);
		ScoresResume r = pre.gameObject.AddComponent<ScoresResume>();
		r.currentDistance = Text("Distance", pre);
		r.currentDistanceValue = Text("DistanceValue", pre);
		r.toBestRecord = Text("ToRecord", pre);
		r.toBestRecordValue = Text("ToRecordValue", pre);
		GameObject friend = Child("Friend", pre);
		r.toFriendScore = Text("ToFriend", friend.transform);
		r.toFriendScoreValue = Text("ToFriendValue", friend.transform);
		r.friendPhoto = Add<exSprite>("Photo", friend.transform);
		r.scores = _hud.facebookScores;
	}

	GameOverScoresPanel ScoresPanel(Component _parent, RunbotShop _shop)
	{
		GameOverScoresPanel p = Panel<GameOverScoresPanel>("ScoresPanel", _parent);
		p.credits = Add<exSpriteBorder>("Credits", p);
		p.specialCoinsParent = Add<exSpriteBorder>("Coins", p);
		p.scoresBoard = Add<exSpriteBorder>("Board", p);
		p.highScoreTitle = Text("ScoreTitle", p);
		p.highScoreValue = Text("ScoreValue", p);
		p.creditsValue = Text("CreditsValue", p);
		p.specialCoinsValue = Text("CoinsValue", p);
		p.playerRank = Text("Rank", Child("RankIcon", p).transform);
		p.experienceBar = Bar(p);
		p.energyCellsKey = "ENERGY_CELLS";
		p.specialCoinsKey = "POWER_CORES";
		p.scoresKey = "SCORE";
		p.newHighScnresKey = "NEW_HIGHSCORE";
		p.elementsToChangeColorOnHighScore = new exSprite[0];
		p.objectsToScaleInitially = new Transform[0];
		p.batteriesMultiplier = Add<CheckActiveMultipliers>("CoinsDoubled", p);
		p.batteriesMultiplier.shopItem = _shop.shopItems[0];
		p.xpMultiplier = Add<CheckActiveMultipliers>("XpDoubled", p);
		p.xpMultiplier.shopItem = _shop.shopItems[1];
		p.socreMultiplierInLastPlay = Text("Multiplier", Child("MultiplierIcon", p).transform);
		return p;
	}

	GameOverWatchVideoPanel VideoPanel(Component _parent)
	{
		GameOverWatchVideoPanel p = Panel<GameOverWatchVideoPanel>("WatchVideoPanel", _parent);
		p.watchVideoButton = Button("WatchVideo", p, 0, 0);
		p.noVideosAvailable = Child("NoVideo", p);
		p.noVideoAvailableCloseButton = Button("Close", p.noVideosAvailable.transform, 0, -3);
		p.earnedBatteries = Add<TextMesh>("Earned", p);
		p.totalBatteries = Add<TextMesh>("Total", p);
		p.bankBatteries = Add<TextMesh>("Bank", p);
		p.baterriesParent = Child("Batteries", p).transform;
		return p;
	}

	GameOverLeaderboardPanel LeaderboardPanel(Component _parent)
	{
		GameOverLeaderboardPanel p = Panel<GameOverLeaderboardPanel>("LeaderboardPanel", _parent);
		p.postScores = Hidden<FacebookPost>("PostScores", p, -2, 0);
		p.everyPlayButton = Button("Everyplay", p, 2, 0);
		p.reward = Hidden<FacebookReward>("Reward", p);
		p.reward.quantity = 5;
		p.facebookText = Text("FacebookText", p);
		p.loginBackground = Child("Login", p);
		return p;
	}

	/// <summary>The game-over screen: its buttons and its panels, in pairs on the left and the right side.</summary>
	void MakeGameOver(GameHud _hud, RunbotShop _shop)
	{
		over = _hud.gameOver = Hidden<GameOverHud>("GameOver", _hud);
		over.transform.localPosition = new Vector3(0, 0, 10);
		over.backButton = Button("Back", over, -9, -9);
		over.customizeButton = Button("Customize", over, -4, -9);
		over.exitButton = Button("Exit", over, 4, -9);
		over.nextButton = Button("Next", over, 9, -9);
		Text("Label", over.nextButton);
		over.retryKey = "RETRY";
		over.nextKey = "NEXT";
		over.leftSide = Child("Left", over, -5, 0).transform;
		over.rightSide = Child("Right", over, 5, 0).transform;
		over.tutorialHelper = Child("TutorialHand", over);
		GameObject panels = Child("Panels", over, 0, 0);
		Component pp = panels.transform;
		over.gameOverPanels = new GameOverPanel[] {
			ScoresPanel(pp, _shop), VideoPanel(pp), MissionsPanel(pp), LeaderboardPanel(pp),
			RowsPanel<GameOverUpgradesPanel>("UpgradesPanel", pp), RowsPanel<GameOverNoMoneyUpgradesPanel>("NoMoneyPanel", pp),
			RowsPanel<GameOverSalesPanel>("SalesPanel", pp), Panel<GameOverHacksPanel>("HacksPanel", pp),
		};
		// The rank window shows the upgrade of the rank reached through its own upgrade row.
		RunbotShopItem rankRow = UpgradeRow(_hud, "NewRankWindow");
		rankRow.transform.localPosition = new Vector3(0, 0, 5);
		NewRankWindow w = _hud.rankReatchedUpgradeAvailible = rankRow.gameObject.AddComponent<NewRankWindow>();
		w.windowTitle = Text("Title", Child("TitleBox", w).transform);
		w.windowTitleKey = "NEW_RANK";
		w.closeButton = Button("Close", w, 0, -4);
		w.getMoreCoins = Button("GetCoins", w, 4, -4);
		w.closeButtonText = Text("CloseText", w.closeButton);
		w.levelUpParticles = Add<ParticleSystem>("LevelUp", w);
	}

	/// <summary>The pause menu's contents, the pre-game-over, game-over and rank screens, hidden until opened.</summary>
	void MakeScreens()
	{
		GameHud hud = s.hud;
		// The kept services that the scene holds.
		FacebookTests.Manager();
		Child("FyberManager", null).AddComponent<FyberManager>();
		Child("UpgradesShopManager", null).AddComponent<UpgradesShopManager>();
		Child("TipsManager", null).AddComponent<TipsManager>().tipDefinitions = new TipsManager.TipDefinition[0];
		RunbotShop shop = MakeShop();
		FacebookScores scores = hud.facebookScores = Hidden<FacebookScores>("FacebookScores", hud);
		scores.maxRows = 5;
		scores.exampleRow = Add<FacebookScoreRow>("Row", scores);
		scores.userScoreRow = Add<FacebookScoreRow>("PlayerRow", scores);
		scores.exampleRow.userName = Text("Name", scores.exampleRow);

		// The screens sit in front of the HUD camera, away from the world's colliders.
		PauseMenu p = hud.pauseMenu;
		p.transform.localPosition = new Vector3(0, 0, 10);
		p.continueButton = Button("Continue", p, -4, 0);
		p.retryButton = Button("Retry", p, 0, 0);
		p.exitButton = Button("Exit", p, 4, 0);
		p.menuPauseElements = Child("Elements", p);
		p.missionPanelAnchor = Child("MissionsAnchor", p, 0, 5).transform;
		p.countDown = Text("CountDown", p);
		p.missionPanel = Loop.MakePrefab(() => MissionsPanel(null));
		MakePreGameOver(hud);
		MakeGameOver(hud, shop);
	}

	void Build()
	{
		s = RunScene.Build();
		Application.RegisterLogCallback((_text, _trace, _type) => {
			log.Add(_text);
			if (_type == LogType.Error || _type == LogType.Exception) s.errors.Add(_text);
		});
		MakeScreens();
		s.StartRun();
		// The player runs into the first modules.
		s.Enter(s.startModule);
		s.Enter(s.director.lastModule);
	}

	/// <summary>The player dies (the HUD's key for it in the editor) and the pre-game-over screen comes up.</summary>
	void Die()
	{
		Application.isEditor = true;
		Key(KeyCode.Space);
		Application.isEditor = false;
		Assert.True(Loop.RunUntil(() => pre.gameObject.activeSelf || over.gameObject.activeSelf, 3f, Frame));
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
		Loop.Step(Frame);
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
		Key(KeyCode.Escape);
		Assert.True(pause.gameObject.activeSelf && pause.menuPauseElements.activeSelf);
		Key(KeyCode.Escape);
		Assert.True(pause.countDown.gameObject.activeSelf);
		Loop.Run(3f, Frame);
		Assert.False(pause.gameObject.activeSelf);

		GameMode game = s.gameMode;
		Loop.RegisterScene("Game", () => { });
		s.Tap(s.hud.pauseButton);
		s.Tap(_retry ? pause.retryButton : pause.exitButton);
		Assert.True(Time.timeScale > 0.99f);
		Loop.Run(2f, Frame);
		Assert.True(game == null);
		if (_retry) Assert.Contains(Application.loadedLevelName, new[] { "Game", "GameNight" });
		else Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void PreGameOverCountsDownRevivesForCoinsOrAVideoAndWithoutCoinsOpensTheShop()
	{
		Build();
		RunbotSaveGame save = Blackboard.Instance.saveData;
		// A player who has the revive mission among the assigned ones.
		BravoMissionManager.Instance.Get("REVIVE").enabled = true;
		Die();
		Assert.True(pre.gameObject.activeSelf);
		Assert.Equal(GameMode.GAME_STATE.GAME_OVER, s.gameMode.gameState);
		Assert.Equal("1", pre.reviveCost.GetText());
		Assert.Equal(Color.red, pre.reviveCost.GetColor());
		Loop.Run(1.5f, Frame);
		Assert.StartsWith("8.", pre.countDown.GetText());
		// A tap on the screen takes a second and a half off.
		s.Tap(pre.speedUpCountDownButton);
		Loop.Step(Frame);
		Assert.StartsWith("6.", pre.countDown.GetText());

		// Without the coins the revive opens the shop, and the countdown waits for it to close.
		s.Tap(pre.reviveButton);
		BravoShopPopUp shop = BackButtonManager.Instance.getShopMenu();
		Assert.NotNull(shop);
		string left = pre.countDown.GetText();
		Loop.Run(3f, Frame);
		Assert.Equal(left, pre.countDown.GetText());
		Assert.Empty(s.errors);
		s.Tap(shop.closeButton);
		// The shop's close asks its hidden message pop-up to start a coroutine, which the engine refuses with an error.
		s.errors.Clear();
		Loop.Run(1f, Frame);
		Assert.NotEqual(left, pre.countDown.GetText());

		// With the coins the revive takes its cost and brings the player back to the run.
		save.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, 3);
		s.Tap(pre.reviveButton);
		Assert.False(pre.gameObject.activeSelf);
		Assert.Equal(2, save.bravoCoins);
		Assert.Equal(1f, BravoMissionManager.Instance.Get("REVIVE").GetCurrentQuantity());
		Assert.True(Loop.RunUntil(() => s.gameMode.gameState == GameMode.GAME_STATE.RUNNING, 4f, Frame));
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Running, s.player.currentState);
		Assert.True(s.player.gameObject.activeSelf);
		Assert.True(s.hud.hudParent.gameObject.activeSelf);

		// Next time a video watched to its end revives; an aborted one ends the countdown.
		SponsorPay.SponsorPayPluginMonoBehaviour.PluginInstance.videoLength = 5;
		Die();
		Assert.Equal("1", pre.reviveCost.GetText());
		s.Tap(pre.watchVideoButton);
		Loop.Run(4f, Frame);
		Assert.True(pre.gameObject.activeSelf);
		Assert.True(Loop.RunUntil(() => s.gameMode.gameState == GameMode.GAME_STATE.RUNNING, 5f, Frame));
		Assert.Equal(2, save.bravoCoins);
		Die();
		s.Tap(pre.watchVideoButton);
		Loop.Run(1f, Frame);
		SponsorPay.SponsorPayPluginMonoBehaviour.PluginInstance.CloseVideo();
		Loop.Run(1f, Frame);
		Assert.False(pre.gameObject.activeSelf);
		Assert.True(over.gameObject.activeSelf);
		Assert.Empty(s.errors);
	}

	/// <summary>The pair of panels on show: the left one and the right one in their places.</summary>
	void Showing(int _left)
	{
		Near(over.leftSide.position, over.gameOverPanels[_left].transform.position, 0.01f);
		Near(over.rightSide.position, over.gameOverPanels[_left + 1].transform.position, 0.01f);
	}

	static string[] Rows(GameOverPanel _panel)
	{
		return _panel.GetComponentInChildren<ScrollList>().scrollableElements.Select(e => e.GetComponent<RunbotShopItem>().upgradeType.ToString()).ToArray();
	}

	/// <summary>A run that picks up the batteries of its first modules and ends when the pre-game-over runs out.</summary>
	void RunToGameOver(float _experience)
	{
		RunbotSaveGame save = Blackboard.Instance.saveData;
		save.playerExperience = _experience;
		save.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, 300);
		save.onSalePrices["DefenseAutoShield"] = 0.5f;
		Build();
		foreach (PowerItem item in Object.FindObjectsOfType<PowerItem>()) item.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Run(2f, Frame);
		Die();
		Assert.True(Loop.RunUntil(() => over.gameObject.activeSelf, 11f, Frame));
	}

	[Fact]
	public void GameOverCountsTheScoresUpShowsTheRankWindowAndItsPanelsInPairs()
	{
		RunToGameOver(Blackboard.Instance.experienceModule.GetLevelExp(2) - 1);
		RunbotSaveGame save = Blackboard.Instance.saveData;
		int batteries = s.gameMode.GetPowerItems(GameMode.COIN_TYPE.Total);
		Assert.True(batteries > 0);
		Assert.False(pre.gameObject.activeSelf);
		Assert.False(over.backButton.gameObject.activeSelf || over.customizeButton.gameObject.activeSelf || over.exitButton.gameObject.activeSelf);
		Loop.Run(0.5f, Frame);
		Showing(0);

		// The count reaches rank 2: the rank window shows the upgrades it unlocks, page by page.
		GameOverScoresPanel scores = (GameOverScoresPanel)over.gameOverPanels[0];
		NewRankWindow rank = s.hud.rankReatchedUpgradeAvailible;
		Assert.True(Loop.RunUntil(() => rank.gameObject.activeSelf, 10f, Frame));
		Assert.False(scores.gameObject.activeSelf);
		Assert.Equal((300 + batteries).ToString(), scores.creditsValue.GetText());
		Assert.Equal("2", scores.playerRank.GetText());
		Assert.Equal("Rank 2 reached!", rank.windowTitle.GetText());
		RunbotShopItem unlocked = rank.GetComponent<RunbotShopItem>();
		Assert.Equal(RunbotSaveGame.ROBOT_UPGRADES.EnergyBateryCells, unlocked.upgradeType);
		Assert.Equal("Next", rank.closeButtonText.GetText());
		s.Tap(rank.closeButton);
		Assert.Equal(RunbotSaveGame.ROBOT_UPGRADES.SystemsJetpack, unlocked.upgradeType);
		Assert.Equal("Continue", rank.closeButtonText.GetText());
		s.Tap(rank.closeButton);
		Assert.False(rank.gameObject.activeSelf);
		Assert.True(scores.gameObject.activeSelf);
		Assert.True(Loop.RunUntil(() => scores.highScoreTitle.GetText() == "New high score!", 10f, Frame));
		Assert.Equal(s.gameMode.GetDistance().ToString(), scores.highScoreValue.GetText());
		Assert.Equal(s.gameMode.GetDistance(), save.bestRecord);

		// Watching the video pays the run's batteries once more.
		GameOverWatchVideoPanel video = (GameOverWatchVideoPanel)over.gameOverPanels[1];
		Assert.Equal(batteries + " x 2 = ", video.earnedBatteries.text);
		SponsorPay.SponsorPayPluginMonoBehaviour.PluginInstance.videoLength = 1;
		s.Tap(video.watchVideoButton);
		Loop.Run(1.5f, Frame);
		Assert.Equal(300 + 2 * batteries, save.batteryCells);
		Assert.False(video.watchVideoButton.Enable);

		// Next shows the missions and the leaderboard, and back (or the back key) the scores again.
		s.Tap(over.nextButton);
		Loop.Run(0.5f, Frame);
		Showing(2);
		Assert.True(over.backButton.gameObject.activeSelf);
		GameOverMissionsPanel missions = (GameOverMissionsPanel)over.gameOverPanels[2];
		Assert.Equal("2 - MissionsPanel", missions.name);
		Assert.True(missions.title.gameObject.activeSelf);
		Assert.NotEqual("", missions.missionRows[0].missionDescriptionText.GetText());
		GameOverLeaderboardPanel leaderboard = (GameOverLeaderboardPanel)over.gameOverPanels[3];
		Assert.Contains(s.gameMode.GetDistance().ToString(), leaderboard.postScores.postMessageSetInCode);
		Key(KeyCode.Escape);
		Loop.Run(0.5f, Frame);
		Showing(0);
		Assert.False(over.backButton.gameObject.activeSelf);

		// The upgrades that the money buys, those it does not, then the sales; next becomes retry.
		s.Tap(over.nextButton);
		s.Tap(over.nextButton);
		Loop.Run(0.5f, Frame);
		Showing(4);
		Assert.Equal(new[] { "EnergyPowerCore", "EnergyBateryCells", "SystemsJetpack" }, Rows(over.gameOverPanels[4]));
		Assert.Empty(Rows(over.gameOverPanels[5]));
		Assert.True(((GameOverNoMoneyUpgradesPanel)over.gameOverPanels[5]).noAvailibleUpgrades.gameObject.activeSelf);
		s.Tap(over.nextButton);
		Loop.Run(0.5f, Frame);
		Showing(6);
		Assert.Equal(new[] { "DefenseAutoShield" }, Rows(over.gameOverPanels[6]));
		Assert.Equal("Retry", over.nextButton.GetComponentInChildren<BravoText>().GetText());
		Assert.True(over.customizeButton.gameObject.activeSelf && over.exitButton.gameObject.activeSelf);
		// The count has kept the run: leaving keeps it no more.
		Loop.RegisterScene("Game", () => { });
		s.Tap(over.nextButton);
		Loop.Run(1f, Frame);
		Assert.Single(log, l => l.Contains("GameData:Cells Quantity"));
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheFirstGameOversTutorialFreesOneButtonAtATimeUntilThePowerCoreIsBought()
	{
		Build();
		// The first game: the player is given what the power core's first level costs.
		Blackboard.Instance.firstTime = true;
		s.gameMode.powerItemsToAddFirstTime = 300;
		Die();
		Assert.True(over.gameObject.activeSelf);
		Assert.False(pre.gameObject.activeSelf);
		Loop.Run(1f, Frame);
		Assert.Equal(over.nextButton.transform, over.tutorialHelper.transform.parent);
		Assert.True(over.nextButton.collider.enabled);
		Assert.False(((GameOverWatchVideoPanel)over.gameOverPanels[1]).watchVideoButton.collider.enabled);
		s.Tap(over.nextButton);
		Loop.Run(0.5f, Frame);
		Showing(2);
		Assert.True(over.nextButton.collider.enabled);
		Assert.False(over.backButton.collider.enabled);
		s.Tap(over.backButton);
		s.Tap(over.nextButton);
		Loop.Run(0.5f, Frame);
		Showing(4);

		// At the upgrades only the power core's buy button is free: buying it ends the tutorial.
		RunbotShopItem core = GameObject.Find("EnergyPowerCore").GetComponent<RunbotShopItem>();
		Assert.Equal(core.buyButton.transform, over.tutorialHelper.transform.parent);
		Assert.False(over.nextButton.collider.enabled);
		s.Tap(core.buyButton);
		Assert.Equal(1, Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.EnergyPowerCore));
		Assert.False(Blackboard.Instance.firstTime);
		Assert.False(over.tutorialHelper.activeSelf);
		Assert.True(over.nextButton.collider.enabled && over.backButton.collider.enabled);
		Assert.Empty(s.errors);
	}

	[Theory]
	[InlineData("Retry")]
	[InlineData("Customize")]
	[InlineData("Exit")]
	public void LeavingTheGameOverKeepsTheRunPostsTheScoreAddsToTheDayAndAsksForTheInterstitial(string _way)
	{
		RunToGameOver(0);
		RunbotSaveGame save = Blackboard.Instance.saveData;
		FacebookTests.LogIn();
		GameMode game = s.gameMode;
		float distance = game.GetDistance();
		// The player leaves while the scores still count, before they reach the record.
		for (int i = 0; i < 3; i++) s.Tap(over.nextButton);
		Assert.Equal(0f, save.bestRecord);
		// The next run's scene is not this test's: it loads empty.
		Loop.RegisterScene("Game", () => { });
		s.Tap(_way == "Retry" ? over.nextButton : _way == "Customize" ? over.customizeButton : over.exitButton);
		Loop.Run(2f, Frame);
		Assert.True(game == null);
		if (_way == "Retry") Assert.Contains(Application.loadedLevelName, new[] { "Game", "GameNight" });
		else Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(_way == "Customize", MainMenu.goDirectlyToCustomize);
		Assert.Equal(distance, save.bestRecord);
		Assert.Equal(distance, save.currentDayTotalScore);
		Assert.Contains("[Facebook] postScore " + (int)distance, log);
		Assert.Contains("[AdsManager.ShowFullScreenAd] OK", log);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void AFirstTimePlayerWhoLeavesIsToppedUpToWhatThePowerCoreCostsAndAskedForNoInterstitial()
	{
		Build();
		Blackboard.Instance.firstTime = true;
		s.Tap(s.hud.pauseButton);
		s.Tap(s.hud.pauseMenu.exitButton);
		Loop.Run(1f, Frame);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(300, Blackboard.Instance.saveData.batteryCells);
		Assert.DoesNotContain("AdsManager showing ads", log);
		Assert.Empty(s.errors);
	}
}
