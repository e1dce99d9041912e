// The run, part 2: obstacles and enemies hurt or kill the runner, a death banks the run, the
// first-time run's tutorial.
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RunDeathTests : GameTest
{
	readonly ITestOutputHelper output;
	public RunDeathTests(ITestOutputHelper _output) { output = _output; }

	#region Helpers
	static float Mission(string _id) { return BravoMissionManager.Instance.Get(_id).GetCurrentQuantity(); }

	/// <summary>The missions the player was given: only those count.</summary>
	static void Assign(params string[] _ids) { foreach (string id in _ids) BravoMissionManager.Instance.Get(id).enabled = true; }

	static T Ui<T>(string _name, GameObject _parent) where T : Component
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent.transform;
		go.AddComponent<MeshRenderer>();
		if (typeof(BravoText).IsAssignableFrom(typeof(T))) go.AddComponent<TextMesh>();
		if (typeof(T) == typeof(SpriteBorderButton)) go.AddComponent<exSpriteBorder>().renderer.material.mainTexture = new Texture2D(2, 2) { name = _name };
		if (typeof(UIControl).IsAssignableFrom(typeof(T))) go.AddComponent<BoxCollider>();
		return go.AddComponent<T>();
	}

	/// <summary>The Game scene with the parts the deaths use: the tips manager, the pre-game-over
	/// panel, a fall trigger under the plain modules.</summary>
	static RunScene Build(bool _tutorial = false)
	{
		RunScene s = RunScene.Build(_tutorial);
		new GameObject("TipsManager").AddComponent<TipsManager>().tipDefinitions = new TipsManager.TipDefinition[0];
		PreGameOverPanel(s.hud);
		s.normalModule.hasFallTrigger = true;
		s.modules.fallKillTrigger.AddComponent<FallKillTrigger>();
		return s;
	}

	/// <summary>The HUD's pre-game-over panel: the countdown, the revive and video buttons.</summary>
	static PreGameOver PreGameOverPanel(GameHud _hud)
	{
		GameObject go = new GameObject("PreGameOver");
		go.SetActive(false);
		go.transform.parent = _hud.transform;
		PreGameOver p = go.AddComponent<PreGameOver>();
		p.countDown = Ui<BravoTextMesh>("CountDown", go);
		p.reviveCost = Ui<BravoTextMesh>("ReviveCost", go);
		p.reviveButton = Ui<SpriteBorderButton>("Revive", go);
		p.watchVideoButton = Ui<SpriteBorderButton>("Video", go);
		p.speedUpCountDownButton = Ui<MeshButton>("SpeedUp", go);
		p.noVideoAvailable = new GameObject("NoVideo");
		p.noVideoAvailable.transform.parent = go.transform;
		return _hud.preGameOver = p;
	}
	#endregion

	[Fact]
	public void AFallKillsTheRunnerAndTheDeathBanksTheRunWithItsMultipliersAndOpensThePreGameOverPanel()
	{
		// The server triples the cells and doubles the cores picked; the player bought the doubler.
		Directory.CreateDirectory(dataPath);
		File.WriteAllText(Path.Combine(dataPath, "ServerData.json"), "{\"batteryCellsCoinsMultiplier\": 3, \"powerCoresCoinsMultiplier\": 2}");
		Make("LoadServerData", go => go.AddComponent<LoadServerData>());
		RunScene s = Build();
		RunbotSaveGame save = Blackboard.Instance.saveData;
		save.doubleCoinsPurchased = true;
		save.playerExperience = 3990;
		Assign("REACH_RANK");
		s.StartRun();
		s.Enter(s.startModule);
		s.Enter(s.director.lastModule);
		int cells = s.director.currentModule.items.Count;
		foreach (AbstractItem item in s.director.currentModule.items) item.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		PoolManager.Get(s.powerCore, s.player.transform.position, Quaternion.identity).SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Run(2f, Frame);
		Assert.Equal(3 * cells, s.gameMode.GetPowerItems(GameMode.COIN_TYPE.Relative));
		Assert.Equal(0, save.batteryCells);

		// The runner falls into the trigger under the module: dead, game over, the run banked.
		Object.FindObjectOfType<FallKillTrigger>().gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Dead, s.player.currentState);
		Assert.False(s.player.gameObject.activeSelf);
		Assert.Equal(GameMode.GAME_STATE.GAME_OVER, s.gameMode.gameState);
		Assert.Equal(6 * cells, save.batteryCells);
		Assert.Equal(2, save.bravoCoins);
		Assert.Equal(0, s.gameMode.GetPowerItems(GameMode.COIN_TYPE.Relative));
		// The distance run turns into experience: rank 2 is reached and its mission moves.
		Assert.Equal(3990 + s.gameMode.GetDistance(), save.playerExperience, 3);
		Assert.Equal(2f, Blackboard.Instance.GetComponent<ExperienceModule>().GetRankNumber(save.playerExperience));
		Assert.Equal(1f, Mission("REACH_RANK"));
		Assert.False(s.hud.preGameOver.gameObject.activeSelf);
		Loop.Run(1.5f, Frame);
		Assert.True(s.hud.preGameOver.gameObject.activeSelf);
		Assert.False(s.hud.hudParent.gameObject.activeSelf);
		Assert.StartsWith("9.", s.hud.preGameOver.countDown.GetText());
		foreach (string e in s.errors) output.WriteLine("ERR " + e);
		Assert.Empty(s.errors);
	}
}
