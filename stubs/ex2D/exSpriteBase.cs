// Stand-in for the ex2D sprite plug-in: what sprites and bordered sprites share (atlas element,
// scale, colour).
using UnityEngine;

public class exSpriteBase : exPlane
{
	public Vector2 scale = Vector2.one;
	public bool useAtlas;
	public exAtlas atlas;
	public int index;
	public string textureGUID;
	public Color color = Color.white;
}
