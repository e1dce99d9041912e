/*
 * Mine enemy whose maximum life scales with game difficulty and whose flare blinks while it is
 * armed.
 */
using UnityEngine;

public class DestroyableWallMine : EnemyAbstract {

	public GameObject lightFlare;
	private float timeToOff;
	private bool initialized;
	
	public override void OnDifficultyChange(MinMax _difficulty) {
		lifeModule.SetMaxLife(enemyLifeRange.SetPercentage(GameMode.Instance.difficulty.GetPercentage()));
	}

	public void Update() {
		if (!initialized) return;
		// The flare is on until 0.5 s and off until 0.7 s, then it comes back on and the timer
		// restarts, giving a 0.7 s cycle.
		if (timeToOff >= .5f) {
			lightFlare.gameObject.SetActive(false);
			
			if (timeToOff >= .7f) {
				lightFlare.gameObject.SetActive(true);
				timeToOff = 0f;
			}
		}
		timeToOff += Time.deltaTime;
	}
	
	public void EnableMine(bool _enable) {
		gameObject.SetActive(true);
		
		// A disarmed mine stays active but has no flare or collider, so it cannot be hit.
		if (_enable) {
			lightFlare.SetActive(true);
			lightFlare.renderer.material.SetColor("_Color", Color.green);
			collider.enabled = true;
			initialized = true;
		}
		else {
			lightFlare.SetActive(false);
			collider.enabled = false;
			initialized = false;
		}
	}
	
	public override void RemoveFronScreen(float _timeToRemove) {
	}

}
