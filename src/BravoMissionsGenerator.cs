/*
 * Component exposing a mission array and a difficulty count; its Awake does nothing.
 */
using UnityEngine;

public class BravoMissionsGenerator : MonoBehaviour {

	public BravoMission[] _achievements;

	#region properties used to setup a new mission
    public int maxDifficulty = 0;
	#endregion

	void Awake() {
	}
}
