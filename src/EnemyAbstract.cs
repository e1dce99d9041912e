/*
 * Base for every enemy. Awake attaches a LifeModule, sizes its maximum life from the current
 * difficulty percentage and routes the module's kill event into Kill. Kill plays the death sound
 * and a pooled explosion at the enemy's position, hides the enemy and logs the killer's name and
 * the concrete type to analytics. Subclasses supply their reaction to difficulty changes and their
 * screen removal. Initialize clears the dying flag so a reused enemy can die again.
 */
using UnityEngine;

public abstract class EnemyAbstract : MonoBehaviour {

	public MinMax enemyLifeRange;
	public ParticleSystem enemyDeathExplosion;
	public AudioClip enemyDeathSound;

	protected Transform myTransform;
	private Pool pool;
	protected LifeModule lifeModule;

	public bool isTargeteable;
	public bool isAutoShootable;

	/// <summary>
	/// Makes Kill ignore any further kill event until Initialize clears it.
	/// </summary>
	bool diying = false;

	protected virtual void Awake() {
		myTransform = transform;
		pool = PoolManager.Instance.GetPool(enemyDeathExplosion.gameObject, true);
		lifeModule = gameObject.AddComponent(typeof(LifeModule)) as LifeModule;
		lifeModule.OnKilled += Kill;
		lifeModule.SetMaxLife(enemyLifeRange.SetPercentage(GameMode.Instance.difficulty.GetPercentage()));
	}

	protected virtual void OnEnable() {
		GameMode.Instance.onDifficultyChangeEvent += OnDifficultyChange;
		// Life is recomputed on each enable because a pooled enemy can come back after difficulty
		// has risen.
		lifeModule.SetMaxLife(enemyLifeRange.SetPercentage(GameMode.Instance.difficulty.GetPercentage()));
	}

	protected virtual void OnDisable() {
		// Skipped when GameMode.Instance is null, so unsubscribing never dereferences a missing
		// instance.
		if(GameMode.Instance != null) {
			GameMode.Instance.onDifficultyChangeEvent -= OnDifficultyChange;
		}
	}

	public abstract void OnDifficultyChange(MinMax _difficulty);

	public virtual void Initialize() {
		gameObject.SetActive(true);
		if(GetComponent<LifeModule>() != null) {
			GetComponent<LifeModule>().SetMaxLife(enemyLifeRange.SetPercentage(GameMode.Instance.difficulty.GetPercentage()));
		}
		diying = false;
	}

	public virtual void Kill(GameObject _killer) {
		if(!diying) {
			diying = true;
			SoundManager.Instance.Play2DSound(enemyDeathSound);
			pool.GetElement(transform.position).GetComponent<ParticleSystem>().Play();
			gameObject.SetActive(false);
			BravoAnalytics.Instance.LogGAEvent("Enemy Killed:Killer:" + _killer.name);
			BravoAnalytics.Instance.LogGAEvent("Enemy Killed:Type:" + GetType());
			BravoAnalytics.Instance.LogEventWithParameters("Enemy Killed", new System.Collections.Generic.Dictionary<string, string>() {
				{"Killer", _killer.name.ToString()},
				{"Type", GetType().ToString()}
			}, false);
		}
	}

	public LifeModule GetLifeModule() {
		return lifeModule;
	}

	public bool IsDiying() {
		return diying;
	}

	public abstract void RemoveFronScreen(float _timeToRemove);
}
