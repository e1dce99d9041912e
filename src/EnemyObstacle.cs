/*
 * Obstacle that keeps the base trigger handling and also spawns its enemy when the player enters.
 */
using UnityEngine;

public class EnemyObstacle : Obstacle {
	public EnemyAbstract enemyToSpawn;

	public override void OnTriggerEnter(Collider _col) {
		base.OnTriggerEnter (_col);

		if (_col.gameObject.CompareTag("Player"))	{
			// The enemy appears four units above the player's position.
			EnemiesManager.Instance.SpawnEnemy(enemyToSpawn, _col.transform.position + Vector3.up * 4.0f);
		}
	}
}
