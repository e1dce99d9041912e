// The main menu: its buttons, scroll list, back key, play, options and credits, as the MainMenu
// scene holds them, driven through the HUD camera's InputManager.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads the MainMenu scene and adds an orthographic HUD camera with its InputManager at
/// z -10; every control a test touches is built by hand.
/// </summary>
public class MainMenuTests : GameTest
{
	Camera hud;

	public MainMenuTests()
	{
		// The three scenes are registered with empty builders, so LoadLevel can switch between
		// them by name and the tests can watch loadedLevelName.
		foreach (string scene in new[] { "MainMenu", "Game", "GameNight" }) Loop.RegisterScene(scene, () => { });
		Application.LoadLevel("MainMenu");
		hud = Make("HudCamera", go => {
			go.AddComponent<Camera>().orthographic = true;
			go.AddComponent<InputManager>();
			go.transform.position = new Vector3(0, 0, -10);
		}).camera;
	}

	/// <summary>
	/// One frame of pointer input over a world point as the HUD camera sees it.
	/// </summary>
	void Touch(Vector3 _world, bool _pressed)
	{
		Input.mousePosition = hud.WorldToScreenPoint(_world);
		Input.SetMouseButton(0, _pressed);
		Loop.Step(Frame);
	}

	/// <summary>A control at _x with a collider and an atlas sprite of the given kind showing "normal".</summary>
	static GameObject Control<TSprite>(string _name, float _x, Action<GameObject, exAtlas> _setUp) where TSprite : exSpriteBase
	{
		return Make(_name, go => {
			go.transform.position = new Vector3(_x, 0, 0);
			go.AddComponent<BoxCollider>();
			TSprite sprite = go.AddComponent<TSprite>();
			sprite.atlas = ScriptableObject.CreateInstance<exAtlas>();
			// Atlas element 0 is "normal" and 1 is "click", so a sprite index of 1 below means the
			// click look is shown.
			sprite.atlas.elements = new[] { new exAtlas.Element { name = "normal" }, new exAtlas.Element { name = "click" } };
			sprite.useAtlas = true;
			_setUp(go, sprite.atlas);
		});
	}

	[Fact]
	public void EachButtonShowsItsLookOnDownAndActsOnUpInside()
	{
		// Each handler that fires appends a tag, so the final list checks both which events fired
		// and their order.
		List<string> heard = new List<string>();
		SpriteButton sprite = Control<exSprite>("Sprite", -4, (go, atlas) =>
			go.AddComponent<SpriteButton>().buttonClick = new SpriteInfo { name = "click", atlas = atlas }).GetComponent<SpriteButton>();
		sprite.onTouchUp += _ => heard.Add("sprite");
		SpriteBorderButton border = Control<exSpriteBorder>("Border", -2, (go, atlas) => {
			SpriteBorderButton b = go.AddComponent<SpriteBorderButton>();
			b.buttonNormal = b.buttonClick = ScriptableObject.CreateInstance<exGUIBorder>();
			b.buttonClickTextureName = "click";
		}).GetComponent<SpriteBorderButton>();
		border.onTouch += _ => heard.Add("border");
		AnimatedSpriteButton animated = Control<exSprite>("Animated", 0, (go, atlas) => {
			AnimatedSpriteButton b = go.AddComponent<AnimatedSpriteButton>();
			b.buttonNormalName = "idle";
			b.buttonClickName = "press";
		}).GetComponent<AnimatedSpriteButton>();
		animated.onTouch += _ => heard.Add("animated");
		ToggleSpriteButton toggle = Control<exSprite>("Toggle", 2, (go, atlas) =>
			go.AddComponent<ToggleSpriteButton>().buttonStates = new[] { new SpriteInfo { name = "normal", atlas = atlas }, new SpriteInfo { name = "click", atlas = atlas } }).GetComponent<ToggleSpriteButton>();
		toggle.onTouch += (info, index) => heard.Add("toggle " + info.name);
		Blackboard.Instance.hardcodeDifficultyEnabled = false;
		ToggleDifficultyButton difficulty = Control<exSpriteBorder>("Difficulty", 4, (go, atlas) => {
			go.AddComponent<MeshButton>();
			ToggleDifficultyButton d = go.AddComponent<ToggleDifficultyButton>();
			d.option1Background = go.GetComponent<exSpriteBorder>();
			d.option2Background = go.AddComponent<exSpriteBorder>();
			d.enableColor = Color.green;
			d.disabledColor = Color.grey;
		}).GetComponent<ToggleDifficultyButton>();

		Touch(sprite.transform.position, true);
		Assert.Equal(SpriteButton.ButtonState.Click, sprite.getState());
		Assert.Equal(1, sprite.GetComponent<exSprite>().index);
		Touch(sprite.transform.position, false);
		Assert.Equal(SpriteButton.ButtonState.Normal, sprite.getState());

		Touch(border.transform.position, true);
		Assert.Equal(SpriteBorderButton.ButtonState.Click, border.getState());
		Assert.Equal(1, border.GetComponent<exSpriteBorder>().index);
		Touch(border.transform.position, false);
		Assert.Equal(0, border.GetComponent<exSpriteBorder>().index);

		Touch(animated.transform.position, true);
		Assert.Equal(AnimatedSpriteButton.ButtonState.click, animated.getState());
		Touch(animated.transform.position, false);
		Assert.Equal(AnimatedSpriteButton.ButtonState.normal, animated.getState());

		Touch(toggle.transform.position, true);
		Touch(toggle.transform.position, false);
		// After one tap the toggle has moved from state 0 to state 1, the "click" state its
		// handler reported.
		Assert.Equal(1, toggle.GetComponent<exSprite>().index);

		Touch(difficulty.transform.position, true);
		// The difficulty button acts on the press, not the release: the flag turns from false to
		// true and option 1 takes the enable colour. It has no handler, so it adds nothing to
		// heard.
		Assert.True(Blackboard.Instance.hardcodeDifficultyEnabled);
		Assert.Equal(Color.green, difficulty.option1Background.color);
		Touch(difficulty.transform.position, false);

		Assert.Equal(new[] { "sprite", "border", "animated", "toggle click" }, heard);
	}

