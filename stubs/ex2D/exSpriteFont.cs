// Stand-in for the ex2D sprite plug-in: text drawn with a bitmap font. With no font here every
// character takes a fixed cell.
using UnityEngine;

public class exSpriteFont : exSpriteBase
{
	private const float CHARACTER_WIDTH = 16f;
	private const float LINE_HEIGHT = 32f;

	public string text = "";
	public bool useMultiline;
	public Color topColor = Color.white;
	public Color botColor = Color.white;

	/// <summary>
	/// Sizes of the text as drawn: offsetX is how far its left edge lies left of the anchor point,
	/// offsetY how far its top edge lies above it.
	/// </summary>
	public void CalculateSize(out float[] _lineHeights, out float[] _lineWidths, out float _halfWidth, out float _halfHeight, out float _offsetX, out float _offsetY)
	{
		string shown = text ?? "";
		string[] lines = useMultiline ? shown.Split('\n') : new string[] { shown.Replace("\n", "") };

		_lineHeights = new float[lines.Length];
		_lineWidths = new float[lines.Length];
		float width = 0f;
		for (int i = 0; i < lines.Length; i++)
		{
			_lineHeights[i] = LINE_HEIGHT * scale.y;
			_lineWidths[i] = lines[i].Length * CHARACTER_WIDTH * scale.x;
			width = Mathf.Max(width, _lineWidths[i]);
		}

		_halfWidth = width * 0.5f;
		_halfHeight = lines.Length * LINE_HEIGHT * scale.y * 0.5f;

		switch (anchor)
		{
			case Anchor.UPPER_LEFT:
			case Anchor.MIDDLE_LEFT:
			case Anchor.LOWER_LEFT:
				_offsetX = 0f;
				break;
			case Anchor.UPPER_RIGHT:
			case Anchor.MIDDLE_RIGHT:
			case Anchor.LOWER_RIGHT:
				_offsetX = _halfWidth * 2f;
				break;
			default:
				_offsetX = _halfWidth;
				break;
		}

		switch (anchor)
		{
			case Anchor.UPPER_LEFT:
			case Anchor.UPPER_CENTER:
			case Anchor.UPPER_RIGHT:
				_offsetY = 0f;
				break;
			case Anchor.LOWER_LEFT:
			case Anchor.LOWER_CENTER:
			case Anchor.LOWER_RIGHT:
				_offsetY = _halfHeight * 2f;
				break;
			default:
				_offsetY = _halfHeight;
				break;
		}
	}
}
