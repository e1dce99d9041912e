/*
 * Turns the player's shadow on or off on entry; a collider without a RunbotPlayer is logged as a
 * layer error and ignored.
 */
using UnityEngine;

/// <summary>
/// Toggle shadow trigger.
/// </summary>
public class ToggleShadowTrigger : MonoBehaviour
{
	public bool enableShadow;

	void OnTriggerEnter(Collider _collider)
	{
		RunbotPlayer player = _collider.GetComponent<RunbotPlayer>();
		if(player == null) 
		{
			Debug.LogError( "[ERROR] You have wrong the layer of the player or of the trigger: " + transform.name + " It must be layer ChangeColor");
			return;
		}
		player.ToggleShadow( enableShadow );
	}
}
