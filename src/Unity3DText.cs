/*
 * Backs the text adapter with the TextMesh on the same object, mapping text, anchor and scale
 * directly onto it.
 */
using UnityEngine;

[RequireComponent (typeof (TextMesh))]
public class Unity3DText : TextAdapter
{
    private TextMesh myText;
	
    /// <summary>
    /// Caches the TextMesh on first use, and RequireComponent makes sure one is present.
    /// </summary>
    private TextMesh GetTextComponent()// lazy getter.
    {
        if (myText == null)
        {
            myText = GetComponent<TextMesh>();
        }
        return myText;
    }
    public override void SetText(string _newText)
	{
        GetTextComponent().text = _newText;
	}
    public override string GetText()
    {
        return GetTextComponent().text;
    }
    public override Vector2 GetTextScale()
    {
        // TextMesh has a single characterSize, so both axes report it, and when setting the scale
        // only the x component is applied.
        return new Vector2(GetTextComponent().characterSize, GetTextComponent().characterSize);
    }
    public override void SetTextScale(Vector2 _textScale)
    {
        GetTextComponent().characterSize = _textScale.x;
    }
    protected override TextAnchor GetTextAnchor()
    {
        return GetTextComponent().anchor;
    }
}
