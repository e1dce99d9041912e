/*
 * Turns an exSprite into a push button. Touch down shows the click sprite and raises onTouchDown;
 * release restores the normal sprite, plays the click sound and raises onTouchUp; a cancel
 * restores the normal sprite. These three handlers act only while the control is enabled, but
 * moved touches are forwarded whether or not it is enabled. Awake records the sprite the object
 * starts with as the normal state, and setState swaps sprites through setSpriteInfo, which accepts
 * either an atlas entry or a single texture.
 */
using UnityEngine;

[AddComponentMenu("Bravo/GUI/SpriteButton")]
[RequireComponent(typeof(exSprite))]
public class SpriteButton : UIControl
{
	public delegate void TouchHandler ( InputManager.TouchCollision _collisionInfo );
	public delegate void TouchDownHandler( InputManager.TouchCollision _collisionInfo );
	public delegate void TouchMoveHandler( InputManager.TouchCollision _collisionInfo, Vector3 _position );
	public delegate void TouchCancelled();
	
	public enum ButtonState
	{
		Normal,
		Hover,
		Click
	}

	public SpriteInfo buttonNormal;
	public SpriteInfo buttonHover;
	public SpriteInfo buttonClick;
	public SpriteInfo buttonDisable;

	public AudioClip buttonClickSound;

	private ButtonState currentState;

	//Sprite object from wich this object is connecting to.	
	private exSprite cachedSprite;
	
	//Events
	public event TouchHandler onTouchUp;
	public event TouchDownHandler onTouchDown;
	public event TouchMoveHandler onTouchMoved;
	public event TouchCancelled onTouchCancelled;

	public override bool Enable 
	{
		set
		{
			base.Enable = value;
			
			// A disable sprite with no name leaves the look unchanged in both directions. Enabling
			// returns to the normal sprite; disabling shows the disable sprite only when it comes
			// from an atlas and its name is found there.
			if ( buttonDisable != null && buttonDisable.name != string.Empty )
			{
				if ( Enable  )
				{
					setState( ButtonState.Normal );
				}
				else if (buttonDisable.atlas != null) 
				{
					int spriteIndex = buttonDisable.atlas.GetIndexByName (buttonDisable.name);
					if( spriteIndex != -1 )
					{
						if( cachedSprite == null )
						{
							cachedSprite = GetComponent<exSprite>();
						}
						
						cachedSprite.SetSprite( buttonDisable.atlas, spriteIndex, false );
						cachedSprite.ForceUpdateMesh( cachedSprite.meshFilter.sharedMesh );
					}
				}
			}
		}
	}
	
	public override void OnTouchDown ( InputManager.TouchCollision _collisionInfo )
	{
		if( _controlEnable )
		{
			setState( ButtonState.Click);
		
			if ( onTouchDown != null )
			  onTouchDown( _collisionInfo );
			
		}
	}
	
	public override void OnTouchUp( InputManager.TouchCollision _collisionInfo )
	{
		if( _controlEnable )
		{		
			setState(ButtonState.Normal);

			if (buttonClickSound != null) {
				SoundManager.Instance.Play2DSound(buttonClickSound);
			}
			
			if( onTouchUp != null )
				onTouchUp( _collisionInfo );
		}
	}
	
	public override void OnTouchCancelled ()
	{
		if( _controlEnable )
		{
			setState(ButtonState.Normal);
			if( onTouchCancelled != null )
				onTouchCancelled();
		}
	}
	
	public override void OnTouchMoved( InputManager.TouchCollision _collisionInfo, Vector3 _newPosition )
	{
		base.OnTouchMoved( _collisionInfo, _newPosition );
		
		if ( onTouchMoved != null )
			onTouchMoved( _collisionInfo, _newPosition );
		
	}	
	
	private void Awake ()
	{
		currentState = ButtonState.Normal;
		
		cachedSprite = gameObject.GetComponent<exSprite>();
		
		// Any normal sprite set in the inspector is replaced by one describing the sprite as it is
		// now: the atlas element at the current index, or the material's texture. With neither,
		// buttonNormal becomes null, and later Normal requests keep the previous state.
		buttonNormal = new SpriteInfo();

		if ( cachedSprite.useAtlas )
		{
			buttonNormal.name = cachedSprite.atlas.elements[cachedSprite.index].name;
			buttonNormal.textureGUID = cachedSprite.textureGUID;
			buttonNormal.atlas = cachedSprite.atlas;
			buttonNormal.singleTexture = null;
		}
		else
		{
			buttonNormal.singleTexture = cachedSprite.renderer.material.mainTexture;
			if (buttonNormal.singleTexture != null)
			{
				buttonNormal.name = buttonNormal.singleTexture.name;
				buttonNormal.textureGUID = cachedSprite.textureGUID;
				buttonNormal.atlas = null;
			}
			else
			{
				buttonNormal = null;
			}
		}
		
	}
	
	public void setState ( ButtonState _state )
	{
		if( cachedSprite == null  )
		{
			cachedSprite = gameObject.GetComponent<exSprite>();
		}
		
		bool newStateSet = false;
		
		switch ( _state )
		{
			case ButtonState.Hover:
				newStateSet = setSpriteInfo( buttonHover );
				break;
			case ButtonState.Click:
				newStateSet = setSpriteInfo( buttonClick );
				break;
			default:
				newStateSet = setSpriteInfo( buttonNormal );
				break;
		}
		
		// currentState changes only when a sprite was actually applied, so a missing hover or
		// click sprite leaves the recorded state as it was.
		if ( newStateSet )
		{
			currentState = _state;
		}		
	}
	
	private bool setSpriteInfo ( SpriteInfo _sprite )
	{
		if ( _sprite != null )
		{
			// An atlas takes precedence over singleTexture. If the atlas name lookup fails, this
			// returns false without trying the texture, and the mesh is rebuilt on every path.
			if ( _sprite.atlas != null )
			{
				int spriteIndex = _sprite.atlas.GetIndexByName ( _sprite.name );
				if ( spriteIndex != -1 )
				{
					cachedSprite.SetSprite ( _sprite.atlas, spriteIndex , false);
					cachedSprite.ForceUpdateMesh(cachedSprite.meshFilter.sharedMesh);
					return true;
				}
				
			}
			else if ( _sprite.singleTexture != null )
			{
				cachedSprite.renderer.material.mainTexture = _sprite.singleTexture;
				cachedSprite.ForceUpdateMesh(cachedSprite.meshFilter.sharedMesh);
				return true;
			}
		}
		cachedSprite.ForceUpdateMesh(cachedSprite.meshFilter.sharedMesh);
		return false;
	}
	
	public ButtonState getState()
	{
		return currentState;
	}
}

/// <summary>
/// Describes one sprite look: an atlas plus an element name, or a single texture when atlas is
/// null.
/// </summary>
[System.Serializable]
public class SpriteInfo {
	public string name;
	public string textureGUID;
	public exAtlas atlas;
	public Texture singleTexture;
}
