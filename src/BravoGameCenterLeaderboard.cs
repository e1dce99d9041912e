/*
 * Deactivates its own game object in Awake, so the leaderboard object is hidden once it loads.
 */
using UnityEngine;

public class BravoGameCenterLeaderboard : MonoBehaviour {

	public SpriteButton openButton;

	public string leaderboardID;
	public Texture2D disabledGameCenter;

	private bool isPlayerAuthenticated = false;
	
	void Awake () {
		gameObject.SetActive(false);
	}	
}