	[Fact]
	public void ADisabledButtonOrATouchThatLeavesRaisesNothing()
	{
		// onTouchUp adds 1 and onTouchCancelled adds 10, so a total of 10 means exactly one cancel
		// and no tap.
		int raised = 0;
		SpriteBorderButton disabled = Control<exSpriteBorder>("Disabled", 0, (go, atlas) => {
			SpriteBorderButton b = go.AddComponent<SpriteBorderButton>();
			b.buttonClick = ScriptableObject.CreateInstance<exGUIBorder>();
			b.buttonClickTextureName = "click";
			b.enabled = false;
		}).GetComponent<SpriteBorderButton>();
		disabled.onTouch += _ => raised++;
		SpriteButton left = Control<exSprite>("Left", 3, (go, atlas) =>
			go.AddComponent<SpriteButton>().buttonClick = new SpriteInfo { name = "click", atlas = atlas }).GetComponent<SpriteButton>();
		left.onTouchUp += _ => raised++;
		left.onTouchCancelled += () => raised += 10;

		Touch(disabled.transform.position, true);
		// The disabled button keeps its normal sprite while pressed.
		Assert.Equal(0, disabled.GetComponent<exSpriteBorder>().index);
		Touch(disabled.transform.position, false);
		Touch(left.transform.position, true);
		Assert.Equal(SpriteButton.ButtonState.Click, left.getState());
		// Moving the held pointer off the button cancels the touch and drops it back to Normal;
		// the later release over it raises no up.
		Touch(new Vector3(3, 3, 0), true);
		Assert.Equal(SpriteButton.ButtonState.Normal, left.getState());
		Touch(left.transform.position, false);
		Assert.Equal(10, raised);
	}

