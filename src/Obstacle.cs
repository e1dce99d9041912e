/*
 * Base track obstacle that registers with the player when the player enters its trigger and
 * unregisters when the player leaves. It reports physical contact so the player can judge whether
 * it counts as a hit. When a player action clears it, it unregisters and bumps mission counters
 * for some kinds. When destroyed, it plays pooled particles: its own, or the parent's shared
 * effect for a child of a MultiObstacle. Awake registers the particle prefab with the pool, and
 * the used flag gates the trigger handlers.
 */
using UnityEngine;

public class Obstacle : AbstractTrackElement {

	public ActionTypes.OBSTACLES obstacleType;
	public bool autoPlay;
	public GameObject onDestroyParticles;
	public GameObject rayParticles;
	public bool destroyWithShield;
	public GameObject scanningMesh;
    public Transform passPoint;
    
    public bool isDestroyable = true;
    /// <summary>
    /// Set in Awake when the parent has a MultiObstacle. Such children drop their own destroy
    /// particles so the group's effect is used instead.
    /// </summary>
    private MultiObstacle multiObstacle;
	private RunbotPlayer runbotPlayer;
	/// <summary>
	/// Both trigger handlers return early when this is set. Here only Initialize writes it,
	/// clearing it.
	/// </summary>
	private bool used;
	
	
	protected void Awake() {
		

		if (transform.parent != null && transform.parent.GetComponent<MultiObstacle>() != null) {
			multiObstacle = transform.parent.GetComponent<MultiObstacle>();
			onDestroyParticles = null;
		}

		if (onDestroyParticles != null) {
			PoolManager.Instance.Register(onDestroyParticles);
		} 


	}

    void OnEnable()
    {
        if (collider != null)
        {
            collider.enabled = true;
        }
    }

	/// <summary>
	/// Reactivates the object, the component and the collider so the obstacle can be used again
	/// after DestroyOnCollision or DisableOnAction turned it off.
	/// </summary>
	public override void Initialize() {
		gameObject.SetActive (true);
		enabled = true;
		used = false;

		if (collider != null) {
			collider.enabled = true;

		}
	}

	public virtual void OnTriggerEnter(Collider _collider) {
		if (used) return;
		if (_collider.CompareTag("Player")) {
            runbotPlayer = _collider.GetComponent<RunbotPlayer>();
            runbotPlayer.RegisterObstacle(this);
            
           
            // A Land obstacle turns off its collider on the first entry.
            if (obstacleType == ActionTypes.OBSTACLES.Land)
            {
                collider.enabled = false;
            }
            
            
			if (scanningMesh != null) {
				scanningMesh.SetActive(true);
			}

			// Tells the parent group which of its members the player reached.
			if (multiObstacle != null) {
				multiObstacle.SetActivatedObstacle(this);
			}
		}
	}


	public virtual void OnTriggerExit(Collider _collider) {
		if (used) return;
		if (_collider.CompareTag("Player")) {
			// Uses the runbotPlayer stored by OnTriggerEnter.
			runbotPlayer.UnRegisterObstacle(this);
		}
	}
	
	  

	void OnCollisionEnter(Collision _collision) {
		RunbotPlayer player = _collision.transform.GetComponent<RunbotPlayer>();
		if (player != null) {
			// ObstacleCollision is called only when the player does not judge the contact valid.
			// OnCollisionStay repeats this check on every frame of contact.
			bool collided = player.IsValidObstacleCollision(this);
			if (!collided) {
				player.ObstacleCollision(this);
			}
		}

	}

	void OnCollisionStay(Collision _collision) {
		RunbotPlayer player = _collision.transform.GetComponent<RunbotPlayer>();
		if (player != null) {
			bool collided = player.IsValidObstacleCollision(this);
			if (!collided) {
				player.ObstacleCollision(this);
			}
		}
	}

