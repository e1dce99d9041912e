/*
 * Each time the object is enabled, checks every half second whether the particle system and its
 * children have finished, then deactivates or destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {

	public bool OnlyDeactivate;
	
	void OnEnable () {
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive () {
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			if(!particleSystem.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					gameObject.SetActive(false);
				}
				else GameObject.Destroy(gameObject);
				break;
			}
		}
	}
}
