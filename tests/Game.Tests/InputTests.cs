// Touches reach the control under them through the HUD camera's InputManager.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets an orthographic HUD camera carrying the InputManager and one MeshButton at (2, 1,
/// 0), with counters for its down and tap events.
/// </summary>
public class InputTests : GameTest
{
	Camera hudCamera;
	MeshButton button;
	int taps, downs;

	public InputTests()
	{
		hudCamera = Make("HudCamera", go => {
			Camera c = go.AddComponent<Camera>();
			c.orthographic = true;
			go.AddComponent<InputManager>();
			go.transform.position = new Vector3(0, 0, -10);
		}).camera;
		button = Make("PlayButton", go => {
			go.AddComponent<MeshButton>();
			go.transform.position = new Vector3(2, 1, 0);
		}).GetComponent<MeshButton>();
		button.onTouch += _ => taps++;
		button.onTouchDown += _ => downs++;
	}

	/// <summary>
	/// Places the pointer over a world point as the HUD camera sees it, sets the left button and
	/// runs one frame, so each call is one frame of input.
	/// </summary>
	void Mouse(Vector3 _world, bool _pressed)
	{
		Input.mousePosition = hudCamera.WorldToScreenPoint(_world);
		Input.SetMouseButton(0, _pressed);
		Loop.Step(Frame);
	}

	[Fact]
	public void ATapOnAButtonRaisesItsHandlersAndPlaysItsClick()
	{
		button.buttonClickSound = new AudioClip { name = "Click" };
		SoundManager.Instance.SetVolume(0.5f);
		Mouse(button.transform.position, true);
		Assert.Equal(1, downs);
		Mouse(button.transform.position, false);
		Assert.Equal(1, taps);
		// After the release no touch id stays recorded on the button.
		Assert.Empty(button.touchesIds);
		AudioSource[] clicks = System.Array.FindAll(SoundManager.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip == button.buttonClickSound);
		// Two playing sources with the click clip are expected, both at the 0.5 volume set above.
		Assert.Equal(2, clicks.Length);
		Assert.All(clicks, a => Assert.Equal(0.5f, a.volume));
	}

	[Fact]
	public void ADragTurnsTheOrbitCameraAroundItsTarget()
	{
		Transform robot = new GameObject("Robot").transform;
		OrbitalCamera orbit = Make("MenuCamera", go => {
			go.transform.position = new Vector3(0, 0, -12);
			go.AddComponent<OrbitalCamera>().target = robot;
		}).GetComponent<OrbitalCamera>();
		Loop.Step(Frame);
		Vector3 before = orbit.transform.position;
		// Eleven held frames move the pointer from x 600 to 800; the camera must swing more than 5
		// degrees about the robot at the origin yet keep its distance to three decimals.
		for (int i = 0; i <= 10; i++) {
			Input.mousePosition = new Vector3(600 + i * 20, 300, 0);
			Input.SetMouseButton(0, true);
			Loop.Step(Frame);
		}
		Vector3 after = orbit.transform.position;
		Assert.True(Vector3.Angle(before, after) > 5f);
		Assert.Equal(before.magnitude, after.magnitude, 3);
	}

	[Fact]
	public void ATouchThatLeavesTheButtonOrMissesItRaisesNoTap()
	{
		// Down on the button, dragged off and released, then down off it and released on it: only
		// the first press counts as a down, and neither sequence ends in a tap.
		Mouse(button.transform.position, true);
		Mouse(new Vector3(-3, -3, 0), true);
		Mouse(new Vector3(-3, -3, 0), false);
		Mouse(new Vector3(-3, -3, 0), true);
		Mouse(button.transform.position, false);
		Assert.Equal(1, downs);
		Assert.Equal(0, taps);
	}

	[Fact]
	public void NothingIsReadWhileInputIsIgnored()
	{
		hudCamera.GetComponent<InputManager>().ignoreInput = true;
		Mouse(button.transform.position, true);
		Mouse(button.transform.position, false);
		Assert.Equal(0, downs + taps);
	}
}
