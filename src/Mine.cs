/*
 * Runs a mine obstacle: a warning sound with a yellow laser, then an explosion that lifts and
 * spins the mine over 0.4 seconds. When the lift finishes, the mine plays its effects, damages the
 * player by distance and hides itself. Initialize restores the laser, the mesh and the position.
 */
using UnityEngine;

public class Mine : Obstacle {

	private const float DISTANCE_TO_ZERO_DAMAGE = 4f;
	public Transform mine;
	public float damage;
	public ParticleSystem explodeParticles;
	public AudioClip explodeSound;
	public AudioClip warningSound;
	public GameObject laser;
	TweenConfig tweenConfig;
	TweenConfig rotateConfig;

	void Awake()
	{
		tweenConfig = new TweenConfig().localPosition(Vector3.up * 1.5f, false).setEaseType(EaseType.ExpoOut).onComplete(MineAnimationEnd);
		rotateConfig = new TweenConfig().localRotation(Vector3.up*800, false).setEaseType(EaseType.ExpoIn);
	}


	public void MineWarning()
	{
		SoundManager.Instance.Play3DSound(warningSound, mine.audio );
		laser.renderer.material.SetColor("_Color", Color.yellow);
	}

	public void MineExplode()
	{
		laser.SetActive(false);
		Go.to(mine, .4f, tweenConfig);
		Go.to(mine, .4f, rotateConfig);
	}


	public void MineAnimationEnd()
	{
		explodeParticles.gameObject.SetActive(true);
		explodeParticles.Play();
		SoundManager.Instance.Play3DSound(explodeSound, mine.audio);

		if (GameObject.FindGameObjectWithTag("Player") != null)
		{
			RunbotPlayer _player = GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>();
			if(_player == null)
			{
				Debug.LogError("[ERROR] - Doing damage to a null player");
			}
			else
			{
				float _distance = (_player.transform.position - transform.position).sqrMagnitude;
				// Damage falls with squared distance. With damage 10, a player 1 unit away takes
				// 9, one 2 units away takes 1.5, and there is no damage once the squared distance
				// passes 4.6.
				float _damageForPlayer = (_distance*-damage)/DISTANCE_TO_ZERO_DAMAGE + damage + 1.5f;
				if(_damageForPlayer>0)_player.RecieveDamage(_damageForPlayer, gameObject, true);
			}

			// Hiding and the delayed deactivation happen only when a Player-tagged object exists.
			mine.renderer.enabled = false;
			Invoke("DelayedDesactivate", 1f);
		}
	}

	/// <summary>
	/// This overload matches the tween completion signature and is the one used by onComplete in
	/// Awake.
	/// </summary>
	public void MineAnimationEnd(AbstractTween _tween)
	{
		MineAnimationEnd();
	}

	void DelayedDesactivate()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Unity also calls Reset in the editor, so the material colour changes only in play mode.
	/// </summary>
	void Reset()
	{
		laser.SetActive(true);
		mine.renderer.enabled = true;
		mine.localPosition = Vector3.zero;
		if(Application.isPlaying)
		{
			laser.renderer.material.SetColor("_Color", Color.green);
		}
	}

	public override void Initialize()
	{
		base.Initialize();
		Reset();
	}
}
