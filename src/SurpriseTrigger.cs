/*
 * Each time the player enters, calls RandomInitialization on the linked obstacle.
 */
using UnityEngine;

public class SurpriseTrigger : MonoBehaviour
{
	public SurpriseObstacle obstacleToEnable;

	void OnTriggerEnter( Collider _collider )
	{
		if(_collider.CompareTag("Player"))
		{
			obstacleToEnable.RandomInitialization();
		}
	}
}