	#region Scroll list
	/// <summary>A vertical list in screen-sized units: five elements 100 apart from y 0 down, its window from 0 to -200.</summary>
	ScrollList MakeList(out MeshButton[] _elements)
	{
		// An orthographic size of half the screen height makes one world unit one screen pixel, so
		// the positions and sizes here are in pixels.
		hud.orthographicSize = Screen.height / 2;
		MeshButton[] elements = new MeshButton[5];
		for (int i = 0; i < elements.Length; i++) {
			elements[i] = Make("Element" + i, go => go.AddComponent<MeshButton>()).GetComponent<MeshButton>();
			elements[i].transform.position = new Vector3(0, -100 * i, 0);
			// Colliders 90 high on a 100 spacing leave a 10 px gap between elements.
			elements[i].GetComponent<BoxCollider>().size = new Vector3(400, 90, 1);
		}
		_elements = elements;
		return Make("List", go => {
			go.transform.position = new Vector3(0, 0, -1);
			BoxCollider area = go.AddComponent<BoxCollider>();
			// The list's own collider spans y 100 down to -400, covering all five elements, and
			// sits at z -1, nearer the camera than they are.
			area.center = new Vector3(0, -150, 0);
			area.size = new Vector3(1280, 500, 1);
			ScrollList list = go.AddComponent<ScrollList>();
			list.inputCamera = hud;
			list.scrollListLayer = "ScrollList";
			list.scrollableRoot = new GameObject("Root").transform;
			list.upperLimit = new GameObject("Upper").transform;
			list.lowerLimit = new GameObject("Lower").transform;
			list.lowerLimit.position = new Vector3(0, -200, 0);
			list.snapPosition = list.upperLimit;
			list.snapping = true;
			list.elementWidth = 100;
			list.scrollableElements = Array.ConvertAll(elements, e => e.gameObject);
		}).GetComponent<ScrollList>();
	}

	/// <summary>
	/// Presses at _fromY, moves _step per frame for _frames frames, releases at the end point, then
	/// runs three seconds so the list can finish moving and snap.
	/// </summary>
	void Drag(float _fromY, float _step, int _frames)
	{
		Touch(new Vector3(0, _fromY, 0), true);
		for (int i = 1; i <= _frames; i++) Touch(new Vector3(0, _fromY + _step * i, 0), true);
		Touch(new Vector3(0, _fromY + _step * _frames, 0), false);
		Loop.Run(3f, Frame);
	}

	[Fact]
	public void AListScrollsWithADragSettlesOnAnElementAndPassesATapOn()
	{
		MeshButton[] elements;
		ScrollList list = MakeList(out elements);
		int tapped = -1;
		for (int i = 0; i < elements.Length; i++) {
			int index = i;
			elements[i].onTouch += _ => tapped = index;
		}

		// The drag lifts the pointer 3 × 40 = 120 px; with snapping on and elementWidth 100 the
		// root is expected to settle at y 100, and the drag must not count as a tap.
		Drag(-100, 3, 40);
		Assert.Equal(100f, list.scrollableRoot.position.y, 1);
		Assert.Equal(-1, tapped);

		// With the root at 100, element 2, made at y -200, is the one expected under y -100, and
		// the tap must reach it within half a second.
		Touch(new Vector3(0, -100, 0), true);
		Touch(new Vector3(0, -100, 0), false);
		Loop.Run(0.5f, Frame);
		Assert.Equal(2, tapped);
	}

	[Fact]
	public void AListDraggedPastItsEndComesBackToIt()
	{
		MeshButton[] elements;
		ScrollList list = MakeList(out elements);
		// A 480 px drag up goes past the end; once released, the last element, made at y -400, is
		// expected back at -150. The 480 px drag down then returns element 0 to y 0.
		Drag(-150, 40, 12);
		Assert.Equal(-150f, elements[4].transform.position.y, 0);
		Drag(0, -40, 12);
		Assert.Equal(0f, elements[0].transform.position.y, 0);
	}
	#endregion

