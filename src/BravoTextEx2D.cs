/*
 * Adapts BravoText to an exSpriteFont on the same object, so the base class's wrapping, fitting
 * and anchoring logic works through that component. Each override reaches the component via
 * GetTextComponent, which looks it up on first use and caches it.
 */
using UnityEngine;

[AddComponentMenu("Bravo/Text/BravoText For ex2D")]
[RequireComponent(typeof(exSpriteFont))]
public class BravoTextEx2D : BravoText 
{
	#region Public vars
	#endregion Public vars

	#region Private vars
	private exSpriteFont ex2dTextComponent;

	#endregion Private vars

	#region MonoBehaviour
	
	#endregion MonoBehaviour

	#region BravoText methods
	
	protected override void SetTextWithoutUpdateScale ( string _newText )
	{		
		GetTextComponent().text = _newText;
		// Rebuilds the shared mesh in the same call, so the mesh follows every text change,
		// including the temporary ones the base class makes while measuring words.
		GetTextComponent().ForceUpdateMesh ( GetTextComponent ().meshFilter.sharedMesh );
	}
	
	public override string GetText ()
	{
		string textInText = GetTextComponent().text;

		return textInText;
	}
	
	protected override Vector2 GetSize ()
	{
		float halfWidth, halfHeight, offsetX, offsetY;
		float[] lineHeights, lineWidths;		
		
		GetTextComponent().CalculateSize(out lineHeights, out lineWidths, out halfWidth, out halfHeight, out offsetX, out offsetY);
		// CalculateSize reports half extents, so half sizes of 40 and 12 give a size of 80 by 24.
		Vector2 textSize = new Vector2 ( halfWidth * 2, halfHeight * 2 );
		return textSize;
	}
	
	protected override Vector2 GetOffset ()
	{
		float halfWidth, halfHeight, offsetX, offsetY;
		float[] lineHeights, lineWidths;		
		
		GetTextComponent().CalculateSize(out lineHeights, out lineWidths, out halfWidth, out halfHeight, out offsetX, out offsetY);
		Vector2 textSize = new Vector2 ( offsetX, offsetY );
		return textSize;
	}

	protected override void SetScale( float _xscale, float _yscale)
	{
		GetTextComponent().scale = new Vector2 ( _xscale, _yscale );
		GetTextComponent().ForceUpdateMesh ( GetTextComponent().meshFilter.sharedMesh );
	}

	public override Vector2 GetScale()
	{
		return GetTextComponent().scale;
	}

	protected override void ResetScale()
	{
		GetTextComponent().scale = Vector2.one;
	}
	
	public override void SetMultiLine ( bool _isMultiline )
	{
		multiline = _isMultiline;
		GetTextComponent ().useMultiline = _isMultiline;

		if ( _isMultiline )
		{
			// The base class's multiline branch wraps lines without rescaling, so wrapped text
			// keeps maxScale.
			GetTextComponent().scale = maxScale;
		}
	}
	#endregion BravoText methods
	
	#region Protected methods
	public exSpriteFont GetTextComponent ()
	{
		if( ex2dTextComponent == null )
		{
			ex2dTextComponent = GetComponent<exSpriteFont>();
		}
		return ex2dTextComponent;
	}
	
	protected override void ApplyColor ()
	{
		// A fully transparent textColor is ignored; otherwise the top and bottom colours are set
		// to the same value.
		if( textColor.a != 0 )
		{
			GetTextComponent().topColor = textColor;
			GetTextComponent().botColor = textColor;
		}
	}
	#endregion Protected methods
}
