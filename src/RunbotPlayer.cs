/*
 * Controls the player robot. It turns swipe and tap actions into obstacle moves or free moves
 * through RunBotController, and it tracks a small state machine and the robot's energy, shield,
 * charge and audio state. Each frame, Update drains energy through the LifeModule, counts down the
 * shield, magnet and afterburner timers, and kills the robot after five seconds with no ground
 * below it while running. Obstacles enter and leave the available-action list through
 * RegisterObstacle and UnRegisterObstacle, and PlayerAction searches that list for a match.
 * Collisions go through IsValidObstacleCollision and ObstacleCollision, which spend the shield, an
 * auto-shield charge or a reactive armor charge before energy is removed.
 * InitializePlayerAttributes fills robotSpecs from upgrade data and then wires the LifeModule, so
 * it depends on Awake having cached the upgrade definitions and armor bonuses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RunbotPlayer : MonoBehaviour
{
	#region Declarations

	/// <summary>
	/// Start and end of the animation window chosen per obstacle type in DoObstacleAction, together
	/// with partTarget; in every case there the start value is lower than the end value.
	/// </summary>
	[HideInInspector]
	public float initialAnimationTimeRetarget;
	[HideInInspector]
	public float finalAnimationTimeRetarget;

	/// <summary>
	/// Point the current move aims at: an obstacle's passPoint or a corner's turn point; when
	/// neither applies it keeps its previous value.
	/// </summary>
	[HideInInspector]
	public Transform movementTargetPosition;

	/// <summary>
	/// Body part paired with the animation window for the current obstacle move, set in each
	/// DoObstacleAction case that also sets the window.
	/// </summary>
	[HideInInspector]
	public AvatarTarget partTarget;

	/// <summary>
	/// Within this class it is written only by ChangeState; Update, PlayerAction, Kill and ForceFly
	/// all branch on it.
	/// </summary>
	[HideInInspector]
	public CHARACTER_STATES currentState;

	/// <summary>
	/// While true, a Tap is swallowed instead of shooting; a tap clears it only when Time.timeScale
	/// is at least 0.5, so during slow motion taps keep being swallowed.
	/// </summary>
	[HideInInspector]
	public bool skipShootAction;

	/// <summary>
	/// Set by Update when the remaining energy cannot cover one frame's drain; while set, AddPower
	/// ignores pickups. In this class only Revive clears it.
	/// </summary>
	[HideInInspector]
	public bool overdriveMode;

	Transform myTransform;
	/// <summary>
	/// Obstacles in range that wait for player input; autoPlay obstacles never enter it. ForceFly
	/// and Kill clear it so stale actions cannot fire afterwards.
	/// </summary>
	List<Obstacle> currentAvailableActions = new List<Obstacle> ();
	/// <summary>
	/// One-shot sources for PlaySound; entry 0 is created in Awake and later entries copy its
	/// rolloff settings, and the list only grows.
	/// </summary>
	List<AudioSource> audioSourcePool = new List<AudioSource>();
	/// <summary>
	/// Targets already locked by AimTarget, used to block duplicate locks and to check that an
	/// auto-shoot target is still tracked.
	/// </summary>
	List<Transform> currentAdquiredTargets = new List<Transform>();

	GameMode gameMode;
	RunbotCamera runbotCamera;

	AudioSource movingLoopAudioSource;
	AudioSource energyWarningAudioSource;
	/// <summary>
	/// Latch so the warning loop starts once when energy drops to 25% and stops once when it rises
	/// above.
	/// </summary>
	bool isInWarningLife = false;

	Renderer shieldRenderer;

	public Renderer robotRenderer;
	/// <summary>
	/// Target of the colour fade that Update runs while changeColorEnable is true.
	/// </summary>
	Color colorToChangeTo;
	Color originalColor;
	bool changeColorEnable = false;
	Material robotMaterial;

	float currentMagneticFieldTime;
	bool magneticFieldEnabled;
	/// <summary>
	/// Absolute Time.timeSinceLevelLoad at which Update switches the magnet off.
	/// </summary>
	float magneticFieldTurnOffTimeStamp;

	float currentAfterBurnerTime;
	/// <summary>
	/// Absolute Time.timeSinceLevelLoad at which Update calls ForceLand; unlike
	/// robotSpecs.afterBurnerTime, this is not a duration.
	/// </summary>
	float afterBurnerTime;
	bool afterBurnerOn;

	Transform shieldTransform;

	ActionTypes.ACTIONS lastPlayerAction;
	/// <summary>
	/// Squared distance to the chosen obstacle's passPoint. It is only refreshed when the obstacle
	/// has a passPoint, so DoObstacleAction compares it against squared thresholds.
	/// </summary>
	float toObstacleDistance;
	/// <summary>
	/// Obstacle whose action is running. IsValidObstacleCollision treats contact with it as
	/// harmless, and it is cleared 0.5 s after the robot returns to Running.
	/// </summary>
	Obstacle currentObstacle;

	float currentTimeToRemovePower;

	RunBotController runbotController;

	LifeModule lifeModule;

	/// <summary>
	/// Seconds of shield left; Update counts it down and hides the shield at zero.
	/// </summary>
	float currentShieldActiveTime;
	/// <summary>
	/// True from EnableShield until DisableShield; while true, a non-quick EnableShield call is
	/// refused.
	/// </summary>
	bool waitingForCooldownTime;

	/// <summary>
	/// Bonuses from the equipped armor skin, keyed by improvement id; Awake adds at most one entry,
	/// and the code checks keys such as ExtraMaxSpeed, ExtraDamageReducer and ExtraAfterburner.
	/// </summary>
	Dictionary<string, float> extraImprovemenets = new Dictionary<string, float>();

	RobotUpgradesDefinition robotUpgradesDefinition;

	/// <summary>
	/// Seconds spent in overdrive with no energy left; Revive resets it.
	/// </summary>
	float currentOverdriveTime;

	/// <summary>
	/// Set when a jetpack flight is requested outside Running; Update retries ForceFly on the first
	/// frame back in Running.
	/// </summary>
	bool delayedForceFly;

	/// <summary>
	/// Time.timeSinceLevelLoad of the last auto-shield that spent a charge, used by AutoShieldHit
	/// as the start of its cooldown.
	/// </summary>
	float delayBetweenAutoShieldActivations;

	/// <summary>
	/// Seconds in a row with no hit straight below while running; passing 5 kills the robot.
	/// </summary>
	float timeWithoutFloorBeforeKillPlayer = 0f;

	/// <summary>
	/// Death explosion created once in Awake and moved and re-enabled by Kill, so each death reuses
	/// one object.
	/// </summary>
	GameObject instantiatedDeadExplosion;
	GameObject explosionMark;

	[HideInInspector]
	public int numberOfRetries = 0;

	/// <summary>
	/// State recorded by Kill; Revive uses it to decide between reactivating the object and
	/// re-enabling its renderers.
	/// </summary>
	public CHARACTER_STATES stateBeforeDiying;

	/// <summary>
	/// Seconds of unsafe contact with currentObstacle; IsValidObstacleCollision gives up on the
	/// obstacle once this reaches 0.3.
	/// </summary>
	float timeCollisioningWithSameObstacle;

	#endregion

	#region SERIALIZED ATTRIBUTES
	/// <summary>
	/// Clips assigned in the inspector and played through PlaySound, SoundManager or the looping
	/// sources.
	/// </summary>
	[System.Serializable]
	public class RobotAudioClips
	{
		public AudioClip running;
		public AudioClip action;
		public AudioClip hardLanding;
		public AudioClip softLanding;
		public AudioClip actionReady;
		public AudioClip flyStart;
		public AudioClip flyLoop;
		public AudioClip flyEnd;
		public AudioClip footStep;
		public AudioClip sliding;
		public AudioClip airDrag;
		public AudioClip botExplode;
		public AudioClip obstacleExplosion;
		public AudioClip obstacleRay;
		public AudioClip enableShield;
		public AudioClip targetSelected;
		public AudioClip[] passNear;
		public AudioClip reviveSound;
		public AudioClip energyWarning;
	}
	
	/// <summary>
	/// Tunable robot values. When useSavedAttributes is true, InitializePlayerAttributes overwrites
	/// most of them from upgrade data, while OnDifficultyChange moves the MinMax ones within their
	/// ranges.
	/// </summary>
	[System.Serializable]
	public class RobotSpecs
	{
		public MinMax animatorSpeed;					//Multiplier for the run animation
		public MinMax flightSpeedDown;					//Speed for the running down
		public MinMax flightStraightSpeed;				//Speed for the flying state
		/// <summary>
		/// Copied into botWeapon.shootDamage by InitializePlayerAttributes.
		/// </summary>
		public float weaponDamage = 10;
		public float shieldActiveTime;					//Resistance time for the shield when enabled
		public float shieldCooldown;					//The cooldown time before enable again the shield
		public float flightmanoeuvrability = 3;			//Speed on the paths when flying
		public int maxAutoShieldCharges;				//How many shield charges we start with
		public int maxAutoShootCharges;					//How many AutoShoots we start with
		public int maxAutoArmorCharges;					//How many armor uses we start with
		public int currentAutoShieldCharges;			//Curren shield charges we have
		public int currentAutoShootCharges;				//Current Autoshoot charges we have
		public int currentAutoArmorCharges;				//Current armor charges we have
		public float magneticFieldTime;					// Tiempo máximo que pasará el imán activado
		public float magneticFieldSize;					//This is not used anymore
		public float aheadStartAfterburnerTime;			//How much time is the Jet Pack working because of having it at start
		public float afterBurnerTime;					//How much time the Jet Pack is working
		/// <summary>
		/// Divisor of the energy drain in Update: each second removes powerConsumption /
		/// timeToRemovePower, so 10 and 10 remove 1 energy per second.
		/// </summary>
		public float timeToRemovePower;
		public float powerConsumption;					//How much energy you lose for every 10 seconds
		public float maxEnergy;							//The maximum energy you have the entire level
		public float specialItemProbability;			//Probability to spawn a battery with extra power
		public float itemToLifeMultiplier;				//How much energy you get for every battery you take (or have the jet pack)
		public float cineticGenerator;					//This one is not used yet, for future drop battery pistes
		public float timeToLiveWithoutEnergy;			//How much time you can survive when you are at 25% energy, before dying
		public MinMax energyLossOnObstacleHit;			//If you touch an obstacle you lose X energy, that can be randomly between the next two variables
		public float damageReductionMultiplier;			//Every hit from an enemy that you must reduce
		public float damageDifficultyModifier = 2f;		//Depending on the difficulty you have, you'll get more or less damage when you hit an enemy
		/// <summary>
		/// GetReviveCost starts from this value and applies reviveCostMultiplierOnRetry and
		/// reviveCostReduction.
		/// </summary>
		public int reviveCost;							//Hotcoins cost to restart the game
		public int reviveCostMultiplierOnRetry;			//How much does the cost of restart increase over the times you already did it
		public float enemyColliderRadius;				//Distance maximum to take aim to an enemy
		public int reviveCostReduction;					//Reduce the cost of restart (this is affected by Nano Machines improvement)
	}
	
	#region Partials variables
	
	/// <summary>
	/// Effect prefabs and child effects; Awake registers some of them with the pool, and the rest
	/// are switched on directly.
	/// </summary>
	[System.Serializable]
	public class RobotParticleSistems
	{
		public GameObject hitFloor;
		public GameObject muzzleFlash;
		public GameObject weaponHitObject;
		public GameObject deadExplosion;
		
		//Particle System Effects
		public ParticleSystem afterBurner;
		public ParticleSystem airBrake;
		public ParticleSystem sparks;
		public ParticleSystem pickupEnergy;
		public ParticleSystem reviveParticles;
		public GameObject autoArmor;
		public GameObject magneticField;
		public ParticleSystem[] highJumpParticles;
	}
	
	#endregion Partials variables
	#endregion
	
	#region PARAMETERS

	/// <summary>
	/// When false, Awake wires the LifeModule with the inspector maxEnergy and
	/// InitializePlayerAttributes returns without reading upgrades.
	/// </summary>
	public bool useSavedAttributes = true;

	/// <summary>
	/// Update compares these two speeds to start the ahead-start flight once botSpeed is within 0.1
	/// of botMaxSpeed.
	/// </summary>
	public float botMaxSpeed = 2f;
	public float botAcceleration = 10f;

	public CHARACTER_STATES initialState;
	public float botSpeed;

	public GameObject actionsEnabledMaterial;
	public Color actionDisabledColor;
	public Color actionEnabledColor;

	public RobotSpecs robotSpecs;

	public RobotAudioClips sounds;
	public RobotParticleSistems robotParticles;

	/// <summary>
	/// Gate for the per-frame energy drain; ForceFly clears it for the flight and ForceLand sets it
	/// again.
	/// </summary>
	public bool energyLoss;
	public GameObject lifeBarMaterial;
	public Color maxPowerColor;
	public Color mediumPowerColor;
	public Color minPowerColor;

	#endregion PARAMETERS

	public float screenOffset;

	/// <summary>
	/// Raised by ConfigMagneticObjectPicked on every switch; it is invoked directly, so at least
	/// one handler must be attached before the magnet is toggled.
	/// </summary>
	public delegate void MagneticBatteriesControl(bool _isEnable);
	public event MagneticBatteriesControl onMagneticBateriesPickupConfig;

	/// <summary>
	/// botWeapon comes from this object's WeaponAbstract in Awake; autoShootWeapon is assigned in
	/// the inspector and fired by AutoShoot.
	/// </summary>
	public WeaponAbstract botWeapon, autoShootWeapon;

	public enum CHARACTER_STATES
	{
		Running,
		OnAction,
		Dead,
		Idle,
		Flying}

	;

	/// <summary>
	/// Seconds AutoShoot waits after a lock before checking the target and firing.
	/// </summary>
	private const float AUTO_SHOOT_DELAY_TIME = 2f;

	public GameObject shield, aimReticle, shadow;

	/// <summary>
	/// Registers the effect prefabs with the pool, caches components, subscribes to difficulty
	/// changes, builds the death explosion and audio sources, reads the armor bonus and enters
	/// initialState. Upgrade-driven setup is left to InitializePlayerAttributes.
	/// </summary>
	void Awake ()
	{
		if (robotParticles.weaponHitObject != null) {
			PoolManager.Instance.Register (robotParticles.weaponHitObject);
		}
		if (robotParticles.hitFloor != null) {
			PoolManager.Instance.Register(robotParticles.hitFloor);
		}
		if (aimReticle != null){
			PoolManager.Instance.Register(aimReticle);
		}
		if (robotParticles.reviveParticles != null) {
			PoolManager.Instance.Register(robotParticles.reviveParticles.gameObject);
		}

		runbotController = GetComponent<RunBotController> ();

		myTransform = transform;

		runbotCamera = Camera.main.GetComponent<RunbotCamera> ();

		GameMode.Instance.onDifficultyChangeEvent += OnDifficultyChange;

		botWeapon = GetComponent<WeaponAbstract> ();

		// With saved attributes on, the LifeModule is wired later by InitializePlayerAttributes,
		// so it gets the upgraded maxEnergy instead of the inspector value.
		if (useSavedAttributes == false ) {
			InitializeLifeModule();
		}

		// The explosion is spawned once, above the robot, and hidden until Kill. Its mark child is
		// found by a path built from the instance's own name.
		instantiatedDeadExplosion = Instantiate (robotParticles.deadExplosion, myTransform.position + Vector3.up, robotParticles.deadExplosion.transform.rotation) as GameObject;
		explosionMark = GameObject.Find(string.Format("{0}/ExplosionMark", instantiatedDeadExplosion.name));
		instantiatedDeadExplosion.SetActive (false);

		// Renderer.material gives this renderer its own material instance, so the colour fades in
		// Update tint only this robot; originalColor is what ChangeColor(Color.white) returns to.
		robotMaterial = robotRenderer.material;
		originalColor = robotMaterial.color;

		// The existing AudioSource plays the moving loop. Pool entry 0 copies its rolloff and
		// minimum distance so one-shot sounds fade with distance the same way.
		movingLoopAudioSource = GetComponent<AudioSource> ();
		audioSourcePool.Add (gameObject.AddComponent<AudioSource> ());
		audioSourcePool [0].rolloffMode = movingLoopAudioSource.rolloffMode;
		audioSourcePool [0].minDistance = movingLoopAudioSource.minDistance;

		// A separate looping source lets the low-energy alarm play alongside the moving loop and
		// one-shot sounds.
		energyWarningAudioSource = gameObject.AddComponent<AudioSource> ();
		energyWarningAudioSource.rolloffMode = movingLoopAudioSource.rolloffMode;
		energyWarningAudioSource.minDistance = movingLoopAudioSource.minDistance;
		energyWarningAudioSource.loop = true;
		energyWarningAudioSource.clip = sounds.energyWarning;
		energyWarningAudioSource.playOnAwake = false;

		// Especialidades de equipo
		if (Blackboard.Instance.saveData.currentArmor != null) 
		{
			SkinsManager.ElementDefinition elementArmor = SkinsManager.Instance.GetElementFromCollection(Blackboard.Instance.saveData.currentArmor);
			extraImprovemenets.Add(elementArmor.improvementId, elementArmor.improvementValue);
		}

		robotUpgradesDefinition = Blackboard.Instance.GetComponent<RobotUpgradesDefinition>();

		ChangeState (initialState);
	}

	/// <summary>
	/// Ignores its argument and reads GameMode.Instance.difficulty directly. With the ExtraMaxSpeed
	/// bonus, the run animation speed is pinned to the top of its range instead of following
	/// difficulty.
	/// </summary>
	private void OnDifficultyChange(MinMax _difficulty)
	{
		robotSpecs.flightSpeedDown.SetPercentage (GameMode.Instance.difficulty.GetPercentage ());
		if (extraImprovemenets.ContainsKey ("ExtraMaxSpeed")) {
			runbotController.animSpeed = robotSpecs.animatorSpeed.SetPercentage(1f);
		} else {
			runbotController.animSpeed = robotSpecs.animatorSpeed.SetPercentage (GameMode.Instance.difficulty.GetPercentage ());
		}
		robotSpecs.energyLossOnObstacleHit.SetPercentage (GameMode.Instance.difficulty.GetPercentage ());
	}

	/// <summary>
	/// Hiding the shield here makes IsShieldEnabled false until EnableShield runs.
	/// </summary>
	void Start ()
	{
		shieldTransform = shield.transform;
		shieldRenderer = shield.renderer;
		gameMode = GameMode.Instance;

		SoundManager.Instance.PrepareAudioSources();

		shield.gameObject.SetActive (false);
	}

	/// <summary>
	/// Sets the max life and subscribes Kill and LifeModified. It runs from exactly one of Awake or
	/// InitializePlayerAttributes, depending on useSavedAttributes; each call adds another pair of
	/// subscriptions.
	/// </summary>
	void InitializeLifeModule ()
	{
		lifeModule = GetComponent<LifeModule> ();
		lifeModule.SetMaxLife (robotSpecs.maxEnergy);
		lifeModule.OnKilled += Kill;
		lifeModule.OnLifeModified += LifeModified;
		UpdatePowerBar (lifeModule.GetPercentage ());
	}
	
	/// <summary>
	/// Per-frame loop, skipped while paused: energy drain and overdrive, shield countdown and
	/// follow, magnet and afterburner timeouts, colour fade, ahead-start and delayed flights, and
	/// the no-floor kill timer.
	/// </summary>
	void Update ()
	{
		if (GameMode.Instance.IsPaused) {
			return;
		}

		// && binds tighter than ||, so energy drains either when a current module exists and is
		// not the intro zone, or whenever the tutorial is shown.
		if(GameDirector.Instance.currentModule != null && GameDirector.Instance.currentModule.name != "InitialZoneIntro" || Blackboard.Instance.showTutorial)
		{
			// Drain also needs two seconds since level load, energyLoss on, the game running and
			// the robot alive.
			if (Time.timeSinceLevelLoad > 2f && 
				energyLoss == true && 
				GameMode.Instance.gameState == GameMode.GAME_STATE.RUNNING &&
				currentState != RunbotPlayer.CHARACTER_STATES.Dead) 
			{
				float warningFactor = 1f;
				// At or below a quarter of max life, the alarm starts and the drain is halved; for
				// example, 20 of 100 gives 0.2 and a warning factor of 0.5.
				if ((lifeModule.GetLife () / lifeModule.maxLife) <= 0.25f) {
					GameHud.Instance.DoDamageEffect (false);
					if (isInWarningLife == false) {
						isInWarningLife = true;
						if (energyWarningAudioSource.isPlaying == false){
							energyWarningAudioSource.volume = SoundManager.Instance.volume * 0.3f;
							energyWarningAudioSource.Play();
						}
					}
					warningFactor = 0.5f;
				} else if (isInWarningLife == true && (lifeModule.GetLife () / lifeModule.maxLife) > 0.25) {
					isInWarningLife = false;
					GameHud.Instance.EnableFlashWarning (false);
					energyWarningAudioSource.Stop();
				}
				
				// Worked example: powerConsumption 10, warning factor 0.5, deltaTime 0.02 and
				// timeToRemovePower 10 remove 10 × 0.5 × 0.02 / 10 = 0.01 energy this frame.
				float powerToRemoveOnUpdate = robotSpecs.powerConsumption * warningFactor * Time.deltaTime / robotSpecs.timeToRemovePower;

				// Once the remaining life is no more than one frame's drain, draining stops and
				// the overdrive timer runs. Only after it reaches timeToLiveWithoutEnergy is life
				// removed again, and the HUD shows the seconds left, which go below zero past the
				// limit.
				if (lifeModule.GetLife () <= powerToRemoveOnUpdate)
				{
					overdriveMode = true;
					// GAME OVER
					if (currentOverdriveTime >= robotSpecs.timeToLiveWithoutEnergy) {
						lifeModule.LossLife (powerToRemoveOnUpdate, gameObject);
					}
					currentOverdriveTime += Time.deltaTime;
					GameHud.Instance.SetOverdriveTime(robotSpecs.timeToLiveWithoutEnergy - currentOverdriveTime);
				} else {
					GameHud.Instance.DisableOverdrive();
					lifeModule.LossLife (powerToRemoveOnUpdate, gameObject);
				}
			}
		}
		// The shield lasts while currentShieldActiveTime is positive. When flying it sits just
		// below the robot's origin; otherwise it sits one unit up along the robot's up axis.
		if ((IsShieldEnabled () == true) && 
			(currentShieldActiveTime <= 0)) {
			currentShieldActiveTime = 0;
			DisableShield ();
		} else if ((IsShieldEnabled() == true) &&
					(currentShieldActiveTime > 0.0)){
			currentShieldActiveTime -= Time.deltaTime;
			if (currentState == CHARACTER_STATES.Flying){
				shieldTransform.position = myTransform.position - myTransform.up * 0.15f;
			} else {
				shieldTransform.position = myTransform.position + myTransform.up;
			}
		}

		if (magneticFieldEnabled == true && Time.timeSinceLevelLoad > magneticFieldTurnOffTimeStamp){
			ConfigMagneticObjectPicked (false);
		}

		// afterBurnerTime is an absolute timestamp set by ForceFly, so the landing happens that
		// many seconds after take-off.
		if (afterBurnerOn == true && Time.timeSinceLevelLoad > afterBurnerTime) {
			ForceLand ();
		}

		// Each frame moves the colour a fraction of the remaining gap (deltaTime × 5). The fade
		// ends only when both grayscale values match exactly.
		if (changeColorEnable == true) {
			// Color Over Time
			robotMaterial.color = Color.Lerp (robotMaterial.color, colorToChangeTo, Time.deltaTime * 5);
			if (robotMaterial.color.grayscale == colorToChangeTo.grayscale) {
				changeColorEnable = false;
			}
		}

		// Ahead Start
		if (botMaxSpeed - botSpeed < 0.1f && robotSpecs.aheadStartAfterburnerTime > 0 && currentState != CHARACTER_STATES.Flying && GameMode.Instance.introEnd1 && GameMode.Instance.introEnd2) 
		{
			// This condition can hold on several frames within the 0.4 s delay, so several
			// coroutines may start. The first ForceFly(true) zeroes aheadStartAfterburnerTime, and
			// later calls then find zero time and return.
			StartCoroutine(DelayedForceFly(0.4f, true));
		}

		// Completes a jetpack flight requested during an action, on the first frame back in
		// Running.
		if (delayedForceFly == true) {
			if (currentState == CHARACTER_STATES.Running)
			{
				delayedForceFly = false;
				ForceFly(false);
			}
		}

		if (GameMode.Instance.gameState == GameMode.GAME_STATE.RUNNING && 
			currentState == CHARACTER_STATES.Running) {
			// The ray starts two units above the robot, points straight down for 999 units and
			// hits any layer; the timer resets on the first frame with a hit.
			if (!Physics.Raycast(new Ray(myTransform.position + myTransform.up * 2, Vector3.down), 999f)) {
				timeWithoutFloorBeforeKillPlayer += Time.deltaTime;
				if (timeWithoutFloorBeforeKillPlayer > 5f) {
					Kill(this.gameObject);
				}
			} else {
				timeWithoutFloorBeforeKillPlayer = 0f;
			}
		}
	}

	/// <summary>
	/// Entry point for input. A Tap is handled at once and returns false. Other actions return
	/// false unless the robot is Running with Floor within one unit; otherwise the result is true,
	/// whether or not an obstacle matched.
	/// </summary>
	public bool PlayerAction (ActionTypes.ACTIONS _action)
	{
		if (_action == ActionTypes.ACTIONS.Tap) {
			DoAction(_action);
			return false;
		} else if (currentState != CHARACTER_STATES.Running || !CheckDistanceToFloor(1)) {
			return false;
		} else {
			// The first obstacle matching the action wins and the loop stops. If none match,
			// DoAction runs once when the loop reaches the last entry; for example, with [A, B]
			// and no match, it runs at B.
			if (currentAvailableActions.Count > 0) {
				foreach (Obstacle _obstacle in currentAvailableActions) {
					if (ActionTypes.CompareActionVsObstacle (_action, _obstacle.obstacleType)) {  
						// AND IF PATH TYPE IS
						if (_obstacle.passPoint != null) {
							movementTargetPosition = _obstacle.passPoint;
							toObstacleDistance = (_obstacle.passPoint.position - myTransform.position).sqrMagnitude;
						} else if (_obstacle.obstacleType != ActionTypes.OBSTACLES.JumpChangeZone && _obstacle.obstacleType != ActionTypes.OBSTACLES.Dodge) {
							if (_action == ActionTypes.ACTIONS.Left && _obstacle as CornerObstacle != null) {
								movementTargetPosition = (_obstacle as CornerObstacle).turnPointLeft;
							} else if (_action == ActionTypes.ACTIONS.Right && _obstacle as CornerObstacle != null) {
								movementTargetPosition = (_obstacle as CornerObstacle).turnPointRight;
							}
							runbotController.centerRailPosition = movementTargetPosition.position;
						}
						lastPlayerAction = _action;
						// The obstacle is disabled for further actions before its move starts, and
						// RobotInput is told afterwards that an obstacle action ran.
						_obstacle.DisableOnAction ();
						DoObstacleAction (_obstacle, _action);
						GetComponent<RobotInput> ().ObstacleActionDone ();
						break;
					} else if (_obstacle == currentAvailableActions [currentAvailableActions.Count - 1]) {
						DoAction (_action);
					}
				}
			} else {
				DoAction (_action);
			}
		}
		return true;
	}

	/// <summary>
	/// The ray starts one unit above the origin along the robot's up axis and looks down for
	/// _distance units on the Floor layer only; with 1 it ends exactly at the origin.
	/// </summary>
	private bool CheckDistanceToFloor(float _distance)
	{
		Ray ray = new Ray (myTransform.position + myTransform.up, -myTransform.up);
		if (Physics.Raycast(ray, _distance, 1 << LayerMask.NameToLayer("Floor")))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Records the obstacle as current, so collisions with it are ignored, and then picks the move
	/// variant, animation window, body part and camera move. Distance checks use the squared
	/// toObstacleDistance.
	/// </summary>
	void DoObstacleAction (Obstacle _obstacle, ActionTypes.ACTIONS _action)
	{
		currentObstacle = _obstacle;

		float obstacleUsed;
		switch (_obstacle.obstacleType) {
		case ActionTypes.OBSTACLES.JumpHigh:
			// 20 is a squared distance, about 4.47 units: farther jumps use variant 7 and a later
			// window.
			if (toObstacleDistance > 20) {
				obstacleUsed = 7f;
				initialAnimationTimeRetarget = .28f;
				finalAnimationTimeRetarget = .38f;
			} else {
				obstacleUsed = 4f;
				initialAnimationTimeRetarget = .2f;
				finalAnimationTimeRetarget = .3f;
			}
			partTarget = AvatarTarget.LeftHand;
			runbotController.Jump (obstacleUsed);
			runbotCamera.JumpHighState(2f);
			break;
		case ActionTypes.OBSTACLES.JumpMedium:
			if (toObstacleDistance > 16) {
				obstacleUsed = 6f;
				initialAnimationTimeRetarget = .19f;
				finalAnimationTimeRetarget = .566f;
			} else {
				obstacleUsed = 5;
				initialAnimationTimeRetarget = .1f;
				finalAnimationTimeRetarget = .4f;
			}
			partTarget = AvatarTarget.LeftHand;
			runbotController.Jump (obstacleUsed);
			runbotCamera.JumpHighState(1f);
			break;
		case ActionTypes.OBSTACLES.JumpWithHands:
			// Squared thresholds: above 24 gives variant 1, between 11 and 24 gives variant 2, and
			// 11 or less gives variant 3. Exactly 24 fails both strict tests and also gets variant
			// 3.
			if (toObstacleDistance > 24f) {
				obstacleUsed = 1f;
			} else if (toObstacleDistance < 24f && toObstacleDistance > 11){
				obstacleUsed = 2f;
			} else {
				obstacleUsed = 3f;
			}
			switch ((int)obstacleUsed)
			{
			case 1:
				initialAnimationTimeRetarget = .2f;
				finalAnimationTimeRetarget = .6f;
				partTarget = AvatarTarget.LeftHand;
				runbotCamera.JumpOver(1f);
				break;
			case 2:
				initialAnimationTimeRetarget = .2f;
				finalAnimationTimeRetarget = .57f;
				partTarget = AvatarTarget.LeftHand;
				runbotCamera.JumpOver(0.7f);
				break;
			case 3:
				initialAnimationTimeRetarget = .3f;
				finalAnimationTimeRetarget = .55f;
				partTarget = AvatarTarget.RightHand;
				runbotCamera.JumpOver(0.5f);
				break;
			}
			runbotController.Jump (obstacleUsed);
			break;
		case ActionTypes.OBSTACLES.SlideUnder:
			// Squared distance above 18 (about 4.24 units) gives slide variant 1; anything closer
			// gives variant 0.
			if (toObstacleDistance > 18f) {
				obstacleUsed = 1f;
			} else {
				obstacleUsed = 0;
			}
			if (obstacleUsed == 0) {
				initialAnimationTimeRetarget = .2f;
				finalAnimationTimeRetarget = .5f;
				runbotCamera.SlideUnder(0.7f);
			} else {
				initialAnimationTimeRetarget = .1f;
				finalAnimationTimeRetarget = .5f;
				runbotCamera.SlideUnder(1f);
			}
			partTarget = AvatarTarget.RightHand;
			runbotController.Slide (obstacleUsed);
			break;
		case ActionTypes.OBSTACLES.ChangeDirectionLeft:
			gameMode.ChangeGameDirection(false);
			initialAnimationTimeRetarget = .3f;
			finalAnimationTimeRetarget = .95f;
			partTarget = AvatarTarget.Root;
			runbotController.ChangeModuleDirection(false);
			runbotCamera.ChangeDirectionLeft();
			break;
		case ActionTypes.OBSTACLES.ChangeDirectionRight:
			gameMode.ChangeGameDirection(true);
			initialAnimationTimeRetarget = .3f;
			finalAnimationTimeRetarget = .95f;
			partTarget = AvatarTarget.Root;
			runbotController.ChangeModuleDirection(true);
			runbotCamera.ChangeDirectionRight();
			break;
		// Turns right only when the last action was Right; any other action, including None from
		// an autoPlay obstacle, turns left.
		case ActionTypes.OBSTACLES.ChangeDirectionBoth:
			bool cambioDireccionJuego = false;
			if (lastPlayerAction == ActionTypes.ACTIONS.Right)
			{
				cambioDireccionJuego = true;
			}
			gameMode.ChangeGameDirection(cambioDireccionJuego);

			initialAnimationTimeRetarget = .3f;
			finalAnimationTimeRetarget = .95f;
			partTarget = AvatarTarget.Root;
			runbotController.ChangeModuleDirection(cambioDireccionJuego);

			if (cambioDireccionJuego == true)
			{
				runbotCamera.ChangeDirectionRight();
			}
			else
			{
				runbotCamera.ChangeDirectionLeft();
			}
			break;
		case ActionTypes.OBSTACLES.JumpDownLow:
			initialAnimationTimeRetarget = .3f;
			finalAnimationTimeRetarget = .44f;
			partTarget = AvatarTarget.RightFoot;
			runbotController.JumpDown(0f);
			runbotCamera.JumpDownLow();
			break;
		case ActionTypes.OBSTACLES.JumpDownHigh:
			initialAnimationTimeRetarget = .3f;
			finalAnimationTimeRetarget = .4f;
			partTarget = AvatarTarget.RightFoot;
			runbotController.JumpDown(1f);
			runbotCamera.SlideUnder(1.5f);
			break;
		case ActionTypes.OBSTACLES.JumpChangeZone:
			// The cast requires JumpChangeZone obstacles to be AltitudeJumpObstacle instances to
			// read jumpForce.
			AltitudeJumpObstacle altitudeObstacle = _obstacle as AltitudeJumpObstacle;
			runbotController.JumpChangeZone(altitudeObstacle.jumpForce);
			break;
		case ActionTypes.OBSTACLES.FlyDown:
			runbotController.Fly(true, false);
			StartCoroutine(runbotCamera.Flying(1f));
			// Stores the current module's forward direction (or Vector3.right when there is no
			// module) in ModulesManager.specialFinalModuleOrientation before the fly-down starts.
			if (GameDirector.Instance.currentModule != null){
				Debug.LogWarning("Current module before jump: " + GameDirector.Instance.currentModule + " " + GameDirector.Instance.currentModule.transform.forward);
				ModulesManager.specialFinalModuleOrientation = GameDirector.Instance.currentModule.transform.forward;
			} else {
				ModulesManager.specialFinalModuleOrientation = Vector3.right;
			}
			break;
		case ActionTypes.OBSTACLES.FlyStraight:
			runbotController.Fly(false, false);
			StartCoroutine(runbotCamera.Flying(1f));
			break;
		case ActionTypes.OBSTACLES.Land:
			runbotController.Fly(false, true);
			runbotCamera.ChangeCameraToNormalMode();
			StartCoroutine(runbotCamera.LandAfterFly(1.5f));
			break;
		// Only the listed sideways and diagonal actions move the robot; any other action on a
		// dodge obstacle does nothing.
		case ActionTypes.OBSTACLES.Dodge:
			if (_action == ActionTypes.ACTIONS.Right || _action == ActionTypes.ACTIONS.UpRightSide || _action == ActionTypes.ACTIONS.UpRightJump ||
			    _action == ActionTypes.ACTIONS.DownRightSide || _action == ActionTypes.ACTIONS.DownRightSlide)
			{
				runbotController.ChangePath(true);
			}
			else if (_action == ActionTypes.ACTIONS.Left || _action == ActionTypes.ACTIONS.UpLeftSide || _action == ActionTypes.ACTIONS.UpLeftJump ||
			         _action == ActionTypes.ACTIONS.DownLeftSide || _action == ActionTypes.ACTIONS.DownLeftSlide)
			{
				runbotController.ChangePath(false);
			}
			break;
		}
	}

	/// <summary>
	/// Move with no matching obstacle: up variants jump, down variants slide, side variants change
	/// path, and Tap shoots unless skipShootAction swallows it or the game is not running.
	/// </summary>
	void DoAction (ActionTypes.ACTIONS _action)
	{
		if (_action == ActionTypes.ACTIONS.Up || _action == ActionTypes.ACTIONS.UpLeftJump || _action == ActionTypes.ACTIONS.UpRightJump) {
			runbotController.JumpWithoutObstacle ();
		} else if (_action == ActionTypes.ACTIONS.Down || _action == ActionTypes.ACTIONS.DownLeftSlide || _action == ActionTypes.ACTIONS.DownRightSlide) {
			runbotController.SlideWithoutObstacle ();
		} else if (_action == ActionTypes.ACTIONS.Right || _action == ActionTypes.ACTIONS.UpRightSide || _action == ActionTypes.ACTIONS.DownRightSide) {
			runbotController.ChangePath (true);
		} else if (_action == ActionTypes.ACTIONS.Left || _action == ActionTypes.ACTIONS.UpLeftSide || _action == ActionTypes.ACTIONS.DownLeftSide) {
			runbotController.ChangePath (false);
		} else if (_action == ActionTypes.ACTIONS.Tap) 
		{
			if (skipShootAction == true) {
				if (Time.timeScale >= 0.5f) {
					skipShootAction = false;
				}
			} else if (skipShootAction == false && GameMode.Instance.gameState == GameMode.GAME_STATE.RUNNING) 
			{
				runbotController.Shoot ();
			}
		}
	}

	/// <summary>
	/// Switches currentState and applies each state's sound, colour and physics side effects.
	/// </summary>
	public void ChangeState (CHARACTER_STATES _stateToChange)
	{
		StopCoroutine ("ChangeVolumeInTime");
		switch (_stateToChange) {
		case CHARACTER_STATES.Idle:
			currentState = CHARACTER_STATES.Idle;
			movingLoopAudioSource.loop = false;
			botSpeed = 0;
			break;
		case CHARACTER_STATES.Running:
			currentState = CHARACTER_STATES.Running;
			actionsEnabledMaterial.renderer.material.color = actionEnabledColor;
			movingLoopAudioSource.clip = sounds.running;
			movingLoopAudioSource.loop = true;
			movingLoopAudioSource.Play();
			SoundManager.Instance.Play3DSound(sounds.running, movingLoopAudioSource);
			PlaySound(sounds.actionReady, 1f);

			// Cancelling first keeps only one pending reset, 0.5 s after the latest return to
			// Running, so the finished obstacle stops counting as safe shortly after landing.
			CancelInvoke ("ResetCurrentObstacle");
			Invoke ("ResetCurrentObstacle", 0.5f);
			break;
		case CHARACTER_STATES.Dead:
			currentState = CHARACTER_STATES.Dead;
			actionsEnabledMaterial.renderer.material.color = actionDisabledColor;
			StopMovingLoop();
			break;
		case CHARACTER_STATES.OnAction:
			currentState = CHARACTER_STATES.OnAction;
			PlaySound(sounds.action, Random.Range(0.8f, 1.4f));
			actionsEnabledMaterial.renderer.material.color = actionDisabledColor;
			movingLoopAudioSource.loop = false;
			break;
		case CHARACTER_STATES.Flying:
			currentState = CHARACTER_STATES.Flying;
			// Flying turns gravity off; no other branch here turns it back on.
			rigidbody.useGravity = false;
			break;
		}
	}

	public void ResetCurrentObstacle ()
	{
		if (currentObstacle != null) {
			currentObstacle = null;
		}
	}

	/// <summary>
	/// Used by the ahead-start check in Update to delay take-off by _time seconds.
	/// </summary>
	private IEnumerator DelayedForceFly(float _time, bool _isAheadStart)
	{
		yield return new WaitForSeconds(_time);
		ForceFly(_isAheadStart);
	}

	/// <summary>
	/// Starts an afterburner flight. A normal jetpack needs the Running state, or it is postponed
	/// through delayedForceFly. An ahead-start spends its stored time at once. Zero time does
	/// nothing. A flight enters the roofs zone, clears enemies, stops energy drain, resets modules
	/// and turns god mode on until ForceLand.
	/// </summary>
	public void ForceFly (bool _isAheadStart)
	{
		float afterBurnerToUse = robotSpecs.afterBurnerTime;
		if (currentState != CHARACTER_STATES.Running && !_isAheadStart) 
		{
			delayedForceFly = true;
			return;
		}

		if (_isAheadStart == true) {
			afterBurnerToUse = robotSpecs.aheadStartAfterburnerTime;
			robotSpecs.aheadStartAfterburnerTime = 0;
		}
		if (afterBurnerToUse == 0)
			return;
		

		// CurrentZone is set before the fade coroutine starts, because the coroutine reads it to
		// choose the modules that follow.
		GameDirector.Instance.CurrentZone = ModulesManager.ZONE.ROOFS;

		StartCoroutine (ForceFlyFadeCoroutine (_isAheadStart));
		EnemiesManager.Instance.RemoveEnemiesFromScreen ();

		energyLoss = false;
		runbotController.Fly (false, false);
		afterBurnerOn = true;

		// Flight speed follows the upgrade level out of five; for example, level 3 sets
		// flightStraightSpeed to 60% of its range.
		int maxUpgradeLevel = 5;
		int upgradeLevel = 0;
		if (_isAheadStart == true) {
			upgradeLevel = Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.SystemAfterBurner);
		} else {
			upgradeLevel= Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.SystemsJetpack);
		}
		
		robotSpecs.flightStraightSpeed.SetPercentage ((float)upgradeLevel / maxUpgradeLevel);

		// Landing time as an absolute timestamp, checked by Update.
		afterBurnerTime = Time.timeSinceLevelLoad + afterBurnerToUse;

		GameDirector.Instance.FlyMode = true;
		
		foreach (Object _object in FindSceneObjectsOfType(typeof (Module))) {
			(_object as Module).ResetModule();
		}

		GameDirector.Instance.lastModule.PlaceObstaclesAndItems (false);
		currentAvailableActions.Clear ();
		// God mode makes Kill return at once for the whole flight.
		Blackboard.Instance.godMode = true;
		
		runbotCamera.AfterBurnerCamera ();
		Debug.Log ("AFTER BURNER CAMERA");
	}
	
	/// <summary>
	/// Fades to white over 0.3 s in intro mode. For a jetpack flight it swaps the module chain,
	/// then fades back and ends intro mode 0.8 s later. Intro mode also stops AutoShieldHit from
	/// spending charges and AutoShoot from firing.
	/// </summary>
	private IEnumerator ForceFlyFadeCoroutine(bool _isAheadStart)
	{	
		GameMode.Instance.ToggleIntroMode(true);
		Camera.main.GetComponent<CameraFade> ().StartFade (Color.white, 0.3f);

		yield return new WaitForSeconds(0.3f);
		
		if (_isAheadStart == false) {
			ModulesManager modulesManager = FindObjectOfType (typeof(ModulesManager)) as ModulesManager;

			bool transitionModule = false;
			if (GameDirector.Instance.lastModule.transitionZone != ModulesManager.ZONE.NONE) {
				transitionModule = true;
			}

			Debug.Log("1: " + GameDirector.Instance.currentModule);
			Debug.Log("2: " + GameDirector.Instance.lastModule);

			// Both active modules are disabled, and a new module from the current zone is enabled
			// after the module that preceded the current one.
			ModulesManager.ZoneModulesCollection modulesOfCurrentZone = ModulesManager.Instance.GetAllModulesFromZone (GameDirector.Instance.CurrentZone);
			Module previousModule = GameDirector.Instance.currentModule.GetPreviousModule ();
			GameDirector.Instance.currentModule.DisableModule ();
			GameDirector.Instance.lastModule.DisableModule ();
			Module nextModule = modulesManager.GetModule (modulesOfCurrentZone.normalModules, previousModule, true);
			Module nextInstancedModule = modulesManager.GetInstantiatedModuleFromPool (nextModule);
			modulesManager.EnableModule (nextInstancedModule, previousModule);
			
			// When the preceding module is a zone transition, it is briefly activated to read its
			// ChangeZoneTrigger position, and the new module is placed there.
			if (previousModule.transitionZone != ModulesManager.ZONE.NONE) {
				previousModule.gameObject.SetActive (true);
				ChangeZoneTrigger changeZoneTrigger = previousModule.GetComponentInChildren<ChangeZoneTrigger> ();
				if (changeZoneTrigger != null) {
					nextInstancedModule.transform.position = changeZoneTrigger._nextModulePosition.position;
				}
				previousModule.gameObject.SetActive (false);
			}
			
			Debug.Log("3: " + nextInstancedModule);
			
			nextInstancedModule.GetComponentInChildren<ModuleEnterTrigger> ().SetAsUsed ();
			
			// After a two-way corner, the new module takes the current module's position and
			// rotation.
			if (previousModule.cornerType == Module.CORNER_TYPE.Both) {
				nextInstancedModule.transform.position = GameDirector.Instance.currentModule.transform.position;
				nextInstancedModule.transform.rotation = GameDirector.Instance.currentModule.transform.rotation;
			}
			
			previousModule = nextInstancedModule;
			nextModule = modulesManager.GetModule(modulesOfCurrentZone.normalModules, previousModule, true);
			nextInstancedModule = modulesManager.GetInstantiatedModuleFromPool (nextModule);
			modulesManager.EnableModule (nextInstancedModule, previousModule);

			Debug.Log("4: " + nextInstancedModule);

			// When the last module was a transition, a third module is queued and the director is
			// told to skip the next one.
			if (transitionModule == true)
			{
				previousModule = nextInstancedModule;
				nextModule = modulesManager.GetModule(modulesOfCurrentZone.normalModules, previousModule, true);
				nextInstancedModule = modulesManager.GetInstantiatedModuleFromPool (nextModule);
				modulesManager.EnableModule (nextInstancedModule, previousModule);
				GameDirector.Instance.SkipNextModule = true;
				Debug.Log("5: Another one" + nextInstancedModule);
			}
		}
		Camera.main.GetComponent<CameraFade> ().StartFade (new Color(1,1,1,0), 0.3f);
		
		yield return new WaitForSeconds(0.8f);
		
		GameMode.Instance.ToggleIntroMode(false);
	}

	/// <summary>
	/// Ends a flight: turns energy drain back on and snaps the robot one unit above the floor found
	/// straight below. If the ray finds nothing, the default hit point has y = 0, so the robot goes
	/// to y = 1. It then swaps in the landing module, forces its enter trigger and turns god mode
	/// off.
	/// </summary>
	public void ForceLand ()
	{
		energyLoss = true;
		
		GameDirector.Instance.FlyMode = false;

		runbotCamera.ChangeSmooth (20f, 0.3f);

		//Raycast to get the floor
		RaycastHit hit;
		Ray ray = new Ray(myTransform.position, Vector3.down);

		if (Physics.Raycast(ray, out hit, 999999f, 1 << LayerMask.NameToLayer("Floor"))) 
		{
			Debug.Log("Has hit floor");
		} else {
			Debug.Log("Error NO HE TOCADO EL SUELO DESPUES DE SALTAR");
		}

		myTransform.position = new Vector3(myTransform.position.x, hit.point.y + 1, myTransform.position.z);
		runbotController.Fly (false, true);
		runbotCamera.ResetCameraExitFromCorner ();
		runbotCamera.ChangeCameraToNormalMode ();
		StartCoroutine (runbotCamera.LandAfterFly(0.8f));
		afterBurnerOn = false;
		GameDirector.Instance.currentModule.ResetModule();
		GameDirector.Instance.lastModule.DisableModule();
		
		Module moduleToLand = ModulesManager.Instance.moduleToLandWithJetpack;
		Module instanceModule = ModulesManager.Instance.GetInstantiatedModuleFromPool(moduleToLand);
		ModulesManager.Instance.EnableModule(instanceModule, GameDirector.Instance.currentModule);
		instanceModule.ResetModule();
		instanceModule.PlaceObstaclesAndItems(true);
		instanceModule.GetComponentInChildren<ModuleEnterTrigger>().ForceTriggerEnter();

		Blackboard.Instance.godMode = false;
		
		runbotController.UnblockAllPaths();
	}

	public void StartPlaying ()
	{
		ChangeState (CHARACTER_STATES.Running);
	}

	/// <summary>
	/// Activates and plays every high-jump effect in the array.
	/// </summary>
	public void EmitJumpParticles ()
	{
		foreach (ParticleSystem _particlSystem in robotParticles.highJumpParticles) {
			_particlSystem.gameObject.SetActive (true);
			_particlSystem.Play ();
		}

	}

	/// <summary>
	/// Called when an obstacle comes into range. Obstacles needing input are added once, and
	/// repeats are ignored. autoPlay obstacles never enter the list, so each registration runs them
	/// at once: FreeFall drops the robot, and others play their move with action None.
	/// </summary>
	public void RegisterObstacle (Obstacle _obstacle)
	{
		if (currentAvailableActions.IndexOf (_obstacle) != -1) {
			return;
		}
		timeCollisioningWithSameObstacle = 0;
		if (_obstacle.autoPlay == false) {
			currentAvailableActions.Add (_obstacle);
		} else {
			switch (_obstacle.obstacleType) {
			case ActionTypes.OBSTACLES.FreeFall:
				runbotController.FallDown ();
				break;
			default:
				movementTargetPosition = _obstacle.passPoint;
				DoObstacleAction (_obstacle, ActionTypes.ACTIONS.None);
				break;
			}
		}
	}

	/// <summary>
	/// Only input obstacles were added, so only they are removed.
	/// </summary>
	public void UnRegisterObstacle (Obstacle _obstacle)
	{
		if (_obstacle.autoPlay == false) {
			currentAvailableActions.Remove (_obstacle);
		}
	}
	
	/// <summary>
	/// Returns true when the collision is harmless, either because the current state is safe
	/// against this obstacle type or because it is the obstacle being acted on. Unsafe contact with
	/// that obstacle is tolerated for 0.3 s (about 18 frames at 60 fps); after that currentObstacle
	/// is cleared and false is returned.
	/// </summary>
	public bool IsValidObstacleCollision (Obstacle _sourceObstacle)
	{
		if (runbotController.SafeCollisionAgainstState (_sourceObstacle.obstacleType) || _sourceObstacle == currentObstacle) {
			if (_sourceObstacle == currentObstacle && !runbotController.SafeCollisionAgainstState (_sourceObstacle.obstacleType)) {
				timeCollisioningWithSameObstacle += Time.deltaTime;
			} else {
				timeCollisioningWithSameObstacle = 0;
			}
			if (timeCollisioningWithSameObstacle >= 0.3f) {
				ResetCurrentObstacle();
				timeCollisioningWithSameObstacle = 0;
				return false;
			}
			return true;
		} else {
			timeCollisioningWithSameObstacle = 0;
			return false;
		}
	}

	/// <summary>
	/// Resolves an unsafe hit. Obstacles that are neither destroyable nor shield-destroyable kill
	/// the robot. Shield-destroyable obstacles are broken by an active shield or a freshly fired
	/// auto-shield, and otherwise cost energy. Destroyable obstacles always break, costing an armor
	/// charge if one is left and energy otherwise. When a module is current, analytics are logged.
	/// </summary>
	public void ObstacleCollision (Obstacle _obstacle)
	{
		bool shieldUsed = false;
		bool reactiveArmorUsed = false;
		bool autoShieldUsed = false;

		if (!_obstacle.isDestroyable && _obstacle.destroyWithShield == false) {
			Kill (_obstacle.gameObject);
		} else if (_obstacle.destroyWithShield == true) 
		{
			if (IsShieldEnabled ()) {
				_obstacle.DestroyOnCollision ();
				robotParticles.autoArmor.SetActive(true);
				SoundManager.Instance.Play3DSound (sounds.obstacleExplosion, 30f, 2, myTransform.position);
				runbotCamera.Shake (0.3f, false);
				shieldUsed = true;
				GameHud.Instance.DoDamageEffect (true);
			} else if (robotSpecs.currentAutoShieldCharges != 0 && AutoShieldHit () == false) {
				robotParticles.autoArmor.SetActive(true);
				SoundManager.Instance.Play3DSound (sounds.obstacleExplosion, 30f, 2, myTransform.position);
				_obstacle.DestroyOnCollision ();
				runbotCamera.Shake (0.3f, false);
				autoShieldUsed = true;
				GameHud.Instance.DoDamageEffect (true);
			}
			else {
				_obstacle.FxOnCollision (myTransform.position);
				PlaySound (sounds.obstacleRay, Random.Range(0.8f, 1.3f));
				// Damage is the difficulty-scaled hit value times damageDifficultyModifier; for
				// example, 5 × 2 = 10, which RecieveDamage then scales by
				// damageReductionMultiplier.
				RecieveDamage (robotSpecs.energyLossOnObstacleHit.currentValue * robotSpecs.damageDifficultyModifier, _obstacle.gameObject, false);
			}
		} else if (_obstacle.isDestroyable) {
			if (robotSpecs.currentAutoArmorCharges != 0) {
				// You destroy the object
				UpdateAutoArmor (-1);
				robotParticles.autoArmor.SetActive (true);
				runbotCamera.Shake (0.3f, false);
				reactiveArmorUsed = true;
				GameHud.Instance.DoDamageEffect (true);
			} else {
				RecieveDamage (robotSpecs.energyLossOnObstacleHit.currentValue * robotSpecs.damageDifficultyModifier, _obstacle.gameObject, false);
			}
			SoundManager.Instance.Play3DSound (sounds.obstacleExplosion, 30f, 2, myTransform.position);
			_obstacle.DestroyOnCollision ();
		}

		// Drops the last character of the obstacle's name for reporting.
		string killerName = _obstacle.name.Substring (0, _obstacle.name.Length - 1);

		string moduleName = string.Empty;
		string presetName = string.Empty;

		if (GameDirector.Instance.currentModule != null) {
			moduleName = GameDirector.Instance.currentModule.moduleId;
			if (GameDirector.Instance.currentModule.CurrentLoadedPreset != null){
				presetName = GameDirector.Instance.currentModule.CurrentLoadedPreset.name;
			}
			float currentDifficulty = GameMode.Instance.difficulty.currentValue;
			BravoAnalytics.Instance.LogGAEvent ("Obstacle Collision:Module:" + moduleName);
			BravoAnalytics.Instance.LogGAEvent ("Obstacle Collision:Killer:" + killerName);
			BravoAnalytics.Instance.LogGAEvent ("Obstacle Collision:Preset:" + presetName);
			BravoAnalytics.Instance.LogGAEvent ("Obstacle Collision:Shield Used:" + autoShieldUsed);
			BravoAnalytics.Instance.LogGAEvent ("Obstacle Collision:Reactive Armor Used:" + reactiveArmorUsed);
			BravoAnalytics.Instance.LogGAEvent ("Obstacle Collision:Difficulty", currentDifficulty);
			BravoAnalytics.Instance.LogGAEvent ("Obstacle Collision:Rank", Blackboard.Instance.GetPlayerRank());

			BravoAnalytics.Instance.LogRelationalEvent ("Obstacle Collision", new Dictionary<string, string>
			                                            {
				{"Module", moduleName},
				{"Killer", killerName},
				{"Preset", presetName}
			},
			                                            new Dictionary<string, float>
			                                            {
				{"Shield Used", BravoAnalytics.Instance.BoolToFloat(autoShieldUsed)},
				{"Reactive armor used", BravoAnalytics.Instance.BoolToFloat(reactiveArmorUsed)},
				{"Difficulty", currentDifficulty},
				{"Rank", Blackboard.Instance.GetPlayerRank()}
			});
		}
	}

	/// <summary>
	/// Ignored in god mode or when already dead. Records the previous state, shows the explosion
	/// and hides the robot: the whole object when on the ground, or only its renderers while
	/// flying, so the object stays active. Analytics, the tip, magnet shutdown and GameOver follow
	/// only when a current module exists.
	/// </summary>
	public void Kill (GameObject _killer)
	{
		if (Blackboard.Instance.godMode == false && currentState != CHARACTER_STATES.Dead) {
			stateBeforeDiying = currentState;
			ChangeState (CHARACTER_STATES.Dead);
			instantiatedDeadExplosion.transform.position = myTransform.position + Vector3.up;
			instantiatedDeadExplosion.SetActive (true);
			instantiatedDeadExplosion.GetComponentInChildren<ParticleSystem> ().Play ();
			explosionMark.SetActive(true);
			SoundManager.Instance.Play2DSound(sounds.botExplode);
			
			// A robot killed while flying keeps its object active and hides only its renderers and
			// the ground mark.
			if (stateBeforeDiying != CHARACTER_STATES.Flying) {
				gameObject.SetActive (false);
			} else {
				Renderer [] allRenderer = GetComponentsInChildren<Renderer>();
				// Quitamos el render
				foreach (Renderer _r in allRenderer)
				{
					_r.enabled = false;
				}
				explosionMark.SetActive(false);
			}
			
			energyWarningAudioSource.Stop();
			
			currentAvailableActions.Clear ();

			runbotController.anim.InterruptMatchTarget (false);
			EnemiesManager.Instance.RemoveEnemiesFromScreen ();

			if (GameDirector.Instance.currentModule == null) {
				return;
			}

			//FLURRY
			string killerName = _killer.name.Substring (0, _killer.name.Length - 1);
			string moduleName = GameDirector.Instance.currentModule.moduleId;
			string presetName = string.Empty;
			int dronesKilled = 0;

			if (GameDirector.Instance.currentModule.CurrentLoadedPreset != null){
				presetName = GameDirector.Instance.currentModule.CurrentLoadedPreset.name;
			}
			float currentDifficulty = GameMode.Instance.difficulty.currentValue;

			// Counts the FlyingEnemy objects still present at the moment of death.
			Object [] drones = FindObjectsOfType(typeof(FlyingEnemy));

			if (BravoAnalytics.Instance.usingFlurry == true){
				BravoAnalytics.Instance.LogFlurryEventWithParameter ("Dead", new Dictionary<string, string>{
					{"Killer", killerName},
					{"Module", moduleName},
					{"Preset", presetName},
					{"Difficulty", currentDifficulty.ToString()}
				}, false);
			}

			if (drones != null){
				dronesKilled = drones.Length;
				BravoAnalytics.Instance.LogRelationalEvent("Drones when killed: ", new Dictionary<string, string>{
					{"Drones", dronesKilled.ToString()}
				}, new Dictionary<string, float>{
					{"Rank", Blackboard.Instance.GetPlayerRank()}
				});
			}

			string difficultType;
			if (Blackboard.Instance.hardcodeDifficultyEnabled == true) {
				difficultType = "Hardcore";
			} else {
				difficultType = "Casual";
			}

			BravoAnalytics.Instance.LogGAEvent("Run Complete:Module:" + moduleName);
			BravoAnalytics.Instance.LogGAEvent("Run Complete:Killer:" + killerName);
			BravoAnalytics.Instance.LogGAEvent("Run Complete:Preset:" + presetName);
			BravoAnalytics.Instance.LogGAEvent("Run Complete:Mode:" + difficultType);
			BravoAnalytics.Instance.LogGAEvent("Run Complete:Difficulty", currentDifficulty);
			BravoAnalytics.Instance.LogGAEvent("Run Complete:Multiplier", gameMode.GetCurrentScoreMultiplier());
			BravoAnalytics.Instance.LogGAEvent("Run Complete:Batteries Earned", gameMode.GetPowerItems(GameMode.COIN_TYPE.Relative));
			BravoAnalytics.Instance.LogGAEvent("Run Complete:BravoCoins Earned", gameMode.GetBravoCoins(GameMode.COIN_TYPE.Relative));
			BravoAnalytics.Instance.LogGAEvent("Run Complete:Killed Drones", dronesKilled);
			
			BravoAnalytics.Instance.LogRelationalEvent("Run complete", new Dictionary<string, string>{
				{"Module", moduleName},
				{"Killer", killerName},
				{"Preset", presetName},
				{"Mode", difficultType},
				{"DifficultyParameter", currentDifficulty.ToString()},
				{"Multiplier", GameMode.Instance.GetCurrentScoreMultiplier().ToString()}
			}, new Dictionary<string, float>{
				{"Batteries Earned", GameMode.Instance.GetPowerItems(GameMode.COIN_TYPE.Relative)},
				{"Super Cores Earned", GameMode.Instance.GetBravoCoins(GameMode.COIN_TYPE.Relative)},
				{"Difficulty", currentDifficulty},
				{"Drones When Killed", dronesKilled}
			});
			
			TipsManager.Instance.SetLastDead(_killer);
			ConfigMagneticObjectPicked(false);
			
			// GameOver is the last step, after all reporting.
			GameMode.Instance.GameOver ();
		}
	}

	/// <summary>
	/// Undoes Kill according to stateBeforeDiying: a grounded death reactivates the object, returns
	/// to Running on the centre path and resets the camera; a death in flight re-enables the
	/// renderers and resumes Flying. Life, overdrive and colour are reset, and the retry count
	/// rises.
	/// </summary>
	public void Revive ()
	{		
		runbotController.UnblockAllPaths ();
		
		if (stateBeforeDiying != CHARACTER_STATES.Flying) {
			gameObject.SetActive (true);
		} else {
			Renderer [] allRenderer = GetComponentsInChildren<Renderer>();
			foreach (Renderer _r in allRenderer)
			{
				_r.enabled = true;
			}
		}
		
		if (stateBeforeDiying != CHARACTER_STATES.Flying) {
			ChangeState(CHARACTER_STATES.Running);
			GetComponent<RunBotController>().ChangePathState (GameMode.RUNNING_PATHS.Center);
		} else {
			ChangeState(CHARACTER_STATES.Flying);
		}
		// Vamos a ponerle el sonido de correr
		movingLoopAudioSource.Play ();
		
		lifeModule.Reset ();
		
		if (stateBeforeDiying != CHARACTER_STATES.Flying) {
			runbotController.ChangePathState (GameMode.RUNNING_PATHS.Center);
			Camera.main.GetComponent<RunbotCamera> ().ResetCamera ();
		}
		overdriveMode = false;
		ChangeColor(Color.white);
		numberOfRetries ++;
		currentOverdriveTime = 0;

		runbotController.usingIkHands = false;
	}

	/// <summary>
	/// First revive: reviveCost minus reviveCostReduction, for example 10 − 3 = 7. Later revives:
	/// reviveCost × (multiplier × retries) − reduction, for example 10 × (2 × 1) − 3 = 17, then 37.
	/// The result is always clamped to 1..99.
	/// </summary>
	public int GetReviveCost ()
	{
		if (numberOfRetries == 0) {
			return Mathf.Clamp(robotSpecs.reviveCost - robotSpecs.reviveCostReduction, 1, 99);
		} else {
			return Mathf.Clamp(robotSpecs.reviveCost * (robotSpecs.reviveCostMultiplierOnRetry * numberOfRetries) - robotSpecs.reviveCostReduction, 1, 99);
		}
	}

	/// <summary>
	/// Refreshes the power bar on every change while alive. The damage flash and shake run only
	/// when the change comes from another object, so the robot's own drain in Update stays silent.
	/// </summary>
	void LifeModified (float _currentValue, GameObject _source)
	{
		if (currentState == CHARACTER_STATES.Dead) {
			return;
		}

		UpdatePowerBar (lifeModule.GetPercentage ());

		if (_source != gameObject) {
			GameHud.Instance.DoDamageEffect (false);
			runbotCamera.Shake (0.3f, false);
		}
	}

	/// <summary>
	/// Ignored in overdrive; otherwise adds _power × itemToLifeMultiplier, for example 1 × 5 = 5
	/// energy.
	/// </summary>
	public void AddPower (float _power)
	{
		if (!overdriveMode) {
			lifeModule.AddLife (_power * robotSpecs.itemToLifeMultiplier, gameObject);
			UpdatePowerBar (lifeModule.GetPercentage ());
			robotParticles.pickupEnergy.gameObject.SetActive (true);
			robotParticles.pickupEnergy.Play ();
		}
	}

	void UpdatePowerBar (float _percentage)
	{
		lifeBarMaterial.renderer.material.color = GetLifeColor (_percentage);
	}

	/// <summary>
	/// Maps 0.5..1 from medium to max colour and 0..0.5 from min to medium colour. For example,
	/// 0.75 gives newPos 0.5, halfway from medium to max; 0.25 is halfway from min to medium; 0.5
	/// is exactly medium.
	/// </summary>
	public Color GetLifeColor (float _percentage)
	{
		Color colorToReturn = Color.white;
		if (_percentage >= 0.5f) {
			float newPos = 2 * _percentage - 1f;
			colorToReturn = Color.Lerp (mediumPowerColor, maxPowerColor, newPos);
		} else {
			float newPos = 2 * _percentage;
			colorToReturn = Color.Lerp (minPowerColor, mediumPowerColor, newPos);
		}
		return colorToReturn;
	}

	/// <summary>
	/// Negative amounts are ignored. Blockable damage lands only when no shield is up and
	/// AutoShieldHit fires no auto-shield. Life loss is the amount times damageReductionMultiplier,
	/// while mission counters get the raw amount. In the tutorial only the shake happens.
	/// </summary>
	public void RecieveDamage (float _damageQuantity, GameObject _whoDoesTheDamage, bool _canBeBloquedByShield)
	{
		if (_damageQuantity < 0){
			return;
		}

		// Track-laser hits raise the hands for 0.5 s; the counter is restarted, so repeated hits
		// extend the pose.
		if (_whoDoesTheDamage.GetComponent<TracklaserObstacle>() != null)
		{
			runbotController.usingIkHands = true;
			StopCoroutine("DisableHandProtectionCounter");
			StartCoroutine("DisableHandProtectionCounter");
		}

		if (_canBeBloquedByShield) {
			if (!IsShieldEnabled () && AutoShieldHit ()) {
				if (!Blackboard.Instance.showTutorial){
					ReportMissionDamage(_damageQuantity);
					lifeModule.LossLife (_damageQuantity * robotSpecs.damageReductionMultiplier, _whoDoesTheDamage);
				}
				runbotCamera.Shake (0.3f, false);
			}
		} else {
			runbotCamera.Shake (0.3f, false);
			if (!Blackboard.Instance.showTutorial){
				lifeModule.LossLife (_damageQuantity * robotSpecs.damageReductionMultiplier, _whoDoesTheDamage);
				ReportMissionDamage(_damageQuantity);
			}
		}
	}

	/// <summary>
	/// Adds the raw, unreduced damage to both the overall counter and the per-play counter.
	/// </summary>
	private void ReportMissionDamage(float _damageQuantity)
	{
		BravoMissionManager.Instance.IncreaseValue("TAKE_ACUCUMALTED_DAMAGE", _damageQuantity);
		BravoMissionManager.Instance.IncreaseValue("TAKE_ACUCUMALTED_DAMAGE_IN_A_PLAY", _damageQuantity);
	}

	private IEnumerator DisableHandProtectionCounter()
	{
		yield return new WaitForSeconds(0.5f);

		runbotController.usingIkHands = false;
	}
	
	/// <summary>
	/// A quick shield lasts 1 + 0.2 × maxAutoShieldCharges seconds, for example 1.6 s with 3
	/// charges, and is always allowed. A normal shield lasts shieldActiveTime and is refused while
	/// a shield is already up.
	/// </summary>
	public void EnableShield (bool _quick)
	{
		if (waitingForCooldownTime == false || _quick == true) {
			if (_quick == true) {
				currentShieldActiveTime = 1f + (robotSpecs.maxAutoShieldCharges * 0.2f);
			} else {
				currentShieldActiveTime = robotSpecs.shieldActiveTime;
			}
			waitingForCooldownTime = true;
			shield.gameObject.SetActive(true);
			PlaySound(sounds.enableShield, 1);
		}
	}
	
	public void DisableShield ()
	{
		if (waitingForCooldownTime == true) {
			waitingForCooldownTime = false;
			shield.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Uses activeInHierarchy, so it also reports false while the robot itself is inactive.
	/// </summary>
	public bool IsShieldEnabled ()
	{
		return shield.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Sends the direction from the hit point to the robot to the shader and sets the hit mix to
	/// -0.8, then starts the fade toward -1.1.
	/// </summary>
	public void DamageShield (Vector3 _targetPosition)
	{
		Vector3 inputVec = (myTransform.position - _targetPosition).normalized;
		shieldRenderer.material.SetVector ("_echoHitVector0", new Vector4 (inputVec.x, inputVec.y, inputVec.z, 1f));
		shieldRenderer.material.SetFloat ("_echoHitMix0", -0.8f);

		StopCoroutine ("DamageShieldFxEffect");
		StartCoroutine (DamageShieldFxEffect ());
	}

	/// <summary>
	/// Runs one step per frame and relaunches itself. Each step moves the mix a fraction deltaTime
	/// × 2 toward -1.1; for example, at deltaTime 0.016, -0.8 becomes -0.8096. Once the value
	/// reaches -1 or below, it snaps to -1.1 and stops.
	/// </summary>
	private IEnumerator DamageShieldFxEffect ()
	{	
		yield return new WaitForEndOfFrame ();
		float fxValue = shieldRenderer.material.GetFloat ("_echoHitMix0");
		fxValue = Mathf.Lerp (fxValue, -1.1f, Time.deltaTime * 2f);
		shieldRenderer.material.SetFloat ("_echoHitMix0", fxValue);
		if (fxValue > -1f) {
			StartCoroutine (DamageShieldFxEffect ());
		} else {
			shieldRenderer.material.SetFloat ("_echoHitMix0", -1.1f);
		}
	}

	/// <summary>
	/// Prunes inactive targets, then locks a new targetable transform once: turns toward it,
	/// attaches a pooled reticle, listens for its death and, if auto-shootable, schedules an
	/// auto-shot. The target needs a LifeModule.
	/// </summary>
	public void AimTarget (Transform _targetTransform, bool _isTargeteable, bool _isAutoShootable)
	{
		for (int i = currentAdquiredTargets.Count - 1; i >= 0; i --) {
			if (!currentAdquiredTargets[i].gameObject.activeSelf){
				currentAdquiredTargets.RemoveAt(i);
			}
		}

		if (_isTargeteable == true && !currentAdquiredTargets.Contains (_targetTransform)) {

			runbotController.LookAtTarget (_targetTransform);

			currentAdquiredTargets.Add(_targetTransform); 

			GameObject tempAimReticle = PoolManager.Instance.GetPool(aimReticle).GetElement().gameObject;

			tempAimReticle.GetComponent<AimReticle>().SetTargetToFollow(_targetTransform);

			PlaySound (sounds.targetSelected, 1);
			
			_targetTransform.GetComponent<LifeModule>().OnKilled += EnemyKilled;

			if (_isAutoShootable == true) {
				StartCoroutine (AutoShoot (_targetTransform));
			}
		}
	}

	private void EnemyKilled (GameObject _killer)
	{
		// The event passes the killer, so the target that died is the listed one whose life has
		// run out.
		Transform target = currentAdquiredTargets.Find (t => t.GetComponent<LifeModule>().GetLife() <= 0);
		if (target != null)
		{
			target.GetComponent<LifeModule>().OnKilled -= EnemyKilled;
			currentAdquiredTargets.Remove (target);
		}
		// The look target is cleared on any tracked enemy's death, even when no dead entry was
		// found.
		runbotController.LookAtTarget(null);
	}

	public void RemoveAimTarget (GameObject _targetToRemove)
	{
		currentAdquiredTargets.Remove (_targetToRemove.transform);
	}

	/// <summary>
	/// With saved attributes on, reads every upgrade into robotSpecs and then wires the LifeModule
	/// with the new maxEnergy. The order matters: the drain is halved for tutorial or demo before
	/// server and armor multipliers apply, and the difficulty multiplier is forced to 1 outside
	/// hardcore mode, even after a server value.
	/// </summary>
	public void InitializePlayerAttributes()
	{
		if ( ! useSavedAttributes){
			return;
		}
		RunbotSaveGame saveData = Blackboard.Instance.saveData;

		// Example: an improvement of 10 becomes 5 in the tutorial, and 6 with a server modifier of
		// 1.2.
		robotSpecs.powerConsumption = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.EnergyPowerCore).improvement;

		// In tutorial, the battery wont be consumed too fast
		if (Blackboard.Instance.showTutorial == true || Blackboard.Instance.demoVersion == true) {
			robotSpecs.powerConsumption /= 2f;
		}

		if (LoadServerData.Instance != null && LoadServerData.Instance.serverDataSave != null && 
			LoadServerData.Instance.serverDataSave.UseServerDataProperty == true) {
			robotSpecs.powerConsumption *= LoadServerData.Instance.serverDataSave.EnergyLossModifierProperty;
			if (extraImprovemenets.ContainsKey("ExtraPowerConsumptionMultiplier") == true) {
				robotSpecs.powerConsumption *= extraImprovemenets["ExtraPowerConsumptionMultiplier"];
			}

			robotSpecs.energyLossOnObstacleHit.min = LoadServerData.Instance.serverDataSave.EnergyLossOnObstacleHitMinProperty;
			robotSpecs.energyLossOnObstacleHit.max = LoadServerData.Instance.serverDataSave.EnergyLossOnObstacleHitMaxProperty;

			robotSpecs.damageDifficultyModifier = LoadServerData.Instance.serverDataSave.ServerObstacleHitDifficultyMultiplierProperty;

		}
		if (Blackboard.Instance.hardcodeDifficultyEnabled == false){
			robotSpecs.damageDifficultyModifier = 1f;
		}


		robotSpecs.maxEnergy = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.EnergyBateryCells).improvement;
		robotSpecs.itemToLifeMultiplier = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.EnergyConversor).improvement;
		robotSpecs.cineticGenerator = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.EnergyCineticGenerator).improvement;
		robotSpecs.timeToLiveWithoutEnergy = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.EnergyOverdrive).improvement;
		
		robotSpecs.shieldActiveTime = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.DefenseShieldCapacitor).improvement;

		if (Blackboard.Instance.showTutorial == true) {
			robotSpecs.shieldActiveTime = 5.5f;
		}

		robotSpecs.shieldCooldown = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.DefenseShieldGenerator).improvement;
		robotSpecs.damageReductionMultiplier = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.DefenseArmorPlates).improvement;
		
		// Using robot core improvement
		if (extraImprovemenets.ContainsKey("ExtraDamageReducer") == true) {
			robotSpecs.damageReductionMultiplier *= extraImprovemenets["ExtraDamageReducer"];
		}

		robotSpecs.maxAutoShieldCharges = (int)robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield).improvement;
		robotSpecs.currentAutoShieldCharges = saveData.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield);
		
		robotSpecs.maxAutoArmorCharges = (int)robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor).improvement;
		robotSpecs.currentAutoArmorCharges = saveData.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor);
		
		robotSpecs.weaponDamage = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.WeaponsPowerLaser).improvement;
		botWeapon.shootDamage = robotSpecs.weaponDamage;

		robotSpecs.maxAutoShootCharges = (int)robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles).improvement;
		robotSpecs.currentAutoShootCharges = saveData.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles);

		if (extraImprovemenets.ContainsKey("ExtraInfiniteAutoMissiles") == true) {
			robotSpecs.maxAutoShootCharges = 5;
			robotSpecs.currentAutoShootCharges = 5;
		}

		robotSpecs.magneticFieldTime = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.SystemMagneticField).improvement;

		// Ahead-start time comes from the stored afterburner charge level, not the upgrade level;
		// with the ExtraAfterburner bonus, a value of -1 counts as zero before the bonus is added.
		int aheadStartLevel = saveData.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.SystemAfterBurner);
		robotSpecs.aheadStartAfterburnerTime = robotUpgradesDefinition.GetAttributeInfo(RunbotSaveGame.ROBOT_UPGRADES.SystemAfterBurner, aheadStartLevel).improvement;

		if (extraImprovemenets.ContainsKey("ExtraAfterburner") == true) {
			if (robotSpecs.aheadStartAfterburnerTime == -1) {
				robotSpecs.aheadStartAfterburnerTime = 0;
			}
			robotSpecs.aheadStartAfterburnerTime += extraImprovemenets["ExtraAfterburner"];
		}

		robotSpecs.afterBurnerTime = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.SystemsJetpack).improvement;

		robotSpecs.specialItemProbability = robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.SystemRadar).improvement;

		robotSpecs.reviveCostReduction = (int)robotUpgradesDefinition.GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.SystemNanoMachines).improvement;

		InitializeLifeModule ();
	}

	/// <summary>
	/// The HUD gets the raw change before clamping, while the save gets the value clamped to
	/// 0..max. The same holds for the shield and shoot versions below.
	/// </summary>
	public void UpdateAutoArmor(int _quantity)
	{
		robotSpecs.currentAutoArmorCharges += _quantity;
		GameHud.Instance.armorCharges.UpdateCharges (_quantity);
		robotSpecs.currentAutoArmorCharges = Mathf.Clamp(robotSpecs.currentAutoArmorCharges, 0, robotSpecs.maxAutoArmorCharges);
		Blackboard.Instance.saveData.UpdateCharge (RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor, robotSpecs.currentAutoArmorCharges, false);
	}

	public void UpdateAutoShield(int _quantity)
	{
		robotSpecs.currentAutoShieldCharges += _quantity;
		GameHud.Instance.shieldCharges.UpdateCharges (_quantity);
		robotSpecs.currentAutoShieldCharges = Mathf.Clamp(robotSpecs.currentAutoShieldCharges, 0, robotSpecs.maxAutoShieldCharges);
		Blackboard.Instance.saveData.UpdateCharge (RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield, robotSpecs.currentAutoShieldCharges, false);
	}

	/// <summary>
	/// With the infinite-missiles bonus, spending is ignored and only gains apply; a zero change is
	/// never applied.
	/// </summary>
	public void UpdateAutoShoot(int _quantity)
	{
		if ((extraImprovemenets.ContainsKey("ExtraInfiniteAutoMissiles") == false && _quantity < 0) || _quantity > 0) {
			robotSpecs.currentAutoShootCharges += _quantity;
			GameHud.Instance.shootsCharges.UpdateCharges (_quantity);
			robotSpecs.currentAutoShootCharges = Mathf.Clamp(robotSpecs.currentAutoShootCharges, 0, robotSpecs.maxAutoShootCharges);
			Blackboard.Instance.saveData.UpdateCharge (RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles, robotSpecs.currentAutoShootCharges, false);
		}
	}

	/// <summary>
	/// Turning the magnet on sets the turn-off time to now plus magneticFieldTime; turning it off
	/// sets it to now. Listeners hear about both.
	/// </summary>
	public void ConfigMagneticObjectPicked (bool _isEnable)
	{
		if (_isEnable) {
			robotParticles.magneticField.SetActive(true);
			robotParticles.magneticField.particleSystem.Play ();
			magneticFieldTurnOffTimeStamp = Time.timeSinceLevelLoad + robotSpecs.magneticFieldTime;
		} else {
			robotParticles.magneticField.SetActive(false);
			robotParticles.magneticField.particleSystem.Stop ();
			magneticFieldTurnOffTimeStamp = Time.timeSinceLevelLoad;
		}
		magneticFieldEnabled = _isEnable;
		onMagneticBateriesPickupConfig (_isEnable);
	}
	
	/// <summary>
	/// Returns false when the hit is absorbed: either a shield is already up, or a quick shield was
	/// just raised. Firing needs a charge and more than 1 + 0.2 × maxAutoShieldCharges + 0.5
	/// seconds since the last charged use, for example 2.1 s with 3 charges.
	/// </summary>
	public bool AutoShieldHit ()
	{
		if (IsShieldEnabled ()) {
			return false;
		}
		bool returnValue = true;
		float totalTime = (1f + (robotSpecs.maxAutoShieldCharges * 0.2f));

		if (Time.timeSinceLevelLoad - delayBetweenAutoShieldActivations > totalTime + 0.5f &&
		    robotSpecs.currentAutoShieldCharges > 0) {
			returnValue = false;
			EnableShield (true);
			// In intro mode the shield still rises, but no charge is spent and the cooldown is not
			// restarted.
			if (GameMode.Instance.IntroMode == false) {
				delayBetweenAutoShieldActivations = Time.timeSinceLevelLoad;
				UpdateAutoShield (-1);
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Waits two seconds, then fires only if charges remain, the target is still locked and intro
	/// mode is off.
	/// </summary>
	IEnumerator AutoShoot(Transform _target)
	{
		yield return new WaitForSeconds(AUTO_SHOOT_DELAY_TIME);
		if(robotSpecs.currentAutoShootCharges > 0f && currentAdquiredTargets.Contains(_target) && GameMode.Instance.IntroMode == false) {
			autoShootWeapon.Shoot (_target, gameObject, true);
		}
	}

	/// <summary>
	/// Plays on the first idle pooled source with the given pitch; if all are busy, adds a source
	/// that copies entry 0's rolloff settings.
	/// </summary>
	public void PlaySound(AudioClip _clip, float _pitch)
	{
		bool vacioEncontrado = false;
		foreach (AudioSource _as in audioSourcePool)
		{
			if (!_as.isPlaying)
			{
				_as.pitch = _pitch;
				SoundManager.Instance.Play3DSound(_clip, _as);
				vacioEncontrado = true;
				break;
			}
		}
		if (vacioEncontrado == false)
		{
			audioSourcePool.Add(gameObject.AddComponent<AudioSource>());
			audioSourcePool[audioSourcePool.Count - 1].rolloffMode = audioSourcePool[0].rolloffMode;
			audioSourcePool[audioSourcePool.Count - 1].minDistance = audioSourcePool[0].minDistance;
			audioSourcePool[audioSourcePool.Count - 1].pitch = _pitch;
			SoundManager.Instance.Play3DSound(_clip, audioSourcePool[audioSourcePool.Count - 1]);
		}
	}

	public void PlayDelayedSound(AudioClip _clip, float _timeToWait)
	{
		StartCoroutine(DelaySoundPlay(_clip, _timeToWait));
	}

	private IEnumerator DelaySoundPlay(AudioClip _clip, float _timeToWait)
	{
		yield return new WaitForSeconds(_timeToWait);
		PlaySound(_clip, 1f);
	}

	public void PlayDelayedMovingLoopSound(AudioClip _clip, float _timeToWait)
	{
		StartCoroutine(DelayedMovingLoopSound(_clip, _timeToWait));
	}

	/// <summary>
	/// Swaps the looping source's clip after the delay; the loop flag set by ChangeState stays as
	/// it is.
	/// </summary>
	private IEnumerator DelayedMovingLoopSound(AudioClip _clip, float _timeToWait)
	{
		yield return new WaitForSeconds(_timeToWait);
		movingLoopAudioSource.clip = _clip;
		SoundManager.Instance.Play3DSound(_clip, movingLoopAudioSource);
	}

	public void StopMovingLoop()
	{
		movingLoopAudioSource.Stop();
	}

	/// <summary>
	/// Fades a source one step per frame toward 0 or 1 by relaunching itself: each step covers a
	/// fraction deltaTime × speed of the gap. Fading out stops the source once volume is below 0.1;
	/// fading in ends at 1.
	/// </summary>
	IEnumerator ChangeVolumeInTime(AudioSource _audioSourceToStop, float _speedToStop, bool _toNoneVolume)
	{
		if (_toNoneVolume == true)
		{
			if (_audioSourceToStop.volume < 0.1)
			{
				_audioSourceToStop.Stop();
				yield return null;
			} else
			{
				_audioSourceToStop.volume = Mathf.Lerp(_audioSourceToStop.volume, 0f, Time.deltaTime * _speedToStop);
				yield return new WaitForEndOfFrame();
				StartCoroutine(ChangeVolumeInTime(_audioSourceToStop, _speedToStop, _toNoneVolume));
			}
		} else
		{
			if (_audioSourceToStop.volume >= 1f)
			{
				yield return null;
			} else
			{
				_audioSourceToStop.volume = Mathf.Lerp(_audioSourceToStop.volume, 1f, Time.deltaTime * _speedToStop);
				yield return new WaitForEndOfFrame();
				StartCoroutine(ChangeVolumeInTime(_audioSourceToStop, _speedToStop, _toNoneVolume));
			}
		}
	}

	/// <summary>
	/// Random.Range with integers excludes the upper bound, so any clip in passNear can play; the
	/// array must not be empty.
	/// </summary>
	public void PassNearPlaySound()
	{
		SoundManager.Instance.Play2DSound(sounds.passNear[Random.Range(0, sounds.passNear.Length)], Random.Range(0.8f, 1.3f), 0f, 1f);
	}
	
	/// <summary>
	/// Passing Color.white fades back to the material's original colour rather than to white; the
	/// fade itself runs in Update.
	/// </summary>
	public void ChangeColor (Color _colorToChange)
	{
		if (_colorToChange == Color.white) {
			colorToChangeTo = originalColor;
		} else {
			colorToChangeTo = _colorToChange;
		}
		changeColorEnable = true;	
	}
	
	public void ToggleShadow(bool _enable)
	{
		shadow.SetActive (_enable);
	}
}
