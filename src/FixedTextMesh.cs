/*
 * Adapts Unity's TextMesh to FixedText by mapping its TextAnchor to the shared ANCHOR enum and
 * setting its text; an unlisted anchor falls back to LOWER_RIGHT. Both overrides fetch the
 * TextMesh again when Awake has not cached it, as when the editor gizmo calls them.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class FixedTextMesh : FixedText
{
	private TextMesh cachedText;
	
	private void Awake()
	{
		cachedText = GetComponent<TextMesh>();
	}

	protected override ANCHOR getAnchor()
	{
		if(cachedText == null)
			cachedText = GetComponent<TextMesh>();

		switch(cachedText.anchor)
		{
		case TextAnchor.UpperLeft:
			return ANCHOR.UPPER_LEFT;
		case TextAnchor.UpperCenter:
			return ANCHOR.UPPER_CENTER;
		case TextAnchor.UpperRight:
			return ANCHOR.UPPER_RIGHT;
		case TextAnchor.MiddleLeft:
			return ANCHOR.MIDDLE_LEFT;
		case TextAnchor.MiddleCenter:
			return ANCHOR.MIDDLE_CENTER;
		case TextAnchor.MiddleRight:
			return ANCHOR.MIDDLE_RIGHT;
		case TextAnchor.LowerLeft:
			return ANCHOR.LOWER_LEFT;
		case TextAnchor.LowerCenter:
			return ANCHOR.LOWER_CENTER;
		case TextAnchor.LowerRight:
		default:
			return ANCHOR.LOWER_RIGHT;
		}
	}
	
	protected override void setInternalText(string text)
	{
		if(cachedText == null)
			cachedText = GetComponent<TextMesh>();
		cachedText.text = text;
	}
}
