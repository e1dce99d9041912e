/*
 * Adapts an ex2D sprite font to FixedText by mapping the font's anchor to the shared ANCHOR enum
 * and writing text into it. Both overrides fetch the component again when Awake has not cached it,
 * as when the editor gizmo calls them.
 */
using UnityEngine;

[RequireComponent(typeof(exSpriteFont))]
public class FixedSpriteFont : FixedText
{
	private exSpriteFont cachedText;
	
	private void Awake()
	{
		cachedText = GetComponent<exSpriteFont>();
	}

	protected override ANCHOR getAnchor()
	{
		if(cachedText == null)
			cachedText = GetComponent<exSpriteFont>();

		switch(cachedText.anchor)
		{
		case exPlane.Anchor.UPPER_LEFT:
			return ANCHOR.UPPER_LEFT;
		case exPlane.Anchor.UPPER_CENTER:
			return ANCHOR.UPPER_CENTER;
		case exPlane.Anchor.UPPER_RIGHT:
			return ANCHOR.UPPER_RIGHT;
		case exPlane.Anchor.MIDDLE_LEFT:
			return ANCHOR.MIDDLE_LEFT;
		case exPlane.Anchor.MIDDLE_CENTER:
			return ANCHOR.MIDDLE_CENTER;
		case exPlane.Anchor.MIDDLE_RIGHT:
			return ANCHOR.MIDDLE_RIGHT;
		case exPlane.Anchor.LOWER_LEFT:
			return ANCHOR.LOWER_LEFT;
		case exPlane.Anchor.LOWER_CENTER:
			return ANCHOR.LOWER_CENTER;
		case exPlane.Anchor.LOWER_RIGHT:
		default:
			return ANCHOR.LOWER_RIGHT;
		}
	}
	
	protected override void setInternalText(string text)
	{
		if(cachedText == null)
			cachedText = GetComponent<exSpriteFont>();
		
		cachedText.text = text;
		// Rebuilds the mesh now, so the renderer bounds read by getLocalBounding reflect the new
		// text.
		cachedText.ForceUpdateMesh(cachedText.meshFilter.sharedMesh);
	}
}
