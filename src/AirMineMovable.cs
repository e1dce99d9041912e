/*
 * A mine that patrols back and forth along its velocity and, when MineExplode is called, plays its
 * effects, damages the object tagged Player based on distance, hides itself and deactivates one
 * second later. Initialize places it at its local position plus offset and restarts the patrol;
 * MineExplode stops the patrol.
 */
using UnityEngine;

public class AirMineMovable : Obstacle
{
	private const float DISTANCE_TO_ZERO_DAMAGE		= 4.0f;

	// LOAD FROM EDITOR
	public float damage;
	public ParticleSystem explodeParticles;
	public AudioClip explodeSound;

	public Vector3 velocity;
	public Vector3 offset;

	/// <summary>
	/// Update compares this with the path length travelled since the last reversal, not with the
	/// distance from the start position.
	/// </summary>
	public float maxDistance = 11f;			// Distance from start position

	// Private Variables
	private Vector3 previousPosition;
	private float accumulatedDisplacement;
	private Vector3 originalPosition;
	/// <summary>
	/// Direction multiplier that flips between +1 and -1.
	/// </summary>
	private float symbol 									= 1f;
	private Transform myTransform;
	private bool enableMovement;
	
	void Awake()
	{
		this.myTransform = transform;
		this.originalPosition = this.myTransform.localPosition + this.offset;
	}

	void Update()
	{
		if (enableMovement) 
		{
			// Initailze enemy
			if(previousPosition == Vector3.zero)
			{
				// A zero previousPosition marks the first moving frame, so the first frame adds no
				// displacement.
				previousPosition = myTransform.localPosition;
			}
			
			// Movement
			this.myTransform.localPosition += Time.deltaTime * velocity * this.symbol;
			
			// Caluculate the displacement to go and come back
			this.accumulatedDisplacement += Vector3.Distance(this.myTransform.localPosition, this.previousPosition);
			
			// Go or come back
			if(this.accumulatedDisplacement > this.maxDistance)
			{
				// With velocity of length 2 and maxDistance 11, the mine reverses about every 5.5
				// seconds.
				this.symbol *= -1;
				this.accumulatedDisplacement = 0.0f;
			}
			
			this.previousPosition = this.myTransform.localPosition;
		}
	}

	public override void Initialize()
	{
		base.Initialize();

		renderer.enabled = true;
		this.enableMovement = true;
		
		// The offset is added to the current local position, so each Initialize call moves the
		// mine by offset again.
		this.originalPosition = transform.localPosition + this.offset;
		transform.localPosition = this.originalPosition;
		
		this.accumulatedDisplacement = 0;
		this.symbol = 1.0f;
		// Cleared so the next Update seeds it from the new position.
		previousPosition = Vector3.zero;

		GetComponent<AirMineEnemy>().Initialize();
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

			// The squared distance is used directly. For example, with damage 10: a squared
			// distance of 0 gives 11.5, a squared distance of 4 gives 1.5, and a squared distance
			// of 4.6 or more gives nothing.
			float _damage = _distance * -damage / DISTANCE_TO_ZERO_DAMAGE + damage + 1.5f;	// To insure damage to player

			if(_damage > 0.0f)
			{
				_player.RecieveDamage(_damage, gameObject, true);
			}
		}


		renderer.enabled = false;
		// The mine stops moving so it stays in place while the particles play out.
		enableMovement = false;
		Invoke("DelayedDesactivate", 1.0f);
	}
	
	void DelayedDesactivate()
	{
		gameObject.SetActive(false);
	}
}
