// Missions: a game event moves the assigned mission to its target, "in a play" missions start again
// with each run, a row pays a completed mission's reward or skips it for a new mission, and the
// pause and game-over panels list the assigned missions.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Screens;
using Xunit;
using static EconomyTests;

/// <summary>
/// Each test writes the Missions store with Saved before calling Player(), then works through
/// BravoMissionManager.Instance and checks either the manager's values and SavedData or the rows of
/// a GameOverMissionsPanel.
/// </summary>
public class MissionTests : GameTest
{
	/// <summary>
	/// Its Open does nothing, so the GameOverHud below can open its first panel without content,
	/// and only the missions panel does any work.
	/// </summary>
	class EmptyPanel : GameOverPanel
	{
		public override void Open(bool _forceRefresh = false) { }
	}

	/// <summary>Missions.json as an earlier session left it: the missions in the slots and some saved values.</summary>
	static void Saved(string[] _assigned, params (string id, float value, int locked)[] _missions)
	{
		// Missions not passed in keep whatever the model gives them; only the listed ones get the
		// value and locked level given here.
		BravoMissionsDataModel model = new BravoMissionsDataModel { assignedMissions = _assigned };
		// The indexer assigns, so a repeated id keeps only its last entry; timesAssigned 1 counts
		// each listed mission as given once already.
		foreach (var m in _missions) model.missions[m.id] = new BravoMissionsDataModel.MissionData { currentValue = m.value, lockedLevel = m.locked, timesAssigned = 1 };
		new DataStore<BravoMissionsDataModel>().Store(model, "Missions");
	}

	static bool Claimable(MissionsMenuRow _row)
	{
		// A claimable row shows the reward button with the skip button hidden; a row in progress
		// fails this check.
		return _row.getRewardButton.gameObject.activeSelf && !_row.skipButton.gameObject.activeSelf;
	}

	[Fact]
	public void AGameEventMovesItsMissionToCompletionAndTheStateOutlivesARestart()
	{
		// MISSION_SCORE_IN_A_PLAY is the slot whose value restarts with each run; the other two
		// keep theirs.
		string[] assigned = { "GET_BATTERIES", "MISSION_SCORE_IN_A_PLAY", "JUMP_OVER_OBSTACLE" };
		Saved(assigned);
		Player();
		BravoMissionManager missions = BravoMissionManager.Instance;
		List<string> log = new List<string>();
		// Collects every log message so the analytics line can be found; the finally block
		// unregisters it so later code does not keep writing into this list.
		Application.RegisterLogCallback((_text, _stack, _type) => log.Add(_text));
		try {
			missions.InitializeOnPlayStart();
			// KILL_DRONE is not in any slot, and the call reports no progress.
			Assert.False(missions.IncreaseValue("KILL_DRONE", 5));
			// 49 single steps stay one short: the 50th, two lines below, completes the mission and
			// returns true, and 50 is what reads back after the restart.
			for (int i = 0; i < 49; i++) missions.IncreaseValue("GET_BATTERIES", 1);
			BravoMission batteries = missions.Get("GET_BATTERIES");
			Assert.False(batteries.IsCompleted(0));
			Assert.True(missions.IncreaseValue("GET_BATTERIES", 1));
			Assert.True(batteries.IsCompleted(0));
			Assert.Equal(new[] { batteries }, missions.GetLatestCompletedMissions());
			Assert.Contains("[GameAnalytics] NewEvent Mission Complete:Id:GET_BATTERIES", log);
			// Its reward waits to be claimed: no more progress until then.
			Assert.False(missions.IncreaseValue("GET_BATTERIES", 1));

			// 200 in this run, then InitializeOnPlayStart starts a new run and the value goes back
			// to 0.
			missions.IncreaseValue("MISSION_SCORE_IN_A_PLAY", 200);
			Assert.Equal(200, missions.Get("MISSION_SCORE_IN_A_PLAY").GetAccumulatedQuantity());
			missions.InitializeOnPlayStart();
			Assert.Equal(0, missions.Get("MISSION_SCORE_IN_A_PLAY").GetAccumulatedQuantity());
			// 120 score and 4 jumps go in before the restart: afterwards the jumps are still 4 and
			// the score is 0.
			missions.IncreaseValue("MISSION_SCORE_IN_A_PLAY", 120);
			missions.IncreaseValue("JUMP_OVER_OBSTACLE", 4);
		}
		finally {
			Application.RegisterLogCallback(null);
		}

		// The rest of the test checks what Loop.Quit and a new Player() read back.
		Loop.Quit();
		Player();
		missions = BravoMissionManager.Instance;
		Assert.Equal(assigned, missions.SavedData.assignedMissions);
		Assert.Equal(50, missions.Get("GET_BATTERIES").GetAccumulatedQuantity());
		Assert.False(missions.IncreaseValue("GET_BATTERIES", 1));
		Assert.Equal(4, missions.Get("JUMP_OVER_OBSTACLE").GetAccumulatedQuantity());
		Assert.Equal(0, missions.Get("MISSION_SCORE_IN_A_PLAY").GetAccumulatedQuantity());
	}

