/*
 * Shows the renderer briefly: Activate turns it on and records the time since level load, and
 * Update hides it once _lifeTime seconds have passed.
 */
using UnityEngine;


public class FlashFeedback : MonoBehaviour {

	private float beginTime;
	private float lifeTime;
	private bool activated;

	// Use this for initialization
	void Start () {
		renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!activated)
			return;
		if(Time.timeSinceLevelLoad > beginTime + lifeTime){
			Deactivate();
		}
	}

	void Deactivate(){
		activated = false;
		renderer.enabled = false;
	}

	public void Activate(float _lifeTime){
		lifeTime = _lifeTime;
		beginTime = Time.timeSinceLevelLoad;
		renderer.enabled = true;
		activated = true;
	}
}
