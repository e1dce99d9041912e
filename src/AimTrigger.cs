/*
 * Forwards any collider with an EnemyAbstract component entering this trigger to the player's aim
 * logic, along with that enemy's targeting flags.
 */
using UnityEngine;

public class AimTrigger : MonoBehaviour {

	public RunbotPlayer runbotPlayer;

	void OnTriggerEnter(Collider _collider){
		EnemyAbstract enemy = _collider.GetComponent<EnemyAbstract>();

		if(enemy != null){
			runbotPlayer.AimTarget(_collider.transform, enemy.isTargeteable, enemy.isAutoShootable);
		}
	}
}
