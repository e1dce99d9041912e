/*
 * Each time it is enabled, it deactivates its object with probability disableProbability; 1 always
 * hides it.
 */
using UnityEngine;

public class GameObjectRandomDisable : MonoBehaviour
{
	public GameObject prefab;
	public float disableProbability;

	void OnEnable()
	{
		float randomValue = Random.Range(0f, 1f);
		
		if(randomValue <= disableProbability)
		{
			gameObject.active = false;
		}
	}
}