	[Fact]
	public void ClaimingPaysTheRewardOnceAndSkippingBuysANewMission()
	{
		Saved(new[] { "GET_BATTERIES", "JUMP_OVER_OBSTACLE", "DODGE_OBSTACLE" });
		RunbotSaveGame save = Player(6, 0, 1);
		BravoMissionManager missions = BravoMissionManager.Instance;
		// Past rank 5 normal missions come too; every basic one was given many times already.
		foreach (string id in missions.GetListByCategory(BravoMission.GLOBAL_DIFFICULTY.BASIC).Select(m => m.missionUniqueId)) missions.SavedData.missions[id].timesAssigned = 9;
		// 50 batteries complete GET_BATTERIES, as in the test above; 4 jumps leave
		// JUMP_OVER_OBSTACLE in progress.
		missions.IncreaseValue("GET_BATTERIES", 50);
		missions.IncreaseValue("JUMP_OVER_OBSTACLE", 4);
		GameOverMissionsPanel panel = MissionsPanel(null);
		panel.Open();
		Loop.Run(1f, Frame);
		// The rows follow the slot order: row 0 is GET_BATTERIES, row 1 is JUMP_OVER_OBSTACLE.
		MissionsMenuRow completed = panel.missionRows[0], inProgress = panel.missionRows[1];
		Assert.True(Claimable(completed));
		Assert.Equal("100", completed.rewardQuantityText.GetText());
		Assert.True(completed.batteryIconReward.activeSelf);
		Assert.False(Claimable(inProgress));
		Assert.Equal(40f, inProgress.progressBar.spriteBorder.width, 3);
		Assert.Equal("1", inProgress.skipQuantityText.GetText());

		float multiplier = save.currentMuliplierXP;
		// Two taps on the same button: the balance of 100, not 200, shows the reward of "100" is
		// paid once.
		Tap(completed.getRewardButton);
		Tap(completed.getRewardButton);
		Assert.Equal(100, save.batteryCells);
		Assert.Equal(multiplier + 3, save.currentMuliplierXP);
		string[] slots = missions.SavedData.assignedMissions;
		Assert.Equal(3, slots.Distinct().Count());
		Assert.DoesNotContain("GET_BATTERIES", slots);
		// Every basic mission was set to timesAssigned 9 above, and the replacement in the claimed
		// slot is a normal one.
		Assert.Equal(BravoMission.GLOBAL_DIFFICULTY.NORMAL, missions.Get(slots[0]).category);
		Loop.Run(1f, Frame);
		// After a second of frames the row shows the replacement mission, which has no reward
		// waiting.
		Assert.False(Claimable(completed));

		Tap(inProgress.skipButton);
		Assert.Equal(0, save.bravoCoins);
		Assert.NotEqual("JUMP_OVER_OBSTACLE", slots[1]);
		Assert.Equal(3, slots.Distinct().Count());

		// The claimed reward is paid for good: it is no longer waiting after a restart.
		Loop.Quit();
		// The stored lockedLevel of -1 is what the next session reads for the claimed level.
		Assert.Equal(-1, new DataStore<BravoMissionsDataModel>().Retrieve("Missions").missions["GET_BATTERIES"].lockedLevel);
	}

