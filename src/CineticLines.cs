/*
 * Keeps a particle emitter placed ahead of the object tagged Player along a smoothed movement
 * direction, facing backwards. The emission rate follows how far the emitter moved this frame, and
 * the particles stop when it is nearly still. ToggleCineticLines switches this per-frame work on
 * or off.
 */
using UnityEngine;

public class CineticLines : MonoBehaviour 
{
	private const float MAX_EMISSION_RATE					= 50.0f;
	/// <summary>
	/// This is a squared displacement per frame, not per second, so the effect depends on frame
	/// rate.
	/// </summary>
	private const float MAX_EMISSION_RATE_AT_SPEED			= 0.3f;				// sqrMagnitud
	private const float CLAMP_MAX_EMISSION_RATE				= 50.0f;

	private bool enableCineticLines							= true;

	private Transform targetTransform;
	private Transform myTransform;
	private Vector3 lastPosition;
	private ParticleSystem myParticleSystem;

	public float toTargetOffset								= 5.0f;

	private Quaternion originalRotation;
	private Vector3 movementDirection;

	void Start () 
	{
		this.targetTransform = GameObject.FindGameObjectWithTag("Player").transform;
		
		this.myTransform = this.transform;
		this.myTransform.position = this.targetTransform.position;
		this.lastPosition = this.myTransform.position;

		this.myParticleSystem = this.particleSystem;
	}

	void Update () 
	{
		if (enableCineticLines) 
		{
			// The offset uses last frame's direction, so the emitter trails direction changes by
			// one smoothing step.
			this.myTransform.position = this.targetTransform.position + movementDirection.normalized * toTargetOffset;

			float _sqrMagnitud = (this.myTransform.position - this.lastPosition).sqrMagnitude;
			// The per-frame move is blended in at a rate of deltaTime, so the direction changes
			// gradually. Only its normalized form is used for the position.
			movementDirection = Vector3.Lerp(movementDirection, (this.myTransform.position - this.lastPosition), Time.deltaTime * 1f);

			// Update our camera rotation to the movementDirection
			if (movementDirection != Vector3.zero)
			{
				this.myTransform.forward = -movementDirection;
			}

			this.lastPosition = this.myTransform.position;

			// UPDATE PARTICLESYSTEMS
			this.myParticleSystem.emissionRate = Mathf.Min(MAX_EMISSION_RATE * _sqrMagnitud / MAX_EMISSION_RATE_AT_SPEED, CLAMP_MAX_EMISSION_RATE);

			// Below 0.01 (a move of 0.1 units per frame), existing particles are cleared
			// immediately rather than left to fade.
			if(_sqrMagnitud < 0.01f)
			{
				this.particleSystem.Clear();
				this.particleSystem.Stop();
			}
			else
			{
				if (!this.particleSystem.isPlaying) 
				{
					this.particleSystem.Play();
				}
			}
		}
	}

	public void ToggleCineticLines(bool _option)
	{
		this.enableCineticLines = _option;
		if (_option) 
		{
			this.myParticleSystem.Play();
		} 
		else 
		{
			this.myParticleSystem.Stop();
			this.myParticleSystem.Clear();
		}
	}
}
