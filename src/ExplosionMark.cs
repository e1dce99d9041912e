/*
 * Each time it is enabled, places the mark on any Floor within 3 units below, lifted slightly and
 * given a random spin, or keeps it hidden if there is no hit.
 */
using UnityEngine;

public class ExplosionMark : MonoBehaviour
{
	public GameObject explosionMark;

	private void OnEnable() {
	
		explosionMark.SetActive(false);
		RaycastHit hit;
		if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 3f,
	                    1 << LayerMask.NameToLayer("Floor"))) {
			explosionMark.transform.position = hit.point + Vector3.up*0.05f;
			explosionMark.transform.eulerAngles = new Vector3(-90, Random.Range(0,350), 0);
			explosionMark.SetActive(true);
		}
		
	}
}
