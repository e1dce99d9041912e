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
	public void WithNothingLeftToBuyTheIntroStartsAtOnce()
	{
		RunScene s = RunScene.Build();
		foreach (Refill.RefillSlot slot in s.refill.slots) Blackboard.Instance.saveData.SetUpgradeLevel(slot.item.upgradeType, 5);
		Loop.Step(Frame);
		Assert.False(s.refill.gameObject.activeSelf);
		Assert.Equal(GameMode.GAME_STATE.INTRO, s.gameMode.gameState);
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
		Loop.Run(0.1f, Frame);
		Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "PassNear");
		Loop.Run(1f, Frame);
		Near(new Vector3(0, 2, -2), camera.targetToFollow.localPosition);
		Assert.True(s.hud.pasiveRightArrow.activeSelf);
		Assert.Equal(20f, camera.smooth, 3);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void SwipesChangeLaneJumpAndSlideATapOnAnEnemyShootsItAndTheShieldButtonRaisesTheShield()
	{
		RunScene s = RunScene.Build();
		s.StartRun();
		Loop.Run(2f, Frame);
		Vector2 centre = new Vector2(640, 360);
		s.Swipe(centre, centre + new Vector2(120, 0));
		Assert.Equal(GameMode.RUNNING_PATHS.Right, s.controller.GetCurrentPath());
		Loop.Run(1f, Frame);
		Assert.True(s.player.transform.position.z < -2.5f);

		Animator anim = s.controller.anim;
		s.Swipe(centre, centre + new Vector2(0, 120));
		Assert.True(anim.GetBool("JumpWithoutObstacle"));
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.OnAction, s.player.currentState);
		// The animator reaches the jump and goes back to running.
		anim.Play("Base Layer.JumpWithoutObstacle");
		Loop.Run(0.2f, Frame);
		Assert.False(anim.GetBool("JumpWithoutObstacle"));
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Running, s.player.currentState);
		anim.Play("Base Layer.Locomotion");
		s.Swipe(centre, centre - new Vector2(0, 120));
		Assert.True(anim.GetBool("SlideWithoutObstacle"));

		// A finger that lands on an enemy fires the robot's laser at it.
		GameObject target = new GameObject("Target");
		target.tag = "Enemy";
		target.transform.position = s.player.botWeapon.shootPoint.position + s.player.transform.forward * 10;
		target.AddComponent<SphereCollider>();
		LifeModule targetLife = target.AddComponent<LifeModule>();
		targetLife.maxLife = 100;
		targetLife.Reset();
		Loop.Step(Frame);
		Vector2 onTarget = s.mainCamera.WorldToScreenPoint(target.transform.position);
		Input.mousePosition = onTarget;
		Input.SetTouches(new Touch { position = onTarget });
		Loop.Run(0.3f, Frame);
		Input.SetTouches();
		Assert.True(targetLife.GetLife() < 100);
		// Near the top while an enemy is on screen, a finger that drifts a little still taps.
		int taps = 0;
		s.input.OnActionEvent += _action => taps += _action == ActionTypes.ACTIONS.Tap ? 1 : 0;
		Loop.Step(Frame);
		s.Swipe(new Vector2(300, 600), new Vector2(330, 600));
		Assert.Equal(1, taps);

		// The shield button raises the shield for its active time, then waits for its cooldown.
		Loop.Run(1f, Frame);
		s.Tap(s.hud.shield);
		Assert.True(s.player.IsShieldEnabled());
		Loop.Run(s.player.robotSpecs.shieldActiveTime + 0.1f, Frame);
		Assert.False(s.player.IsShieldEnabled());
		s.Tap(s.hud.shield);
		Assert.False(s.player.IsShieldEnabled());
		Loop.Run(s.player.robotSpecs.shieldCooldown, Frame);
		s.Tap(s.hud.shield);
		Assert.True(s.player.IsShieldEnabled());
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheTiltOfTheDeviceMakesTheFlightAxesWithTheSignChosenInTheSave()
	{
		RunScene s = RunScene.Build();
		s.StartRun();
		Input.acceleration = new Vector3(0.5f, -0.3f, 0);
		Loop.Step(Frame);
		Assert.Equal(0.5f, s.controller.horizontalAxis, 3);
		Assert.Equal(0.3f, s.controller.verticalAxis, 3);
		Blackboard.Instance.saveData.acelerometerSymbol = -1;
		Loop.Step(Frame);
		Assert.Equal(-0.3f, s.controller.verticalAxis, 3);
	}

	static float Mission(string _id)
	{
		return BravoMissionManager.Instance.Get(_id).GetAccumulatedQuantity();
	}

	[Fact]
	public void BatteriesCoresAndEachPowerUpDoTheirWorkAndMoveTheirMissions()
	{
		RunScene s = RunScene.Build();
		RunbotSaveGame save = Blackboard.Instance.saveData;
		foreach (RunbotSaveGame.ROBOT_UPGRADES u in new[] { RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor, RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield,
			RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles }) {
			save.SetUpgradeLevel(u, 2);
			save.UpdateCharge(u, 1);
		}
		// The collect missions count while they are assigned.
		foreach (string id in new[] { "GET_BATTERIES", "GET_BATTERIES_IN_A_PLAY", "GET_POWERCORES", "COLLECT_AUTOARMOR", "COLLECT_AUTOSHIELD",
			"COLLECT_AUTOMISSILES", "COLLECT_MAGNETIC", "COLLECT_JETPACK" }) BravoMissionManager.Instance.Get(id).enabled = true;
		s.StartRun();
		s.Enter(s.startModule);
		s.Enter(s.director.lastModule);

		// A battery: energy and the run's batteries; a power core: the run's hard currency.
		s.life.LossLife(50, null);
		s.PickUp(s.modules.GetPowerItem());
		Assert.Equal(1, s.gameMode.GetPowerItems(GameMode.COIN_TYPE.Relative));
		Assert.InRange(s.life.GetLife(), 50.4f, 51f);
		s.PickUp(s.modules.GetBravoCoinItem());
		Assert.Equal(1, s.gameMode.GetBravoCoins(GameMode.COIN_TYPE.Relative));
		Assert.Equal(1, s.gameMode.GetPowerItems(GameMode.COIN_TYPE.Relative));
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { Mission("GET_BATTERIES"), Mission("GET_BATTERIES_IN_A_PLAY"), Mission("GET_POWERCORES") });

		// The refills add a charge each.
		s.PickUp(s.modules.GetPowerUp(PowerUp.POWERUP_TYPE.AutoArmorRefill).gameObject);
		s.PickUp(s.modules.GetPowerUp(PowerUp.POWERUP_TYPE.AutoShieldRefill).gameObject);
		s.PickUp(s.modules.GetPowerUp(PowerUp.POWERUP_TYPE.AutoShootRefill).gameObject);
		RunbotPlayer.RobotSpecs specs = s.player.robotSpecs;
		Assert.Equal(new[] { 2, 2, 2 }, new[] { specs.currentAutoArmorCharges, specs.currentAutoShieldCharges, specs.currentAutoShootCharges });
		Assert.Equal(2, save.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield));
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { Mission("COLLECT_AUTOARMOR"), Mission("COLLECT_AUTOSHIELD"), Mission("COLLECT_AUTOMISSILES") });

		// The multiplier raises the score multiplier and the HUD shows it.
		float multiplier = s.gameMode.GetCurrentScoreMultiplier();
		s.PickUp(s.modules.GetPowerUp(PowerUp.POWERUP_TYPE.ScoreMultiplier).gameObject);
		Assert.Equal(multiplier + 1, s.gameMode.GetCurrentScoreMultiplier());
		Assert.Equal("X" + (multiplier + 1), s.hud.multiplierText.Text);

		// The magnet widens the batteries' reach for its time.
		SphereCollider reach = s.modules.GetPowerItem().GetComponent<SphereCollider>();
		float radius = reach.radius;
		s.player.robotSpecs.magneticFieldSize = 4;
		s.PickUp(s.modules.GetPowerUp(PowerUp.POWERUP_TYPE.Magnetic).gameObject);
		Assert.True(s.player.robotParticles.magneticField.activeSelf);
		Assert.Equal(radius * 4, reach.radius);
		Assert.Equal(1f, Mission("COLLECT_MAGNETIC"));
		Loop.Run(specs.magneticFieldTime, Frame);
		Assert.Equal(radius, reach.radius);

		// The jetpack flies the robot, which the tilt steers, for its time, then lands it on a new module.
		s.PickUp(s.modules.GetPowerUp(PowerUp.POWERUP_TYPE.Jetpack).gameObject);
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Flying, s.player.currentState);
		Assert.True(s.director.FlyMode && Blackboard.Instance.godMode);
		s.controller.anim.Play("Flying.Flying");
		Loop.Step(Frame);
		Vector3 before = s.player.transform.position;
		Input.acceleration = new Vector3(0.8f, -0.6f, 0);
		Loop.Run(1f, Frame);
		Assert.True(Vector3.Dot(s.player.transform.position - before, s.player.transform.right) > 0.5f);
		Loop.Run(specs.afterBurnerTime, Frame);
		Assert.False(s.director.FlyMode || Blackboard.Instance.godMode);
		Assert.Equal("JetpackLanding", s.director.currentModule.moduleId);
		Assert.Equal(1f, Mission("COLLECT_JETPACK"));
		// (Some pool draws of the landing make the game log its own "rare case" of a module chain.)
		Assert.DoesNotContain(s.errors, e => !e.StartsWith("[ERROR] Rare case"));
	}

	[Fact]
	public void TheScoreIsTheDistanceRunByTheDifficultyFactorAndTheMultiplierAndTheHudShowsItAgainstTheRecord()
	{
		RunScene s = RunScene.Build();
		Blackboard.Instance.saveData.bestRecord = 20;
		Loop.Step(Frame);
		Assert.Equal("20", s.record.metersValue.GetText());
		s.StartRun();
		Assert.Equal(0f, s.gameMode.GetDistance());

		// Casual difficulty counts half of each unit run.
		s.player.transform.position += s.player.transform.forward * 10;
		Loop.Step(Frame);
		Assert.Equal(5f, s.gameMode.GetDistance(), 2);
		Assert.Equal("5", s.hud.meters.GetText());
		Assert.Equal("15", s.record.metersValue.GetText());
		s.PickUp(s.modules.GetPowerUp(PowerUp.POWERUP_TYPE.ScoreMultiplier).gameObject);
		float before = s.gameMode.GetDistance();
		s.player.transform.position += s.player.transform.forward * 10;
		Loop.Step(Frame);
		Assert.Equal(before + 10f, s.gameMode.GetDistance(), 2);
		Assert.Equal("X2", s.hud.multiplierText.Text);
		Assert.Equal(0.75f, s.hud.multiplierFillBarRenderer.material.GetFloat("_AlphaCut"), 3);
		// Past the record the HUD shows the distance as a new record.
		s.player.transform.position += s.player.transform.forward * 10;
		Loop.Step(Frame);
		Assert.Equal(((int)s.gameMode.GetDistance()).ToString(), s.record.metersValue.GetText());
		Assert.Equal("NEW_HIGHSCORE", s.record.metersTitle.GetKey());
		Assert.Empty(s.errors);
	}

	[Fact]
	public void HardcoreModeComesAfterTwoMinutesAtTheTopDifficulty()
	{
		RunScene s = RunScene.Build();
		s.StartRun();
		s.player.energyLoss = false;
		s.gameMode.ChangeDifficulty(9);
		Loop.Run(130f, 0.5f);
		Assert.False(s.gameMode.HardcoreMode);
		s.gameMode.ChangeDifficulty(10);
		Assert.Equal(1.5f, s.controller.animSpeed, 3);
		Loop.Run(119f, 0.5f);
		Assert.False(s.gameMode.HardcoreMode);
		Loop.Run(2f, 0.5f);
		Assert.True(s.gameMode.HardcoreMode);
		Assert.Empty(s.errors);
	}
}
