// Stand-in for the GoKit tween library: tweens that each start at their own time on a shared clock.
using System;
using System.Collections.Generic;

public class TweenFlow : AbstractTween
{
	private class Item
	{
		public float startTime;
		public AbstractTween tween;
		public bool done;
	}

	private readonly List<Item> items = new List<Item>();
	private float elapsed;

	public TweenFlow insert(float _startTime, AbstractTween _tween)
	{
		_tween.isInCollection = true;
		Go.removeTween(_tween);
		items.Add(new Item { startTime = _startTime, tween = _tween });
		return this;
	}

	#region AbstractTween
	internal override float step(float _deltaTime)
	{
		float before = elapsed;
		elapsed += _deltaTime;

		bool allDone = true;
		float left = _deltaTime;
		foreach (Item item in items)
		{
			if (item.done)
				continue;

			if (item.tween.state == TweenState.Destroyed)
			{
				item.done = true;
				continue;
			}

			if (elapsed < item.startTime)
			{
				allDone = false;
				continue;
			}

			// Only the part of this step that lies after the tween's start time is given to it.
			float itemLeft = item.tween.step(elapsed - Math.Max(before, item.startTime));
			if (itemLeft < 0f)
			{
				allDone = false;
			}
			else
			{
				item.done = true;
				left = Math.Min(left, itemLeft);
			}
		}

		if (!allDone)
			return -1f;

		complete();
		return left;
	}

	internal override void reset()
	{
		elapsed = 0f;
		foreach (Item item in items)
		{
			item.done = false;
			item.tween.reset();
		}
	}
	#endregion
}
