/*
 * Keeps one scene-wide bullet spawner. On Awake it stores itself as the singleton and registers
 * each listed bullet prefab, plus its impact particles, with PoolManager, so later SpawnBullet
 * calls can pull pooled copies. Each spawn places a pooled bullet at the origin and passes the
 * target, damage and source to that bullet's Shoot method.
 */
using UnityEngine;

public class BulletsManager : MonoBehaviour {

	private static BulletsManager instance;
	public BulletAbstract[] availibleBullets;

	public static BulletsManager Instance{
		// Outside play mode Awake has not stored the instance, so the getter searches the scene
		// instead.
		get { return Application.isPlaying ? instance : FindObjectOfType(typeof(BulletsManager)) as BulletsManager; }
		private set { instance = value; }
	}

	private void OnDestroy() {
		instance = null;
	}

	private void Awake() {
		instance = this;
		foreach(BulletAbstract bullet in availibleBullets) {
			PoolManager.Instance.Register(bullet.gameObject);
			PoolManager.Instance.Register(bullet.impactParticles.gameObject);
		}
	}

	public BulletAbstract SpawnBullet(BulletAbstract _bulletType, Transform _target, Transform _origin, float _damage, GameObject _source) {
		GameObject bullet = PoolManager.Get(_bulletType.gameObject, _origin.position, Quaternion.identity);
		bullet.GetComponent<BulletAbstract>().Shoot(_target, _origin, _damage, _source);
		return bullet.GetComponent<BulletAbstract>();
	}

	public BulletAbstract SpawnBullet(BulletAbstract _bulletType, Vector3 _position, Transform _origin, float _damage, GameObject _source) {
		GameObject bullet = PoolManager.Get(_bulletType.gameObject, _origin.position, Quaternion.identity);
		bullet.GetComponent<BulletAbstract>().Shoot(_position, _origin, _damage, _source);
		return bullet.GetComponent<BulletAbstract>();
	}
}
