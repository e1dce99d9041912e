// The main menu: its buttons, scroll list, back key, play, options and credits, as the MainMenu
// scene holds them, driven through the HUD camera's InputManager.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	Camera hud;

	public MainMenuTests()
	{
		hud = Make("HudCamera", go => {
			go.AddComponent<Camera>().orthographic = true;
			go.AddComponent<InputManager>();
			go.transform.position = new Vector3(0, 0, -10);
		}).camera;
	}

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
			sprite.atlas.elements = new[] { new exAtlas.Element { name = "normal" }, new exAtlas.Element { name = "click" } };
			sprite.useAtlas = true;
			_setUp(go, sprite.atlas);
		});
	}

	[Fact]
	public void EachButtonShowsItsLookOnDownAndActsOnUpInside()
	{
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
		Assert.Equal(1, toggle.GetComponent<exSprite>().index);

		Touch(difficulty.transform.position, true);
		Assert.True(Blackboard.Instance.hardcodeDifficultyEnabled);
		Assert.Equal(Color.green, difficulty.option1Background.color);
		Touch(difficulty.transform.position, false);

		Assert.Equal(new[] { "sprite", "border", "animated", "toggle click" }, heard);
	}

	[Fact]
	public void ADisabledButtonOrATouchThatLeavesRaisesNothing()
	{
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
		Assert.Equal(0, disabled.GetComponent<exSpriteBorder>().index);
		Touch(disabled.transform.position, false);
		Touch(left.transform.position, true);
		Assert.Equal(SpriteButton.ButtonState.Click, left.getState());
		Touch(new Vector3(3, 3, 0), true);
		Assert.Equal(SpriteButton.ButtonState.Normal, left.getState());
		Touch(left.transform.position, false);
		Assert.Equal(10, raised);
	}

	#region Scroll list
	/// <summary>A vertical list in screen-sized units: five elements 100 apart from y 0 down, its window from 0 to -200.</summary>
	ScrollList MakeList(out MeshButton[] _elements)
	{
		hud.orthographicSize = Screen.height / 2;
		MeshButton[] elements = new MeshButton[5];
		for (int i = 0; i < elements.Length; i++) {
			elements[i] = Make("Element" + i, go => go.AddComponent<MeshButton>()).GetComponent<MeshButton>();
			elements[i].transform.position = new Vector3(0, -100 * i, 0);
			elements[i].GetComponent<BoxCollider>().size = new Vector3(400, 90, 1);
		}
		_elements = elements;
		return Make("List", go => {
			go.transform.position = new Vector3(0, 0, -1);
			BoxCollider area = go.AddComponent<BoxCollider>();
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

		Drag(-100, 3, 40);
		Assert.Equal(100f, list.scrollableRoot.position.y, 1);
		Assert.Equal(-1, tapped);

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
		Drag(-150, 40, 12);
		Assert.Equal(-150f, elements[4].transform.position.y, 0);
		Drag(0, -40, 12);
		Assert.Equal(0f, elements[0].transform.position.y, 0);
	}
	#endregion
}
