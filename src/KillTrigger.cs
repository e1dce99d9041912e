using UnityEngine;

/// <summary>
/// Kill trigger that kills the player by a collider
/// </summary>
public class KillTrigger : MonoBehaviour
{
	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="_collier">_collier.</param>
	void OnTriggerEnter( Collider _collier )
	{
		// Kills the player when it enters a trigger volume.
		if( _collier.CompareTag( "Player" ) == true)
		{
			_collier.GetComponent<RunbotPlayer>().Kill( _collier.gameObject );
		}
	}

	/// <summary>
	/// Solid-collider form; the player is also killed when it collides with this object.
	/// </summary>
	void OnCollisionEnter(Collision _collision)
	{
		if(_collision.collider.CompareTag("Player"))
		{
			_collision.collider.GetComponent<RunbotPlayer>().Kill(_collision.gameObject);
		}
	}
}
