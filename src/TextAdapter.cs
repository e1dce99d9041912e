/*
 * Fits a label's text into a width and height box by measuring it unrotated, optionally rewrapping
 * words onto new lines, and then shrinking the text scale by the tighter of the width and height
 * ratios. Subclasses supply access to the text, scale and anchor, while size always comes from the
 * renderer's world bounds, so every measurement here reflects whatever text is set at that moment.
 * Helper measurements swap the text in temporarily and restore it, and the anchor offset places
 * the debug outline.
 */
using UnityEngine;

/// <summary>
/// Represent the adapter o TextMesh and uiLabel, UnityGUI etc, so it can be any system,

/// http://docs.unity3d.com/Documentation/Components/comp-Text.html
/// http://docs.unity3d.com/Documentation/Components/GUIText.html
/// http://docs.unity3d.com/Documentation/Components/comp-Text.html
/// http://docs.unity3d.com/Documentation/Manual/GUITextAdvanced.html
/// http://docs.unity3d.com/Documentation/Manual/GUITextAdvanced.html
/// </summary>
public abstract class TextAdapter : MonoBehaviour
{
    /// <summary>
    /// The fitting code measures the renderer bounds right after calling this, so the new text must
    /// show in those bounds at once.
    /// </summary>
    public abstract void SetText(string _newText);
	public abstract string GetText();
	
    // limits the text to a fixed bounding, the text will be scaled based on the _originalScale to fit the text bounding.
    //by default the new line char chance to can be used to brears the word if this word dont fit on current line
    //If asked to split lines it will be adding new lines based on words
    public string FitTextInsideBounding(float _originalScale, Vector2 _textBoundings, bool _multiLine)
    {
        // Ratio of box width to text width, kept at 1 when the text already fits; for example a 15
        // wide text in a 10 wide box gives 10 / 15, about 0.67.
        float scaleOffset = 1; // start scale as 1 and then check it out the scale it need to fit the bounding.
        string textLeftover = string.Empty;

        // Resetting to the original scale first keeps repeated calls from compounding earlier
        // shrinks, because the final adjustment multiplies the current scale.
        SetTextScale(new Vector2(_originalScale, _originalScale));

        Quaternion originalRotation = transform.rotation;
        // Renderer bounds are axis-aligned in world space, so rotated text would measure wider and
        // taller; the rotation is restored before returning.
        transform.rotation = Quaternion.identity; // always test text size with no rotation offset.
        // Only the exact Environment.NewLine sequence becomes a space, so wrapping starts again
        // from a single line of words.
        CleanNewLineChars(); // clean the content of text from other unused new lines.
        if (GetTextSize().x > _textBoundings.x)
        {
            scaleOffset = _textBoundings.x / GetTextSize().x;
        }

        if (scaleOffset < 1)
        {
            if (_multiLine) // first try to span the text over several lines
            {
                string newLineChar = System.Environment.NewLine;  //UI.Text uses new line char to look for new lines.
                string originalText = GetText();
                string splittText = " ";

                if (originalText.Contains(splittText))
                {
                    // Each trial line is the whole text built so far plus the next word; when its
                    // width exceeds the box, the word starts a new line instead. The rendered
                    // width is that of the widest line, so in effect this tests the current line.
                    string[] words = GetText().Split(splittText[0]);
                    foreach (string word in words)
                    {
                        string line = textLeftover + splittText + word;
                        line = line.Trim();

                        Vector2 placedWordSizeAndPosition = GetWordSize(line);

                        if (placedWordSizeAndPosition.x > _textBoundings.x)
                        {
                            textLeftover = textLeftover + newLineChar + word;
                        }
                        else
                        {
                            textLeftover = line;
                        }
                    }
                }
                else
                {
                    textLeftover = originalText;
                }

                // The rewrapped text replaces the original before the width is measured again; if
                // it still overflows, scaleOffset takes the new ratio, otherwise wrapping alone
                // made the width fit.
                SetText(textLeftover);

                //Check out if the size fits
                if (GetTextSize().x > _textBoundings.x)
                {
                    scaleOffset = _textBoundings.x / GetTextSize().x;
                }
                else
                {
                    scaleOffset = 1;
                }
            }
            else
            {
                textLeftover = GetText();
            }
        }
        else
        {
            textLeftover = GetText();
        }

        //Check out HEIGHT
        float heightOffset = 1;
        // Height is measured after wrapping, since the added lines make the text taller.
        if (GetTextSize().y > _textBoundings.y)
        {
            heightOffset = _textBoundings.y / GetTextSize().y;
        }

        //Get the minimun scale
        if (heightOffset < 1 || scaleOffset < 1)
        {
            // The smaller ratio wins so both dimensions fit: a width ratio of 0.8 and a height
            // ratio of 0.5 turn a character size of 2 into 1.
            float minimunScaleAdjustment = Mathf.Min(scaleOffset, heightOffset);
            Vector2 currentScale = GetTextScale();
            Vector2 adjustedSized = currentScale * minimunScaleAdjustment;
            SetTextScale(adjustedSized);
        }

        transform.rotation = originalRotation;

        // The returned text is also the text left on the component.
        return textLeftover;
    }

