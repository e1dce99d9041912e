/*
 * Tracks a life value clamped to the range 0 to maxLife. Every change made through SetLife raises
 * OnLifeModified, and LossLife raises OnKilled when life reaches zero.
 */
using UnityEngine;

public class LifeModule : MonoBehaviour {

	public float maxLife;
	private float currentLife;

	// Use this for initialization
	void Awake () {
		currentLife = maxLife;
	}
	
	public delegate void Killed(GameObject _killed);
	public delegate void LifeModified(float _currentValue, GameObject _source);
	
	public event Killed OnKilled;
	public event LifeModified OnLifeModified;
	
	public void AddLife (float _lifeQuantity, GameObject _source) {
		// Negative amounts are rejected with a logged error and change nothing; damage goes
		// through LossLife.
		if (_lifeQuantity < 0) {
			Debug.LogError("Use positive life quantity");
			return;
		}
		SetLife(currentLife + _lifeQuantity, _source);
	}
	
	public void LossLife(float _lifeQuantity, GameObject _source) {
		// Damage is ignored entirely while the game is in intro mode.
		if (!GameMode.Instance.IntroMode) {
			SetLife(currentLife - _lifeQuantity, _source);
			
			// SetLife already clamps at 0, so this catches exactly zero. OnKilled fires again on
			// each further hit taken at zero.
			if (currentLife <= 0) {
				currentLife = 0;
				if (OnKilled != null) {
					OnKilled(_source);
				}
			}
		}
	}
	
	public float GetPercentage() {
		// With maxLife at 0 this divides by zero.
		return currentLife / maxLife;
	}
	
	public float GetLife() {
		return currentLife;
	}
	
	public void SetLife(float _life, GameObject _source) {
		currentLife = Mathf.Clamp(_life, 0, maxLife);
		
		if (OnLifeModified != null) {
			OnLifeModified(currentLife, _source);
		}
	}
	
	public void SetMaxLife(float _maxLife) {
		maxLife = _maxLife;
		
		// Unlike SetLife, this refills life without raising OnLifeModified.
		currentLife = _maxLife;
	}
	
	public void Reset() {
		SetLife(maxLife, gameObject);
	}
}