	#region Main menu
	/// <summary>
	/// The objects of the MainMenu scene that the menu reaches: every button a control of its own,
	/// empty objects for the parents and cut-scene props, the tagged robot and its turntable.
	/// </summary>
	MainMenu MakeMenu()
	{
		new GameObject("SkinsManager").AddComponent<SkinsManager>();
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		GameObject robot = Make("Robot", go => { go.tag = "Player"; go.AddComponent<Animator>(); });
		Make("Turntable", go => { RotateObject r = go.AddComponent<RotateObject>(); r.cameraViewer = hud; r.objectsToRotate = new[] { robot.transform }; });
		MainMenu menu = null;
		Make("MainMenu", go => {
			menu = go.AddComponent<MainMenu>();
			go.AddComponent<AudioSource>();
			float x = -7.5f;
			// Public fields of MainMenu are filled by type: border and sprite buttons each become
			// a control, 1.2 apart from x -6.3, so taps reach them one by one; GameObject fields
			// become empty objects and arrays empty arrays. Other types are set after the loop.
			foreach (FieldInfo f in typeof(MainMenu).GetFields()) {
				if (f.FieldType == typeof(SpriteBorderButton)) f.SetValue(menu, Control<exSpriteBorder>(f.Name, x += 1.2f, (b, a) => {
					b.AddComponent<SpriteBorderButton>();
					// Each border button gets a child label, which Label reads through its
					// BravoTextMesh key.
					GameObject label = new GameObject("Label", typeof(TextMesh), typeof(BravoTextMesh));
					label.transform.parent = b.transform;
				}).GetComponent<SpriteBorderButton>());
				else if (f.FieldType == typeof(SpriteButton)) f.SetValue(menu, Control<exSprite>(f.Name, x += 1.2f, (b, a) => b.AddComponent<SpriteButton>()).GetComponent<SpriteButton>());
				else if (f.FieldType == typeof(GameObject)) f.SetValue(menu, new GameObject(f.Name));
				else if (f.FieldType.IsArray) f.SetValue(menu, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
			menu.hideCustomizationButton = true;
			menu.hudCamera = hud;
			menu.facebookParent = new GameObject("Facebook").transform;
			menu.cellingLight = go.AddComponent<Light>();
			// camera3D, an empty object made by the loop, gets an Animation holding a clip named
			// ShakeExplosion.
			menu.camera3D.AddComponent<Animation>().AddClip(new AnimationClip(), "ShakeExplosion");
		});
		// Tutorial and first-time flags are cleared, then two seconds are run so the menu finishes
		// starting before a test touches it.
		Blackboard.Instance.showTutorial = Blackboard.Instance.firstTime = false;
		Loop.Run(2f, Frame);
		return menu;
	}

	/// <summary>
	/// The localization key shown by a button's child label, as built in MakeMenu.
	/// </summary>
	static string Label(Component _button) { return _button.GetComponentInChildren<BravoTextMesh>().GetKey(); }

	/// <summary>
	/// A press and a release over the control, one frame each.
	/// </summary>
	void Tap(Component _control)
	{
		Touch(_control.transform.position, true);
		Touch(_control.transform.position, false);
	}

	[Fact]
	public void PlayCountsTheGameRunsTheCutSceneSavesAndLoadsALevel()
	{
		MainMenu menu = MakeMenu();
		// With hardcore difficulty on, one play raises both timesPlayed and hardcoreCounter from 0
		// to 1.
		Blackboard.Instance.hardcodeDifficultyEnabled = true;

		Tap(menu.playButton);
		Assert.Equal(1, Blackboard.Instance.saveData.timesPlayed);
		Assert.Equal(1, Blackboard.Instance.saveData.hardcoreCounter);
		// Input stays ignored while the cut scene runs; the switch to Game or GameNight is
		// expected 4.3 to 6 seconds later, and the save stored under the user's name holds the one
		// play.
		Assert.True(hud.GetComponent<InputManager>().ignoreInput);
		float start = Time.time;
		Assert.True(Loop.RunUntil(() => Application.loadedLevelName != "MainMenu", 8f, Frame));
		Assert.InRange(Time.time - start, 4.3f, 6f);
		Assert.Contains(Application.loadedLevelName, new[] { "Game", "GameNight" });
		Assert.Equal(1, new DataStore<RunbotSaveGame>().Retrieve(Environment.UserName).timesPlayed);
	}

	[Fact]
	public void ATapDuringTheCutSceneSkipsItAndLoadsALevelWithoutSaving()
	{
		MainMenu menu = MakeMenu();
		Tap(menu.playButton);
		Loop.Run(1f, Frame);
		// A press alone, with no release, one second into the cut scene is expected to load a
		// level within 1.5 s, after which no save exists under the user's name.
		Touch(Vector3.zero, true);
		Assert.True(Loop.RunUntil(() => Application.loadedLevelName != "MainMenu", 1.5f, Frame));
		Assert.Null(new DataStore<RunbotSaveGame>().Retrieve(Environment.UserName));
	}

	[Fact]
	public void TheOptionsTurnInTheirButtonsToggleSoundAndMusicAndOpenTheCredits()
	{
		MainMenu menu = MakeMenu();
		menu.creditsPrefab = Loop.MakePrefab(() => {
			GameObject credits = new GameObject("Credits");
			GameObject view = new GameObject("CreditsCamera", typeof(Camera), typeof(InputManager));
			view.camera.orthographic = true;
			view.transform.parent = credits.transform;
			view.transform.localPosition = new Vector3(0, 0, -10);
			CreditsGenerator c = credits.AddComponent<CreditsGenerator>();
			c.cameraRender = view.camera;
			c.scrollElements = new GameObject("Scroll").transform;
			c.scrollElements.parent = credits.transform;
			c.initialListElement = new GameObject("Title", typeof(MeshRenderer)).renderer;
			c.lastListElement = new GameObject("End", typeof(MeshRenderer)).renderer;
			c.initialListElement.transform.parent = c.lastListElement.transform.parent = c.scrollElements;
			c.lastListElement.transform.localPosition = new Vector3(0, -20, 0);
			c.backButton = Control<exSpriteBorder>("Back", 6, (go, atlas) => go.AddComponent<SpriteBorderButton>()).GetComponent<SpriteBorderButton>();
			c.backButton.transform.parent = credits.transform;
			c.backButton.transform.position = new Vector3(6, -3, 0);
			c.backgroundRenderer = credits.AddComponent<MeshRenderer>();
			return credits;
		});

		Tap(menu.optionsButton);
		// Two seconds let the options turn in: the sound button faces forward and play is hidden.
		Loop.Run(2f, Frame);
		Assert.Equal(0f, menu.soundButton.transform.eulerAngles.y, 1);
		Assert.False(menu.playButton.gameObject.activeSelf);
		Assert.Equal("SOUND_ON", Label(menu.soundButton));
		Tap(menu.soundButton);
		Tap(menu.musicButton);
		// Each tap turns its setting off: both saved volumes drop to 0 and the labels switch key.
		Assert.Equal(0f, Blackboard.Instance.saveData.soundVolume);
		Assert.Equal(0f, Blackboard.Instance.saveData.musicVolume);
		Assert.Equal("SOUND_OFF", Label(menu.soundButton));
		Assert.Equal("MUSIC_OFF", Label(menu.musicButton));

		Tap(menu.creditsButton);
		CreditsGenerator shown = UnityEngine.Object.FindObjectOfType<CreditsGenerator>();
		// While the credits are shown the HUD input is ignored, and over one second the credits'
		// scroll root must rise.
		Assert.True(hud.GetComponent<InputManager>().ignoreInput);
		Loop.Step(Frame);
		float y = shown.scrollElements.position.y;
		Loop.Run(1f, Frame);
		Assert.True(shown.scrollElements.position.y > y);
		Tap(shown.backButton);
		Assert.False(hud.GetComponent<InputManager>().ignoreInput);
		// Unity's overloaded equality reports a destroyed object as null, so this checks that the
		// credits' back button destroyed them.
		Assert.True(shown == null);

		// After two seconds, the menu's back button has restored the main buttons, hidden the
		// options and turned play to face forward.
		Tap(menu.backButton);
		Loop.Run(2f, Frame);
		Assert.True(menu.playButton.gameObject.activeSelf);
		Assert.False(menu.soundButton.gameObject.activeSelf);
		Assert.Equal(0f, menu.playButton.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void EscapeLeavesTheOptionsAndOnTheMenuQuitsAtTheSecondPress()
	{
		MainMenu menu = MakeMenu();
		BackButtonManager back = BackButtonManager.Instance;
		Tap(menu.optionsButton);
		// The back-button state machine follows the menu: options state after the tap, main menu
		// state after one Escape.
		Assert.Same(back.optionsMainMenuState, back.Fsm.GetCurrentState());
		Key(KeyCode.Escape);
		Assert.Same(back.mainMenuState, back.Fsm.GetCurrentState());
		// On the main menu the first Escape does not quit; only a second one does.
		Key(KeyCode.Escape);
		Assert.False(Loop.QuitRequested);
		Key(KeyCode.Escape);
		Assert.True(Loop.QuitRequested);
	}

	[Fact]
	public void EscapeCollectsAndClosesTheDailyRewardThenLeavesTheUpgrades()
	{
		List<string> log = new List<string>();
		Application.RegisterLogCallback((_text, _stack, _type) => log.Add(_text));
		MainMenu menu = MakeMenu();
		BackButtonManager back = BackButtonManager.Instance;
		UpgradesMenu upgrades = EconomyTests.Menu();
		upgrades.mainMenuScript = menu;
		(menu.upgradesParent = upgrades.gameObject).SetActive(false);
		Animation camera = menu.camera3D.animation;
		// The camera's default clip is a "ToUpgrades" clip, registered under that name too.
		camera.AddClip(camera.clip = new AnimationClip { name = "ToUpgrades" }, "ToUpgrades");
		RunbotDailyRewards rewards = EconomyTests.DailyRewards();
		// With the upgrades menu and daily rewards in place, the back-button manager starts in the
		// daily reward state.
		Assert.Same(back.dailyRewardMainMenuState, back.Fsm.GetCurrentState());

		// The first Escape collects the reward, giving some battery cells and showing the reward's
		// back button; the second closes the pop-up and returns to the main menu state.
		Key(KeyCode.Escape);
		Assert.NotEqual(0, Blackboard.Instance.saveData.batteryCells);
		Assert.True(rewards.backButton.gameObject.activeSelf);
		Key(KeyCode.Escape);
		Assert.False(rewards.dailyRewardPopUp.activeSelf);
		Assert.Same(back.mainMenuState, back.Fsm.GetCurrentState());

		Tap(menu.upgradesButton);
		Loop.Run(1.5f, Frame);
		Assert.True(upgrades.gameObject.activeSelf);
		Assert.Same(back.upgradesMainMenuState, back.Fsm.GetCurrentState());
		Key(KeyCode.Escape);
		Assert.False(upgrades.gameObject.activeSelf);
		Assert.Same(back.mainMenuState, back.Fsm.GetCurrentState());
		Loop.Run(2f, Frame);
		Assert.True(menu.playButton.gameObject.activeSelf);
		Assert.Equal(0f, menu.playButton.transform.eulerAngles.y, 1);
		// No logged message may mention an exception over the whole sequence.
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
	}

	[Fact]
	public void TheEveryplayButtonOpensTheRecordingsWindowAboveLowQuality()
	{
		List<string> log = new List<string>();
		Application.RegisterLogCallback((_text, _stack, _type) => log.Add(_text));
		MainMenu menu = MakeMenu();
		// At Low quality the Everyplay tap opens no window; at Medium it opens one and logs an
		// analytics event.
		QualitySettingsConfigurator.Instance.currentQualitySetting = QualitySettingsConfigurator.Quality.Low;
		Tap(menu.everyPlayButton);
		Assert.DoesNotContain("[Everyplay] Show: window opened", log);
		QualitySettingsConfigurator.Instance.currentQualitySetting = QualitySettingsConfigurator.Quality.Medium;
		Tap(menu.everyPlayButton);
		Assert.Contains("[Everyplay] Show: window opened", log);
		Assert.Contains("[GameAnalytics] NewEvent Everyplay:Open", log);
	}
	#endregion

	/// <summary>The slider is drawn from 90 px below the top, 640 px high: 250 px down it reads 1.5 of the distance.</summary>
	[Fact]
	public void TheModelViewerSliderSetsTheOrbitDistance()
	{
		Transform robot = new GameObject("Robot").transform;
		OrbitalCamera orbit = Make("MenuCamera", go => {
			go.AddComponent<OrbitalCamera>().target = robot;
			go.AddComponent<ModelViewer>();
		}).GetComponent<OrbitalCamera>();
		Loop.Step(Frame);
		// The press 250 px below the top edge lies 160 px into the slider, a quarter of its 640 px
		// height; held for two frames, it is expected to set the orbit distance to 15.
		Input.mousePosition = new Vector3(100, Screen.height - 250, 0);
		Input.SetMouseButton(0, true);
		Loop.Step(Frame);
		Loop.Step(Frame);
		Assert.Equal(15f, Vector3.Distance(orbit.transform.position, robot.position), 3);
	}
}
