// The boot services: the save game, the server settings, localization, quality, sound and music.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

public class BootServicesTests : GameTest
{
	/// <summary>
	/// The save game lives in dataPath under the user's name plus ".json". The tests below store it
	/// with Environment.UserName as the key, and this is the file that key maps to.
	/// </summary>
	string SaveFile { get { return Path.Combine(dataPath, Environment.UserName + ".json"); } }

	#region Save game
	[Fact]
	public void PausingTheAppSavesAndTheNextWakeRollsTheDailyTotalOver()
	{
		Blackboard.Instance.showTutorial = false;
		RunbotSaveGame save = Blackboard.Instance.saveData;
		// This marks the last save as made yesterday. After the pause writes the file and
		// Loop.Reset reads it back, the 500 scored that day must move to lastDayTotalScore,
		// today's total must start at 0, and the day number must become today's.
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

	/// <summary>
	/// Both cases store a last-day total of 100 and a current total of 500. Stored 0 days ago, both
	/// are kept (100, 500). Stored 3 days ago, both are cleared (0, 0). This differs from the
	/// one-day gap in the test above, where 500 rolls into the last day.
	/// </summary>
	[Theory]
	[InlineData(0, 100, 500)]
	[InlineData(3, 0, 0)]
	public void TheDailyTotalKeepsOnTheSameDayAndClearsAfterAGap(int _daysAgo, float _lastDay, float _today)
	{
		RunbotSaveGame stored = new RunbotSaveGame();
		stored.lastYearDayNumber = DateTime.UtcNow.DayOfYear - _daysAgo;
		stored.lastDayTotalScore = 100;
		stored.currentDayTotalScore = 500;
		new DataStore<RunbotSaveGame>().Store(stored, Environment.UserName);

		RunbotSaveGame save = Blackboard.Instance.saveData;
		// A stored save exists, so the game must not treat this start as the first one.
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

	#region Server settings
	/// <summary>The settings server serves the file that the config object writes.</summary>
	HttpListener Serve(ServerDataSave _settings, out string _url)
	{
		string file = Path.Combine(dataPath, "config.json");
		new DataStore<ServerDataSave>().StoreAtPath(_settings, file);
		return Serve(File.ReadAllText(file), out _url);
	}

	static ServerDataSave Settings(int _version, float _interstitialTime)
	{
		// This starts from the dataSave of a fresh CreateServerDataConfig and overrides only the
		// version number and intersitialOpenTime. Every other field keeps that component's values.
		ServerDataSave settings = Make("ServerDataConfig", go => go.AddComponent<CreateServerDataConfig>()).GetComponent<CreateServerDataConfig>().dataSave;
		settings.versionNumber = _version;
		settings.intersitialOpenTime = _interstitialTime;
		return settings;
	}

	static LoadServerData StartLoader(string _url)
	{
		return Make("LoadServerData", go => go.AddComponent<LoadServerData>().serverURL = _url).GetComponent<LoadServerData>();
	}

	static bool RunUntilLogged(string _line)
	{
		bool seen = false;
		// Each logged text is checked for the wanted line. The loop polls every 5 ms up to its
		// limit of 30. The callback is cleared afterwards so that later tests do not keep writing
		// to this test's flag.
		Application.RegisterLogCallback((_text, _stack, _type) => seen |= _text.Contains(_line));
		bool result = Loop.RunUntil(() => { Thread.Sleep(5); return seen; }, 30f);
		Application.RegisterLogCallback(null);
		return result;
	}

	[Fact]
	public void DownloadedSettingsAreStoredAndReachTheirReaders()
	{
		// The served values are each meant to show up in a reader. Version 2 lands in the stored
		// "ServerData" entry. The interstitial time of 5 reaches AdsManager. An experience
		// multiplier of 1.5 turns 100 points into 150 experience. A power-core multiplier of 3
		// turns the director's step of 0.01 into 0.03, compared to 5 decimal places.
		ServerDataSave settings = Settings(2, 5f);
		settings.powerCoresProbabilityMultiplier = 3f;
		settings.serverExperienceMuliplier = 1.5f;
		string url;
		using (HttpListener server = Serve(settings, out url)) {
			GameObject go = Make("LoadServerData", g => { g.AddComponent<LoadServerData>().serverURL = url; g.AddComponent<AdsManager>(); });
			bool raised = false;
			// The handler is attached before the loop runs, so a load that finishes on the first
			// frames is still seen.
			LoadServerData.Instance.onLoadedServerData += () => raised = true;
			Assert.True(Loop.RunUntil(() => { Thread.Sleep(5); return raised; }, 30f));
			Assert.Equal(5f, go.GetComponent<AdsManager>().timeToPassBetweenFullScreenAds);
		}
		Assert.Equal(2, new DataStore<ServerDataSave>().Retrieve("ServerData").versionNumber);
		Assert.Equal(150f, RunbotSaveGame.GetExperienceBasedOnGamePoints(100f));
		GameDirector director = Make("GameDirector", g => {
			GameDirector d = g.AddComponent<GameDirector>();
			d.modulesToChangeDirection = new MinMax();
			d.modulesToChangeAltitude = new MinMax();
			d.bravoCoinprobabilityIncreaseStep = 0.01f;
		}).GetComponent<GameDirector>();
		Assert.Equal(0.03f, director.bravoCoinprobabilityIncreaseStep, 5);
	}

	[Fact]
	public void AnOlderOrFailedDownloadKeepsTheLocalSettings()
	{
		// The local settings are stored at version 3 with an interstitial time of 7, which is
		// newer than the served version 2.
		new DataStore<ServerDataSave>().Store(Settings(3, 7f), "ServerData");
		string url;
		using (HttpListener server = Serve(Settings(2, 5f), out url)) {
			StartLoader(url);
			// An ads manager made on its own reads the settings of the loader elsewhere.
			Assert.Equal(7f, AdsManager.Instance.timeToPassBetweenFullScreenAds);
			Assert.True(RunUntilLogged("Current server saved version is newer than server"));
		}
		// By now the using block has disposed the listener, so this second load finds nothing at
		// the URL. It must log the failure and keep interstitial time 7 and version 3.
		Loop.Reset();
		StartLoader(url);
		Assert.True(RunUntilLogged("Server file not loaded"));
		Assert.Equal(7f, LoadServerData.Instance.serverDataSave.intersitialOpenTime);
		Assert.Equal(3, new DataStore<ServerDataSave>().Retrieve("ServerData").versionNumber);
	}
	#endregion

	#region Localization
	[Fact]
	public void TextsShowInTheSystemLanguageWithEnglishAsTheFallback()
	{
		// With the system set to Spanish, the loaded language is expected to be English. The
		// finally block puts English back so that later tests start from the same language.
		Application.systemLanguage = SystemLanguage.Spanish;
		try {
			BravoTextMesh label = Make("Label", go => {
				go.AddComponent<TextMesh>().text = "SOUND_ON";
				go.AddComponent<MeshRenderer>();
				go.AddComponent<BravoTextMesh>().localizable = true;
			}).GetComponent<BravoTextMesh>();
			Assert.Equal("English", LocalizationManager.getInstance().getLanguageLoaded());
			Assert.Equal("Sound: On", label.GetText());
			// The placeholder "[VARIABLE_NAME]" in the SHOP_UNLOCK_AT text is replaced by "5".
			label.SetKey("SHOP_UNLOCK_AT", new[] { "[VARIABLE_NAME]" }, new[] { "5" });
			Assert.Equal("Unlocks at rank 5", label.GetText());
			label.SetKey("NO_SUCH_KEY");
			// A key with no text shows the key itself rather than an empty label.
			Assert.Equal("NO_SUCH_KEY", label.GetText());
		}
		finally {
			Application.systemLanguage = SystemLanguage.English;
		}
	}

	[Fact]
	public void EveryKeyTheMissionsAndUpgradesNameHasAText()
	{
		LocalizationManager texts = LocalizationManager.getInstance();
		foreach (BravoMission mission in Resources.LoadAll("Missions", typeof(BravoMission)))
			Assert.True(texts.ContainsKey(mission.descriptionKey), mission.descriptionKey);
		foreach (RobotUpgradesDefinition.RunBotAttribute attribute in Blackboard.Instance.GetComponent<RobotUpgradesDefinition>().attributes) {
			Assert.True(texts.ContainsKey(attribute.upgradeType.ToString()), attribute.name);
			foreach (RobotUpgradesDefinition.UpgradeLevelDefinition level in attribute.level)
				Assert.True(texts.ContainsKey(level.valueDescription), level.valueDescription);
		}
	}
	#endregion

	#region Quality
	[Fact]
	public void ALowFrameRateLowersTheQualityWhichIsKeptAndApplied()
	{
		// With a minimum acceptable frame rate of 40, the setting starts at Ultra. After five
		// seconds of frames it is expected to be Extreme.
		Make("Main Camera", go => go.AddComponent<FPSQualityAutoSetting>().minAcceptableFramerate = 40);
		Assert.Equal(QualitySettingsConfigurator.Quality.Ultra, QualitySettingsConfigurator.Instance.currentQualitySetting);
		Loop.Run(5f, Frame);
		Assert.Equal(QualitySettingsConfigurator.Quality.Extreme, QualitySettingsConfigurator.Instance.currentQualitySetting);

		// The next start keeps the quality and measures no more; a change reaches the objects that apply it.
		Loop.Quit();
		GameObject camera = Make("Main Camera", go => {
			go.AddComponent<MobileBloom>();
			go.AddComponent<SunShafts>();
			go.AddComponent<QualityAutoConfig>();
			go.AddComponent<FPSQualityAutoSetting>().minAcceptableFramerate = 40;
		});
		GameObject trees = Make("Trees", go => go.AddComponent<QualitySettingsDeactivateObject>().deactivateOn = QualitySettingsConfigurator.Quality.High);
		Light light = null;
		Make("Lamp", go => {
			light = go.AddComponent<Light>();
			QualitySettingsDeactivateComponent d = go.AddComponent<QualitySettingsDeactivateComponent>();
			d.deactivateOn = QualitySettingsConfigurator.Quality.High;
			d.componentsToDeactivate = new Behaviour[] { light };
		});
		Loop.Run(5f, Frame);
		// The new start must keep Extreme. At that level SunShafts is off, while bloom, the trees
		// and the lamp stay on.
		Assert.Equal(QualitySettingsConfigurator.Quality.Extreme, QualitySettingsConfigurator.Instance.currentQualitySetting);
		Assert.False(camera.GetComponent<SunShafts>().enabled);
		Assert.True(camera.GetComponent<MobileBloom>().enabled && trees.activeSelf && light.enabled);

		// Lowering the quality one step must turn off everything marked to go at High. That covers
		// bloom, the trees object and the light listed in componentsToDeactivate.
		QualitySettingsConfigurator.Instance.ChangeQuality(false);
		Assert.False(camera.GetComponent<MobileBloom>().enabled || trees.activeSelf || light.enabled);
	}

	[Fact]
	public void ADeviceWithLittleGraphicsMemoryStartsAtHigh()
	{
		// 128 of graphics memory must make the first quality setting High. The finally block
		// restores 512 for the tests that follow.
		SystemInfo.graphicsMemorySize = 128;
		try {
			Assert.Equal(QualitySettingsConfigurator.Quality.High, QualitySettingsConfigurator.Instance.currentQualitySetting);
		}
		finally {
			SystemInfo.graphicsMemorySize = 512;
		}
	}
	#endregion

	#region Sound and music
	[Fact]
	public void SwitchingSoundAndMusicOffSilencesThemAndIsSaved()
	{
		Blackboard.Instance.showTutorial = false;
		AudioClip clip = new AudioClip { name = "Jump" };
		MusicManager.Instance.Play(new AudioClip { name = "Song" });
		Assert.True(MusicManager.Instance.audio.isPlaying);
		Assert.Equal(0.6f, MusicManager.Instance.audio.volume);

		// Both calls return the new state, so false means the sound or music is now off. Turning
		// music off stops it playing.
		Assert.False(Blackboard.Instance.SetSoundState());
		Assert.False(Blackboard.Instance.SetMusicState());
		Assert.False(MusicManager.Instance.audio.isPlaying);
		// With sound off, the sounds still play at volume 0: one 2D sound and one 3D sound placed
		// at x = 5.
		SoundManager.Instance.Play2DSound(clip);
		SoundManager.Instance.Play3DSound(clip, 1f, 10f, new Vector3(5f, 0f, 0f));
		AudioSource[] playing = SoundManager.Instance.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).ToArray();
		Assert.Equal(2, playing.Length);
		Assert.All(playing, a => Assert.Equal(0f, a.volume));
		Assert.Contains(playing, a => a.transform.position.x == 5f);

		Assert.True(Blackboard.Instance.SetMusicState());
		Assert.True(MusicManager.Instance.audio.isPlaying);
		// After the reset the save must hold the choices. Sound volume is 0, and music is back at
		// 0.6 because it was turned on again.
		Loop.Reset();
		Assert.Equal(0f, Blackboard.Instance.saveData.soundVolume);
		Assert.Equal(0.6f, Blackboard.Instance.saveData.musicVolume);
		Assert.True(Blackboard.Instance.SetSoundState());
		// Here the 0.5 passed to Play2DSound must be the volume of the one source playing on the
		// manager itself.
		SoundManager.Instance.Play2DSound(clip, 1f, 0f, 0.5f);
		Assert.Equal(0.5f, SoundManager.Instance.GetComponents<AudioSource>().Single(a => a.isPlaying).volume);
	}

	[Fact]
	public void MusicVolumeAndPitchFadeAndAStopStaysStopped()
	{
		MusicManager music = MusicManager.Instance;
		music.Play(new AudioClip { name = "Song" });
		// Volume fades from 0.6 to 0 and pitch from 1 to 2 over one second. Halfway through, at
		// 0.5 s, that gives about 0.3 and 1.5, which the ranges allow for.
		music.SetVolume(0f, 1f);
		music.SetPitch(1f, 2f, 1f);
		Loop.Run(0.5f, Frame);
		Assert.InRange(music.audio.volume, 0.2f, 0.4f);
		Assert.InRange(music.audio.pitch, 1.4f, 1.6f);
		Loop.Run(0.6f, Frame);
		// After 1.1 s both fades have ended. A volume that has faded to 0 also stops the music.
		Assert.Equal(0f, music.audio.volume);
		Assert.Equal(2f, music.audio.pitch);
		Assert.False(music.audio.isPlaying);

		// Fading back up restarts playback. After an explicit Stop, though, a new volume must not
		// start it again.
		music.SetVolume(0.6f, 0.5f);
		Loop.Run(0.6f, Frame);
		Assert.True(music.audio.isPlaying);
		music.Stop();
		music.SetVolume(0.2f);
		Assert.False(music.audio.isPlaying);
	}
	#endregion
}
