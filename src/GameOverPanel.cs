/*
 * Base for carousel panels: HUD tweens set moving, EndMoving clears it, and opened guards subclass
 * setup.
 */
using UnityEngine;

public abstract class GameOverPanel : MonoBehaviour 
{
	public BravoText title;

	[HideInInspector]
	public bool moving;

	protected bool opened;

	public abstract void Open(bool _forceRefresh = false);

	public virtual void EndMoving()
	{
		moving = false;
	}
}
