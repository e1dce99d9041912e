/*
 * Drone that flies in beside the runner, moves to random spots around them and fires its weapon,
 * cycling through a small state machine in Update. Positions are kept as offsets from the player,
 * and each frame the real position eases toward the player position plus that offset. A static
 * counter shared by all drones caps how many can be initialized at once, and kills and delayed
 * removal lower it. Being hit while shooting resets the weapon and sends the drone back to
 * chasing.
 */
using UnityEngine;

public class FlyingEnemy : EnemyAbstract {

	private enum FlyingEnemyStates {
		APPEARING, CHASING, SHOOTING, GO_AWAY, NONE
	}
	private FlyingEnemyStates state = FlyingEnemyStates.NONE;
	public MinMax movementSpeed;
	public WeaponAbstract weapon;
	public int maxEnemies;
	public Gradient difficultyColors;
	Transform playerTransform;
	Vector3 targetPosition;
	Vector3 relativePosition;
	Vector3 initialPosition;
	bool weaponActivePreviousState;
	bool countedInEnabled = false;
	/// <summary>
	/// Physics step time summed since the last Update, used as the smoothing factor and cleared
	/// after each frame.
	/// </summary>
	float fixedDeltaTime = 0;
	/// <summary>
	/// Shared by every FlyingEnemy and compared against maxEnemies in Initialize.
	/// </summary>
	static int enabledEnemies = 0;

	protected override void Awake() {
		base.Awake();
		lifeModule.OnKilled += Kill;
		lifeModule.OnLifeModified += OnLifeModified;
		ChangeColorByDifficulty(0);
	}

	private void Start() {
		playerTransform = GameMode.Instance.runbotPlayer.transform;
		if(playerTransform == null) {
			Debug.LogError("This enemy needs a Player in the scene");
		}
		lifeModule.OnKilled += HandleLifeModuleOnKilled;
		Initialize();
	}

	public override void Initialize() {
		// Once the cap is reached, base Initialize and the state reset are skipped and only an
		// error is logged.
		if(enabledEnemies < maxEnemies) {
			base.Initialize();
			ChangeColorByDifficulty(GameMode.Instance.difficulty.GetPercentage());
			playerTransform = GameMode.Instance.runbotPlayer.transform;
			state = FlyingEnemyStates.APPEARING;
			initialPosition = GetAppearingPosition();
			targetPosition = playerTransform.up * 4f;
			enabledEnemies++;
			countedInEnabled = true;
		} else {
			Debug.LogError("Enemy not spawning because there is too many enemies");
		}
	}

	private void HandleLifeModuleOnKilled(GameObject _killed) {
		if(countedInEnabled) {
			enabledEnemies--;
			countedInEnabled = false;
		}
		weapon.Stop();
		BravoMissionManager.Instance.IncreaseValue("KILL_DRONE", 1f);
	}

	protected override void OnDisable() {
		base.OnDisable();
	}

	private void Update() {
		if(state == FlyingEnemyStates.APPEARING) {
			// Lerping by speed times deltaTime covers a fixed fraction of the remaining gap each
			// frame, so the offset only approaches its goal; the 0.2 threshold in IsNearTarget
			// ends the approach.
			targetPosition = Vector3.Lerp(targetPosition, initialPosition, movementSpeed.currentValue * Time.deltaTime);
			if(IsNearTarget(targetPosition, initialPosition)) {
				relativePosition = GetRandomRelativePosition();
				state = FlyingEnemyStates.CHASING;
			}
		} else if(state == FlyingEnemyStates.CHASING) {
			targetPosition = Vector3.Lerp(targetPosition, relativePosition, movementSpeed.currentValue * Time.deltaTime);
			if(IsNearTarget(targetPosition, relativePosition)) {
				weapon.Load();
				state = FlyingEnemyStates.SHOOTING;
			}
		} else if(state == FlyingEnemyStates.SHOOTING) {
			// A shot starts only when the weapon is loaded and not already firing. The falling
			// edge of IsActive, tracked in weaponActivePreviousState, marks the end of a shot and
			// triggers a new spot.
			if(!weapon.IsActive() && weapon.IsReady()) {
				weapon.Shoot(playerTransform, gameObject, false);
			}
			if(weaponActivePreviousState && !weapon.IsActive()) {
				relativePosition = GetRandomRelativePosition();
				state = FlyingEnemyStates.CHASING;
			}
			weaponActivePreviousState = weapon.IsActive();
		} else if(state == FlyingEnemyStates.GO_AWAY) {
			targetPosition = Vector3.Lerp(targetPosition, Vector3.up * 15, movementSpeed.currentValue * Time.deltaTime);
		}

		// FixedUpdate sums physics time into fixedDeltaTime; two 0.02 s steps, for example, move
		// the drone 0.28 of the remaining distance this frame.
		myTransform.position = Vector3.Lerp(myTransform.position, playerTransform.position + targetPosition, fixedDeltaTime * 7);
		myTransform.LookAt(playerTransform.position + playerTransform.up * 1.5f);
		fixedDeltaTime = 0;

	}

	private void FixedUpdate() {
		fixedDeltaTime += Time.deltaTime;
	}

	public Vector3 GetAppearingPosition() {
		// The appearing spot is 3–6 units ahead, 2–3 units up and 1.5–4 units to the player's
		// left, since the right vector is negated.
		Vector3 depth = playerTransform.forward * Random.Range(3f, 6f);
		Vector3 height = playerTransform.up * Random.Range(2, 3f);
		Vector3 lateral = playerTransform.right * Random.Range(1.5f, 4f) * -1;

		return depth + height + lateral;
	}

	public Vector3 GetRandomRelativePosition() {
		Vector3 depth = playerTransform.forward * Random.Range(4f, 9f);
		Vector3 height = playerTransform.up * Random.Range(-1, 3f);
		Vector3 lateral = playerTransform.right * Random.Range(1.5f, 4f) * -1;

		// The height is −1 to 3 plus an extra 1.5, so the drone ends up 0.5 to 4.5 units above the
		// player.
		return depth + (height + playerTransform.up * 1.5f) + lateral;
	}

	public bool IsNearTarget(Vector3 _a, Vector3 _b) {
		float distance = Vector3.Distance(_a, _b);
		if(distance < 0.2f) {
			return true;
		} else {
			return false;
		}
	}

	public override void OnDifficultyChange(MinMax _difficulty) {
		ChangeColorByDifficulty(_difficulty.GetPercentage());
		movementSpeed.SetPercentage(_difficulty.GetPercentage());
	}

	public override void RemoveFronScreen(float _timeToRemove) {
		state = FlyingEnemyStates.GO_AWAY;
		Invoke("DelayedDisable", _timeToRemove);
	}

	private void DelayedDisable() {
		gameObject.SetActive(false);
		weapon.Stop();
		if(countedInEnabled) {
			enabledEnemies--;
			countedInEnabled = false;
		}
	}

	#region HANDLERS
	private void OnLifeModified(float _currentValue, GameObject _source) {
		if(state == FlyingEnemyStates.SHOOTING) {
			weapon.Reset();
			weaponActivePreviousState = false;
			state = FlyingEnemyStates.CHASING;
		}
	}
	#endregion

	private void ChangeColorByDifficulty(float _difficultyPercentage) {
		renderer.material.color = difficultyColors.Evaluate(_difficultyPercentage);
	}
}
