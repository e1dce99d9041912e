/*
 * A timed laser beam. Shoot stores either a target transform or a fixed point, then Initialize
 * places the bullet at the origin, takes a pooled impact particle system and starts the looping
 * sound. DrawLaser runs every Update until currentActiveTime drops to zero, and then Reset
 * deactivates the object. During the last 35% of the active time, the width and volume shrink.
 */
using UnityEngine;

/// <summary>
/// It represent a laser that follows a straight direction
/// </summary>
public class LaserStraightBullet : BulletAbstract
{
	public LineRenderer laserLine;
	public float laserWidth;
	public bool friendly;

	private float currentActiveTime;
	public float maxDistance = 40;

	private Transform myTransform;

	/// <summary>
	/// Set on the first hit, so lasers without damageBySecond deal their damage a single time until
	/// Reset clears it.
	/// </summary>
	protected bool damageDone;

	protected ParticleSystem instantiatedImpactParticles;
	protected Transform instanitatedImpactParticlesTransform;

	/// <summary>
	/// Seconds of continuous damage to the player; cleared when the ray hits nothing or a
	/// non-player takes the hit.
	/// </summary>
	protected float timeDoingDamage;

	/// <summary>
	/// Initialize it on the specified postion with certain damage.
	/// </summary>
	/// <param name="_origin">_origin.</param>
	/// <param name="_damage">_damage.</param>
	public override void Initialize(Transform _origin, float _damage)
    {
		transform.position = _origin.position;
        transform.localRotation = Quaternion.identity;

		// Initialize restarts the countdown, so shooting a live laser again gives it the full
		// activeTime.
		currentActiveTime = activeTime;
		damage = _damage;
		origin = _origin;
		instantiatedImpactParticles = PoolManager.Instance.GetPool(impactParticles.gameObject).GetElement().GetComponent<ParticleSystem>();
		instanitatedImpactParticlesTransform = instantiatedImpactParticles.transform;
		instantiatedImpactParticles.Stop();

		if(activeSound != null)
       	{
       		audio.volume = SoundManager.Instance.volume;
       		audio.loop = true;
       		audio.clip = activeSound;
       		audio.Play();
       	}

		laserLine.SetWidth(laserWidth, laserWidth);
	
    }

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		myTransform = transform;
	}
	
	public override void Reset()
	{
		currentActiveTime = activeTime;
		gameObject.SetActive(false);
        origin = null;
		target = null;
        targetPosition = Vector3.zero;

		if(instantiatedImpactParticles != null)
        {
			instantiatedImpactParticles.Stop();
        }
		damageDone = false;

		if(activeSound != null)
       	{
       		audio.loop = false;
       		audio.Stop();
       	}

		timeDoingDamage = 0;
    }


	public override void Shoot (Transform _target, Transform _origin, float _damage, GameObject _source )
	{
        // Only this overload sets target; the point overload leaves the stored target as it is,
        // and Reset clears both.
        target = _target.transform;

		this.source = _source;

		Initialize(_origin, _damage);

		DrawLaser();
	}

	public override void Shoot (Vector3 _targetPosition, Transform _origin, float _damage, GameObject _source)
	{
		this.targetPosition = _targetPosition;
		this.source = _source;

		Initialize(_origin, _damage);

		DrawLaser();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected virtual void Update()
	{
		// Reset deactivates the game object, so Update stops running after this frame.
		if( currentActiveTime <= 0 )
		{
			Reset();
		}
		else
		{
			DrawLaser();
			currentActiveTime -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Casts along origin.forward only as far as the target's distance. A hit becomes the beam's
	/// end and takes damage. With no hit, a target-locked beam extends to maxDistance and a point
	/// shot ends at its point. Example: a target 10 units away but off the forward axis gives no
	/// hit, so the beam is drawn 40 units along forward.
	/// </summary>
	protected Vector3 GetTargetPosition()
	{
		Vector3 finalPosition = Vector3.zero;

		float targetDistance = 0;

		if(target != null)
		{
			targetDistance = Vector3.Distance(origin.position, target.position);
		}
		else
		{
			targetDistance = Vector3.Distance(origin.position, targetPosition);
		}

		Ray ray = new Ray(origin.transform.position, origin.forward);
        RaycastHit hit = new RaycastHit();
        // maxDistance is used when there is a target but nothing is hit
        if (Physics.Raycast(ray, out hit, targetDistance))
        {
            finalPosition = hit.point;

            DoDamage(hit.collider.transform);
        }
        else
        {
			timeDoingDamage = 0;
			if(target != null)
			{
            	finalPosition = origin.position + origin.forward * (maxDistance);
			}
			else
			{
				finalPosition = targetPosition;
			}
        }

		return finalPosition;
	}

	/// <summary>
	/// Shows the laser to a certain position.
	/// </summary>
	protected virtual void DrawLaser()
	{
		Vector3 originPosition = origin.position;
				
		Vector3 targetPosition = GetTargetPosition();

		laserLine.SetPosition(0, originPosition);
        laserLine.SetPosition(1, targetPosition);

		// The impact particles face back toward the origin and sit half a unit short of the end
		// point.
		Vector3 impactDirection = ( originPosition - targetPosition ).normalized;
		instanitatedImpactParticlesTransform.forward = impactDirection;
		instanitatedImpactParticlesTransform.position = targetPosition - (impactDirection * 0.5f);
		instantiatedImpactParticles.Play();

		// Example with activeTime 2: the fade starts at 0.7 s left, width is laserWidth * (left /
		// 0.7), so 0.35 s left gives half width.
		if(currentActiveTime <= (activeTime * 0.35f))
		{
			float decrese = currentActiveTime/(activeTime * 0.35f);
			laserLine.SetWidth(laserWidth*decrese, laserWidth*decrese);

			if(audio != null)
			{
				audio.volume = audio.volume * decrese;
			}
		}
	}

	/// <summary>
	/// Dos the damage to certain target.
	/// </summary>
	/// <param name="_target">_target.</param>
	public override void DoDamage( Transform _target )
	{
		if(_target != null && 
			_target.CompareTag("Shield") && 
		   	!friendly )
		{
			HitShield(_target);
		}
		else if(!damageDone || damageBySecond)
		{
			damageDone = true;

			// With damageBySecond, damage is scaled by frame time; 10 per second over a 0.02 s
			// frame deals 0.2.
			float totalDamage = damage;
			if(damageBySecond)
			{
				totalDamage = damage * Time.deltaTime;
			}
			
			LifeModule lifeModule = _target.GetComponent<LifeModule>();
			bool kill = false;
			if(lifeModule != null)
			{
				if(friendly && lifeModule.CompareTag("Player"))
				{
					return;
				}

				RunbotPlayer player = _target.GetComponent<RunbotPlayer>();
				if(player != null)
				{
					kill = true;
					timeDoingDamage += Time.deltaTime;
					// Damage reaches the player only when AutoShieldHit returns true; otherwise
					// the player's shield is hit at the laser's position.
					if( player.AutoShieldHit() )
					{
						player.RecieveDamage( totalDamage, GetSource(), kill );
					}
					else
					{
						player.DamageShield(transform.position);
					}
				}
				else
				{
		           	lifeModule.LossLife(totalDamage, GetSource() );
					timeDoingDamage = 0;
				}
				
			}
		}
	}
	
	private void HitShield(Transform _target)
	{
		// The RunbotPlayer is looked up on the shield's parent; a shield with no parent is
		// ignored.
		if(_target.parent == null)
		{
			return;
		}
		
		RunbotPlayer player = _target.parent.GetComponent<RunbotPlayer>();
		
		// myTransform is cached in Start, which may not have run yet when a shield is hit first.
		if(myTransform == null)
		{
			myTransform = transform;
		}
		
		if(player != null)
		{
			player.DamageShield(myTransform.position);
		}
	}

	/// <summary>
	/// Sets the active time of this laser
	/// </summary>
	/// <param name="_newActiveTime">_new active time.</param>
	public void SetActiveTime(float _newActiveTime)
	{
		currentActiveTime = _newActiveTime;
		activeTime = _newActiveTime;
	}
}
