/*
 * Cycles an exSprite through a list of looks. Each touch release moves to the next entry in
 * buttonStates, wrapping to the first; it applies that entry's sprite, raises onTouch with the
 * entry and its index, and plays the click sound. SetState lets code jump to an entry by name or
 * by index.
 */
using UnityEngine;

[AddComponentMenu("Bravo/GUI/ToggleSpriteButton")]
[RequireComponent(typeof(exSprite))]
public class ToggleSpriteButton : UIControl
{

	public delegate void TouchHandler( SpriteInfo _spriteInfo, int _spriteIdx );

    public SpriteInfo[] buttonStates;
	public int currentStateIndex { get; private set; }

	public int buttonStatesEditorSize;
    public AudioClip buttonClickSound;
	
	//Sprite object from wich this object is connecting to.	
	private exSprite cachedSprite;
	
	//Events
	public event TouchHandler onTouch;

	private void Awake ()
	{	
		cachedSprite = gameObject.GetComponent<exSprite>();
	}
	
	private void OnEnable ()
    {
	}
	
	private void OnDisable()
	{
		
	}
	
	public void SetState ( string _state )
    {
		// The first entry with a matching name wins; with no match, nothing changes except the
		// mesh refresh.
		for ( int it = 0; it < buttonStates.Length; it++ )
        {
			if ( buttonStates[it].name == _state )
            {
				SetState ( it );
				break;
			}
		}
        cachedSprite.ForceUpdateMesh(cachedSprite.meshFilter.sharedMesh);
	}
	
	public void SetState ( int _stateIndex )
    {
		if ( buttonStates.Length > 0 )
        {
			if ( _stateIndex < buttonStates.Length && _stateIndex >= 0 )
            {
				// The index is kept only if the sprite was applied; out-of-range indices and
				// unresolved names just log a warning.
				if ( SetSpriteInfo ( buttonStates[_stateIndex] ) )
                {
					currentStateIndex = _stateIndex;
				}
				else
                {
					Debug.LogWarning ( "ToggleButton.setState(" + _stateIndex + "): not defined index for sprite name " + buttonStates[_stateIndex].name + "." );
				}
			} 
			else
            {
				Debug.LogWarning ( "ToggleButton.setState(" + _stateIndex + "): out of defined States." );
			}
		}
        cachedSprite.ForceUpdateMesh(cachedSprite.meshFilter.sharedMesh);
	}
	
	public string GetCurrentState ()
    {
		return buttonStates[currentStateIndex].name;
	}
	
	private bool SetSpriteInfo ( SpriteInfo _sprite )
    {
		if ( _sprite != null )
        {
			if ( _sprite.atlas != null )
            {
				int spriteIndex = _sprite.atlas.GetIndexByName ( _sprite.name );
				if ( spriteIndex != -1 )
                {
					if( cachedSprite == null )
                    {
						cachedSprite = gameObject.GetComponent<exSprite>();
					}
					
					cachedSprite.SetSprite ( _sprite.atlas, spriteIndex , false);
					return true;
				}
				
			}
            else if ( _sprite.singleTexture != null )
            {
				if( cachedSprite == null )
                {
					cachedSprite = gameObject.GetComponent<exSprite>();
				}
				
				cachedSprite.renderer.material.mainTexture = _sprite.singleTexture;
				
				// Single-texture sprites are resized from the texture's pixel size times the
				// sprite scale, so a 64 by 32 texture at scale (2, 1) gives 128 by 32. Atlas
				// sprites keep their size here.
				cachedSprite.width = _sprite.singleTexture.width * cachedSprite.scale.x;
				cachedSprite.height = _sprite.singleTexture.height * cachedSprite.scale.y;
				
				return true;
			}
		}
		return false;
	}
	
	public override void OnTouchUp ( InputManager.TouchCollision _collisionInfo )
	{
        // With three states, index 2 advances to (2 + 1) % 3 = 0. The index is stored before
        // SetState, so it advances even when the sprite cannot be applied.
        currentStateIndex = ( currentStateIndex + 1 ) % ( buttonStates.Length );
        SetState ( currentStateIndex );

        if ( onTouch != null )
            onTouch ( buttonStates[currentStateIndex], currentStateIndex );

        //Play sound if has one.
        if (buttonClickSound != null)
        {
			SoundManager.Instance.Play2DSound(buttonClickSound);
		}
	}
	
}
