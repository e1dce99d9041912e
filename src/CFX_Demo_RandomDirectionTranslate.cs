/*
 * Picks a random direction once, keeps only the parts selected by axis, adds baseDir, then moves
 * along it each frame in local space, optionally with gravity.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour {

	Vector3 dir;
	public float speed = 30.0f;
	public bool gravity;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;

	void Start () {
		dir = new Vector3 (Random.Range (-360f, 360f), Random.Range (-360f, 360f), Random.Range (-360f, 360f)).normalized;
		dir.Scale(axis);
		dir += baseDir;
	}
	
	void Update () {	
		transform.Translate(dir * speed * Time.deltaTime);
		if (gravity)
			transform.Translate(Physics.gravity * Time.deltaTime);
	}
}
