/*
 * Drives a lane-running robot by combining a Mecanim Animator, a Rigidbody and a capsule collider
 * with a player component that owns speed and the high-level character state. Public actions such
 * as Jump, Slide, ChangePath, Fly and Shoot set animator booleans and floats and record which
 * animator state must be reached. Update then reads the Animator each frame and, per character
 * state, matches targets, applies forces, handles landings and returns the player to Running once
 * the action ends. Outside flight, Update also scales the collider from animator curves and pulls
 * the body toward the chosen lane. OnAnimatorIK steers the head and hands, and FixedUpdate
 * accumulates the physics time that flight movement uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Animator))]

public class RunBotController : MonoBehaviour 
{	
	//Constants
	const float HORIZONTAL_REPOSITIONING_SPEED = 3.0f;
	/// <summary>
	/// Largest sideways or vertical offset, in world units, that full stick input produces from the
	/// flight anchor.
	/// </summary>
	public const float MAX_DISPLACEMENT_FLYING = 3.0f;
	/// <summary>
	/// Lane spacing: Left sits at +3 and Right at -3 from the center rail, before the sign flip
	/// applied for the Left and Back game directions.
	/// </summary>
	const float DISTANCE_BETWEEN_PATHS = 3.0f;
	/// <summary>
	/// Seconds after the last Shoot call during which the left hand keeps aiming before the aim
	/// target is reset.
	/// </summary>
	const float AIMING_TIME = 0.25f;
	/// <summary>
	/// Seconds a Running robot may go without floor under it before it is killed.
	/// </summary>
	const float TIME_TO_DESTROY_IF_NOT_FLOOR = 3.0f;

	public Transform leftArm = null;
	public Transform aimTargetTransform = null;
	public Transform handsDamageIkTargetLeft = null;
	public Transform handsDamageIkTargetRight = null;
	/// <summary>
	/// Rest shape of the capsule, captured in Start so animator curves can scale it and Fly can
	/// restore it.
	/// </summary>
	float originalColliderHeight;
	Vector3 originalColliderCenter;
	/// <summary>
	/// Sum of Time.deltaTime over the FixedUpdate calls since the last Update, reset to zero at the
	/// end of Update; flight steering multiplies by it, so a frame with no physics step moves
	/// nothing.
	/// </summary>
	float fixedDeltaTime;
	Vector3 jumpForce;
	[HideInInspector] public bool usingIkHands;
	/// <summary>
	/// Last IK goals applied, kept so their weights can fade out after aiming or the damage pose
	/// stops.
	/// </summary>
	Transform lastLeftIkTarget;
	Transform lastRightIkTarget;

	[HideInInspector]public float horizontalAxis;
	[HideInInspector]public float verticalAxis;
	/// <summary>
	/// Flight anchor; the zero vector means unset, and the first frame in the Flying animator state
	/// replaces it with a point 4 units above the robot.
	/// </summary>
	[HideInInspector]public Vector3 originalFlyPosition = Vector3.zero;

	bool hasStartedFlying;
	bool flyingDown;
	
	/// <summary>
	/// Lane availability, x for Left, y for Center, z for Right; ChangePath only enters a lane
	/// whose component equals exactly 1.
	/// </summary>
	Vector3 availablePaths = new Vector3(1,1,1);
	
	/// <summary>
	/// Parent the hips are moved under during flight, so bank and pitch tilt the body without
	/// turning the root.
	/// </summary>
	Transform flyingRotationHelper;
	Transform hips = null;

    Rigidbody myRigidbody;
	Transform myTransform;

    public float animSpeed = 1.5f;
	GameMode gameMode;
	RunbotPlayer runbotPlayer;
	RunbotCamera runbotCamera;
    CapsuleCollider myCapsuleCollider;

	GameMode.RUNNING_PATHS currentPath;
	/// <summary>
	/// Signed sideways offset of the current lane from the center rail, set by ChangePathState.
	/// </summary>
	float currentPathHorizontalDistance;
	Vector3 onPathDesiredPosition;
	Quaternion desiredPathRotation;

	/// <summary>
	/// Local rest position of the aim target written by AimToTarget and restored when aiming
	/// expires or the target nears the arm.
	/// </summary>
	Vector3 originalAimTarget;
	bool isShooting;
	Transform lookAtTarget;

	/// <summary>
	/// Hand IK weight, eased toward 1 while aiming and toward 0 while fading out.
	/// </summary>
	float fireIkGoal;
	Camera gameCamera;
	float lastOnAimTime;

	/// <summary>
	/// Set by other code; lane offsets and the flight anchor are measured from it.
	/// </summary>
	[HideInInspector]public Vector3 centerRailPosition;
	Quaternion targetRotation;
	
	[HideInInspector]public Animator anim;
	AnimatorStateInfo currentBaseState;
	int currentBaseStateHash;
	int currentBaseStateTransitionHash;
	AnimatorStateInfo nextBaseState;
	AnimatorTransitionInfo currentBaseTransition;
	AnimatorStateInfo layer2CurrentState;
	
	bool jumpForceAlreadyApplied;
	bool firstTimeAfterStateChange;
	/// <summary>
	/// Every action trigger; ResetState clears all of them for any action other than Up or Down.
	/// </summary>
	string[] stateChangeVariableNames = new string[] {"Jump", "Slide", "DirectionChange", "ChangeModuleDirection", "JumpWithoutObstacle", "SlideWithoutObstacle"};
	/// <summary>
	/// Trigger set by the latest DoControllerAction, cleared once the target state is reached or a
	/// newer action begins.
	/// </summary>
	string stateVariableToReset;
	bool stateAlreadyReset;
	/// <summary>
	/// Arms the one-off sounds and sparks played in the OnAction state; each DoControllerAction
	/// re-arms it.
	/// </summary>
	bool firstTimeToGetToDesiredState = true;

	RaycastHit floorHitInfo = new RaycastHit();
	/// <summary>
	/// Time.timeSinceLevelLoad of the last floor contact seen while Running.
	/// </summary>
	float timeSinceLastFloorTouch;
	/// <summary>
	/// Current and wanted value of the change-direction blend; a blend coroutine stops once
	/// animChangeTarget no longer equals its own target.
	/// </summary>
	float animChangeSmooth;
	float animChangeTarget;

	/// <summary>
	/// Full-path hash of the animator state the current action must reach; 0 before any action.
	/// </summary>
	int stateToArrive = 0;
	bool hasarrivedToState;

	/// <summary>
	/// World point the shot aims at, read by OnAnimatorIK to orient the aim target.
	/// </summary>
	Vector3 hitPointPosition;
	
    /// <summary>
    /// Full-path state hashes compared against AnimatorStateInfo.nameHash; the layer-qualified
    /// names must match the controller exactly.
    /// </summary>
    int idleState = Animator.StringToHash("Base Layer.Idle");	
    int locoState = Animator.StringToHash("Base Layer.Locomotion");
    int jumpState = Animator.StringToHash("Base Layer.Jump");
	int jumpStateWithoutObstacle = Animator.StringToHash("Base Layer.JumpWithoutObstacle");
	int slideStateWithoutObstacle = Animator.StringToHash("Base Layer.SlideWithoutObstacle");
	int fallDownState = Animator.StringToHash("Base Layer.FallingDown");
    int slideState = Animator.StringToHash("Base Layer.Slide");	
    int fallState = Animator.StringToHash("FallingDown.Fall");	
    int rollFallingDownState = Animator.StringToHash("FallingDown.Roll");	
    int rollHighJumpState = Animator.StringToHash("JumpUp.Land");	
    int changeDirectionState = Animator.StringToHash("Base Layer.ChangeDirection");	
    int changeModuleDirectionState = Animator.StringToHash("Base Layer.ChangeModuleDirection");
    int jumpDownState = Animator.StringToHash("Base Layer.JumpDown");	
    int jumpHighState = Animator.StringToHash("JumpUp.JumpUp");	
    int idleJumpState = Animator.StringToHash("JumpUp.IdleJump");	
    int flyingState = Animator.StringToHash("Flying.Flying");	
    int landingAfterFlyState = Animator.StringToHash("Flying.Landing");	

	/// <summary>
	/// Transition hashes in "source -&gt; destination" form, compared against
	/// AnimatorTransitionInfo.nameHash.
	/// </summary>
	int jumpToLocomotion = Animator.StringToHash("Base Layer.Jump -> Base Layer.Locomotion");
    int slideToLocomotion = Animator.StringToHash("Base Layer.Slide -> Base Layer.Locomotion");
    int fallDownToLocomotion = Animator.StringToHash("FallingDown.Roll -> Base Layer.Locomotion");
    int changeDirectionToLocomotion = Animator.StringToHash("Base Layer.ChangeDirection -> Base Layer.Locomotion");
    int changeModuleDirectionToLocomotion = Animator.StringToHash("Base Layer.ChangeModuleDirection -> Base Layer.Locomotion");
    int jumpDownToLocomotion = Animator.StringToHash("Base Layer.JumpDown -> Base Layer.Locomotion");
    int jumpHighTransition = Animator.StringToHash("JumpUp.Land -> Base Layer.Locomotion");
    int landingFlyTransition = Animator.StringToHash("Flying.Landing -> Base Layer.Locomotion");
	int locomotionToChangeDirection = Animator.StringToHash("Base Layer.Locomotion -> Base Layer.ChangeDirection");
	int locomotionToJump = Animator.StringToHash("Base Layer.Locomotion -> Base Layer.Jump");
    int locomotionToSlide = Animator.StringToHash("Base Layer.Locomotion -> Base Layer.Slide");
	int changeDirectionToJump = Animator.StringToHash("Base Layer.ChangeDirection -> Base Layer.Jump");
    int changeDirectionToSlide = Animator.StringToHash("Base Layer.ChangeDirection -> Base Layer.Slide");


	/// <summary>
	/// Runs before Start; Camera.main must exist and carry a RunbotCamera component.
	/// </summary>
	void Awake()
	{
		anim = GetComponent<Animator>();
		runbotPlayer = GetComponent<RunbotPlayer>();
		runbotCamera = Camera.main.GetComponent<RunbotCamera>();
	}

	/// <summary>
	/// Stops pending delayed shots, state resets, blend chains and delayed state changes when the
	/// object is disabled.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}

    void Start ()
    {
        //Get components
		myCapsuleCollider = GetComponent<CapsuleCollider>();
		myRigidbody = rigidbody;
		myTransform = transform;
		hips = myTransform.FindChild("Hips");
		flyingRotationHelper = myTransform.FindChild("FlyingRotationHelper");

        // The second layer is set to full weight only when the controller has exactly two layers.
        if(anim.layerCount == 2)
        {
            anim.SetLayerWeight(1, 1);
        }
		
		originalColliderHeight = myCapsuleCollider.height;
		originalColliderCenter = myCapsuleCollider.center;
		// Requires an object tagged GameMode; ChangePathState(Center) then tells the camera and
		// zeroes the lane offset.
		gameMode = GameObject.FindGameObjectWithTag("GameMode").transform.GetComponent<GameMode>();
		ChangePathState(GameMode.RUNNING_PATHS.Center);
		gameCamera = Camera.main;
    }
		
    void Update()
    {
		// Returning here also leaves fixedDeltaTime unreset, so physics time accumulated during
		// the pause is still there afterwards.
		if(GameMode.Instance.IsPaused)
			return;
		
		//Get current state
		currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
		currentBaseStateHash = currentBaseState.nameHash;
		
		currentBaseTransition = anim.GetAnimatorTransitionInfo(0);
		currentBaseStateTransitionHash  = currentBaseTransition.nameHash;
		
		nextBaseState = anim.GetNextAnimatorStateInfo(0);
		
        //Set speed on animator
        anim.speed = animSpeed;
		anim.SetFloat("Speed", runbotPlayer.botSpeed);

		switch(runbotPlayer.currentState)
		{
		case RunbotPlayer.CHARACTER_STATES.Idle:
			// Speed decays toward zero; e.g. speed 10, botAcceleration 2, frame 0.02 s gives 9.6,
			// and it snaps to 0 below 0.05 because a lerp never reaches it.
			if(runbotPlayer.botSpeed != 0)
			{
				runbotPlayer.botSpeed = Mathf.Lerp(runbotPlayer.botSpeed, 0, Time.deltaTime * runbotPlayer.botAcceleration);
				if(runbotPlayer.botSpeed < 0.05f)
				{
					runbotPlayer.botSpeed = 0;
				}
			}
			break;
		case RunbotPlayer.CHARACTER_STATES.Running:
			runbotPlayer.botSpeed = Mathf.Lerp(runbotPlayer.botSpeed, runbotPlayer.botMaxSpeed, Time.deltaTime * runbotPlayer.botAcceleration);

			// The ray starts 1 unit above the pivot with length 1.5, so floor counts only within
			// 0.5 units below the pivot.
			if(CheckDistanceToFloor(1.5f, out floorHitInfo))
			{
				// The floor angle is applied as pitch on top of the lane heading, and the body
				// slerps toward that at rate 3.
				float hitAngle = BravoMaths.ContAngle(Vector3.up, floorHitInfo.normal, myTransform.right);
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, desiredPathRotation * Quaternion.Euler(new Vector3(hitAngle, 0,0)), Time.deltaTime * 3f);
				timeSinceLastFloorTouch = Time.timeSinceLevelLoad;
			}else if(Time.timeSinceLevelLoad > timeSinceLastFloorTouch + TIME_TO_DESTROY_IF_NOT_FLOOR)
			{
				// Reached only after more than 3 seconds without floor contact while Running.
				runbotPlayer.Kill(gameObject);
			}

			// Clears DirectionChange once the change-direction move is detected, so the
			// lane-change animation is not retriggered.
			if(currentBaseTransition.GetHashCode() == locomotionToChangeDirection || currentBaseStateHash == changeDirectionState)
			{
				anim.SetBool("DirectionChange", false);
			}
			break;
		case RunbotPlayer.CHARACTER_STATES.OnAction:
			// On the first frame the animator is heading into a jump or slide, plays the pass
			// sound, plus sparks and slide sound for slides, then disarms.
			if(firstTimeToGetToDesiredState)
			{
				if(nextBaseState.nameHash == jumpState)
				{
					runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.passNear [Random.Range(0,runbotPlayer.sounds.passNear.GetLength(0))], 0.2f);
					firstTimeToGetToDesiredState = false;
				}else if(nextBaseState.nameHash == slideState || nextBaseState.nameHash == slideStateWithoutObstacle)
				{
					StartCoroutine(DelayedParticlePlay(runbotPlayer.robotParticles.sparks, 0.3f));
					runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.sliding, 0.3f);
					runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.passNear [Random.Range(0,runbotPlayer.sounds.passNear.GetLength(0))], 0.2f);
					firstTimeToGetToDesiredState = false;
				}
			}

			// Once the target state is current, MatchTarget pulls the chosen body part onto
			// movementTargetPosition from 0.05 past the current normalized time until
			// finalAnimationTimeRetarget; nulling the target makes this happen once per target.
			if(runbotPlayer.movementTargetPosition != null && stateToArrive == currentBaseStateHash)
			{
				// Jumps and slides match only Y and Z position with no rotation weight.
				if(currentBaseStateHash == jumpState || currentBaseStateHash == slideState || currentBaseStateHash == jumpDownState)
				{
					// InterruptMatchTarget(true) completes any running match at once before the
					// new one starts.
					anim.InterruptMatchTarget(true);
					anim.MatchTarget(runbotPlayer.movementTargetPosition.position, Quaternion.identity, 
					                 runbotPlayer.partTarget, new MatchTargetWeightMask(new Vector3(0,1,1),0), (currentBaseState.normalizedTime + 0.05f), runbotPlayer.finalAnimationTimeRetarget);
					runbotPlayer.movementTargetPosition = null;
				}else if(currentBaseStateHash == changeModuleDirectionState)
				{
					anim.InterruptMatchTarget(true);
					anim.MatchTarget(runbotPlayer.movementTargetPosition.position, Quaternion.LookRotation(runbotPlayer.movementTargetPosition.forward), 
					                 runbotPlayer.partTarget, new MatchTargetWeightMask(new Vector3(1,0,1),1), (currentBaseState.normalizedTime + 0.05f), runbotPlayer.finalAnimationTimeRetarget);
					runbotPlayer.movementTargetPosition = null;
				}
			}
		
			// End of a fall: when floor is in range, clear FallDown, stop the air loop and play
			// landing effects with camera strength 1.0.
			if(currentBaseStateHash == fallState && CheckDistanceToFloor(1.5f, out floorHitInfo))
			{
				anim.SetBool("FallDown", false);
				runbotPlayer.StopMovingLoop();
				HardLanding(floorHitInfo.point);
				runbotCamera.LandingFromHighJump(1.0f);
			}else if(!jumpForceAlreadyApplied && currentBaseStateHash == jumpHighState && currentBaseState.normalizedTime > 0.85f)
			{
				jumpForceAlreadyApplied = true;
				anim.applyRootMotion = false;
				myRigidbody.AddRelativeForce(jumpForce, ForceMode.Impulse);
			}
			else if(currentBaseStateHash == idleJumpState  && CheckDistanceToFloor(1.5f,out floorHitInfo))
			{
				if(anim.GetBool("JumpHigh"))
				{
					anim.SetBool("JumpHigh", false);
					myRigidbody.velocity = Vector3.zero;
					anim.applyRootMotion = true;
					runbotPlayer.StopMovingLoop();
					HardLanding(floorHitInfo.point);
					runbotCamera.LandingFromHighJump(1.8f);
					jumpForceAlreadyApplied = false;
				}
			}else if(currentBaseStateHash == rollHighJumpState || currentBaseStateHash == rollFallingDownState)
			{
				// During landing rolls the collider center follows ColliderY directly, unlike the
				// scaled use further down.
				myCapsuleCollider.center = new Vector3(0,anim.GetFloat("ColliderY"),0);
			}

			// On the first settled frame in the target state, mark arrival and clear the trigger
			// bool once.
			if(currentBaseStateHash == stateToArrive && !stateAlreadyReset && !anim.IsInTransition(0))
			{
				hasarrivedToState = true;
				anim.SetBool(stateVariableToReset, false);
				stateAlreadyReset = true;
			}

			// JumpDown is cleared as soon as the animator queues that state.
			if(nextBaseState.nameHash == jumpDownState)
			{
				anim.SetBool("JumpDown", false);
			}
			
			// Returns to Running when the FinishAnim curve reads 0 after arrival; the else branch
			// re-arms firstTimeAfterStateChange on every frame the switch does not fire.
			if(anim.GetFloat("FinishAnim") == 0 && firstTimeAfterStateChange && hasarrivedToState)
			{
				runbotPlayer.ChangeState(RunbotPlayer.CHARACTER_STATES.Running);
				firstTimeAfterStateChange = false;
				hasarrivedToState = false;
			}else{
				firstTimeAfterStateChange = true;
			}
			
			// Second way out: once back in settled Locomotion after arrival, return to Running and
			// clear the trigger.
			if(currentBaseStateHash == locoState && !anim.IsInTransition(0) && hasarrivedToState)
			{
				runbotPlayer.ChangeState(RunbotPlayer.CHARACTER_STATES.Running);
				hasarrivedToState = false;
				anim.SetBool(stateVariableToReset, false);
			}
			break;
		case RunbotPlayer.CHARACTER_STATES.Flying:
			if(currentBaseStateHash == flyingState)
			{
				// The zeroed anchor marks the first Flying-state frame of a flight; Fly zeroes it
				// on each call.
				if(originalFlyPosition.sqrMagnitude == 0)
				{
					originalFlyPosition = myTransform.position + Vector3.up * 4.0f;

					// Once per flight: capsule turned along the Z axis (direction 2) and centered,
					// effects started, root motion off and body kinematic so the script moves the
					// transform directly.
					if(!hasStartedFlying)
					{
						myCapsuleCollider.direction = 2;
						myCapsuleCollider.center = Vector3.zero;
						hasStartedFlying = true;
						runbotPlayer.robotParticles.afterBurner.gameObject.SetActive(true);
						runbotCamera.Shake(0.3f);
						runbotPlayer.robotParticles.afterBurner.Play();
						runbotPlayer.PlaySound(runbotPlayer.sounds.flyStart, 1.0f);
						runbotPlayer.PlayDelayedMovingLoopSound(runbotPlayer.sounds.flyLoop, 1.0f);
						anim.applyRootMotion = false;
						myRigidbody.isKinematic = true;

						Vector3 flySpeed;
						// The anchor's cross-lane coordinate snaps to the center rail, z for Right
						// and Left, x otherwise; flying down passes (0.6, 1, 0.6) to the camera
						// instead of flySpeed.
						if(gameMode.GetGameDirection() == GameMode.GAME_DIRECTION.Right || gameMode.GetGameDirection() == GameMode.GAME_DIRECTION.Left)
						{
							flySpeed = new Vector3(1,1,1);
							originalFlyPosition = new Vector3(originalFlyPosition.x, originalFlyPosition.y, centerRailPosition.z);
						}else{
							flySpeed = new Vector3(1,1,1);
							originalFlyPosition = new Vector3(centerRailPosition.x, originalFlyPosition.y, originalFlyPosition.z);
						}

						if(flyingDown)
						{
							runbotCamera.ChangeCameraToFlyMode(originalFlyPosition, new Vector3(0.6f,1f,0.6f));
						}else{
							runbotCamera.ChangeCameraToFlyMode(originalFlyPosition, flySpeed);
						}

						// Hips are reparented under the helper placed at the hips, so tilting the
						// helper banks the body.
						flyingRotationHelper.position = hips.position;
						flyingRotationHelper.rotation = myTransform.rotation;
						hips.parent = flyingRotationHelper;
					}
				}

				Vector3 flyingDesiredPosition;
				float flyingCurrentSpeed;
				float computedFlyForwardSpeed = 0;

				if(flyingDown)
				{
					// Flying down pitches the body 90 degrees from the lane heading, which points
					// its forward straight down.
					myTransform.rotation = Quaternion.Slerp(myTransform.rotation, desiredPathRotation * Quaternion.Euler(new Vector3(90,0,0)), fixedDeltaTime * 3f);
					
					flyingDesiredPosition = originalFlyPosition + myTransform.right * horizontalAxis * MAX_DISPLACEMENT_FLYING
						+ myTransform.up * verticalAxis * MAX_DISPLACEMENT_FLYING;
					
					// Height stays at the current y, so descent comes only from the forward
					// translate below.
					flyingDesiredPosition.y = myTransform.position.y;
					flyingCurrentSpeed = runbotPlayer.robotSpecs.flightSpeedDown.currentValue;
					
				}else{
					// Level flight: vertical range is 3.5, the running-axis coordinate stays at
					// the current position, and the Translate below supplies forward motion at
					// flightStraightSpeed.
					computedFlyForwardSpeed = 0.5f;
					Vector3 lateralDisplacement = myTransform.right * horizontalAxis * MAX_DISPLACEMENT_FLYING;
					Vector3 topDisplacement = myTransform.up * verticalAxis * (MAX_DISPLACEMENT_FLYING + 0.5f);
					
					flyingDesiredPosition = originalFlyPosition + lateralDisplacement + topDisplacement;
					flyingCurrentSpeed = runbotPlayer.robotSpecs.flightStraightSpeed.currentValue;

					if(gameMode.GetGameDirection() == GameMode.GAME_DIRECTION.Right || gameMode.GetGameDirection() == GameMode.GAME_DIRECTION.Left)
					{
						flyingDesiredPosition = new Vector3(myTransform.position.x, flyingDesiredPosition.y, flyingDesiredPosition.z);
					}else{
						flyingDesiredPosition = new Vector3(flyingDesiredPosition.x, flyingDesiredPosition.y, myTransform.position.z);
					}
				}
				
				// Bank and pitch from the stick; e.g. horizontalAxis 1 gives 60 degrees of roll,
				// verticalAxis 1 gives -20 degrees of pitch.
				Quaternion targetFlyingRotationHelper = myTransform.rotation * Quaternion.Euler(-20 * verticalAxis, 0f, 60 * horizontalAxis);
				
				flyingRotationHelper.rotation = Quaternion.Slerp(flyingRotationHelper.rotation, targetFlyingRotationHelper ,fixedDeltaTime * 3f);
				
				// Lerp rate is flightmanoeuvrability plus 0.5 in level flight, scaled by the
				// accumulated physics time.
				myTransform.position = Vector3.Lerp(myTransform.position, flyingDesiredPosition, fixedDeltaTime * (runbotPlayer.robotSpecs.flightmanoeuvrability + computedFlyForwardSpeed));
				myTransform.Translate(myTransform.forward * fixedDeltaTime * flyingCurrentSpeed, Space.World);

			}else if(currentBaseStateHash == landingAfterFlyState && !anim.applyRootMotion)
			{
				if(flyingDown)
				{
					myTransform.rotation = Quaternion.Slerp(myTransform.rotation, desiredPathRotation * Quaternion.Euler(new Vector3(0,0,0)), fixedDeltaTime * 10f);
				}else{
					anim.SetBool("RollAfterLand", true);
				}

				myRigidbody.isKinematic = false;

				// Until floor is in range, velocity gains 1 unit/s downward each frame; on
				// contact, restoring root motion ends this branch and Running follows after 2
				// seconds.
				if(!CheckDistanceToFloor(1.5f, out floorHitInfo))
				{
					myRigidbody.AddForce(-Vector3.up, ForceMode.VelocityChange);

				}else{
					StartCoroutine(ChangeDelayedState(RunbotPlayer.CHARACTER_STATES.Running, 2.0f));

					anim.applyRootMotion = true;
					HardLanding(floorHitInfo.point);
				}
			}
			// Both counters accumulate seconds for every frame spent in the Flying character
			// state.
			BravoMissionManager.Instance.IncreaseValue("FLY_FOR_SECONDS", Time.deltaTime);
			BravoMissionManager.Instance.IncreaseValue("FLY_FOR_SECONDS_IN_A_PLAY", Time.deltaTime);
			break;
		}

		//If we don't animate the height of the capsule collider and we aren't flying, we revert it's values
		if(runbotPlayer.currentState != RunbotPlayer.CHARACTER_STATES.Flying && runbotPlayer.currentState != RunbotPlayer.CHARACTER_STATES.Dead)
		{
			// ColliderY scales the original center height only when positive; zero or less leaves
			// the center as it is.
			if(anim.GetFloat("ColliderY") > 0.0f)
			{
				Vector3 tmpCenter = myCapsuleCollider.center;
				tmpCenter.y = originalColliderCenter.y * anim.GetFloat("ColliderY");
				myCapsuleCollider.center = tmpCenter;
			}
			
			// Height follows the curve each frame; e.g. original 1.8 and ColliderHeight 0.5 give
			// 0.9.
			myCapsuleCollider.height = originalColliderHeight * anim.GetFloat("ColliderHeight"); 
		}
		
		//If state change to module path, we don't lock our horizontal axis
		if(currentBaseStateHash != changeModuleDirectionState && runbotPlayer.currentState != RunbotPlayer.CHARACTER_STATES.Flying)
		{

			// Lane lock; e.g. Right lane (-3) while moving Right with rail z 10 gives target z 7
			// and yaw 90, while Left direction negates the offset.
			switch(gameMode.GetGameDirection())
			{
			case GameMode.GAME_DIRECTION.Right:
				onPathDesiredPosition = new Vector3(myTransform.position.x, myTransform.position.y, currentPathHorizontalDistance + centerRailPosition.z);
				desiredPathRotation = Quaternion.Euler(0,90,0);
				break;
			case GameMode.GAME_DIRECTION.Left:
				onPathDesiredPosition = new Vector3(myTransform.position.x, myTransform.position.y, -currentPathHorizontalDistance + centerRailPosition.z);
				desiredPathRotation = Quaternion.Euler(0,-90,0);
				break;
			case GameMode.GAME_DIRECTION.Forward:
				onPathDesiredPosition = new Vector3(currentPathHorizontalDistance + centerRailPosition.x, myTransform.position.y, myTransform.position.z);
				desiredPathRotation = Quaternion.Euler(0,180,0);
				break;
			case GameMode.GAME_DIRECTION.Back:
				onPathDesiredPosition = new Vector3(-currentPathHorizontalDistance + centerRailPosition.x, myTransform.position.y, myTransform.position.z);
				desiredPathRotation = Quaternion.Euler(0,0,0);
				break;
			}
			
			// Skipped during module turns and flight, which move the body across lanes themselves.
			myTransform.position = Vector3.Lerp(myTransform.position, onPathDesiredPosition, Time.deltaTime * HORIZONTAL_REPOSITIONING_SPEED);
		}

		// Consumed by the flight steering above; accumulation starts again in FixedUpdate.
		fixedDeltaTime = 0;
    }

	void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
		fixedDeltaTime += Time.deltaTime;
	}

	void OnAnimatorIK(int layerIndex)
	{
		// Only the base layer's IK pass is handled.
		if(layerIndex != 0)
			return;

		// Head look-at; once the target is more than 95 degrees from forward it is dropped and
		// reported to the player.
		if(lookAtTarget != null)
		{
			anim.SetLookAtPosition(lookAtTarget.position);
			anim.SetLookAtWeight(1, 0.2f, 0.5f, 0f, 0.5f);
			Vector3 direction = lookAtTarget.position - myTransform.position;
			direction = direction.normalized;
			float distance = Vector3.Angle(myTransform.forward, direction);
			if(distance > 95f)
			{
				runbotPlayer.RemoveAimTarget(lookAtTarget.gameObject);
				lookAtTarget = null;
			}
		}	

		// Aiming: left hand moves to the aim target with weight eased toward 1 at rate 10; the
		// right target is cleared so the later fade touches only the left hand.
		if(isShooting)
		{
			lastRightIkTarget = null;
			Vector3 targetAimIkDirection = new Vector3();
			Vector3 targetAimDirection = aimTargetTransform.position - leftArm.position;
			aimTargetTransform.rotation = Quaternion.LookRotation(hitPointPosition - leftArm.position);
			Quaternion aimWorldRotation = Quaternion.LookRotation(targetAimDirection);
			fireIkGoal = Mathf.Lerp(fireIkGoal, 1f, Time.deltaTime * 10f);
			anim.SetIKPosition(AvatarIKGoal.LeftHand, aimTargetTransform.position);
			anim.SetIKRotation(AvatarIKGoal.LeftHand, aimWorldRotation);
			
			anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, fireIkGoal);
			anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, fireIkGoal);

			// Aiming stops 0.25 s after the last Shoot; lastOnAimTime moves forward so the next
			// expiry is measured from here.
			if(Time.timeSinceLevelLoad > lastOnAimTime + AIMING_TIME)
			{
				lastOnAimTime = Time.timeSinceLevelLoad;
				aimTargetTransform.localPosition = originalAimTarget;
				isShooting = false;
			}
			// The aim target creeps toward a point 0.2 units from the arm at 1 unit per second and
			// jumps back to its 0.6-unit rest point when within about 0.32 units.
			targetAimIkDirection = (targetAimDirection.normalized * 0.2f) + leftArm.position;
			
			if((aimTargetTransform.position - targetAimIkDirection).sqrMagnitude < 0.1f)
			{
				aimTargetTransform.localPosition = originalAimTarget;
			}

			aimTargetTransform.position = Vector3.MoveTowards(aimTargetTransform.position, targetAimIkDirection, Time.deltaTime);
		
			aimTargetTransform.rotation = aimWorldRotation;
			
			lastLeftIkTarget = aimTargetTransform;

		}else if(usingIkHands && currentBaseStateHash == locoState)
		{
			anim.SetIKPosition(AvatarIKGoal.LeftHand, handsDamageIkTargetLeft.position);
			anim.SetIKRotation(AvatarIKGoal.LeftHand, handsDamageIkTargetLeft.rotation);
			
			anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
			anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
			
			anim.SetIKPosition(AvatarIKGoal.RightHand, handsDamageIkTargetRight.position);
			anim.SetIKRotation(AvatarIKGoal.RightHand, handsDamageIkTargetRight.rotation);
			
			anim.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
			anim.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);

			fireIkGoal = 1f;

			lastLeftIkTarget = handsDamageIkTargetLeft;
			lastRightIkTarget = handsDamageIkTargetRight;
		}else
		{
			// Fade-out: weight eased toward 0 at rate 5 on the last targets; the right hand reads
			// the damage target directly.
			if(lastLeftIkTarget != null)
			{
				fireIkGoal = Mathf.Lerp(fireIkGoal, 0f, Time.deltaTime * 5f);

				anim.SetIKPosition(AvatarIKGoal.LeftHand, lastLeftIkTarget.position);
				anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, fireIkGoal);
				anim.SetIKRotation(AvatarIKGoal.LeftHand, lastLeftIkTarget.rotation);
				anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, fireIkGoal);
			}

			if(lastRightIkTarget != null)
			{
				anim.SetIKPosition(AvatarIKGoal.RightHand, handsDamageIkTargetRight.position);
				anim.SetIKPositionWeight(AvatarIKGoal.RightHand, fireIkGoal);
				anim.SetIKRotation(AvatarIKGoal.RightHand, handsDamageIkTargetRight.rotation);
				anim.SetIKRotationWeight(AvatarIKGoal.RightHand, fireIkGoal);
			}
		}
	}

	bool CheckDistanceToFloor(float _distance, out RaycastHit _hitInfo)
	{
		// Ray from 1 unit above the pivot pointing down, against the Floor layer only; on a miss
		// the out value is an empty hit.
		Ray groundRay = new Ray(myTransform.position + Vector3.up, -Vector3.up);
		RaycastHit hit = new RaycastHit();

		if(Physics.Raycast(groundRay,out hit,_distance, 1 << LayerMask.NameToLayer("Floor")))
		{
			_hitInfo = hit;
			return true;
		}
		_hitInfo = hit;
		return false;
	}
	
	/// <summary>
	/// Convenience overload that discards the hit details.
	/// </summary>
	bool CheckDistanceToFloor(float _distance)
	{
		RaycastHit hitInfo = new RaycastHit();
		return CheckDistanceToFloor(_distance, out hitInfo);
	}

	public void ChangePathState(GameMode.RUNNING_PATHS _pathToChange)
	{
		// The camera is given the old and new lanes before currentPath is overwritten.
		Camera.main.GetComponent<RunbotCamera>().FixePathCamera(currentPath, _pathToChange);
		this.currentPath = _pathToChange;
		switch (_pathToChange)
		{
		case GameMode.RUNNING_PATHS.Left:
			currentPathHorizontalDistance = DISTANCE_BETWEEN_PATHS;
			break;
		case GameMode.RUNNING_PATHS.Center:
			currentPathHorizontalDistance = 0;
			break;
		case GameMode.RUNNING_PATHS.Right:
			currentPathHorizontalDistance = -DISTANCE_BETWEEN_PATHS;
			break;
		}
	}

	public GameMode.RUNNING_PATHS GetCurrentPath()
	{
		return currentPath;
	}

	/// <summary>
	/// Clears the previous trigger so only one is set, sets the new one and re-arms the arrival
	/// flags; int.GetHashCode returns the value itself, so lane changes skip OnAction and stay
	/// Running.
	/// </summary>
	private void DoControllerAction(string _stateVariable, int _stateToArrive)
	{
		if(stateVariableToReset != null)
		{
			anim.SetBool(stateVariableToReset, false);
		}
		stateToArrive = _stateToArrive;
		anim.SetBool(_stateVariable, true);
		stateVariableToReset = _stateVariable;
		stateAlreadyReset = false;
		firstTimeToGetToDesiredState = true;

		if(_stateToArrive.GetHashCode() != changeDirectionState)
		{
			runbotPlayer.ChangeState(RunbotPlayer.CHARACTER_STATES.OnAction);
		}
	}
	
	/// <summary>
	/// Slides write AnimationChoosenSlide; other actions write AnimationChoosen.
	/// </summary>
	private void DoControllerAction(string _stateVariable, int _stateToArrive, float _animationToChoose)
	{

		if(_stateToArrive == slideState)
		{
			anim.SetFloat("AnimationChoosenSlide", _animationToChoose);
		}else{
			anim.SetFloat("AnimationChoosen", _animationToChoose);
		}

		DoControllerAction(_stateVariable, _stateToArrive);
	}
	
	/// <summary>
	/// Non-slide actions ease AnimationChoosenChangeDirection at _time units per second, e.g. 10
	/// gives about 0.1 s from 0 to 1, and play the action sound.
	/// </summary>
	private void DoControllerAction(string _stateVariable, int _stateToArrive,float _animationToChoose, float _time)
	{
		if(_stateToArrive == slideState)
		{
			anim.SetFloat("AnimationChoosenSlide", _animationToChoose);
		}else{
			animChangeTarget = _animationToChoose;
			StartCoroutine(ChangeAnimationBlendSmooth(_animationToChoose, _time));
			runbotPlayer.PlaySound(runbotPlayer.sounds.action, Random.Range(0.9f, 1.1f));
		}
		
		DoControllerAction(_stateVariable, _stateToArrive);
	}

	IEnumerator ChangeAnimationBlendSmooth(float _target, float _time)
	{
		yield return new WaitForEndOfFrame();
		// The blend moves at _time units per second and reschedules itself each end of frame until
		// it reaches the target exactly. Each call starts its own chain, and a chain stops once a
		// newer change has set a different target.
		if(_target != animChangeTarget)
			yield break;
		animChangeSmooth = Mathf.MoveTowards(animChangeSmooth, _target, Time.deltaTime * _time);

		if(_target - animChangeSmooth == 0)
		{
			animChangeSmooth = _target; 
		}else{
			StartCoroutine(ChangeAnimationBlendSmooth(_target, _time));
		}

		anim.SetFloat("AnimationChoosenChangeDirection", animChangeSmooth);
	}

	IEnumerator ChangeDelayedState(RunbotPlayer.CHARACTER_STATES _stateToChange, float _timeToWait)
	{
		// Waits in scaled game time, then switches the player state.
		yield return new WaitForSeconds(_timeToWait);
		runbotPlayer.ChangeState(_stateToChange);
	}

	/// <summary>
	/// Blocking multiplies by one minus the lock mask, e.g. (1,1,1) with (0,0,1) gives (1,1,0);
	/// unblocking adds the mask back.
	/// </summary>
	public void BlockPath(Vector3 _lockPaths, bool unblockPath)
	{
		if (!unblockPath) {
			availablePaths = Vector3.Scale (availablePaths, (Vector3.one - _lockPaths));
		} else {
			availablePaths += _lockPaths;
		}
	}

	public void UnblockAllPaths()
	{
		availablePaths = Vector3.one;
	}

	public void Jump(float _animToPlay)
	{
		// SafeCollisionAgainstState treats jumps as safe only when this animation value is
		// nonzero.
		DoControllerAction("Jump", jumpState, _animToPlay);
	}
	
	public void JumpWithoutObstacle()
	{
		DoControllerAction("JumpWithoutObstacle", jumpStateWithoutObstacle, 0);
	}

	/// <summary>
	/// Stores the impulse applied later at 85% of JumpUp; the action's target state is the landing
	/// roll.
	/// </summary>
	public void JumpChangeZone(Vector3 _jumpForce)
	{
		runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.passNear [Random.Range(0,runbotPlayer.sounds.passNear.GetLength(0))], 0.2f);
		runbotPlayer.PlayDelayedMovingLoopSound(runbotPlayer.sounds.airDrag, 0.4f);
		jumpForce = _jumpForce;
		DoControllerAction("JumpHigh", rollHighJumpState);
	}

	public void Slide(float _animationToPlay)
	{
		DoControllerAction("Slide", slideState, _animationToPlay);
	}

	public void SlideWithoutObstacle()
	{
		DoControllerAction("SlideWithoutObstacle", slideStateWithoutObstacle, 0);
	}

	/// <summary>
	/// Moves one lane per call; a move into a blocked lane or past an edge does nothing, and the
	/// blend is 1 for right moves and 0 for left.
	/// </summary>
	public void ChangePath(bool _right)
	{
		bool success = false;
		float animationBlend = 0;

		if(_right)
		{
			if(currentPath == GameMode.RUNNING_PATHS.Left)
			{
				if(availablePaths.y == 1)
				{
					ChangePathState(GameMode.RUNNING_PATHS.Center);
					animationBlend = 1;

					success = true;
				}
			}else if(currentPath == GameMode.RUNNING_PATHS.Center)
			{
				if(availablePaths.z == 1)
				{
					ChangePathState(GameMode.RUNNING_PATHS.Right);
					animationBlend = 1;
					
					success = true;
				}
			}
			
		}else{
			if(currentPath == GameMode.RUNNING_PATHS.Right)
			{
				if(availablePaths.y == 1)
				{
					ChangePathState(GameMode.RUNNING_PATHS.Center);
					animationBlend = 0;
					
					success = true;
				}
			}else if(currentPath == GameMode.RUNNING_PATHS.Center)
			{
				if(availablePaths.x == 1)
				{
					ChangePathState(GameMode.RUNNING_PATHS.Left);
					animationBlend = 0;
					
					success = true;
				}
			}
		}

		if(success)
		{
			DoControllerAction("DirectionChange", changeDirectionState, animationBlend, 10);
			runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.passNear [Random.Range(0,runbotPlayer.sounds.passNear.GetLength(0))], 0.1f);
		}
	}

	/// <summary>
	/// A module turn always ends in the center lane and is reported to the modules manager.
	/// </summary>
	public void ChangeModuleDirection(bool _isRight)
	{
		runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.passNear [Random.Range(0,runbotPlayer.sounds.passNear.GetLength(0))], 0.2f);

		float animationFactor = 0;
		if(_isRight)
			animationFactor = 1;

		DoControllerAction("ChangeModuleDirection", changeModuleDirectionState, animationFactor);
		ChangePathState(GameMode.RUNNING_PATHS.Center);
		ModulesManager.Instance.SetLastUserChangeDirectionAction(_isRight);
	}

	public void JumpDown(float _animationToPlay)
	{
		runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.passNear [Random.Range(0,runbotPlayer.sounds.passNear.GetLength(0))], 0.2f);
		runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.softLanding, 0.75f);
		DoControllerAction("JumpDown", jumpDownState, _animationToPlay);
	}

	public void FallDown()
	{
		runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.passNear [Random.Range(0,runbotPlayer.sounds.passNear.GetLength(0))], 0.2f);
		runbotPlayer.PlayDelayedMovingLoopSound(runbotPlayer.sounds.airDrag, 0.4f);
		// The target state is the falling-down roll.
		DoControllerAction("FallDown", rollFallingDownState);
	}

	/*
	 * Stop running/moving
	 */
	public void Stop()
	{
		runbotPlayer.ChangeState(RunbotPlayer.CHARACTER_STATES.Idle);
	}
	
	public void Run()
	{
		runbotPlayer.ChangeState(RunbotPlayer.CHARACTER_STATES.Running);
	}

	/// <summary>
	/// Lands only when _land is set and Fly is currently true; every other call starts a flight,
	/// and both paths zero the flight anchor at the end.
	/// </summary>
	public void Fly(bool _flyDown, bool _land)
	{
		if(_land && anim.GetBool("Fly"))
		{
			anim.SetBool("Fly", false);
			anim.SetBool("RollAfterLand", false);
			myCapsuleCollider.direction = 1;
			myCapsuleCollider.center = originalColliderCenter;
			runbotPlayer.robotParticles.afterBurner.Stop();
			runbotPlayer.robotParticles.airBrake.gameObject.SetActive(true);
			runbotPlayer.robotParticles.airBrake.Play();
			myRigidbody.useGravity = true;
			// Landing's arrival target, so the OnAction logic can track it.
			stateToArrive = landingAfterFlyState;
			flyingRotationHelper.transform.localRotation = Quaternion.Euler(0,0,0);
			hips.parent = myTransform;
			runbotPlayer.PlaySound(runbotPlayer.sounds.flyEnd, 1.0f);
			runbotPlayer.StopMovingLoop();

			if(_flyDown)
			{
				// When flying down and the floor is less than 2 units below, the body is lifted to
				// 2 units above it.
				Ray ray = new Ray(myTransform.position, Vector3.down);
				RaycastHit hit;
				
				if(Physics.Raycast(ray, out hit, 999999, 1 << LayerMask.NameToLayer("Floor")))
				{

					Debug.Log("Has hit floor");
					if(hit.distance < 2)
					{
						myTransform.position = new Vector3(myTransform.position.x, hit.point.y + 2,myTransform.position.z);
					}
				}
			}
		}else{

			//Force if has started flying doing rolling state
			anim.SetBool("DirectionChange", false);
			// Jump, slide and JumpDown triggers are cleared 0.1 s later, and hasStartedFlying is
			// reset so setup reruns.
			StartCoroutine(ResetState(ActionTypes.ACTIONS.Down));
			StartCoroutine(ResetState(ActionTypes.ACTIONS.Up));
			hasStartedFlying = false;
			anim.SetBool("Fly", true);
			runbotPlayer.ChangeState(RunbotPlayer.CHARACTER_STATES.Flying);
			flyingDown = _flyDown;
			runbotPlayer.PlayDelayedSound(runbotPlayer.sounds.action, 0.4f);
		}

		originalFlyPosition = new Vector3(0,0,0);
	}


	public void  Shoot(){

		// Ray from the mouse through the camera, ignoring four layers, up to 90 units.
		Ray ray = new Ray();
		ray = gameCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		
		int layersToHit = ~(1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Floor") 
		                    |1 << LayerMask.NameToLayer("Shield") | 1 << LayerMask.NameToLayer("Obstacle"));
		
		if(Physics.Raycast(ray,out hit, 90f, layersToHit))
		{
			Vector3 targetPosition;
			
			// Enemies are aimed at their transform and shot at as a transform; other hits use the
			// hit point.
			if(hit.collider.CompareTag("Enemy"))
			{
				targetPosition = hit.collider.transform.position;
			}else{
				targetPosition = hit.point;
			}

			AimToTarget(targetPosition);
			StartCoroutine(DelayedShoot(hit.collider.transform, 0.1f));
		}else{
			
			// On a miss, aims at the mouse point on the far clip plane.
			Vector3 point = Vector3.zero;
			point = gameCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, gameCamera.farClipPlane));
			AimToTarget(point);
			StartCoroutine(DelayedShoot(point, 0.1f));
		}

		// Starts the aiming IK window that OnAnimatorIK closes after AIMING_TIME.
		lastOnAimTime = Time.timeSinceLevelLoad;
		isShooting = true;
	}
	
	/// <summary>
	/// After the delay the weapon is stopped, loaded and fired at the target transform.
	/// </summary>
	public IEnumerator DelayedShoot(Transform _target, float _delay)
	{
		yield return new WaitForSeconds(_delay);
		runbotPlayer.botWeapon.Stop();
		runbotPlayer.botWeapon.Load();
		runbotPlayer.botWeapon.Shoot(_target, gameObject, false);
	}

	/// <summary>
	/// Same sequence aimed at a fixed world position.
	/// </summary>
	public IEnumerator DelayedShoot(Vector3 _position, float _delay)
	{
		yield return new WaitForSeconds(_delay);
		runbotPlayer.botWeapon.Stop();
		runbotPlayer.botWeapon.Load();
		runbotPlayer.botWeapon.Shoot(_position, gameObject, false);
	}
	
	/// <summary>
	/// Clears triggers after 0.1 s: Up clears Jump and JumpDown, Down clears Slide, any other
	/// action clears all of stateChangeVariableNames.
	/// </summary>
	public IEnumerator ResetState(ActionTypes.ACTIONS _specificAction)
	{
		yield return new WaitForSeconds(0.1f);
		switch(_specificAction)
		{
		case ActionTypes.ACTIONS.Up:
			anim.SetBool("Jump", false);
			anim.SetBool("JumpDown", false);
			break;
		case ActionTypes.ACTIONS.Down:
			anim.SetBool("Slide", false);
			break;
		default:
			foreach(string tempBoolState in stateChangeVariableNames)
			{
				anim.SetBool(tempBoolState, false);
			}
			break;
		}
	}

	/// <summary>
	/// Places the aim target 0.6 units from the left arm toward the point and stores its local
	/// position as the rest point.
	/// </summary>
	public void AimToTarget(Vector3 _position)
	{
		hitPointPosition = _position;
		Vector3 targetAimDirection = _position - leftArm.position;
		Vector3 fixedIkTargetDirection = leftArm.position + (targetAimDirection.normalized * 0.6f);
		aimTargetTransform.position = fixedIkTargetDirection;
		aimTargetTransform.LookAt(targetAimDirection);
		originalAimTarget = aimTargetTransform.localPosition;
	}

	public void LookAtTarget(Transform _target)
	{
		// OnAnimatorIK may clear this again once the target falls behind.
		lookAtTarget = _target;
	}

	void HardLanding(Vector3 _position)
	{
		// Pooled effect placed 0.02 units above the contact point; camera shake is skipped while
		// the tutorial shows.
		GameObject particleHit = PoolManager.Get(runbotPlayer.robotParticles.hitFloor.gameObject, _position + Vector3.up * 0.02f, runbotPlayer.robotParticles.hitFloor.transform.rotation);
		
		if(!Blackboard.Instance.showTutorial)
		{
			runbotCamera.Shake(0.3f);
		}

		// The particle is started only if the pooled object was inactive; the landing sound plays
		// either way.
		if(!particleHit.activeInHierarchy)
		{
			particleHit.SetActive(true);
			particleHit.particleSystem.Play();
			runbotPlayer.PlaySound(runbotPlayer.sounds.hardLanding, 1.0f);
		}else{
			runbotPlayer.PlaySound(runbotPlayer.sounds.hardLanding, 1.0f);
		}
	}
	
	IEnumerator DelayedParticlePlay(ParticleSystem _particleSystem, float _timeToWait)
	{
		// Activates and plays the particle system after the wait.
		yield return new WaitForSeconds(_timeToWait);
		_particleSystem.gameObject.SetActive(true);
		_particleSystem.Play();
	}

	/// <summary>
	/// True when the robot is already in or entering the matching move: jumps need a nonzero
	/// AnimationChoosen, slides need none; all other cases are false.
	/// </summary>
	public bool SafeCollisionAgainstState(ActionTypes.OBSTACLES _obstacle)
	{
		if(_obstacle == ActionTypes.OBSTACLES.JumpWithHands || _obstacle == ActionTypes.OBSTACLES.JumpHigh || _obstacle == ActionTypes.OBSTACLES.JumpMedium)
		{
			if(currentBaseStateHash == jumpState || currentBaseStateTransitionHash == locomotionToJump || currentBaseStateTransitionHash == changeDirectionToJump)
			{
				if(anim.GetFloat("AnimationChoosen") != 0)
				{
					return true;
				}
			}
		}

		if(_obstacle == ActionTypes.OBSTACLES.SlideUnder)
		{
			if(currentBaseStateHash == slideState || currentBaseStateTransitionHash == locomotionToSlide || currentBaseStateTransitionHash == changeDirectionToSlide)
			{
				return true;
			}
		}

		return false;
	}

	string PrintStateName(int _state)
	{
		// Maps a state or transition hash to a readable label, 0 to "None" and anything else to
		// "State not defined".
		if(_state == idleState)
		{
			return "Idle State";
		}else if(_state == locoState)
		{
			return "Locomotion State";
		}else if(_state == jumpState)
		{
			return "Jump State";
		}else if(_state == fallDownState)
		{
			return "Jump Down State";
		}else if(_state == slideState)
		{
			return "Slide State";
		}else if(_state == fallState)
		{
			return "Fall State";
		}else if(_state == rollHighJumpState)
		{
			return "Roll High Jump State";
		}else if(_state == rollFallingDownState)
		{
			return "Roll Falling down State";
		}else if(_state == changeDirectionState)
		{
			return "Change direction State";
		}else if(_state == changeModuleDirectionState)
		{
			return "Change Module State";
		}else if(_state == jumpDownState)
		{
			return "Fall Down low state";
		}else if(_state == jumpHighState)
		{
			return "Jump High State";
		}else if(_state == idleJumpState)
		{
			return "Idle Jump State";
		}else if(_state == jumpToLocomotion)
		{
			return "Transition: Jump to locomotion";
		}else if(_state == slideToLocomotion)
		{
			return "Transition: Slide to locomotion";
		}else if(_state == jumpDownToLocomotion)
		{
			return "Transition: Jump down to locomotion";
		}else if(_state == changeDirectionToLocomotion)
		{
			return "Transition: Change direcion to locomotion";
		}else if(_state == changeModuleDirectionToLocomotion)
		{
			return "Transition: Change direcion to locomotion";
		}else if(_state == jumpDownToLocomotion)
		{
			return "Transition: Any state to locomotion";
		}else if(_state == jumpHighTransition)
		{
			return "Transition: Jump high to locomotion";
		}else if(_state == 0)
		{
			return "None";
		}else{
			return "State not defined";
		}
	}
}
