/*
 * Boss helicopter driven by an FSM through four states: it appears behind the runner and flies
 * ahead, fires random cannon patterns, swings round to attack from behind, then crashes. States
 * never move the transform directly. They set targetPosition, an offset from the player position,
 * and targetRotation, and Update eases toward both at the smooth and rotationSmooth rates, which
 * each state overwrites on Enter. Delayed steps run as coroutines on ModulesManager, and the three
 * cannons report back through their OnWeaponReady and OnWeaponIdle events.
 */
using UnityEngine;
using System.Collections;

public class Helicopter : EnemyAbstract {

	private FSM<Helicopter> fsm;
	private AppearState appearState;
	private AttackingState attackingState;
	private AttackFromBehind attackFromBehind;
	private DiyingState dyingState;
	public WeaponAbstract centerCannon;
	public WeaponAbstract leftCannon;
	public WeaponAbstract rightCannon;
	public MinMax delayBetweenShoots;
	Vector3 targetPosition;
	Vector3 targetRotation;
	float smooth = 4f;
	float rotationSmooth = 4f; 
	Transform playerTransform;
	/// <summary>
	/// This holds only the latest physics step duration rather than a sum, and it is cleared after
	/// each Update, so a frame with no physics step applies no easing.
	/// </summary>
	float fixedDeltaTime;

	protected override void Awake() {
		base.Awake();
		fsm = new FSM<Helicopter>(this);
		appearState = fsm.CreateFSMState<AppearState>();
		attackingState = fsm.CreateFSMState<AttackingState>();
		dyingState = fsm.CreateFSMState<DiyingState>();
		attackFromBehind = fsm.CreateFSMState<AttackFromBehind>();
	}

	private void Start() {
	}

