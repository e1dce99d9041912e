// Stand-in for the uSequencer cut-scene plug-in: the base of an event that a sequencer fires at its
// FireTime and runs for its Duration on the AffectedObject.
using UnityEngine;

public abstract class USEventBase : MonoBehaviour
{
	public float FireTime;
	public float Duration;
	public GameObject AffectedObject;

	public abstract void FireEvent();

	/// <summary>
	/// Called every frame once fired, with the time since it fired.
	/// </summary>
	public abstract void ProcessEvent(float _runningTime);

	public virtual void StopEvent()
	{
	}

	public virtual void UndoEvent()
	{
	}
}
