/*
 * Turns touches on a collider into events: touching down raises onTouchDown and lifting raises
 * onTouch, each only while the control is enabled. The click sound plays with each raised event,
 * so a button with both handlers plays it twice per tap, and a touch phase with no handler plays
 * no sound.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Bravo/GUI/MeshButton")]
public class MeshButton : UIControl
{
	public delegate void TouchHandler(InputManager.TouchCollision _collisionInfo);
	public delegate void TouchDownHandler(InputManager.TouchCollision _collisionInfo);
	
	// Events
	public event TouchHandler onTouch;
	public event TouchDownHandler onTouchDown;
	
	public enum ButtonState
	{
		normal,
		hover,
		click
	}

	// save AudioClip to play when button is pressed
	public AudioClip buttonClickSound;

	#region UIControl event implementation
	public override void OnTouchUp(InputManager.TouchCollision _collisionInfo)
	{
		if(_controlEnable && onTouch != null)
		{
			onTouch(_collisionInfo);
			
			//play sound if setted
			if(buttonClickSound != null)
				SoundManager.Instance.Play2DSound(buttonClickSound);
		}
	}

	public override void OnTouchDown(InputManager.TouchCollision _collisionInfo)
	{
		if(_controlEnable && onTouchDown != null)
		{
			onTouchDown(_collisionInfo);
			
			//play sound if setted
			if(buttonClickSound != null)
				SoundManager.Instance.Play2DSound(buttonClickSound);
		}
	}
	#endregion
}
