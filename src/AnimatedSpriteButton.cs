/*
 * Drives an exSpriteAnimation from touch input: touching down plays the click animation, and
 * lifting or cancelling plays the normal one. Only a lift raises onTouch, after the normal
 * animation has started. Start caches the animation component and sets the initial state. setState
 * leaves the state unchanged and logs a warning when the chosen animation name is empty.
 */
using UnityEngine;

[RequireComponent(typeof(exSpriteAnimation))]
[AddComponentMenu("Bravo/GUI/AnimatedSpriteButton")]
public class AnimatedSpriteButton : UIControl
{
	
	public delegate void TouchHandler(InputManager.TouchCollision _collisionInfo);
	
	public event TouchHandler onTouch;
	
	public enum ButtonState
	{
		normal,
		hover,
		click
	}
	
	public string buttonNormalName = string.Empty;
	public string buttonHoverName = string.Empty;
	public string buttonClickName = string.Empty;

	private ButtonState currentState;
	private exSpriteAnimation cachedAnimation;

	// save AudioClip to play when button is pressed
	public AudioClip buttonClickSound;
	
	private void Start()
	{
		currentState = ButtonState.normal;
		cachedAnimation = this.gameObject.GetComponent<exSpriteAnimation>();
	}
		
	public void setState(ButtonState _state)
	{
		string animation = string.Empty;
		switch(_state)
		{
		case ButtonState.normal:
			animation = buttonNormalName;
			break;
		case ButtonState.hover:
			animation = buttonHoverName;
			break;
		case ButtonState.click:
			animation = buttonClickName;
			break;
		}

		// An unset name for the state keeps currentState as it was, so getState reports the last
		// animation that actually played.
		if(animation != string.Empty)
		{
			cachedAnimation.Play(animation);
			currentState = _state;
		}
		else
		{
			Debug.LogWarning("AnimatedSpriteButton.setState(" + _state + "): not defined State.");
		}
	}

	public ButtonState getState()
	{
		return currentState;
	}

	public void OnActivate()
	{
		setState(ButtonState.normal);	
	}

	public void OnDeactivate()
	{
		// Stops the animation without changing currentState.
		cachedAnimation.Stop();
	}
	
	#region IMouseInput event implementation
	public override void OnTouchDown(InputManager.TouchCollision _collisionInfo)
	{
		setState(ButtonState.click);
	}
	
	public override void OnTouchUp(InputManager.TouchCollision _collisionInfo)
	{
		setState(ButtonState.normal);
		if(onTouch != null)
			onTouch(_collisionInfo);
	}

	public override void OnTouchCancelled()
	{
		setState(ButtonState.normal);
	}
	#endregion
}
