using UnityEngine;

/// <summary>
/// Anstract class aimed to be used by any kind of bullets
/// </summary>
public abstract class BulletAbstract : MonoBehaviour
{
	/// <summary>
	/// Base for pooled bullets: Shoot aims and fires, Reset returns the bullet to the pool.
	/// </summary>
	public float activeTime;

	public ParticleSystem impactParticles;

	public AudioClip activeSound;

	public bool damageBySecond;

	/// <summary>
	/// origin, target and targetPosition are set by Shoot and cleared by Reset.
	/// </summary>
	protected Transform origin;
	protected Transform target;
	protected Vector3 targetPosition;
	protected float damage;
	protected GameObject source;

	public abstract void Shoot( Transform _target, Transform _origin, float _damage, GameObject _source );
	public abstract void Shoot( Vector3 _targetPosition, Transform _origin, float _damage, GameObject _source );

	public abstract void Initialize( Transform _origin, float _damage );
	public abstract void Reset();
	public abstract void DoDamage( Transform _target );

    /// <summary>
    /// Get the source of the bullet.
    /// </summary>
    /// <returns>The source.</returns>
	public GameObject GetSource()
	{
		return source;
	}
	
	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void Stop ()
	{
		Reset();
	}
}
