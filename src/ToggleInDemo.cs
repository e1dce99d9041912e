/*
 * On enable, stays active only when enable equals the demo-version flag.
 */
using UnityEngine;

public class ToggleInDemo : MonoBehaviour {
	
	public bool enable;
	
	void OnEnable()
	{
		if(Blackboard.Instance.demoVersion)
		{
			gameObject.SetActive(enable);
		}
		else
		{
			gameObject.SetActive(!enable);
		}
	}
}
