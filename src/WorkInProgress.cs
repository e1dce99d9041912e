/*
 * Keeps its game object alive across scene loads once Start has run.
 */
using UnityEngine;

public class WorkInProgress : MonoBehaviour {

	void Start () {
		DontDestroyOnLoad(gameObject);
	}
}