	private void Update() {
		fsm.Update();
		// Each component of the player position is multiplied by GameDirection before the offset
		// is added.
		Vector3 playerPos = Vector3.Scale(playerTransform.position, ModulesManager.Instance.GameDirection);
		myTransform.position = Vector3.Lerp(myTransform.position, playerPos + targetPosition, fixedDeltaTime * smooth);
		myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(targetRotation), fixedDeltaTime * rotationSmooth);
		fixedDeltaTime = 0;
	}

	private void FixedUpdate() {
		fixedDeltaTime = Time.deltaTime;
	}

	public override void Initialize() {
		base.Initialize();
		fsm.ChangeState(appearState);
	}

	public override void OnDifficultyChange(MinMax _difficulty) { }

	/// <summary>
	/// This replaces the base Kill. A kill forces a zone change and starts the crash. The dying
	/// state calls Kill again when it ends, and at that point dyingState is already current, so
	/// only the zone change repeats.
	/// </summary>
	public override void Kill(GameObject _whoHasDie) {
		GameDirector.Instance.ForceZoneChange();
		if(fsm.GetCurrentState() != dyingState) {
			fsm.ChangeState(dyingState);
		}
	}

	#region Helper Methods
	private Vector3 GetShootPoint(Transform _shotPoint) {
		// The aim point lies 100 units along the shot point's forward axis, so shots fly straight
		// down the barrel.
		return _shotPoint.position + _shotPoint.forward * 100f;
	}

	/// <summary>
	/// Takes a three-entry mask in left, center, right order, where 1 loads that cannon; for
	/// example, {1,0,1} loads the two outer cannons.
	/// </summary>
	private void Load(params int[] cannons) {
		if(cannons[0] == 1) {
			leftCannon.Load();
		}
		if(cannons[1] == 1) {
			centerCannon.Load();
		}
		if(cannons[2] == 1) {
			rightCannon.Load();
		}
	}

	/// <summary>
	/// Only each cannon's pitch (x) changes; yaw and roll are kept.
	/// </summary>
	private void SetRotation(Vector3 _rotation) {
		Transform leftCannonTransform = leftCannon.transform;
		Transform centerCannonTransform = centerCannon.transform;
		Transform rightCannonTransform = rightCannon.transform;
		leftCannonTransform.localEulerAngles = new Vector3(_rotation.x, leftCannonTransform.localEulerAngles.y, leftCannonTransform.localEulerAngles.z);
		centerCannonTransform.localEulerAngles = new Vector3(_rotation.x, centerCannonTransform.localEulerAngles.y, centerCannonTransform.localEulerAngles.z);
		rightCannonTransform.localEulerAngles = new Vector3(_rotation.x, rightCannonTransform.localEulerAngles.y, rightCannonTransform.localEulerAngles.z);
	}
	#endregion

	#region ABSTRACT METHODS
	public override void RemoveFronScreen(float _timeToRemove) {
	}
	#endregion

	#region APPEAR STATE
	private class AppearState : FSM<Helicopter>.FSMState {

		private float stateTime = 5f;
		bool ended;

		public override void Enter() {
			base.Enter();
			owner.gameObject.SetActive(true);
			owner.playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
			// Starts 5 units above and 5 behind the player, facing the player's heading.
			// targetPosition is set to the same offset so there is no jump on the first frame.
			owner.myTransform.position = owner.playerTransform.position + owner.playerTransform.up*5f + owner.playerTransform.forward*-5f;
			owner.targetPosition = owner.playerTransform.up * 5f + owner.playerTransform.forward * -5f;
			owner.myTransform.forward = owner.playerTransform.forward;
			owner.targetRotation = owner.myTransform.rotation.eulerAngles;

			Vector3 euler = owner.myTransform.rotation.eulerAngles;
			// The 30-degree roll goes only onto the transform, not targetRotation, so at
			// rotationSmooth 0.5 the helicopter slowly levels out while flying in.
			owner.myTransform.rotation = Quaternion.Euler(new Vector3(euler.x, euler.y, euler.z + 30f));

			stateTime = 4f;
			owner.rotationSmooth = 0.5f;
			owner.smooth = 4f;
			ended = false;
		}

		public override void Execute() {
			base.Execute();
			stateTime -= Time.deltaTime;
			if(stateTime > 0) {
				// For 4 s the offset moves forward at smooth + 2 = 6 units per second, taking it
				// from 5 behind to about 19 ahead of the player.
				owner.targetPosition += owner.playerTransform.forward * Time.deltaTime * (owner.smooth + 2);
			} else {
				owner.rotationSmooth = 3.5f;
				owner.targetRotation = Quaternion.LookRotation(owner.playerTransform.forward * -1 + Vector3.down * 0.3f).eulerAngles;
				// ended keeps later frames from starting the state-change coroutine again.
				if(!ended) ModulesManager.Instance.StartCoroutine(DelayedMethod(1.2f));
				ended = true;
			}
		}

		private IEnumerator DelayedMethod(float _delay) {
			yield return new WaitForSeconds(_delay);
			if(owner.fsm.GetCurrentState() == owner.appearState) owner.fsm.ChangeState(owner.attackingState);
		}

		public override void Exit() {
			base.Exit();
		}
	}
	#endregion

	#region ATTACKING STATE
	private class AttackingState : FSM<Helicopter>.FSMState {

		float delayTime;
		float timeCounter;
		bool shooting = false;
		int shootsToChangeToOtherAttackingState;
		int shootsCounter = 0;

		/// <summary>
		/// Each volley starts with the cannons pitched 20 degrees and slerps them back to 0 while
		/// shooting.
		/// </summary>
		Vector3 initialRotation = new Vector3(20, 0, 0);
		Vector3 currentRotation = Vector3.zero;

		/// <summary>
		/// Masks in left, center, right order: single cannons or pairs, never all three.
		/// </summary>
		int[][] coreographys = new int[][] { new int[]{ 1, 0, 0 }, new int[]{ 0, 1, 0 }, new int[]{ 0, 0, 1 }, new int[]{ 1, 1, 0 }, new int[]{ 0, 1, 1 }, new int[]{ 1, 0, 1 } };

		public override void Enter() {
			base.Enter();
			DifficultyChangeEvent(GameMode.Instance.difficulty);
			// One volley cycle is the center cannon's load time plus its bullet's active time plus
			// the difficulty-scaled pause. For example, 1 + 0.5 + 1 with the extra 0.1 in Execute
			// gives a volley every 2.6 s.
			delayTime = owner.centerCannon.loadTime.currentValue + owner.centerCannon.bullet.activeTime + owner.delayBetweenShoots.currentValue;
			// Starting the counter at delayTime makes the first volley load 0.1 s after entering.
			timeCounter = delayTime;
			owner.leftCannon.OnWeaponReady += WeaponReady;
			owner.centerCannon.OnWeaponReady += WeaponReady;
			owner.rightCannon.OnWeaponReady += WeaponReady;
			owner.leftCannon.OnWeaponIdle += WeaponIdle;
			owner.centerCannon.OnWeaponIdle += WeaponIdle;
			owner.rightCannon.OnWeaponIdle += WeaponIdle;
			GameMode.Instance.onDifficultyChangeEvent += DifficultyChangeEvent;

			// The integer Random.Range excludes its maximum, so there are 4 to 7 volleys before
			// the switch.
			shootsToChangeToOtherAttackingState = Random.Range(4, 8);
			shootsCounter = 0;
			owner.smooth = 4;
			owner.rotationSmooth = 0.5f;
			Debug.Log("ATTACKING STATE");
		}

		private void DifficultyChangeEvent(MinMax _difficulty) {
			// The percentage is inverted so that higher difficulty gives a shorter pause.
			owner.delayBetweenShoots.SetPercentage(1 - _difficulty.GetPercentage());
		}

		/// <summary>
		/// The state objects persist between visits, so without these lines re-entering would
		/// subscribe each handler again and every cannon event would run it twice.
		/// </summary>
		public override void Exit() {
			owner.leftCannon.OnWeaponReady -= WeaponReady;
			owner.centerCannon.OnWeaponReady -= WeaponReady;
			owner.rightCannon.OnWeaponReady -= WeaponReady;
			owner.leftCannon.OnWeaponIdle -= WeaponIdle;
			owner.centerCannon.OnWeaponIdle -= WeaponIdle;
			owner.rightCannon.OnWeaponIdle -= WeaponIdle;
			if(GameMode.Instance != null) {
				GameMode.Instance.onDifficultyChangeEvent -= DifficultyChangeEvent;
			}
		}

		public override void Execute() {
			base.Execute();
			timeCounter += Time.deltaTime;
			if(timeCounter >= delayTime + 0.1f) {
				currentRotation = initialRotation;
				owner.SetRotation(currentRotation);
				owner.Load(coreographys[Random.Range(0,coreographys.Length)]);
				timeCounter = 0;
				shootsCounter++;
			}
			if(shooting) {
				currentRotation = Vector3.Slerp(currentRotation, new Vector3(0, 0, 0), Time.deltaTime * 4);
				owner.SetRotation(currentRotation);
			}
		}

		private void WeaponReady(WeaponAbstract _weapon) {
			// A cannon fires as soon as it finishes loading, aimed along its barrel.
			_weapon.Shoot(owner.GetShootPoint(_weapon.shootPoint), owner.gameObject, false);
			shooting = true;
		}

		private void WeaponIdle(WeaponAbstract _weapon) {
			if(shooting) {
				// The switch happens on the idle event after the last planned volley. With a pair,
				// the first cannon to go idle clears shooting, so the second cannon's idle is
				// ignored.
				if(shootsCounter == shootsToChangeToOtherAttackingState) {
					ChangeState(owner.attackFromBehind);
				}
			}
			shooting = false;
		}
	}
	#endregion

	#region ATTACK FROM BEHIND STATE
	private class AttackFromBehind : FSM<Helicopter>.FSMState {

		enum STATES {
			movingBehind, attackingFromBehind, exit
		}
		float goAwayTime;
		float attackingTime;
		STATES state;
		int[] coreography;
		int[][] coreographys = new int[][] { new int[]{ 1, 1, 0 }, new int[]{ 0, 1, 1 }, new int[]{ 1, 0, 1 } };
		/// <summary>
		/// These flags make the teleport and the exit coroutine run only once per visit.
		/// </summary>
		bool oneTime = false;
		bool oneTime2 = false;
		Vector3 originalTargetRotation;
		Vector3 originalTargetDisplacement;
		int sign;

		public override void Enter() {
			base.Enter();
			goAwayTime = 1.5f;
			attackingTime = 2f;
			state = STATES.movingBehind;
			owner.rotationSmooth = 0.5f;
			owner.smooth = 4f;
			coreography = coreographys[Random.Range(0, coreographys.Length)];
			oneTime = false;
			oneTime2 = false;
			originalTargetRotation = owner.targetRotation;
			originalTargetDisplacement = owner.targetPosition;
			// sign picks which side the helicopter swings out to.
			if(Random.Range(0, 2) == 0) {
				sign = 1;
			} else {
				sign = -1;
			}
			owner.SetRotation(new Vector3(20, 0, 0));
			Vector3 rotation = owner.leftCannon.shootPoint.transform.localRotation.eulerAngles;
			// The outer shot points are splayed 2 degrees outward, and Exit turns them back by the
			// same amount.
			owner.leftCannon.shootPoint.transform.localRotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y - 2, rotation.z));
			rotation = owner.rightCannon.shootPoint.transform.localRotation.eulerAngles;
			owner.rightCannon.shootPoint.transform.localRotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y + 2, rotation.z));
		}

		public override void Execute() {
			base.Execute();
			if(state == STATES.movingBehind) {
				goAwayTime -= Time.deltaTime;
				if(goAwayTime >= 0) {
					// These steps are per frame, not scaled by deltaTime. For 1.5 s the offset
					// drifts sideways and backward while the helicopter banks 3 degrees each
					// frame.
					owner.targetPosition += owner.transform.right * 0.15f * sign + owner.playerTransform.forward * -0.3f;
					owner.targetRotation += new Vector3(0, 0, -3 * sign);
				} else {
					if(!oneTime) {
						oneTime = true;
						// After the swing-out the helicopter jumps to 20 units behind and 5 above
						// the player, facing the run direction, and the camera turns to look back
						// at it.
						owner.myTransform.position = owner.playerTransform.position + owner.playerTransform.forward * -20f + owner.playerTransform.up * 5f;
						owner.targetPosition = owner.playerTransform.forward * -20f + owner.playerTransform.up * 5f;
						owner.myTransform.rotation = Quaternion.LookRotation(owner.playerTransform.forward);
						owner.targetRotation = owner.myTransform.rotation.eulerAngles;
						ModulesManager.Instance.StartCoroutine(DelayedStateChange());
						ModulesManager.Instance.StartCoroutine(Camera.main.GetComponent<RunbotCamera>().LookAtHelicopterBehindYou(owner.myTransform));
					}
				}
			}

			if(state == STATES.attackingFromBehind) {
				if(!oneTime2) {
					owner.targetPosition += owner.playerTransform.forward * 0.2f;

					// For as long as attackingTime lasts, each cannon in the pattern is fired
					// again whenever it is not active, while the helicopter creeps 0.2 units per
					// frame forward.
					if(coreography[0] == 1 && owner.leftCannon.GetWeaponState() != WeaponAbstract.WeaponStates.ACTIVE) {
						owner.leftCannon.Shoot(owner.GetShootPoint(owner.leftCannon.shootPoint), owner.gameObject, true);
					}
					if(coreography[1] == 1 && owner.centerCannon.GetWeaponState() != WeaponAbstract.WeaponStates.ACTIVE) {
						owner.centerCannon.Shoot(owner.GetShootPoint(owner.centerCannon.shootPoint), owner.gameObject, true);
					}
					if(coreography[2] == 1 && owner.rightCannon.GetWeaponState() != WeaponAbstract.WeaponStates.ACTIVE) {
						owner.rightCannon.Shoot(owner.GetShootPoint(owner.rightCannon.shootPoint), owner.gameObject, true);
					}

					attackingTime -= Time.deltaTime;
					if(attackingTime <= 0) {
						oneTime2 = true;
						ModulesManager.Instance.StartCoroutine(DelayedStateChangToExit());
					}
				}
			}
		}

		private IEnumerator DelayedStateChange() {
			yield return new WaitForSeconds(1f);
			// After 1 s this loads the pattern, pitches the nose down toward the runner and rises
			// 1 unit. Firing begins a second later.
			owner.Load(coreography);
			owner.targetRotation = Quaternion.LookRotation(owner.playerTransform.forward + Vector3.down * 0.6f).eulerAngles;
			owner.targetPosition = owner.targetPosition + Vector3.up * 1f;
			yield return new WaitForSeconds(1f);
			state = STATES.attackingFromBehind;
		}

		private IEnumerator DelayedStateChangToExit() {
			// Restores the camera, snaps the helicopter back to its pre-attack pose and offset and
			// stops the cannons, then returns to AttackingState after 1 s.
			Camera.main.GetComponent<RunbotCamera>().ChangeCameraToHelicopterMode(false);
			owner.targetRotation = originalTargetRotation;
			owner.myTransform.rotation = Quaternion.Euler(owner.targetRotation);
			owner.targetPosition = originalTargetDisplacement;
			owner.myTransform.position = owner.playerTransform.position + originalTargetDisplacement;
			owner.centerCannon.Stop();
			owner.leftCannon.Stop();
			owner.rightCannon.Stop();
			yield return new WaitForSeconds(1f);
			state = STATES.exit;
			if(owner.fsm.GetCurrentState() == owner.attackFromBehind) owner.fsm.ChangeState(owner.attackingState);
		}

		public override void Exit() {
			base.Exit();
			Vector3 rotation = owner.leftCannon.shootPoint.transform.localRotation.eulerAngles;
			owner.leftCannon.shootPoint.transform.localRotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y + 2, rotation.z));
			rotation = owner.rightCannon.shootPoint.transform.localRotation.eulerAngles;
			owner.rightCannon.shootPoint.transform.localRotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y - 2, rotation.z));
		}
	}
	#endregion

	#region DIYING STATE
	private class DiyingState : FSM<Helicopter>.FSMState {

		float sign;
		float timeCounter;

		public override void Enter() {
			base.Enter();
			owner.rotationSmooth = 0.3f;
			owner.smooth = 4f;
			// The integer Random.Range gives 0 or 1, which maps to a crash toward the player's
			// right or left.
			int _sign = Random.Range(0, 2);
			if(_sign == 0) {
				sign = 1;
			} else if(_sign == 1) {
				sign = -1;
			}
			// The crash lasts between 1.2 and 1.8 s.
			timeCounter = Random.Range(1.2f, 1.8f);
		}

		public override void Execute() {
			base.Execute();
			// The helicopter drifts sideways and backward at 6 units per second, turns to face
			// that side and rolls 15 degrees per second about its own forward axis.
			owner.targetPosition += (owner.playerTransform.right * sign + owner.playerTransform.forward * -1) * Time.deltaTime * (owner.smooth + 2);
			owner.targetRotation = Quaternion.LookRotation(owner.playerTransform.right * sign).eulerAngles;
			owner.myTransform.Rotate(new Vector3(0, 0, 15 * Time.deltaTime * sign), Space.Self);
			timeCounter -= Time.deltaTime;
			if(timeCounter <= 0) {
				// Exit is called directly rather than through a state change. It resets the camera
				// and calls owner.Kill, which finds dyingState current and only forces another
				// zone change.
				timeCounter = float.MaxValue;
				Exit();
			}
		}

		public override void Exit() {
			base.Exit();
			Camera.main.GetComponent<RunbotCamera>().ChangeCameraFromHelicopterToNormal();
			owner.Kill(owner.gameObject);
		}
	}
	#endregion
}
