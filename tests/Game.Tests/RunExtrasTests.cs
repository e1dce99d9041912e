// What a run carries besides its own rules: the server settings downloaded before it, the analytics
// event at a rank, the demo's scripted shots and the HUD's debug kill key.
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks run features outside the core rules through the shared GameTest harness: each test builds
/// a RunScene, adds the component it needs with Make, and advances frames with Loop.Step or
/// Loop.Run before asserting. The first test serves settings JSON and waits for LoadServerData to
/// report it loaded before the run starts. The second puts experience just below rank eleven and
/// triggers a debug death. The third times the demo's scripted sequence. Each test ends by checking
/// that the scene logged no errors.
/// </summary>
public class RunExtrasTests : GameTest
{
	[Fact]
	public void SettingsDownloadedBeforeTheRunSetTheRobotsEnergyFigures()
	{
		string url;
		// Serve hands back the URL the loader fetches. The later asserts read the minimum 4,
		// maximum 12 and multiplier 3 straight from this payload.
		Serve("{\"versionNumber\": 2, \"energyLossModifier\": 2, \"energyLossOnObstacleHitMin\": 4, \"energyLossOnObstacleHitMax\": 12, \"serverObstacleHitDifficultyMultiplier\": 3}", out url);
		Make("ServerData", go => go.AddComponent<LoadServerData>().serverURL = url);
		bool loaded = false;
		LoadServerData.Instance.onLoadedServerData += () => loaded = true;
		// Polls with a short sleep each time so the download can finish, and fails if the loaded
		// event has not fired within the 10f limit.
		Assert.True(Loop.RunUntil(() => { Thread.Sleep(5); return loaded; }, 10f, Frame));
		Blackboard.Instance.hardcodeDifficultyEnabled = true;
		RunScene s = RunScene.Build();
		s.StartRun();
		RunbotPlayer.RobotSpecs specs = s.player.robotSpecs;
		Assert.Equal(20f, specs.powerConsumption);
		Assert.Equal(3f, specs.damageDifficultyModifier);
		Assert.Equal(4f, specs.energyLossOnObstacleHit.min);
		// At difficulty 10 the obstacle-hit loss reaches its maximum of 12.
		s.gameMode.ChangeDifficulty(10);
		Assert.Equal(12f, specs.energyLossOnObstacleHit.currentValue);
		// Past the intro's module the energy drains at the consumption per time to remove power.
		s.Enter(s.startModule);
		s.Enter(s.director.lastModule);
		float life = s.life.GetLife();
		Loop.Run(1f, Frame);
		// One second past the intro costs 2 energy, checked to one decimal place.
		Assert.Equal(life - 2f, s.life.GetLife(), 1);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheHudsKillKeyEndsTheRunAndADeathThatReachesRankElevenSendsTheRegistration()
	{
		RunScene s = RunScene.Build();
		Make("TipsManager", go => go.AddComponent<TipsManager>());
		RunbotSaveGame save = Blackboard.Instance.saveData;
		ExperienceModule xp = Blackboard.Instance.GetComponent<ExperienceModule>();
		// Ten experience short of rank eleven, so what this short run earns before dying has to
		// push it over.
		save.playerExperience = xp.GetLevelExp(11) - 10;
		s.StartRun();
		s.Enter(s.startModule);
		s.player.transform.position += s.player.transform.forward * 40;
		Loop.Step(Frame);
		// The kill key is a debug key: on a device it does nothing.
		Key(KeyCode.Space);
		Assert.Equal(GameMode.GAME_STATE.RUNNING, s.gameMode.gameState);
		Application.isEditor = true;
		Key(KeyCode.Space);
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Dead, s.player.currentState);
		Assert.Equal(GameMode.GAME_STATE.GAME_OVER, s.gameMode.gameState);
		// The flag shows the registration was sent once the death reached rank eleven.
		Assert.True(save.fiksuGoodPlayerSended);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheDemoHoldsTheRobotForItsOpeningShotsRunsItInSlowMotionAndEndsOnTheLogos()
	{
		RunScene s = RunScene.Build();
		DemoCode demo = Make("Demo", go => {
			DemoCode d = go.AddComponent<DemoCode>();
			d.logo = new GameObject("Logo").AddComponent<GUITexture>();
			d.logoBravo = new GameObject("LogoBravo").AddComponent<GUITexture>();
			// The logos start hidden and transparent so the test can watch the demo reveal them
			// and fade them in.
			d.logo.color = d.logoBravo.color = Color.clear;
			d.logo.gameObject.SetActive(false);
			d.logoBravo.gameObject.SetActive(false);
		}).GetComponent<DemoCode>();
		Transform follow = s.mainCamera.GetComponent<RunbotCamera>().targetToFollow;
		Loop.Step(Frame);
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Idle, s.player.currentState);
		Loop.Run(8.5f, Frame);
		// By 8.5 seconds the camera's follow target sits at its scripted shot position, to within
		// 0.001.
		Assert.True((new Vector3(0.86f, 1.03f, -1.08f) - follow.localPosition).magnitude < 1e-3f, follow.localPosition.ToString());
		Loop.Run(0.6f, Frame);
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Running, s.player.currentState);
		Loop.Run(1.8f, Frame);
		// About 10.9 seconds in, the demo has slowed time to 0.3, and 4.1 seconds later it has
		// restored normal speed.
		Assert.Equal(0.3f, Time.timeScale);
		Loop.Run(4.1f, Frame);
		Assert.Equal(1f, Time.timeScale);

		// Entering the demo's trigger starts the ending: the logos stay hidden through 15.9
		// seconds and both appear by 16.1.
		demo.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Run(15.9f, Frame);
		Assert.False(demo.logo.gameObject.activeSelf);
		Loop.Run(0.2f, Frame);
		Assert.True(demo.logo.gameObject.activeSelf && demo.logoBravo.gameObject.activeSelf);
		Loop.Run(1f, Frame);
		// A second later they are partly faded in, and both share the same colour.
		Assert.InRange(demo.logo.color.a, 0.5f, 0.7f);
		Assert.Equal(demo.logo.color, demo.logoBravo.color);
		Assert.Empty(s.errors);
	}
}
