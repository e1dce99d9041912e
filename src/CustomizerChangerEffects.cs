/*
 * Plays the customizer-change effects: HitFloor shows the floor impact, plays a sound, starts a
 * repeating spark loop and raises HitFloorEvent; StopChangingParticles ends that loop, and
 * StopUpParticles halts the remaining particles.
 */
using UnityEngine;
using System.Collections;

public class CustomizerChangerEffects : MonoBehaviour {

	public delegate void CustomizerChangerHandler();

	public GameObject hitFloor;
	public GameObject enableCustomizer;
	public ParticleSystem sparks;
	public Transform[] sparksSpawnPoints;
	public GameObject upParticles;

	public AudioClip touchFloorAudio;

	public event CustomizerChangerHandler HitFloorEvent;

	public void Awake(){
		hitFloor.SetActive (false);
		enableCustomizer.SetActive (false);
	}

	public void HitFloor(){
		hitFloor.SetActive (true);
		hitFloor.particleSystem.Play ();
		StartCoroutine (StartSparksEmission ());
		SoundManager.Instance.Play2DSound (touchFloorAudio);
		if (HitFloorEvent != null)
			HitFloorEvent ();
	}

	public void StartParticles(){
		enableCustomizer.SetActive (true);
		enableCustomizer.particleSystem.Play ();
		upParticles.particleSystem.Stop ();
	}

	/// <summary>
	/// Waits 0.1 to 0.8 seconds, plays the sparks at a random spawn point, then starts a fresh copy
	/// of itself, so it repeats until StopAllCoroutines runs.
	/// </summary>
	IEnumerator StartSparksEmission(){
		yield return new WaitForSeconds(Random.Range (0.1f, 0.8f));
		sparks.transform.position = sparksSpawnPoints [Random.Range (0, sparksSpawnPoints.Length)].position;
		yield return new WaitForEndOfFrame();
		sparks.Play ();
		StartCoroutine (StartSparksEmission ());
	}

	public void StopChangingParticles(){
		StopAllCoroutines ();
		upParticles.particleSystem.Play ();
	}

	public void StopUpParticles(){
		
		upParticles.particleSystem.Stop ();
		enableCustomizer.particleSystem.Stop ();
		// Samples the exit clip at its full length, which poses the object in that clip's final
		// frame at once.
		gameObject.SampleAnimation (gameObject.animation.GetClip ("CustomizerChangerOut"), gameObject.animation ["CustomizerChangerOut"].length);
	}
}
