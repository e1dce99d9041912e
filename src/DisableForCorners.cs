/*
 * Deactivates its game object on request and hands that object back.
 */
using UnityEngine;

public class DisableForCorners : MonoBehaviour {

	public GameObject ToggleOff() {
		gameObject.SetActive(false);
		return gameObject;
	}
	
}
