/*
 * Simplest panel: Open only activates its game object, with no one-time setup and no refresh
 * handling.
 */
using UnityEngine;

public class GameOverHacksPanel : GameOverPanel
{
	public override void Open(bool _forceRefresh = false)
	{
		this.gameObject.SetActive(true);
	}
}
