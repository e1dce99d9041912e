// The start: the splash loads the save and hands over to the game or the menu; the save round trip.
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	static void RunSplash()
	{
		// The splash scene is built by Program.BuildSplash whenever "MenuSplash" is loaded.
		Loop.RegisterScene("MenuSplash", Program.BuildSplash);
		Application.LoadLevel("MenuSplash");
		// The splash is done once another level is loaded. Up to 10 s are allowed for that.
		Assert.True(Loop.RunUntil(() => Application.loadedLevelName != "MenuSplash", 10f, Frame));
	}

	[Fact]
	public void FirstRunGoesToTheGameAndALaterRunToTheMenu()
	{
		// The token list is cleared so that an install event found below comes from this run.
		com.adjust.sdk.Adjust.trackedEventTokens.Clear();
		RunSplash();
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.True(Blackboard.Instance.firstTime);
		Assert.NotNull(Blackboard.Instance.saveData);
		Assert.Contains("ADJUST_INSTALL_EVENT_TOKEN", com.adjust.sdk.Adjust.trackedEventTokens);

		// The tutorial's end clears the flags, and the save is written.
		Blackboard.Instance.showTutorial = false;
		Blackboard.Instance.firstTime = false;
		Blackboard.Instance.SaveGame();
		// The save is one JSON file in dataPath, named after the user name.
		Assert.True(File.Exists(Path.Combine(dataPath, System.Environment.UserName + ".json")));

		// Loop.Reset starts over without the loaded Blackboard, so the second splash reads the
		// file just written and goes to MainMenu.
		Loop.Reset();
		RunSplash();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.False(Blackboard.Instance.firstTime);
	}

	[Fact]
	public void TheSaveComesBackAsItWasWritten()
	{
		RunSplash();
		RunbotSaveGame save = Blackboard.Instance.saveData;
		Blackboard.Instance.showTutorial = false;
		save.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, 1234);
		save.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, 7);
		save.bestRecord = 321f;
		save.currentArmor = "Armor2";
		Blackboard.Instance.SaveGame();

		Loop.Reset();
		// LoadGame reads the file back as a new object; the fields set above must survive the
		// round trip.
		RunbotSaveGame loaded = Blackboard.Instance.LoadGame();
		Assert.NotSame(save, loaded);
		Assert.Equal(save.batteryCells, loaded.batteryCells);
		Assert.Equal(save.bravoCoins, loaded.bravoCoins);
		Assert.Equal(321f, loaded.bestRecord);
		Assert.Equal("Armor2", loaded.currentArmor);
		Assert.False(Blackboard.Instance.firstTime);
	}

	[Fact]
	public void NothingIsWrittenWhileTheTutorialShows()
	{
		RunSplash();
		// The tutorial flag is left as the first run sets it, so SaveGame writes no file.
		Blackboard.Instance.SaveGame();
		Assert.False(File.Exists(Path.Combine(dataPath, System.Environment.UserName + ".json")));
	}
}
