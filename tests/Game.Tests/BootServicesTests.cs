// The boot services: the save game, the server settings, localization, quality, sound and music.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BootServicesTests : GameTest
{
	string SaveFile { get { return Path.Combine(dataPath, Environment.UserName + ".json"); } }

	#region Save game
	[Fact]
	public void PausingTheAppSavesAndTheNextWakeRollsTheDailyTotalOver()
	{
		Blackboard.Instance.showTutorial = false;
		RunbotSaveGame save = Blackboard.Instance.saveData;
		save.lastYearDayNumber = DateTime.UtcNow.DayOfYear - 1;
		save.currentDayTotalScore = 500;
		Loop.Pause(true);
		Assert.True(File.Exists(SaveFile));

		Loop.Reset();
		save = Blackboard.Instance.saveData;
		Assert.True(save.exitted);
		Assert.Equal(500, save.lastDayTotalScore);
		Assert.Equal(0, save.currentDayTotalScore);
		Assert.Equal(DateTime.UtcNow.DayOfYear, save.lastYearDayNumber);
	}

	[Theory]
	[InlineData(0, 500, 500)]
	[InlineData(3, 0, 0)]
	public void TheDailyTotalKeepsOnTheSameDayAndClearsAfterAGap(int _daysAgo, float _lastDay, float _today)
	{
		RunbotSaveGame stored = new RunbotSaveGame();
		stored.lastYearDayNumber = DateTime.UtcNow.DayOfYear - _daysAgo;
		stored.lastDayTotalScore = 100;
		stored.currentDayTotalScore = 500;
		new DataStore<RunbotSaveGame>().Store(stored, Environment.UserName);

		RunbotSaveGame save = Blackboard.Instance.saveData;
		Assert.False(Blackboard.Instance.firstTime);
		Assert.Equal(_lastDay, save.lastDayTotalScore);
		Assert.Equal(_today, save.currentDayTotalScore);
	}

	[Fact]
	public void NothingIsWrittenWhileSavingIsOff()
	{
		Blackboard.Instance.showTutorial = false;
		Blackboard.Instance.enableSaveGame = false;
		Loop.Pause(true);
		Assert.False(File.Exists(SaveFile));
	}
	#endregion
}