	/// <summary>
	/// Ends the obstacle's effect after a successful action. It unregisters from the player, counts
	/// mission progress for JumpWithHands, SlideUnder and Dodge, and disables this component while
	/// the GameObject stays active.
	/// </summary>
	public void DisableOnAction() {

		if (runbotPlayer != null) {
			runbotPlayer.UnRegisterObstacle(this);
		}

		switch (obstacleType) {
		     case ActionTypes.OBSTACLES.JumpWithHands:
			     BravoMissionManager.Instance.IncreaseValue("JUMP_OVER_OBSTACLE", 1f);
			     BravoMissionManager.Instance.IncreaseValue("JUMP_OVER_IN_A_PLAY", 1f);
			     break;
		    
		     case ActionTypes.OBSTACLES.SlideUnder:
			     BravoMissionManager.Instance.IncreaseValue("SLIDE_UNDER_OBSTACLE", 1f);
			     BravoMissionManager.Instance.IncreaseValue("SLIDE_UNDER_IN_A_PLAY", 1f);
			     break;
		    
		     case ActionTypes.OBSTACLES.Dodge:
			     BravoMissionManager.Instance.IncreaseValue("DODGE_OBSTACLE", 1f);
			     BravoMissionManager.Instance.IncreaseValue("DODGE_OBSTACLE_IN_A_PLAY", 1f);
			     break;
		}

		enabled = false;
	}
	

	public void DestroyOnCollision() {

        GameObject _particleEffect = null;

        if (onDestroyParticles != null) {

            _particleEffect = PoolManager.Instance.GetPool(onDestroyParticles).GetElement().gameObject;
            _particleEffect.transform.position = transform.position + new Vector3(0f, 1, 0f);
            _particleEffect.transform.rotation = transform.rotation;
            gameObject.SetActive(false); 
			
		} else {

            if (transform.parent.GetComponent<MultiObstacle>() == null) {
                Debug.LogError("[ERROR] The obstacle: " + name + " does not have destroyParticles assigned");
            }
			
			// With no particles of its own, the whole parent group is hidden and the group's
			// effect plays 1 unit up. It is placed 2 units back for a triple group and 1 unit back
			// otherwise.
			Transform multiObstacle = transform.parent;
			multiObstacle.gameObject.SetActive(false);

			_particleEffect = PoolManager.Instance.GetPool(multiObstacle.GetComponent<MultiObstacle>().multiObstacleParticleDestroy,false).GetElement().gameObject;

			if (multiObstacle.GetComponent<MultiObstacle>().isTriple) {
				_particleEffect.transform.position = multiObstacle.position + new Vector3(0f, 1, -2f);	
			} else {
				_particleEffect.transform.position = multiObstacle.position + new Vector3(0f, 1, -1f);	
			}

            _particleEffect.transform.rotation = multiObstacle.rotation;
        }

        if (_particleEffect != null) {
            _particleEffect.SetActive(true);
            // The tiny restart simulation resets the reused pooled system before it plays.
            _particleEffect.particleSystem.Simulate(0.005f, true);
            _particleEffect.particleSystem.Play();
            DisableOnAction();
        }
        
    }

    /// <summary>
    /// Plays the ray effect one unit above the contact point. It turns off every collider of the
    /// obstacle, or of the whole group when the parent has a MultiObstacle, and then disables the
    /// obstacle by action.
    /// </summary>
    public void FxOnCollision(Vector3 _position)
    {
        if (rayParticles != null)
        {
            GameObject _particleEffect = null;

            _particleEffect = PoolManager.Instance.GetPool(rayParticles).GetElement().gameObject;

            Transform _obstacleTransform = transform;

            if (transform.parent != null && transform.parent.GetComponent<MultiObstacle>() != null) {
                _obstacleTransform = transform.parent;
            }

            Collider[] _colliders = _obstacleTransform.GetComponentsInChildren<Collider>();

            for (int i = 0; i < _colliders.Length; i++) {
                _colliders[i].enabled = false;
            }

            if (_particleEffect != null)
            {
                _particleEffect.transform.position = _position + Vector3.up;
                _particleEffect.transform.rotation = Quaternion.LookRotation(transform.forward);
                _particleEffect.SetActive(true);
                _particleEffect.particleSystem.Simulate(0.005f, true);
                _particleEffect.particleSystem.Play();
                DisableOnAction();
            }
        }
    }
}
