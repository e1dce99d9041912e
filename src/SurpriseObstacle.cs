/*
 * Base for surprise obstacles: Initialize only calls Reset, and each subclass supplies its own
 * trigger and reset behaviour.
 */
using UnityEngine;

public abstract class SurpriseObstacle : AbstractTrackElement
{
	public override void Initialize()
	{
		Reset();
	}
	public abstract void RandomInitialization();
	public abstract void Reset();
}
