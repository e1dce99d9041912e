/*
 * While the game is running, plays a random pursuit voice clip and triggers the HUD's police radio
 * effect at random intervals of minTime to maxTime seconds.
 */
using UnityEngine;
using System.Collections;

public class PursuitVoices : MonoBehaviour 
{

	public AudioClip[] pursuitAudioClip;

	public float minTime = 10,
		maxTime = 20;

	private RunbotPlayer runbotPlayer;
	private GameHud gameHud;

	void OnEnable ()
	{
		// Both tagged objects must exist when the component is enabled; otherwise no voices start
		// for that enable.
		if(GameObject.FindGameObjectWithTag("Player") != null && GameObject.FindGameObjectWithTag("HudCamera") != null)
		{
			runbotPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>();
			gameHud = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<GameHud>();
			StartCoroutine(PoliceVoices());
		}
	}

	IEnumerator PoliceVoices()
	{
		yield return new WaitForSeconds(Random.Range(minTime, maxTime));
		// The loop schedules itself again only while the game is running. Once this check fails it
		// stops until the component is enabled again.
		if(GameMode.Instance.gameState == GameMode.GAME_STATE.RUNNING)
		{
			// Integer Random.Range excludes its upper bound, so the index is valid, but the clip
			// array must not be empty.
			SoundManager.Instance.Play2DSound(pursuitAudioClip[Random.Range(0, pursuitAudioClip.Length)]);
			gameHud.PoliceRadioHijacking();
			StartCoroutine(PoliceVoices());
		}
	}


}
