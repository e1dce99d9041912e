/*
 * Forwards this collider's trigger enter and exit events to an Obstacle. It uses the assigned one
 * when set; otherwise it looks up the parent's Obstacle on every event.
 */
using UnityEngine;

public class ObstacleTriggerNotify : MonoBehaviour
{
	public Obstacle leaveNullInMostCases;
	
	void OnTriggerEnter(Collider _collider)
	{
		if(leaveNullInMostCases == null)
		{
			transform.parent.GetComponent<Obstacle>().OnTriggerEnter(_collider);
		}
		else{
			leaveNullInMostCases.OnTriggerEnter(_collider);
		}
	}

	void OnTriggerExit(Collider _collider)
	{
		if(leaveNullInMostCases == null)
		{
			transform.parent.GetComponent<Obstacle>().OnTriggerExit(_collider);
		}
		else
		{
			leaveNullInMostCases.OnTriggerExit(_collider);
		}
	}
}
