using UnityEngine;

/// <summary>
/// Kills the player when it falls into this volume.
/// </summary>
public class FallKillTrigger : MonoBehaviour
{
	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="_collider">_collider.</param>
	void OnTriggerEnter( Collider _collider)
	{
        // Logs every collider that enters, whether it is the player or not.
        Debug.Log(_collider.name);
		if( _collider.CompareTag( "Player" ) == true)
		{
			// A collider tagged "Player" must also have a RunbotPlayer on it.
			_collider.GetComponent<RunbotPlayer>().Kill( _collider.gameObject );
		}
	}
}
