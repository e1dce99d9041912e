/*
 * Base for labels that must fit a box of drawableZone local units; subclasses set the text and map
 * the anchor, and updateScale decides the fit. With resizeTextWidth or resizeTextHeight set, it
 * measures the text and shrinks the transform scale. Otherwise it wraps words into lines no wider
 * than the box, measuring each trial line by rendering it. A zero drawableZone.x turns both off
 * and shows the text as given, and the editor gizmo draws the box and reruns updateScale.
 */
using UnityEngine;

public abstract class FixedText : MonoBehaviour
{
	protected abstract ANCHOR getAnchor();
	protected abstract void setInternalText(string text);
	
	public enum ANCHOR
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		LOWER_LEFT,
		LOWER_CENTER,
		LOWER_RIGHT,
	};

	public bool resizeTextWidth = false;
	public bool resizeTextHeight = false;
	public Vector2 drawableZone;
    public string text;
    public bool keepAspectRatio = true;

    #region public methods
	public void setText(string _text)
	{
		text = _text;
		setInternalText(_text);
		updateScale();
	}
	#endregion

	#region internal methods
	/// <summary>
	/// Measures by writing the text into the component, so that string stays displayed until the
	/// caller sets another.
	/// </summary>
	protected float getWordLenghtInPixels(string text)
	{
		setInternalText(text);
		return getLocalBounding().x;
	}
	
	protected Vector3 getLocalBounding()
	{
		Quaternion rot = this.transform.localRotation;
		Vector3 pos = this.transform.localPosition;
		Vector3 scl = this.transform.localScale;
		Transform parent = this.transform.parent;
		
		// Detaching and resetting the transform makes the world-space renderer bounds equal the
		// unscaled local size; everything is restored afterwards.
		this.transform.parent = null;
		this.transform.rotation = Quaternion.identity;
		this.transform.position = Vector3.zero;
		this.transform.localScale = Vector3.one;
		
		Vector3 bounding = this.renderer.bounds.size;
		
		this.transform.parent = parent;
		this.transform.localRotation = rot;
		this.transform.localPosition = pos;
		this.transform.localScale = scl;
		
		return bounding;
	}
	#endregion

	#region Editor
	private void OnDrawGizmosSelected()
	{
		if(drawableZone.x != 0.0f)
		{
			Vector3 bounding = new Vector3(drawableZone.x, drawableZone.y, 0);
			Vector3 offset = Vector3.zero;
			ANCHOR anchor = getAnchor();
			
			// Offsets are fractions of the box, scaled below, so the box extends right of a left
			// anchor, left of a right anchor, down from an upper anchor and up from a lower one.
			if(anchor == ANCHOR.UPPER_RIGHT || anchor == ANCHOR.MIDDLE_RIGHT || anchor == ANCHOR.LOWER_RIGHT)
				offset.x = -0.5f;
			else if(anchor == ANCHOR.UPPER_LEFT || anchor == ANCHOR.MIDDLE_LEFT || anchor == ANCHOR.LOWER_LEFT)
				offset.x = 0.5f;
			
			if (anchor == ANCHOR.UPPER_RIGHT || anchor == ANCHOR.UPPER_CENTER || anchor == ANCHOR.UPPER_LEFT)
				offset.y = -0.5f;
			else if (anchor == ANCHOR.LOWER_RIGHT || anchor == ANCHOR.LOWER_CENTER || anchor == ANCHOR.LOWER_LEFT)
				offset.y += 0.5f;

			if (resizeTextWidth || resizeTextHeight) // restrict area
				this.transform.localScale = Vector3.one;
			else
				bounding.y = 100000f;

			Gizmos.color = Color.red;
			Gizmos.matrix = renderer.localToWorldMatrix;
			Gizmos.DrawWireCube(Vector3.Scale(bounding,offset), 
			                    bounding);
			Gizmos.matrix = Matrix4x4.identity;
			
			updateScale();
		}
	}
	#endregion
	
	public void updateScale()
	{
		if(drawableZone.x != 0.0f)
		{
			if (resizeTextWidth || resizeTextHeight) // restrict area
			{
				setInternalText(text);
				Vector3 bounding = getLocalBounding();
				float scaleX = 1.0f;
				float scaleY = 1.0f;
				
				if(bounding.x > drawableZone.x && resizeTextWidth  && bounding.x != 0.0f)
					scaleX = drawableZone.x / bounding.x;
				if(bounding.y > drawableZone.y && resizeTextHeight && bounding.y != 0.0f)
					scaleY = drawableZone.y / bounding.y;
				
				
				// Example: a 200 by 40 text in a 100 by 40 zone gives scaleX 0.5 and scaleY 1;
				// keeping the aspect ratio uses 0.5 for both.
				if(keepAspectRatio && scaleX != scaleY)
					scaleY = scaleX = System.Math.Min(scaleX, scaleY);

				this.transform.localScale = new Vector3(scaleX, scaleY, 0);
			}
			else
			{
				string[] words = text.Split(' ');
				string workedText = string.Empty;
				string line = string.Empty;
				
				foreach(string word in words)
				{
					// A line that would pass the width is closed and the word starts a new one; a
					// single word wider than the box still gets its own line.
					if(line != string.Empty && getWordLenghtInPixels(line + ' ' + word) > drawableZone.x)
					{
						// save worked text and free memory
						workedText = workedText + line + '\n'; 
						line = word;
					}
					else
					{
						line =  line != string.Empty ? line + ' ' + word : word;
					}
				}
				if(line != string.Empty)
					workedText = workedText + line + '\n'; 
				
				setInternalText(workedText);
			}
		}
		else
			setInternalText(text);
	}
}
