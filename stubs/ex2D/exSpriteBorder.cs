// Stand-in for the ex2D sprite plug-in: a sprite stretched with fixed borders.
public class exSpriteBorder : exSpriteBase
{
	public exGUIBorder guiBorder;

	public void SetBorder(exGUIBorder _guiBorder, exAtlas _atlas, int _index)
	{
		guiBorder = _guiBorder;
		atlas = _atlas;
		index = _index;
		useAtlas = _atlas != null;
	}
}
