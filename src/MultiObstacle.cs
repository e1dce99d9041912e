using UnityEngine;

/// <summary>
/// Multi obstacle.
/// 
/// This class manages the behaviour of a multi-obstacle.
/// 
/// Its position is dropped by the ZMultiObstacleLocator with other obstacles of the same type.
/// 
/// They are destroyable or no. If they are destroyable, the player can see their inside.
/// 
/// </summary>
public class MultiObstacle : AbstractTrackElement
{
	/// <summary>
	/// Obstacle shared by several sub-obstacles; the sub-obstacle the player touched decides how a
	/// hit is handled.
	/// </summary>
	public bool isDestroyable = true;
				
	public GameObject multiObstacleParticleDestroy;

	public bool isTriple;

	private Obstacle activatedObstacle;

	
	void Awake()
	{
		// The destroy particles are registered with the pool so they can be spawned later.
		if( multiObstacleParticleDestroy != null )
		{			
			PoolManager.Instance.Register( multiObstacleParticleDestroy );
		}
		else if( multiObstacleParticleDestroy == null && isDestroyable )
		{
			Debug.LogWarning( "Obstacle: " + name + " does not have multiObstacleParticleDestroy particles" ); 
		}
	}
	
	/// <summary>
	/// Raises the collision enter event.
	/// </summary>
	/// <param name="_collision">_collision.</param>
	void OnCollisionEnter(Collision _collision)
	{
		// A hit is handled only after an obstacle trigger has set activatedObstacle; without one
		// the error is logged instead.
		if(activatedObstacle != null)
		{				
			// The colliding object is assumed to carry a RunbotPlayer.
			RunbotPlayer player = _collision.gameObject.GetComponent<RunbotPlayer>();
		
			bool validObstacleCollision = player.IsValidObstacleCollision(activatedObstacle);

			if( !validObstacleCollision )
			{				
				// Only collisions the player does not count as valid become obstacle hits.
				player.ObstacleCollision(activatedObstacle);
			}
		}
		else
		{
			Debug.LogError("Error, player collide with a multiobstacle withhout touching an obstacle trigger");
		}
	}
	
	/// <summary>
	/// Raises the collision stay event.
	/// </summary>
	/// <param name="_collision">_collision.</param>
	void OnCollisionStay(Collision _collision)
	{
		// Same test every frame while in contact, so an ongoing touch can still count as a hit.
		if(activatedObstacle != null)
		{						
			RunbotPlayer player = _collision.gameObject.GetComponent<RunbotPlayer>();

			bool validObstacleCollision = player.IsValidObstacleCollision(activatedObstacle);

			if( !validObstacleCollision )
			{
				player.ObstacleCollision(activatedObstacle);
			}
		}
		else
		{
			Debug.LogError("Error, player collide with a multiobstacle withhout touching an obstacle trigger");
		}
	}
	
	public void SetActivatedObstacle( Obstacle _obstacle )
	{
		activatedObstacle = _obstacle;
		// Copies this obstacle's destroyable flag onto the activated obstacle, overriding that
		// obstacle's own value.
		activatedObstacle.isDestroyable = isDestroyable;
	}

	public override void Initialize()
	{
		// do nothing here
	}
}
