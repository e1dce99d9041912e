/*
 * Registers every enemy prefab and its death explosion with PoolManager on Awake, then spawns
 * pooled enemies and clears them away. SpawnEnemy goes through Initialize because pooled objects
 * are reused and need their life and state reset.
 */
using UnityEngine;

public class EnemiesManager : MonoBehaviour {

	private static EnemiesManager instance;
	public EnemyAbstract[] availibleEnemies;

	public static EnemiesManager Instance{
		get { return Application.isPlaying ? instance : FindObjectOfType(typeof(EnemiesManager)) as EnemiesManager; }
		private set { instance = value; }
	}

	private void OnDestroy() {
		instance = null;
	}

	private void Awake() {
		instance = this;
		foreach(EnemyAbstract enemy in availibleEnemies) {
			PoolManager.Instance.Register(enemy.gameObject);
			PoolManager.Instance.Register(enemy.enemyDeathExplosion.gameObject);
		}
	}

	public void SpawnEnemy(EnemyAbstract _enemyType, Vector3 _position) {
		GameObject _enemy = PoolManager.Get(_enemyType.gameObject, _position, Quaternion.identity);
		_enemy.GetComponent<EnemyAbstract>().Initialize();
	}

	public bool ThereAreEnemiesInTheScreen() {
		// Any active object tagged Enemy counts, and the pools are not consulted.
		return GameObject.FindGameObjectWithTag("Enemy") != null;
	}

	public void RemoveEnemiesFromScreen() {
		if(Application.isPlaying) {
			foreach(EnemyAbstract enemy in availibleEnemies) {
				Pool pool = PoolManager.Instance.GetPool(enemy.gameObject);
				foreach(Poolable element in pool.GetElements()) {
					// Every pooled element of each type is asked to leave and is given half a
					// second to do so.
					element.GetComponent<EnemyAbstract>().RemoveFronScreen(0.5f);
				}
			}
		}
	}
}
