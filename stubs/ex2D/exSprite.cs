// Stand-in for the ex2D sprite plug-in: a sprite showing one atlas element.
public class exSprite : exSpriteBase
{
	public void SetSprite(exAtlas _atlas, int _index, bool _useTextureOffset = false)
	{
		atlas = _atlas;
		index = _index;
		useAtlas = _atlas != null;
	}
}
