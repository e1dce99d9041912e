// The run: the refill screen and the intro lead to RUNNING; the endless track, the controls, the
// pickups, the score and the difficulty.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RunTests : GameTest
{
	readonly ITestOutputHelper output;
	public RunTests(ITestOutputHelper _output) { output = _output; }

	static void Near(Vector3 _expected, Vector3 _actual)
	{
		Assert.True((_expected - _actual).magnitude < 1e-3f, "expected " + _expected + ", got " + _actual);
	}

	[Fact]
	public void TheRefillScreenSellsAChargeAndItsPlayButtonStartsTheIntroThatEndsInARun()
	{
		RunScene s = RunScene.Build();
		Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, 1000);
		Loop.Step(Frame);
		Assert.Equal(GameMode.GAME_STATE.REFILLING, s.gameMode.gameState);
		Assert.True(s.refill.gameObject.activeSelf);

		// Buying the reactive armor's first level takes its cells and fills its first charge.
		Refill.RefillSlot armor = s.refill.slots[0];
		s.Tap(armor.item.buyButton);
		RunbotSaveGame save = Blackboard.Instance.saveData;
		Assert.Equal(700, save.batteryCells);
		Assert.Equal(1, save.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor));
		Assert.Equal(1, save.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor));
		Assert.Equal(Color.green, armor.chargesDisplay.charges[0].color);
		Assert.Equal("1000", armor.item.itemPrice.GetText());

		// Play: the first game's long intro plays; a tap skips to the short one, whose events
		// hand the camera to the player and start the run.
		s.Tap(s.refill.playButton);
		Assert.False(s.refill.gameObject.activeSelf);
		Assert.Equal(GameMode.GAME_STATE.INTRO, s.gameMode.gameState);
		Assert.True(s.intro1.IsPlaying);
		Assert.False(s.input.enabled);
		s.Tap(s.refill.playButton);
		Assert.False(s.intro1.gameObject.activeSelf);
		Assert.True(s.intro2.IsPlaying);
		Assert.True(Loop.RunUntil(() => s.gameMode.gameState == GameMode.GAME_STATE.RUNNING, 3f, Frame));
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Running, s.player.currentState);
		Assert.True(s.gameMode.introEnd1 && s.gameMode.introEnd2);
		Assert.True(s.mainCamera.GetComponent<RunbotCamera>().enabled);
		Assert.Equal(1, s.player.robotSpecs.currentAutoArmorCharges);
		Loop.Run(1f, Frame);
		Assert.True(s.input.enabled);
		Assert.False(s.gameMode.IntroMode);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void EnteringEachModuleLaysTheNextByTheDirectorsCountersAndReusesTheModulesLeftBehind()
	{
		RunScene s = RunScene.Build();
		s.StartRun();
		List<string> ids = new List<string>();
		List<Vector3> at = new List<Vector3>();
		List<int> items = new List<int>();
		List<Module> placed = new List<Module>();
		Module current = s.startModule;
		for (int i = 0; i < 11; i++) {
			if (current.cornerType == Module.CORNER_TYPE.Right) {
				// At the corner the player swipes right: the game turns to its new direction.
				s.Enter(current);
				current.GetComponentInChildren<CornerObstacle>().gameObject.SendMessage("OnTriggerEnter", s.player.collider);
				s.player.PlayerAction(ActionTypes.ACTIONS.Right);
			}
			else s.Enter(current);
			current = s.director.lastModule;
			placed.Add(current);
			ids.Add(current.moduleId);
			at.Add(current.transform.position);
			items.Add(current.items.Count(p => p is PowerItem && p.gameObject.activeSelf && p.transform.parent == current.transform));
			if (i < 6) Assert.Equal(1f, s.gameMode.difficulty.currentValue);
			Assert.Equal(i >= 7, EnemiesManager.Instance.ThereAreEnemiesInTheScreen());
		}
		output.WriteLine(string.Join(" ", ids));
		// Four plain modules, a corner on the fifth, the altitude change on the eighth (two plain
		// modules apart from the corner), the zone's final module on the eleventh.
		// The plain modules never repeat the one before, and the hard one waits for difficulty 2.
		Assert.Equal(new[] { 4, 7, 10 }, Enumerable.Range(0, 11).Where(i => placed[i] is AltitudeChangeModule || placed[i].cornerType != Module.CORNER_TYPE.None || placed[i].transitionZone != ModulesManager.ZONE.NONE));
		Assert.Equal(new[] { "RoofsCorner", "RoofsDown", "RoofsToFlying" }, new[] { ids[4], ids[7], ids[10] });
		Assert.DoesNotContain("RoofsHard", ids.GetRange(0, 6));
		for (int i = 1; i < ids.Count; i++) Assert.NotEqual(ids[i - 1], ids[i]);
		Assert.Equal("RoofsToFlying", ids[10]);
		Near(new Vector3(30, 0, 0), at[0]);
		Near(new Vector3(150, 0, 0), at[4]);
		Near(new Vector3(175, 0, -5), at[5]);
		Near(new Vector3(175, 0, -35), at[6]);
		Near(new Vector3(175, -10, -95), at[8]);
		Assert.Equal(2f, s.gameMode.difficulty.currentValue);
		// Each module carries the power items of its preset; modules three behind were released
		// and the pool handed them out again.
		Assert.Equal(3, items[0]);
		Assert.False(s.startModule.gameObject.activeSelf);
		Assert.True(placed.Distinct().Count() < placed.Count);

		// The zone's final module hands over to the flying zone's start module.
		s.Enter(placed[10]);
		Assert.Equal(ModulesManager.ZONE.FLYING, s.director.CurrentZone);
		Module flyingStart = System.Array.Find(Object.FindObjectsOfType<Module>(), m => m.moduleId == "FlyingStart");
		Assert.NotNull(flyingStart);
		Near(placed[10].transform.TransformPoint(new Vector3(0, 20, 40)), flyingStart.transform.position);
		// Leaving the zone of the enemies sends them away.
		Loop.Run(1f, Frame);
		Assert.False(EnemiesManager.Instance.ThereAreEnemiesInTheScreen());
		// A rare module comes when the raffle passes the cap.
		s.director.probabilityCapToSpawnRareModule = 0f;
		s.Enter(flyingStart);
		Assert.Equal("FlyingRare", s.director.lastModule.moduleId);
		s.director.probabilityCapToSpawnRareModule = 1f;
		s.Enter(s.director.lastModule);
		Assert.Equal("FlyingA", s.director.lastModule.moduleId);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheMethodNamesThatTheTrackHandsOnReachTheirMethods()
	{
		RunScene s = RunScene.Build();
		s.StartRun();
		RunbotCamera camera = s.mainCamera.GetComponent<RunbotCamera>();
		Module corner = s.modules.GetInstantiatedModuleFromPool(s.cornerModule);
		Module altitude = s.modules.GetInstantiatedModuleFromPool(s.altitudeModule);
		Module final = s.modules.GetInstantiatedModuleFromPool(s.finalModule);
		// The pools give their copies the component named by the prefab's poolable type.
		Assert.NotNull(corner.GetComponent<Poolable>());
		foreach (MonoBehaviour trigger in new MonoBehaviour[] { corner.GetComponentInChildren<CameraTrigger>(), corner.GetComponentInChildren<TutorialTrigger>(),
			altitude.GetComponentInChildren<SuperTrigger>(), final.GetComponentInChildren<GenericTriggerNotify>() }) {
			trigger.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		}
		Loop.Run(1f, Frame);
		Near(new Vector3(0, 2, -2), camera.targetToFollow.localPosition);
		Assert.True(s.hud.pasiveRightArrow.activeSelf);
		Assert.Equal(20f, camera.smooth, 3);
		Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "PassNear");
		Assert.Empty(s.errors);
	}
}
