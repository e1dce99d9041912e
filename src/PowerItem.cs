/*
 * Collectible power cell. When the player's collider enters its trigger, it flies toward the
 * player with rising speed. Once within reach, or at once while the player is flying, it awards
 * points through GameMode, plays a sound, emits particles and deactivates. The player's magnet
 * event resizes its trigger radius.
 */
using UnityEngine;

public class PowerItem : AbstractItem {




	public float powerQuantity;

	/// <summary>
	/// The pickup sound.
	/// </summary>
	public AudioClip pickedSound;

	public ParticleSystem powerItemParticles;



	public bool bravoCoin;
	/// <summary>
	/// Used to validate that the item have been taken
	/// </summary>
	private bool taken;
	public GameObject energyObject;

	private Transform myTransform;
	private Transform playerTransform;
	private RunbotPlayer runbotPlayer;
	private float colliderOriginalSize;
	private SphereCollider sphereCollider;

	/// <summary>
	/// Starting homing speed, restored to 10 on every enable so reused cells begin slowly.
	/// </summary>
	private float speedModifierByTime = 10f;


	void Awake () {
		myTransform = transform;
		colliderOriginalSize = GetComponent<SphereCollider>().radius;
		runbotPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<RunbotPlayer>();
		// Subscribes to the player's magnet toggle so the pickup radius can grow or shrink.
		runbotPlayer.onMagneticBateriesPickupConfig += ConfigureColliderSize;
		sphereCollider = GetComponent<SphereCollider>();
	}
	
	void OnEnable() {
		// Clears the taken state so a deactivated cell can be shown and collected again.
		taken = false;
		speedModifierByTime = 10f;
	}

	//-----------------------------------------------------
	void OnTriggerEnter(Collider _collider) {
		if (!taken && _collider.CompareTag("Player")) {
			playerTransform	= _collider.transform;
			taken				= true;
		}
	}
	
	void Update() {
		if (taken) {
			if (runbotPlayer.currentState != RunbotPlayer.CHARACTER_STATES.Flying) {
				// Homes on a point 1 unit above the player's position.
				myTransform.position	= Vector3.MoveTowards(myTransform.position, playerTransform.position+Vector3.up, Time.deltaTime*speedModifierByTime);
				// Speed grows by its own amount times deltaTime, roughly exponentially. At 60 fps
				// it rises about 1.7% per frame, so 10 becomes near 27 after one second.
				speedModifierByTime		+= speedModifierByTime*Time.deltaTime;
				
				// A squared distance of 3 means about 1.73 units.
				if ((playerTransform.position-myTransform.position).sqrMagnitude < 3f) {
					PowerCellPicked();
				}
			}else {
				PowerCellPicked();
			}
		}
	}
	
	private void PowerCellPicked() {
		GameMode.Instance.AddPowerItemPoints(this);

		float pitch = 1f;
		
		// Cells worth more than 1 play the pickup sound at a lower pitch, 0.8 instead of 1.
		if(powerQuantity > 1f) {
			pitch = 0.8f;
		}
		
		SoundManager.Instance.Play2DSound(pickedSound,pitch,0,1);
		
		// Reuses any scene object carrying the particle prefab's tag and instantiates a new
		// emitter only when none is found.
		GameObject	emiter	= GameObject.FindGameObjectWithTag(powerItemParticles.tag);
		if(emiter == null) {
			emiter			= Instantiate(powerItemParticles.gameObject) as GameObject;
		}
		emiter.transform.position = myTransform.position;
		emiter.particleSystem.Emit(1);
		ParticleSystem[] psArr= emiter.GetComponentsInChildren<ParticleSystem>();
		// The second ParticleSystem found in the emitter's hierarchy, if any, also emits one
		// particle.
		if(psArr.Length > 1 && psArr[1] != null) {
			psArr[1].Emit(1);
		}
		
		this.gameObject.SetActive(false);
	}
	
	public override void Disable (string _module) {
		base.Disable (_module);
	}

	//---------------------------------------------------
	public override void Initialize (string _module) {
		currentModule			 = _module;
		// Raises the cell 1 unit on every call, so repeated initialisation stacks the offset.
		transform.position		+= Vector3.up*1;
		gameObject.SetActive	(true);
	}

	private void ConfigureColliderSize(bool _isEnable) {
		if(_isEnable) {
			// For example, an original radius of 0.5 with magneticFieldSize 3 gives a radius of
			// 1.5 while the magnet is on.
			sphereCollider.radius	= colliderOriginalSize*runbotPlayer.robotSpecs.magneticFieldSize;
		}else {
			sphereCollider.radius	= colliderOriginalSize;
		}
	}
}
