// Stand-in for the uSequencer cut-scene plug-in: an event that sends the message named by action to
// the receiver (or to the affected object) when it fires, as a cut-scene hands over to the game.
using UnityEngine;

public class USSendMessageEvent : USEventBase
{
	public GameObject receiver;
	public string action;

	public override void FireEvent()
	{
		GameObject target = receiver != null ? receiver : AffectedObject;
		if (target != null)
			target.SendMessage(action);
	}

	public override void ProcessEvent(float _runningTime)
	{
	}
}