    private void CleanNewLineChars()// clean the content of text from other unused new lines.
    {
        string newLineChar = System.Environment.NewLine;
        SetText(GetText().Replace(newLineChar, " "));
    }

    // bring the rendered size and position of a given word example: "this is a word" only "word"
    private Vector2 GetWordSize(string _word)
    {
        Vector2 result = Vector2.zero;

        string originalText = GetText();

        // The candidate text is set only to be measured, and the original is put back, so callers
        // see no change in the displayed text.
        SetText(_word);
        result = new Vector2(GetTextSize().x, GetTextSize().y);
        SetText(originalText);

        return result;
    }

    public bool TextNotFitInsideBoundings(Vector2 _boundings)
    {
        // Allows one unit of tolerance: a 10.5 wide text in a 10 wide box still counts as fitting,
        // but 11.2 does not.
        return GetTextSize().x - _boundings.x > 1 || GetTextSize().y - _boundings.y > 1;
    }

    public abstract Vector2 GetTextScale();
    public abstract void SetTextScale(Vector2 _textScale);

    //http://docs.unity3d.com/Documentation/ScriptReference/TextMesh-fontSize.html
    //http://answers.unity3d.com/questions/285470/textmesh-how-to-calculate-pivot-offset.html
    public Vector3 GetTextSize()
    {
        // Extents are half of the world-space bounding box, so doubling them gives the full width,
        // height and depth, which include the object's scale and rotation.
        return renderer.bounds.extents*2;
    }
    
    //http://answers.unity3d.com/questions/285470/textmesh-how-to-calculate-pivot-offset.html GetTextAnchor use this in general text widths heights//http://docs.unity3d.com/ScriptReference/TextAnchor.html
    protected abstract TextAnchor GetTextAnchor();

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;// just some debug helper

        // The matrix moves and rotates the drawing space to the anchor-adjusted point, so the cube
        // is drawn at that space's origin.
        Gizmos.matrix = Matrix4x4.TRS(GetCenterWithAnchotOffset(), transform.rotation, Vector3.one);

        Gizmos.DrawWireCube(Vector3.zero, GetTextSize());
    }

    ///
    /// This will consider the anchor placement and adjust the position based on the size of the cube generated by the bounding
    ///
    public Vector3 GetCenterWithAnchotOffset()
    {
        Vector3 pos = transform.position;
        Vector3 offset = Vector3.zero;

        TextAnchor anchor = GetTextAnchor();
        Vector2 size = GetTextSize();

        float halfWidth = size.x / 2f; // just readablity
        float halfHeight = size.y / 2f;

        // Offsets use world axes and half the measured size: left anchors shift along positive x,
        // right anchors along negative x, upper anchors along positive y and lower anchors along
        // negative y, and centre anchors add nothing on that axis.
        switch (anchor)
        {
            case TextAnchor.UpperCenter:
                offset = new Vector3(0,  halfHeight, 0);
                break;
            case TextAnchor.UpperLeft:
                offset = new Vector3(halfWidth, halfHeight, 0);
                break;
            case TextAnchor.UpperRight:
                offset = new Vector3(-halfWidth, halfHeight, 0);
                break;
            case TextAnchor.MiddleCenter:
                offset = new Vector3(0, 0, 0);
                break;
            case TextAnchor.MiddleLeft:
                offset = new Vector3(halfWidth, 0, 0);
                break;
            case TextAnchor.MiddleRight:
                offset = new Vector3(-halfWidth, 0, 0);
                break;
            case TextAnchor.LowerCenter:
                offset = new Vector3(0, -halfHeight, 0);
                break;
            case TextAnchor.LowerLeft:
                offset = new Vector3(halfWidth, -halfHeight, 0);
                break;
            case TextAnchor.LowerRight:
                offset = new Vector3(-halfWidth, -halfHeight, 0);
                break;
            default:
                break;
        }

        return pos + offset;
    }
}
