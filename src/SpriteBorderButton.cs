/*
 * Swaps the border and atlas element of an ex2D exSpriteBorder to show normal, hover, click or
 * disabled looks. Awake caches the sprite, reads the normal texture name, applies the normal look
 * and syncs Enable with the component's enabled flag; OnEnable and OnDisable keep it in step
 * afterwards. Touching down shows the click look, and a lift returns to normal, plays the click
 * sound and raises onTouch, all only while enabled. setState records a state only when
 * ChangeElement could apply it.
 */
using UnityEngine;

[RequireComponent(typeof(exSpriteBorder))]
[AddComponentMenu("Bravo/GUI/SpriteBorderButton")]
public class SpriteBorderButton : UIControl
{
	public delegate void TouchHandler(InputManager.TouchCollision _collisionInfo);
	
	public event TouchHandler onTouch;
	
	public enum ButtonState
	{
		Normal,
		Hover,
		Click,
		Disabled,
	}

	public exGUIBorder buttonNormal;
	public exGUIBorder buttonHover;
	public exGUIBorder buttonClick;
	public exGUIBorder buttonDisable;

	public string buttonNormalTextureName;
	public string buttonHoverTextureName;
	public string buttonClickTextureName;
	public string buttonDisableTextureName;

	// Save AudioClip to play when button is pressed
	public AudioClip buttonClickSound;

	private ButtonState currentState;
	private exSpriteBorder cachedSprite;

	#region GO functions
	public override bool Enable
	{
		set
		{
			base.Enable = value;
			
			// The Normal or Disabled look is set here only when a disabled border with a non-empty
			// name is assigned; otherwise enabling or disabling leaves the look unchanged.
			if(buttonDisable != null && buttonDisable.name != string.Empty)
			{
				if(base.Enable)
					setState(ButtonState.Normal);
				else
					setState(ButtonState.Disabled);
			}
		}
	}

	public override void OnTouchDown(InputManager.TouchCollision _collisionInfo)
	{
		if(_controlEnable)
		{
			setState(ButtonState.Click);
		}
	}

	public override void OnTouchUp(InputManager.TouchCollision _collisionInfo)
	{
		if(_controlEnable)
		{
			setState(ButtonState.Normal);

			//Play Sound if setted
			if(buttonClickSound != null)
				SoundManager.Instance.Play2DSound(buttonClickSound);
			
			if(onTouch != null)
				onTouch(_collisionInfo);
		}
	}

	public override void OnTouchCancelled()
	{
		if(_controlEnable)
			setState(ButtonState.Normal);
	}

	private void Awake()
	{
		currentState = ButtonState.Normal;
		cachedSprite = this.gameObject.GetComponent<exSpriteBorder>();
		
		// The normal texture name comes from the atlas element at the sprite's current index, or
		// without an atlas from the material's main texture; each missing link is logged by name.
		if(cachedSprite.useAtlas)
			buttonNormalTextureName = cachedSprite.atlas.elements[cachedSprite.index].name;
		else if(cachedSprite != null && cachedSprite.renderer != null &&
		        cachedSprite.renderer.material != null && cachedSprite.renderer.material.mainTexture != null)
			buttonNormalTextureName = cachedSprite.renderer.material.mainTexture.name;
		else if(cachedSprite == null)
			Debug.LogError("Hay un cachedSprite a null en un SpriteBorderButton que no esta bien");
		else if(cachedSprite.renderer == null)
			Debug.LogError("Hay un cachedSprite.renderer a null en un SpriteBorderButton que no esta bien");
		else if(cachedSprite.renderer.material == null)
			Debug.LogError("Hay un cachedSprite.renderer.material a null en un SpriteBorderButton que no esta bien");
		else
			Debug.LogError("Hay un cachedSprite.renderer.material.mainTexture a null en un SpriteBorderButton que no esta bien");
		
		setState(currentState);
		// Uses the component's enabled flag, so Enable starts out matching whether the component
		// is active.
		Enable = base.enabled;
	}

	private void OnEnable()
	{
		Enable = true;
	}

	private void OnDisable()
	{
		Enable = false;
	}
	#endregion
	
	public void setState(ButtonState _state)
	{
		// recheck in case of destroyal
		if(cachedSprite == null)
			cachedSprite = this.gameObject.GetComponent<exSpriteBorder>();
		
		bool sucessful = false;
		
		switch (_state)
		{
		case ButtonState.Hover:
			sucessful = ChangeElement(buttonHover, buttonHoverTextureName);
			break;
		case ButtonState.Click:
			sucessful = ChangeElement(buttonClick, buttonClickTextureName);
			break;
		case ButtonState.Disabled:
			sucessful = ChangeElement(buttonDisable, buttonDisableTextureName);
			break;
		default:
			sucessful = ChangeElement(buttonNormal, buttonNormalTextureName);
			break;
		}

		if (sucessful)
			currentState = _state;
	}

	private bool ChangeElement(exGUIBorder _border, string _textureName)
	{
		// Without an atlas or a border the look is not changed and false is returned, so setState
		// keeps its previous state.
		if (_border != null && cachedSprite.useAtlas)
		{
			cachedSprite.SetBorder(_border, cachedSprite.atlas,
			                       cachedSprite.atlas.GetIndexByName(_textureName));
			cachedSprite.ForceUpdateMesh(cachedSprite.meshFilter.mesh);
			return true;
		}
		else
		{
			return false;
		}
	}

	public ButtonState getState()
	{
		return currentState;
	}
}
