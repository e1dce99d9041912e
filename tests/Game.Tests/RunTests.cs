// The run: the refill screen and the intro lead to RUNNING; the endless track, the controls, the
// pickups, the score and the difficulty.
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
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
}
