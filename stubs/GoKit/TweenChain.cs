// Stand-in for the GoKit tween library: tweens and pauses run one after another.
using System.Collections.Generic;

public class TweenChain : AbstractTween
{
	private class Item
	{
		public AbstractTween tween;
		public float delay;
	}

	private readonly List<Item> items = new List<Item>();
	private int current;
	private float delayElapsed;

	public TweenChain append(AbstractTween _tween)
	{
		_tween.isInCollection = true;
		Go.removeTween(_tween);
		items.Add(new Item { tween = _tween });
		return this;
	}

	public TweenChain appendDelay(float _delay)
	{
		items.Add(new Item { delay = _delay });
		return this;
	}

	#region AbstractTween
	internal override float step(float _deltaTime)
	{
		float left = _deltaTime;
		while (current < items.Count)
		{
			Item item = items[current];
			if (item.tween == null)
			{
				delayElapsed += left;
				if (delayElapsed < item.delay)
					return -1f;
				left = delayElapsed - item.delay;
				delayElapsed = 0f;
			}
			else if (item.tween.state != TweenState.Destroyed)
			{
				left = item.tween.step(left);
				if (left < 0f)
					return -1f;
			}
			current++;
		}

		complete();
		return left;
	}

	internal override void reset()
	{
		current = 0;
		delayElapsed = 0f;
		foreach (Item item in items)
		{
			if (item.tween != null)
				item.tween.reset();
		}
	}
	#endregion
}
