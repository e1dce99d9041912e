/*
 * Adapts BravoText to Unity's TextMesh: text goes straight to the TextMesh, size comes from the
 * renderer's world bounds, and scale is written to the transform. Multiline wrapping is left to
 * the base class, which inserts line breaks by measuring words through GetSize.
 */
using UnityEngine;

public class BravoTextMesh : BravoText 
{
	#region Public vars
	#endregion Public vars
	
	#region Private vars
	private TextMesh textComponent;
	#endregion Private vars
	
	#region MonoBehaviour
	public override void Awake ()
	{
		base.Awake ();
		// Runs after base.Awake, so the TextMesh's own colour replaces textColor, and Start's
		// ApplyColor then writes that same colour back.
		textColor = GetTextComponent().color;
	}
	#endregion MonoBehaviour

	#region BravoText methods
	
	protected override void SetTextWithoutUpdateScale ( string _newText )
	{		
		GetTextComponent().text = _newText;
	}
	
	public override string GetText ()
	{
		return GetTextComponent().text;
	}
	
	protected override Vector2 GetSize ()
	{
		Bounds textMeshSize = GetComponent<MeshRenderer>().renderer.bounds;
		Vector2 textSize = new Vector2 ( textMeshSize.max.x - textMeshSize.min.x ,
		                                textMeshSize.max.y - textMeshSize.min.y );
		return textSize;
	}

	//Devuelve el offset del textMesh basandose en su anchor.
	protected override Vector2 GetOffset ()
	{
		Vector2 offset = Vector2.zero;
		
		TextAnchor anchor = GetTextComponent ().anchor;
		Vector2 textSize = GetSize ();
		
		// A 100 by 20 text anchored LowerLeft gives (-50, 10), which the base GetLocalCenter turns
		// into a centre of (50, 10) when dimensions match the text.
		switch ( anchor )
		{
			case TextAnchor.LowerCenter:
				offset = new Vector2 ( 0, textSize.y / 2 );
				break;
			case TextAnchor.LowerLeft:
				offset = new Vector2 ( -textSize.x / 2, textSize.y / 2 );
				break;
			case TextAnchor.LowerRight:
				offset = new Vector2 ( textSize.x / 2, textSize.y / 2 );
				break;
			case TextAnchor.MiddleCenter:
				offset = Vector2.zero;
				break;
			case TextAnchor.MiddleLeft:
				offset = new Vector2 ( -textSize.x / 2, 0 );
				break;
			case TextAnchor.MiddleRight:
				offset = new Vector2 ( textSize.x / 2, 0 );
				break;
			case TextAnchor.UpperCenter:
				offset = new Vector2 ( 0, -textSize.y / 2 );
				break;
			case TextAnchor.UpperLeft:
				offset = new Vector2 ( -textSize.x / 2, -textSize.y / 2 );
				break;
			case TextAnchor.UpperRight:
				offset = new Vector2 ( textSize.x / 2, -textSize.y / 2 );
				break;
		}
		
		return offset;
	}
	
	public override void SetMultiLine ( bool _isMultiline )
	{
		multiline = _isMultiline;
	}
	
	protected override void SetScale( float _xscale, float _yscale)
	{
		transform.localScale = new Vector3 ( _xscale, _yscale, transform.localScale.z );
	}
	
	public override Vector2 GetScale()
	{
		return new Vector2( transform.localScale.x, transform.localScale.y );
	}
	
	protected override void ResetScale()
	{
		// Because this resets the transform scale to one, the base fitting uses dimensions
		// unscaled. For dimensions 200 by 50 and text 400 by 40, it gets 0.5 and 1.25, keeps 0.5
		// for both with keepAspectRatio, then clamps to maxScale.
		transform.localScale = Vector3.one;
	}

	#endregion BravoText methods
	
	#region Protected methods

	//Encapsula la búsqueda de TextMesh.
	public TextMesh GetTextComponent ()
	{
		if( textComponent == null )
		{
			textComponent = GetComponent<TextMesh>();
		}
		return textComponent;
	}
					
	protected override void ApplyColor ()
	{
		if( Application.isPlaying && textColor.a != 0 )
		{
			GetTextComponent().color = textColor;
		}
	}
	#endregion Protected methods
	
}
