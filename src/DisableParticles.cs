/*
 * Deactivates its own object on the first frame its particle system is not playing.
 */
using UnityEngine;

public class DisableParticles : MonoBehaviour {

	private ParticleSystem cacheParticleSystem;

	void Awake()
	{
		this.cacheParticleSystem = particleSystem;	
	}

	void Update () 
	{
		if(!cacheParticleSystem.isPlaying)
		{
			gameObject.SetActive(false);
		}
	}

}
