/*
 * Tints the player with shadowColor while it is inside this trigger and sets it back to white on
 * exit. Any collider without a RunbotPlayer is logged as a layer setup error and ignored.
 */
using UnityEngine;

public class ChangeColorTrigger : MonoBehaviour
{
	public Color shadowColor = new Color(0.588f, 0.588f, 0.653f, 1f);

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="_collider">_collider.</param>
	void OnTriggerEnter( Collider _collider )
	{
		RunbotPlayer player = _collider.GetComponent<RunbotPlayer>();
		if(player == null) 
		{
			Debug.LogError( "[ERROR] You have wrong the layer of the player or of the trigger: " + transform.name + " It must be layer ChangeColor");
			return;
		}
		player.ChangeColor( shadowColor );
	}

	/// <summary>
	/// Exit sets plain white, not whatever colour the player had before entering.
	/// </summary>
	void OnTriggerExit( Collider _collider )
	{
		RunbotPlayer player = _collider.GetComponent<RunbotPlayer>();
		if(player == null) 
		{
			Debug.LogError( "[ERROR] You have wrong the layer of the player or of the trigger: " + transform.name + " It must be layer ChangeColor");
			return;
		}
		player.ChangeColor( Color.white );
	}
}
