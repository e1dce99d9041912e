/*
 * Plays spark particles, a spark-light animation and a 3D sound for soldering; MechanicMovement
 * plays a mechanical sound at a random pitch.
 */
using UnityEngine;

public class MehcanicalArms : MonoBehaviour 
{
	public ParticleSystem sparks;
	public AudioClip sparksSound;
	public AudioClip mechanicSounds;
	public GameObject sparkLight;

	public void StartSoldering()
	{
		sparks.Play();
		sparkLight.animation.Play();
		SoundManager.Instance.Play3DSound(sparksSound,audio);
	}

	public void MechanicMovement()
	{
		audio.pitch = Random.Range(0.8f,1.4f);
		SoundManager.Instance.Play3DSound(mechanicSounds,audio);
	}
}
