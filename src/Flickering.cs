/*
 * Toggles this object's renderer, keeping it visible for timeOn seconds and hidden for timeOff
 * seconds, while flickering is enabled.
 */
using UnityEngine;

public class Flickering : MonoBehaviour {
	public bool startVisible = true;
	public float timeOn;
	public float timeOff;
	
	private Renderer myRenderer;	
	private float lastTimeToCheck;
	
	private bool flickeringEnabled = true;
	// Use this for initialization
	void Awake () {
		myRenderer = this.transform.renderer;
	}
	
	void Start(){
		if(startVisible){
			// The first switch comes after the duration of the starting state.
			lastTimeToCheck = Time.time + timeOn;
			myRenderer.enabled = true;
		}else{
			lastTimeToCheck = Time.time + timeOff;
			myRenderer.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(flickeringEnabled){
			if(myRenderer.enabled && Time.time > lastTimeToCheck){
				myRenderer.enabled = false;
				lastTimeToCheck = Time.time + timeOff;
			}
			
			// With non-negative times the new deadline lies in the future, so this check cannot
			// undo the switch made just above in the same frame.
			if(!myRenderer.enabled && Time.time > lastTimeToCheck){
				myRenderer.enabled = true;
				lastTimeToCheck = Time.time + timeOn;
			}
		}	
	}
	
	/// <summary>
	/// Disabling freezes the current visibility while the deadline keeps running, so re-enabling
	/// after it has passed switches on the next frame.
	/// </summary>
	public void EnableFlickering(bool _option){
		flickeringEnabled = _option;
	}
}
