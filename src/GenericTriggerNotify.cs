using UnityEngine;
using System.Collections;

/// <summary>
/// Generic trigger notify. Aimed to launch script methods when trigger happens
/// </summary>
public class GenericTriggerNotify : MonoBehaviour
{
	public GameObject gameObjectToNotifyTo;
	public string methodToCall;
	public bool autoSearchPlayer;

	public float delay;

	public bool onlyTriggeredByPlayer = true;

	private bool notify = true;

	/// <summary>
	/// With autoSearchPlayer the target is replaced by the tagged player at Start.
	/// </summary>
	private void Start()
	{
		if( autoSearchPlayer )
		{
			gameObjectToNotifyTo = GameObject.FindGameObjectWithTag("Player");
		}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="_collider">_collider.</param>
	void OnTriggerEnter(Collider _collider)
	{
		// Reset on every entry, so an earlier rejected collider has no effect on this one.
		notify = true;
		if( onlyTriggeredByPlayer && !_collider.CompareTag("Player") )
		{
			notify = false;
		}

		if(notify)
		{
			// Each qualifying entry starts its own delayed send, so repeated entries each send
			// their own message.
			StartCoroutine( SendDelayedMEssage() );
		}
	}

	private IEnumerator SendDelayedMEssage()
	{
		yield return new WaitForSeconds( delay );
		// SendMessage calls methodToCall by name on every component of the target.
		gameObjectToNotifyTo.SendMessage( methodToCall );
	}
}
