/*
 * Animates a laser and its two optional bloom objects. Each frame the bloom scales jitter randomly
 * around their original size, and all three materials take the same color from the gradient.
 */
using UnityEngine;

public class LaserEffect : MonoBehaviour {
	public GameObject laser;
	public GameObject bloom1;
	public GameObject bloom2;
	public Gradient colorGradient;
	public float effectSpeed;

	Vector3 originalBloom1Scale;
	Vector3 originalBloom2Scale;

	private float accumulate = 0;

	void Awake(){
		if(bloom1 != null){
			originalBloom1Scale = bloom1.transform.localScale;
		}

		if(bloom2 != null){
			originalBloom2Scale = bloom2.transform.localScale;
		}
	}

	void Update () 
	{
		// Each bloom gets its own offset of up to 0.2 in any direction, so the two flicker
		// independently.
		Vector3 randomizer = Random.insideUnitSphere * 0.2f;
		Vector3 randomizer2 = Random.insideUnitSphere * 0.2f;

		if(bloom1 != null){
			bloom1.transform.localScale = originalBloom1Scale + randomizer;
		}

		if(bloom2 != null){
			bloom2.transform.localScale = originalBloom2Scale + randomizer2;
		}

		// The absolute sine sweeps from 0 to 1 and back, so the color runs forward and backward
		// along the gradient; with effectSpeed 0.05, one sweep takes about 63 frames.
		float normalizedTime = Mathf.Abs(Mathf.Sin(accumulate));

		laser.renderer.material.SetVector("_Color", colorGradient.Evaluate(normalizedTime));

		if(bloom1 != null){
			bloom1.renderer.material.SetVector("_Color", colorGradient.Evaluate(normalizedTime));
		}

		if(bloom2 != null){
			bloom2.renderer.material.SetVector("_Color", colorGradient.Evaluate(normalizedTime));
		}

		// The phase advances per frame, not by Time.deltaTime, so the color cycle speed follows
		// the frame rate.
		accumulate += effectSpeed;
	}
}