	[Fact]
	public void ANewMissionIsNoneOfTheOtherSlotsAndAClaimedRewardIsNotOfferedAgain()
	{
		// GET_BATTERIES comes back after its first level was claimed; the others were given more often.
		Saved(new[] { "GET_BATTERIES", "JUMP_OVER_OBSTACLE", "DODGE_OBSTACLE" }, ("GET_BATTERIES", 50, -1));
		RunbotSaveGame save = Player(1, 0, 2);
		BravoMissionManager missions = BravoMissionManager.Instance;
		foreach (string id in missions.SavedData.missions.Keys.Except(missions.SavedData.assignedMissions)) missions.SavedData.missions[id].timesAssigned = 9;
		GameOverMissionsPanel panel = MissionsPanel(null);
		panel.Open();
		Loop.Run(1f, Frame);
		MissionsMenuRow row = panel.missionRows[0];
		// Saved with value 50 but lockedLevel -1, the mission is not claimable, and tapping its
		// reward button pays nothing.
		Assert.False(Claimable(row));
		Tap(row.getRewardButton);
		Assert.Equal(0, save.batteryCells);

		// The skip must give a mission other than the two still in the slots: three distinct ids
		// afterwards.
		Tap(row.skipButton);
		Assert.Equal(0, save.bravoCoins);
		Assert.Equal(3, missions.SavedData.assignedMissions.Distinct().Count());
	}

	[Fact]
	public void ThePauseAndGameOverPanelsListTheAssignedMissions()
	{
		string[] assigned = { "GET_BATTERIES", "JUMP_OVER_OBSTACLE", "DODGE_OBSTACLE" };
		Saved(assigned, ("GET_BATTERIES", 50, 0));
		Player();
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		BravoMissionManager.Instance.InitializeOnPlayStart();
		// One panel serves as the template for both the game-over HUD and the pause menu.
		GameOverMissionsPanel template = MissionsPanel(null);
		List<string> listed = new List<string>();
		// Subscribes to each row's NewMissionAssignedEvent, so the ids are collected in row order
		// and can be compared with the slot order.
		System.Action<GameOverMissionsPanel> listen = p => { foreach (MissionsMenuRow r in p.missionRows) r.NewMissionAssignedEvent += m => listed.Add(m.missionUniqueId); };

		GameOverHud gameOver = Make("GameOverHud", go => {
			GameOverHud h = go.AddComponent<GameOverHud>();
			h.backButton = Button("Back", go.transform);
			h.customizeButton = Button("Customize", go.transform);
			h.nextButton = Button("Next", go.transform);
			h.exitButton = Button("Exit", go.transform);
			h.leftSide = Child("Left", go.transform).transform;
			h.rightSide = Child("Right", go.transform).transform;
			// The missions panel is second, after the EmptyPanel, and the test reads it back at
			// index 1.
			h.gameOverPanels = new GameOverPanel[] { Child("Scores", go.transform).AddComponent<EmptyPanel>(), template };
		}).GetComponent<GameOverHud>();
		// The listeners have to be added before Open, because Open raises the events being
		// counted.
		listen((GameOverMissionsPanel)gameOver.gameOverPanels[1]);
		gameOver.Open();
		Assert.Equal(assigned, listed);
		GameOverMissionsPanel shown = (GameOverMissionsPanel)gameOver.gameOverPanels[1];
		Assert.True(Claimable(shown.missionRows[0]));
		Assert.False(Claimable(shown.missionRows[1]) || Claimable(shown.missionRows[2]));

		// Cleared so the pause menu's rows are counted on their own.
		listed.Clear();
		GameObject hud = new GameObject("GameHud");
		PauseMenu pause = Make("PauseMenu", go => {
			go.transform.parent = hud.transform;
			PauseMenu p = go.AddComponent<PauseMenu>();
			p.continueButton = Button("Continue", go.transform);
			p.retryButton = Button("Retry", go.transform);
			p.exitButton = Button("Exit", go.transform);
			p.menuPauseElements = Child("Elements", go.transform);
			p.missionPanelAnchor = Child("Anchor", go.transform).transform;
			p.countDown = Text("CountDown", go.transform);
			p.missionPanel = template;
		}).GetComponent<PauseMenu>();
		// The pause menu's panel is checked as the anchor's first child, not through the template.
		shown = pause.missionPanelAnchor.GetChild(0).GetComponent<GameOverMissionsPanel>();
		listen(shown);
		pause.Open();
		Assert.Equal(assigned, listed);
		Assert.True(Claimable(shown.missionRows[0]));
		Assert.False(Claimable(shown.missionRows[1]) || Claimable(shown.missionRows[2]));
		// In the pause menu the panel's title stays hidden.
		Assert.False(shown.title.gameObject.activeSelf);
	}
}
