/*
 * When the player enters, finds the cloud generator by tag and either enables it at
 * positionToEnable, disables it, or attaches it to the player. The three flags are checked in that
 * order, so only the first one that is set takes effect, and nothing happens if no generator is
 * found.
 */
using UnityEngine;

/// <summary>
/// Cloud trigger.
/// </summary>
public class CloudTrigger : MonoBehaviour
{
	public bool onlyEnable;
	public bool onlyDisable;
	public bool attachToPlayer;

	public Transform positionToEnable;
	
	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="_collider">_collider.</param>
	void OnTriggerEnter( Collider _collider )
	{
		if(_collider.gameObject.CompareTag("Player") == true)
		{
			GameObject cloudsGenerator = GameObject.FindGameObjectWithTag("CloudsGenerator");
			CloudInfiniteGenerator cloudInfiniteGenerator = null;

			if(cloudsGenerator != null)
			{
				cloudInfiniteGenerator = cloudsGenerator.GetComponent<CloudInfiniteGenerator>();
			}

			if(cloudInfiniteGenerator != null)
			{
				if( onlyEnable )
				{
					cloudInfiniteGenerator.Enable( positionToEnable.position );
				}
				else if( onlyDisable )
				{
					cloudInfiniteGenerator.Disable();
				}
				else if( attachToPlayer )
				{
					cloudInfiniteGenerator.AttachToPlayer( _collider.gameObject.transform );
				}
			}
		}
	}
}
