// Tools, demo scripts and debug aids: the Xcode project writer, screenshots, the ads test screens, the
// effect and demo scripts over frames, the on-screen console and the debug keys.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.gi.adslibrary;
using UnityEditor.XCodeEditor.AdsLib;
using UnityEngine;
using Xunit;

public class ToolsTests : GameTest
{
	/// <summary>
	/// Collects every Unity log message, as in ServicesTests; each test gets a fresh list.
	/// </summary>
	readonly List<string> log = new List<string>();

	public ToolsTests()
	{
		Application.RegisterLogCallback((_text, _stack, _type) => log.Add(_text));
	}

	/// <summary>
	/// A minimal project object: a dictionary holding only its isa kind.
	/// </summary>
	static PBXDictionary Entry(string _isa)
	{
		PBXDictionary d = new PBXDictionary();
		d.Add("isa", _isa);
		return d;
	}

	static void Press(string _guiButton)
	{
		// The named GUI button is pressed, then one frame runs so its OnGUI handler acts on the
		// press.
		GUI.Press(_guiButton);
		Loop.Step(Frame);
	}

	/// <summary>Width and height from a PNG's header.</summary>
	static int[] PngSize(string _file)
	{
		byte[] png = File.ReadAllBytes(_file);
		// In a PNG, the IHDR chunk holds width and height as big-endian 32-bit integers at bytes
		// 16 and 20. For example, bytes 0, 0, 1, 224 give 480.
		return new[] { 16, 20 }.Select(at => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3]).ToArray();
	}

	[Fact]
	public void BuildPhasesAreTakenByKindAndKeyedByTheirGuid()
	{
		PBXDictionary objects = new PBXDictionary();
		objects.Add("A1", Entry("PBXSourcesBuildPhase"));
		objects.Add("B2", Entry("PBXFrameworksBuildPhase"));
		objects.Add("C3", Entry("PBXSourcesBuildPhase"));

		// The typed view keeps only the entries whose isa matches, here A1 and C3. Each object's
		// guid is its key.
		PBXDictionary<PBXSourcesBuildPhase> sources = new PBXDictionary<PBXSourcesBuildPhase>(objects);
		Assert.Equal(new[] { "A1", "C3" }, sources.Keys);
		Assert.Equal("C3", sources["C3"].guid);

		PBXDictionary<PBXSourcesBuildPhase> merged = new PBXDictionary<PBXSourcesBuildPhase>();
		merged.Add(new PBXSourcesBuildPhase("D4", Entry("PBXSourcesBuildPhase")));
		// Adding a second phase with the same guid throws ArgumentException rather than
		// overwriting the first.
		Assert.Throws<System.ArgumentException>(() => merged.Add(new PBXSourcesBuildPhase("D4", Entry("PBXSourcesBuildPhase"))));
	}

	[Fact]
	public void AProjectsPhasesReadByKindAndWrittenBackKeepEveryEntry()
	{
		PBXDictionary objects = new PBXDictionary();
		string[] kinds = { "PBXSourcesBuildPhase", "PBXFrameworksBuildPhase", "PBXResourcesBuildPhase", "PBXShellScriptBuildPhase", "PBXCopyFilesBuildPhase" };
		for (int i = 0; i < kinds.Length; i++) objects.Add("G" + i, Entry(kinds[i]));

		PBXDictionary written = new PBXDictionary();
		// Each kind's typed view is appended into one dictionary. Together the five views must
		// give back all five keys, with each entry now an object of its own kind.
		written.Append(new PBXDictionary<PBXSourcesBuildPhase>(objects));
		written.Append(new PBXDictionary<PBXFrameworksBuildPhase>(objects));
		written.Append(new PBXDictionary<PBXResourcesBuildPhase>(objects));
		written.Append(new PBXDictionary<PBXShellScriptBuildPhase>(objects));
		written.Append(new PBXDictionary<PBXCopyFilesBuildPhase>(objects));
		Assert.Equal(objects.Keys.OrderBy(k => k), written.Keys.OrderBy(k => k));
		Assert.IsType<PBXShellScriptBuildPhase>(written["G3"]);
		Assert.Equal("G3", ((PBXObject)written["G3"]).guid);
	}

	[Fact]
	public void TheScreenshotKeyWritesAPngOfTheScreenTimesTheMultiplierAndTheOtherKeyTogglesPause()
	{
		// With a multiplier of 2, the PNG is twice the screen's width and height.
		Make("Screenshots", go => go.AddComponent<ScreenShotTaker>().resolutionMultiplier = 2);
		Key(KeyCode.Alpha1);
		string shot = Assert.Single(Directory.GetFiles(dataPath, "Screenshot*.png"));
		Assert.Equal(new[] { Screen.width * 2, Screen.height * 2 }, PngSize(shot));
		// Alpha2 toggles the time scale between 0 and 1.
		Key(KeyCode.Alpha2);
		Assert.Equal(0f, Time.timeScale);
		Key(KeyCode.Alpha2);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void MarketingShotsAreRenderedForEachMasterLanguageAndSizeThenCalledBack()
	{
		Camera camera = Make("Main Camera", go => { go.tag = "MainCamera"; go.AddComponent<Camera>().orthographic = true; }).camera;
		MarketingScreenshots marketing = Make("Marketing", go => {
			MarketingScreenshots m = go.AddComponent<MarketingScreenshots>();
			m.canvas = new GameObject("Canvas");
			m.canvas.AddComponent<MeshRenderer>().sharedMaterial = new Material("Canvas");
			// Run is a landscape master and Shop a portrait master.
			m.masters = new[] { new Texture2D(1024, 768) { name = "Run" }, new Texture2D(640, 960) { name = "Shop" } };
			m.enabledMasters = new[] { true, true };
			m.languages = new List<string> { "English", "Spanish" };
			m.publishingPlatforms = new[] { new MarketingScreenshots.PublishingPlatform { name = "Store", platformScreenshots = new[] {
				new MarketingScreenshots.ScreenshotData { name = "Phone", width = 480, height = 320 },
				new MarketingScreenshots.ScreenshotData { name = "Tablet", width = 400, height = 300 } } } };
		}).GetComponent<MarketingScreenshots>();
		// The original orthographic size is 5 at a 4:3 aspect.
		marketing.SetOriginalOrthographicSize(5f, 4f / 3f);

		int calls = 0;
		string folder = Path.Combine(dataPath, "Marketing");
		marketing.TakeScreenshots(() => calls++, folder);
		Loop.Step(Frame);
		// For the first 480x320 shot (aspect 1.5), the size becomes 5 / (1.5 / (4/3)) = 5 / 1.125,
		// about 4.444.
		Assert.Equal(5f / (1.5f / (4f / 3f)), camera.orthographicSize, 3);
		// 2 masters × 2 languages × 2 sizes give 8 shots, with one callback each.
		Assert.True(Loop.RunUntil(() => calls == 8, 10f, Frame));
		string store = Path.Combine(folder, "Store");
		Assert.Equal(8, Directory.GetFiles(store).Length);
		Assert.Equal(new[] { 480, 320 }, PngSize(Path.Combine(store, "Run__Phone_480x320_Spanish.png")));
		// The portrait Shop master swaps the size's sides, so the 400x300 tablet shot comes out
		// 300 wide and 400 high.
		Assert.Equal(new[] { 300, 400 }, PngSize(Path.Combine(store, "Shop__Tablet_400x300_English.png")));
		// After the shots, the camera renders to the screen again.
		Assert.Null(camera.targetTexture);

		// A caption of one word too wide for its box keeps the word when it may wrap.
		marketing.instancedScreenshotText = Make("ScreenshotText", go => go.AddComponent<MeshRenderer>()).AddComponent<Unity3DText>();
		// The text box is only 0.5 wide, narrower than the word. multiLine is set so the caption
		// may wrap.
		marketing.masterLocalizedTexts = new[] { new MarketingScreenshots.MasterLocalizationData { multiLine = true, originalTextScale = 1, textBoundings = new Vector2(0.5f, 2) } };
		marketing.AddLanguage("English");
		marketing.SetTextForMaster(0, "English", "Runbot");
		marketing.PreviewLanguage(0, 0);
		Assert.Equal("Runbot", marketing.GetTextForMaster(0, "English"));
		Assert.Equal("Runbot", marketing.instancedScreenshotText.GetText());
	}

	[Fact]
	public void TheAdsTestScreensHandTheirConfigToTheBindingAndTheirButtonsServeAds()
	{
		AdsTest screen = Make("AdsTest", go => go.AddComponent<AdsTest>()).GetComponent<AdsTest>();
		screen.ShowBanner();
		Assert.True(AdsLibBinding.BannerShown);
		// Showing before caching only logs a warning. After CacheInterstitial the same call shows
		// the ad.
		screen.ShowCachedInterstitial();
		Assert.Contains(" *** Warning: Interstitial not cached", log);
		screen.CacheInterstitial();
		screen.ShowCachedInterstitial();
		Assert.Contains(" *** Interstitial cached. Showing right now...", log);
		Assert.True(AdsLibBinding.InterstitialShown);
		AdsLibBinding.CloseInterstitial();

		AdsTestAndroidAgencies agencies = Make("Agencies", go => go.AddComponent<AdsTestAndroidAgencies>()).GetComponent<AdsTestAndroidAgencies>();
		agencies.ShowInterstitialChartboost();
		// The Chartboost interstitial has not appeared at 6.5 s but has by 7.5 s.
		Loop.Run(6.5f);
		Assert.False(AdsLibBinding.InterstitialShown);
		Loop.Run(1f);
		Assert.True(AdsLibBinding.InterstitialShown);
		AdsLibBinding.CloseInterstitial();
		// Going back loads the level named "Scene".
		agencies.BackToMainScene();
		Assert.Equal("Scene", Application.loadedLevelName);
	}

	[Fact]
	public void EffectScriptsTurnMoveAndPulseOverFrames()
	{
		Transform spin = Make("Spin", go => go.AddComponent<CFX2_AutoRotate>()).transform;
		Transform turn = Make("Turn", go => go.AddComponent<RotateAnim>().speed = new Vector3(0, 0, 90)).transform;
		Transform center = new GameObject("Center").transform;
		Transform orbit = Make("DemoCamera", go => {
			go.transform.position = new Vector3(10, 0, 0);
			go.AddComponent<CFX_Demo_RotateCamera>().rotationCenter = center;
		}).transform;
		Transform shot = Make("Shot", go => {
			CFX_Demo_RandomDirectionTranslate t = go.AddComponent<CFX_Demo_RandomDirectionTranslate>();
			// With a zero axis the move keeps to baseDir: 30 units along z after one second.
			t.axis = Vector3.zero;
			t.baseDir = Vector3.forward;
		}).transform;
		Transform randomDir = Make("RandomDir", go => go.AddComponent<CFX_Demo_RandomDir>().max = new Vector3(0, 90, 0)).transform;
		Transform pulse = Make("Pulse", go => go.AddComponent<ScalePulseAnim>().pulseSpeed = 1f).transform;

		// The pulse shrinks to half its scale (at 0.87 s: it moves the whole vector) and turns back.
		Loop.Run(1f);
		Assert.InRange(pulse.localScale.x, 0.55f, 0.6f);
		// After one second: 40° of spin about y, 90° of turn at 90°/s about z, and an orbit of 30°
		// around the centre at a steady radius of 10.
		Assert.Equal(40f, spin.eulerAngles.y, 1);
		Assert.Equal(90f, turn.eulerAngles.z, 1);
		Assert.Equal(30f, Vector3.Angle(Vector3.right, orbit.position), 1);
		Assert.Equal(10f, orbit.position.magnitude, 3);
		Assert.Equal(30f, shot.position.z, 1);
		// The random direction stays within the given maximum of 90° about y.
		Assert.InRange(randomDir.eulerAngles.y, 0f, 90f);
	}

	[Fact]
	public void DemoObjectsDestroyDeactivateFlickerToggleAndStrikeOverFrames()
	{
		ParticleSystem burst = null, spark = null;
		GameObject burstObject = Make("Burst", go => {
			burst = go.AddComponent<ParticleSystem>();
			burst.loop = false;
			burst.duration = 1f;
			go.AddComponent<CFX_AutoDestructShuriken>();
		});
		GameObject sparkObject = Make("Spark", go => {
			spark = go.AddComponent<ParticleSystem>();
			spark.loop = false;
			spark.duration = 1f;
			// With OnlyDeactivate set, this effect is switched off instead of destroyed when it
			// ends.
			go.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
		});
		burst.Play();
		spark.Play();
		GameObject holder = Make("Holder", go => {
			new GameObject("Child").transform.parent = go.transform;
			go.AddComponent<CFX_AutodestructWhenNoChildren>();
		});
		GameObject demoOnly = Make("DemoOnly", go => go.AddComponent<ToggleInDemo>().enable = true);
		GameObject fullOnly = Make("FullOnly", go => go.AddComponent<ToggleInDemo>());
		Make("WorkInProgress", go => go.AddComponent<WorkInProgress>());
		Renderer lamp = Make("Lamp", go => {
			go.AddComponent<MeshRenderer>();
			Flickering f = go.AddComponent<Flickering>();
			f.timeOn = 0.5f;
			f.timeOff = 0.25f;
		}).renderer;
		// ToggleInDemo acts as soon as it is added: with enable set the object is deactivated, and
		// without it the object stays active.
		Assert.False(demoOnly.activeSelf);
		Assert.True(fullOnly.activeSelf);

		// The lamp is on for 0.5 s and off for 0.25 s. At 0.6 s it is off; at 0.9 s it is on
		// again.
		Loop.Run(0.6f);
		Assert.False(lamp.enabled);
		Loop.Run(0.3f);
		Assert.True(lamp.enabled);
		Assert.True(burstObject != null && holder != null);
		// At 1.6 s the 1 s bursts have ended: one is destroyed and the other only deactivated.
		Loop.Run(0.7f);
		Assert.True(burstObject == null);
		Assert.True(sparkObject != null && !sparkObject.activeSelf);
		Object.Destroy(holder.transform.GetChild(0).gameObject);
		// Destroy takes effect at the end of the frame, so the holder only notices on a later
		// frame that it has no children left. Two frames are run.
		Loop.Run(2 * Frame);
		Assert.True(holder == null);
		// WorkInProgress survives the level change; the lamp does not.
		Application.LoadLevel("Next");
		Assert.NotNull(GameObject.Find("WorkInProgress"));
		Assert.Null(GameObject.Find("Lamp"));

		// Thunder: the sky flashes white while the beam's bolts appear one by one, then all goes back.
		RenderSettings.skybox = new Material("Sky");
		RenderSettings.skybox.SetColor("_Tint", Color.grey);
		GameObject beam = new GameObject("Beam");
		for (int i = 0; i < 3; i++) {
			GameObject bolt = new GameObject("Bolt" + i);
			bolt.transform.parent = beam.transform;
			bolt.SetActive(false);
		}
		beam.SetActive(false);
		Thunder thunder = Make("Thunder", go => {
			Thunder t = go.AddComponent<Thunder>();
			t.beams = new[] { beam };
			t.thunderClips = new[] { new AudioClip { name = "Boom" } };
			t.hudThunder = new GameObject("Flash");
			t.hudThunder.AddComponent<MeshRenderer>();
		}).GetComponent<Thunder>();
		thunder.launchThunder();
		// Launching a thunder turns the sky's tint white at once and plays the clip through the
		// SoundManager's audio sources.
		Assert.Equal(Color.white, RenderSettings.skybox.GetColor("_Tint"));
		Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "Boom");
		Loop.Run(0.2f);
		// By 0.2 s the last bolt is shown and the tint is grey again. By 0.5 s the beam and its
		// bolts are hidden.
		Assert.True(beam.activeSelf && beam.transform.GetChild(2).gameObject.activeSelf);
		Assert.Equal(Color.grey, RenderSettings.skybox.GetColor("_Tint"));
		Loop.Run(0.3f);
		Assert.False(beam.activeSelf || beam.transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void DemoGuiShowsItsTextAndItsButtonsReloadOrChangeTheLevel()
	{
		Loop.RegisterScene("Roofs", () => {
			GameObject demo = new GameObject("DemoGui");
			demo.AddComponent<ChangeLevelDemo>();
			demo.AddComponent<ResetLevel>();
			// DemoScript is added while the object is inactive, so guiSkin is set before its Awake
			// and OnEnable run.
			demo.SetActive(false);
			demo.AddComponent<DemoScript>().guiSkin = new GUISkin();
			demo.SetActive(true);
		});
		Application.LoadLevel("Roofs");
		GameObject first = GameObject.Find("DemoGui");
		Loop.Step(Frame);
		Assert.Contains("Click Here", GUI.shown);
		Press("Reset");
		Assert.Equal("Roofs", Application.loadedLevelName);
		// Reset reloads Roofs, so the first DemoGui is gone and a new one stands in its place.
		Assert.True(first == null && GameObject.Find("DemoGui") != null);
		Press("Fly");
		Assert.Equal("FlightTest", Application.loadedLevelName);
	}

	[Fact]
	public void TheConsoleKeepsAndShowsTheLogAndItsButtonsHideAndClearIt()
	{
		GameObject older = Make("OldConsole", go => go.AddComponent<OnGUIConsole>());
		Make("Console", go => go.AddComponent<OnGUIConsole>());
		Debug.LogWarning("low battery");
		Loop.Step(Frame);
		// The newer console removes the older one within a frame.
		Assert.True(older == null);
		// Each log line is shown with two trailing spaces. Hide toggles the text off and back on;
		// Clear empties it.
		Assert.Contains("low battery  ", GUI.shown);
		Press("Hide");
		Assert.DoesNotContain("low battery  ", GUI.shown);
		Press("Hide");
		Assert.Contains("low battery  ", GUI.shown);
		Press("Clear");
		Assert.DoesNotContain("low battery  ", GUI.shown);
	}

	[Fact]
	public void TheFpsCounterRunsInDebugBuildsAndTheMoneyKeysInTheEditor()
	{
		// Outside a debug build, the counter's object is destroyed on the first frame.
		GameObject released = Make("Fps", go => { go.AddComponent<GUIText>(); go.AddComponent<FpsCounter>(); });
		Loop.Step(Frame);
		Assert.True(released == null);
		Debug.isDebugBuild = true;
		GUIText fps = Make("Fps", go => { go.AddComponent<GUIText>(); go.AddComponent<FpsCounter>(); }).guiText;
		// At 60 frames per second the text reads 60.00 in green. At 0.125 s frames it reads 8.00
		// in red.
		Loop.Run(0.6f, 1f / 60f);
		Assert.Equal("60.00 FPS", fps.text);
		Assert.Equal(Color.green, fps.material.color);
		Loop.Run(1.2f, 0.125f);
		Assert.Equal("8.00 FPS", fps.text);
		Assert.Equal(Color.red, fps.material.color);

		RunbotSaveGame save = Blackboard.Instance.saveData;
		int batteries = save.batteryCells, cores = save.bravoCoins;
		// Outside the editor, the money keys change nothing.
		Key(KeyCode.Plus);
		Assert.Equal(batteries, save.batteryCells);
		Application.isEditor = true;
		Key(KeyCode.Plus);
		Key(KeyCode.Plus);
		Key(KeyCode.Minus);
		Key(KeyCode.O);
		// In the editor, two Plus presses, one Minus and one O leave the balances 100 batteries
		// and 10 cores higher.
		Assert.Equal(batteries + 100, save.batteryCells);
		Assert.Equal(cores + 10, save.bravoCoins);
	}

	[Fact]
	public void TheModuleOverlayAndTheProbesFollowTheCurrentModule()
	{
		Debug.isDebugBuild = true;
		Blackboard.Instance.demoVersion = true;
		Make("GameMode", go => {
			GameMode mode = go.AddComponent<GameMode>();
			mode.difficulty = new MinMax { min = 3, max = 9 };
			mode.enabled = false;
		});
		Make("GameDirector", go => {
			GameDirector director = go.AddComponent<GameDirector>();
			director.modulesToChangeDirection = new MinMax();
			director.modulesToChangeAltitude = new MinMax();
			director.enabled = false;
		});
		Make("Player", go => { go.tag = "Player"; go.transform.position = new Vector3(5, 2, 0); });
		// Only probes whose moduleId matches the current module's "roof" count. The tower probes
		// are skipped.
		GameDirector.Instance.currentModule = Make("Roof", go => go.AddComponent<Module>().moduleId = "roof").GetComponent<Module>();
		GameDirector.Instance.currentModule.transform.position = new Vector3(100, 0, 0);
		Transform otherProbes = Make("TowerProbes", go => go.AddComponent<Module>().moduleId = "tower").transform;
		Transform roofProbes = Make("RoofProbes", go => go.AddComponent<Module>().moduleId = "roof").transform;
		roofProbes.position = new Vector3(103, 7, -2);
		Transform probes = Make("Probes", go => go.AddComponent<ProbesHelper>().modules = new[] { otherProbes, roofProbes }).transform;
		GUIText overlay = Make("PresetName", go => go.AddComponent<PresetNameGUIText>()).guiText;
		Loop.Step(Frame);
		// The expected position matches the player's x of 5 plus the 3 that the roof probes lie
		// ahead of the module in x, with the player's y and the probes' z.
		Assert.Equal(new Vector3(8, 2, -2), probes.position);
		// The overlay shows the module's object name, a space and a line break, then the
		// difficulty's min of 3.
		Assert.Equal("Roof \n3", overlay.text);
	}

	[Fact]
	public void PresetsAreAuthoredOnAModuleColumnByColumnAndCopied()
	{
		Make("ModulesManager", go => {
			ModulesManager m = go.AddComponent<ModulesManager>();
			m.availibleModulesByZone = new ModulesManager.ZoneModulesCollection[0];
			m.availibleObstacles = new AbstractTrackElement[0];
			m.powerUps = new PowerUp[0];
			m.tutorialModules = new ModulesManager.TutorialEntry[0];
			m.moduleToLandWithJetpack = new GameObject("Landing").AddComponent<Module>();
			m.powerItem = m.powerItemX3 = m.bravoCoinItem = new GameObject("Item");
			// A row separation of 4 gives columns A, B and C at offsets 0, 4 and 8.
			m.obstaclesRowSeparation = 4f;
		});
		Module roof = Make("Roof", go => go.AddComponent<Module>().length = 20f).GetComponent<Module>();
		Preset preset = roof.AddNewPreset(Vector3.right, 3, 2);
		preset.AddColumn(3, Vector3.right);
		Assert.Equal("Roof0", preset.name);
		Assert.Equal(new[] { "A:0", "B:4", "C:8" }, preset.columns.Select(c => c.name + ":" + c.columnAxisOffset));
		Assert.Equal(new[] { "3", "2", "1" }, preset.columns[2].cells.Select(c => c.name));
		// Three cells are named 3, 2, 1 from the top, with indices -1, 0 and 1.
		Assert.Equal(new[] { -1, 0, 1 }, preset.columns[2].cells.Select(c => c.cellIndex));

		preset.RemoveColumn(0);
		preset.Initialize(roof);
		// Column C is placed at x 30 on a module 20 long, and its offset is held at 20.
		preset.columns[1].SetPosition(roof, new Vector3(30, 0, 0));
		Assert.Equal(20f, preset.columns[1].columnAxisOffset);
		// The copy keeps the remaining columns B and C and their offsets, and takes its name from
		// the source preset plus "Copy".
		Preset copy = roof.AddNewPreset(Vector3.right, 3, preset);
		Assert.Equal(new[] { "B:4", "C:20" }, copy.columns.Select(c => c.name + ":" + c.columnAxisOffset));
		Assert.Equal(new[] { "Roof0", "Roof0Copy" }, roof.GetPresetNames());
	}
}
