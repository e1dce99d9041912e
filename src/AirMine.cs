using UnityEngine;

public class AirMine : Obstacle
{
	private const float DISTANCE_TO_ZERO_DAMAGE		= 4.0f;

	// Load from Editor
	public float damage;
	public ParticleSystem explodeParticles;
	public AudioClip explodeSound;

	void Awake()
	{

	}

	public override void Initialize ()
	{
		base.Initialize ();

		GetComponent<AirMineEnemy>().Initialize();
		this.Reset();
	}

	public void MineExplode()
	{
		this.explodeParticles.gameObject.SetActive(true);
		this.explodeParticles.Play();

		SoundManager.Instance.Play3DSound(explodeSound, audio);

		// Damage calculation
		RunbotPlayer _player = GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>();
		if (_player == null) 
		{
			Debug.LogError("[ERROR] - Doing damage to a null player");
		} 
		else 
		{
			// Calculate sqrmagtidud distance to player. Logical distance to damage
			// *short distance -> *high damage
			// *largest distance -> *low damage
			float _distance = (_player.transform.position - transform.position).sqrMagnitude;

			// Damage falls linearly with squared distance plus 1.5; e.g. damage 10 at squared
			// distance 2 gives 6.5, and none once it exceeds 4 times (damage+1.5)/damage.
			float _damage = _distance * -damage / DISTANCE_TO_ZERO_DAMAGE + damage + 1.5f;	// To insure damage to player

			if(_damage > 0.0f)
			{
				_player.RecieveDamage(_damage, gameObject, true);
			}
		}


		// Hidden at once, then deactivated after a second so the explosion particles and sound can
		// finish.
		renderer.enabled = false;
		Invoke("DelayedDesactivate", 1.0f);
	}

	void DelayedDesactivate()
	{
		gameObject.SetActive(false);
	}

	private void Reset()
	{
		renderer.enabled = true;
	}
}
