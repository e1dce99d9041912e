/*
 * Drives the running game's follow camera on top of BravoCamera by moving its follow and look-at
 * targets to preset self-space offsets for player actions, lane changes and modes. Most actions
 * first kill running tweens through PrepareCameraForNewAnimation, then apply new offsets, and many
 * schedule DelayedResetCamera. ResetCamera returns the targets to offsets cached for the player's
 * current lane. The avoidChangePathCameraChange flag lets flying, corner and helicopter sequences
 * block lane repositioning and resets until a later action clears it.
 */
using UnityEngine;
using System.Collections;

public class RunbotCamera : BravoCamera{
	
	/// <summary>
	/// Far clip used during the intro; Awake saves the real value, and IntroPrepareCamera restores
	/// it.
	/// </summary>
	const float CUTSCENE_FAR_CLIP_DISTANCE = 500;
	public enum CAMERA_STATES{
		Running,
		FlyingDown,
		Helicopter
	}
	private CAMERA_STATES 	currenState;
	private RunbotPlayer	runbotPlayer;
	private RunBotController runbotController;
	private CameraBobbing 	cameraBobbing;
	
	private bool previousJumpDownState = false;
	
	/// <summary>
	/// Per-lane follow and look-at offsets, written by FixePathCamera and read by ResetCamera; each
	/// stays zero until its lane has been entered once.
	/// </summary>
	private Vector3 originalFollowLeft = Vector3.zero;
	private Vector3 originalLookLeft = Vector3.zero;
	
	private Vector3 originalFollowCenter = Vector3.zero;
	private Vector3 originalLookCenter = Vector3.zero;
	
	private Vector3 originalFollowRight = Vector3.zero;
	private Vector3 originalLookRight = Vector3.zero;
	
	/// <summary>
	/// While this is true, FixePathCamera only updates the lane caches and ResetCamera only
	/// reparents the targets, so a running sequence keeps its framing.
	/// </summary>
	private bool avoidChangePathCameraChange = false;
	
	private float farClipPlaneOriginalDistance;
	
	
	private Tween resetTweenPosition;
	private Tween resetTweenLookAt;
	private TweenChain pathToCenterCameraChain;
	
	protected override void Awake(){
		base.Awake();
		farClipPlaneOriginalDistance = Camera.main.farClipPlane;
		Camera.main.farClipPlane = CUTSCENE_FAR_CLIP_DISTANCE;
		// The player references are filled only when the Player-tagged object carries a
		// RunbotPlayer.
		if(GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>() != null){
			runbotPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>();
			runbotController = runbotPlayer.GetComponent<RunBotController>();
		}
		cameraBobbing = GetComponent<CameraBobbing>();
	}
	
	protected override void Start(){
		base.Start();
		ChangeState(CAMERA_STATES.Running);
	}
	
	protected override void Update(){
		base.Update();
		// Bobbing scales with the player's speed fraction; for example, a speed of 15 against a
		// maximum of 30 gives 0.5.
		cameraBobbing.bobbingPercentage = runbotPlayer.botSpeed / runbotPlayer.botMaxSpeed;
		if(currenState == CAMERA_STATES.FlyingDown){
			
		}
	}
	
	//INTRO
	public void SlideUnder(float _animationTime){
		// Kills any tweens still running, so an earlier move or reset cannot overwrite the new
		// offsets.
		PrepareCameraForNewAnimation();
		Vector3 followPosition 	= new Vector3(2, 1, -1.5f);
		Vector3 lookPosition 	= new Vector3(0.29f, 1.16f, 1.4f);


		ChangeTargetPosition(followPosition, 0.3f, Space.Self);
		ChangeLookatPosition(lookPosition, 0.3f, Space.Self);
		
		// Cancelling first leaves only one pending reset, timed 0.2 seconds after the slide
		// animation ends.
		CancelInvoke("DelayedResetCamera");
		Invoke ("DelayedResetCamera", _animationTime + 0.2f);		
	}
	
	public void JumpOver(float _amimationTime){
		PrepareCameraForNewAnimation();
		// Derived from the current TargetToFollowPosition: x minus 0.5, y plus 0.8 and z minus
		// 1.2. The look-at point keeps its current value.
		Vector3 followPosition 	= new Vector3(TargetToFollowPosition.x -0.5f, TargetToFollowPosition.y+ 0.8f, TargetToFollowPosition.z- 1.2f);
		Vector3 lookPosition 	= new Vector3(TargetToLookAtPosition.x, TargetToLookAtPosition.y, TargetToLookAtPosition.z);		
		
		ChangeTargetPosition(followPosition, 0.3f, Space.Self);
		ChangeLookatPosition(lookPosition, 0.3f, Space.Self);
		
		CancelInvoke("DelayedResetCamera");
		Invoke ("DelayedResetCamera", _amimationTime);		
	}
	
	public void JumpHighState(float _amimationTime){
		PrepareCameraForNewAnimation();
		Vector3 followPosition 	= new Vector3(2.5f, 1.5f, -1.0f);
		Vector3 lookPosition 	= new Vector3(0.2f, 1.16f, 0.4f);
		
		ChangeTargetPosition(followPosition, 0.3f, Space.Self);
		ChangeLookatPosition(lookPosition, 0.3f, Space.Self);
		
		CancelInvoke("DelayedResetCamera");
		Invoke ("DelayedResetCamera", _amimationTime);		
	}
	
	public void JumpDownLow(){
		PrepareCameraForNewAnimation();
		Vector3 followPosition 	= new Vector3(2.43f, 2f, 0f);
		Vector3 lookPosition 	= new Vector3(0,0, 1.3f);
		

		ChangeTargetPosition(followPosition, 0.5f, Space.Self);
		ChangeLookatPosition(lookPosition, 0.5f, Space.Self);
		
		CancelInvoke("DelayedResetCamera");
		Invoke ("DelayedResetCamera", 1.3f);		
	}
	
	public void PreJumpDownLongCamera(){
		// Enters intro mode and moves the follow point above and behind over 0.8 seconds; nothing
		// here schedules a reset or leaves intro mode.
		GameMode.Instance.ToggleIntroMode(true);
		ChangeSmooth(12f, 0.8f);
		ChangeTargetPosition(new Vector3(0, 2.0f, -1.0f), 0.8f, Space.Self);
		ChangeLookatPosition(new Vector3(0, 0.3f, 0.7f), 0.8f, Space.Self);
	}

	public void JumpDownLongCameraPart2(){		
		avoidChangePathCameraChange = false;
		ChangeSmooth(5f, 0.5f);
		ChangeTargetPosition(new Vector3(1f, 0.4f, -1.0f), 0.4f, Space.Self);
		ChangeLookatPosition(new Vector3(0, 0.8f, 0.7f), 0.4f, Space.Self);
	}
		
	/// <summary>
	/// Clears the lane-change block first so that the delayed ResetCamera actually moves the
	/// targets.
	/// </summary>
	public void LandingFromHighJump (float _delay){
		avoidChangePathCameraChange = false;
		StartCoroutine(LandingFromHighJumpCoroutine(_delay));
	}
	
	private IEnumerator LandingFromHighJumpCoroutine(float _delay){	
		yield return new WaitForSeconds(_delay);			
		ResetCamera(1f);
	}
		
	
	public void JumpDownLongCamera(){		
		ChangeSmooth(20f, 0.8f);
	}
	
	
	
	public void PreChangeZoneUp(){
		StartCoroutine(PreChangeZoneUpCoroutine());
	}
	/// <summary>
	/// Everything before the yield runs inside the StartCoroutine call itself, so the offsets are
	/// applied in the same frame.
	/// </summary>
	private IEnumerator PreChangeZoneUpCoroutine(){
		GameMode.Instance.ToggleIntroMode(true);
		ChangeTargetPosition(new Vector3(0f, 0.34f, -1.26f), 0.8f, Space.Self);
		ChangeLookatPosition(new Vector3(0.05f, 1.15f, 0.95f), 0.8f, Space.Self);
		yield return null;
	}
	
	public void ChangeZoneUpFlying(){	
		avoidChangePathCameraChange = false;
		ChangeSmooth(3f, 0.8f);
	}
	
	public void ChangeZoneUpFlyingMiddleAir(){
		ChangeSmooth(7f, 0.4f);
		ChangeTargetPosition(new Vector3(1f, 1.8f, -1.1f), 0.4f, Space.Self);
		ChangeLookatPosition(new Vector3(0.04f, 0.9f, 0.67f), 0.4f, Space.Self);
	}
	
	
	public void ChangeZoneUpLanding(){
		avoidChangePathCameraChange = false;
		ChangeSmooth(5f, 0.8f);
		ChangeTargetPosition(new Vector3(1f, 0.7f, -1.1f), 0.4f, Space.Self);
		ChangeLookatPosition(new Vector3(0, 0.9f, 0.67f), 0.4f, Space.Self);		
	}
	
	
	public void Landing(){
		avoidChangePathCameraChange = false;
		// Drops the follow point 2 units below its current value. No CancelInvoke runs first, so
		// an already pending DelayedResetCamera stays scheduled alongside this one.
		Vector3 followPosition 	= new Vector3(TargetToFollowPosition.x, TargetToFollowPosition.y -2f, TargetToFollowPosition.z);
		ChangeTargetPosition(followPosition, 0.3f, Space.Self);
		
		Invoke ("DelayedResetCamera", 0.6f);
	}
	
	//FLYING
	public void PrePreFlying(){
		// Blocks lane repositioning before killing the tweens, so FixePathCamera calls during the
		// flight only refresh the lane caches.
		avoidChangePathCameraChange = true;
		PrepareCameraForNewAnimation();
		Debug.Log("PRE PRE FLIYING");
	}
	
	public void BlockCameraPathChange(){
		avoidChangePathCameraChange = true;
		PrepareCameraForNewAnimation();
	}
	
	public void PreFlying(){
		PrepareCameraForNewAnimation();
		Vector3 followPosition 	= new Vector3(0, 3.0f, -0.7f);
		Vector3 lookPosition 	= new Vector3(0, 0, 0.7f);
		ChangeTargetPosition(followPosition, 0.5f, Space.Self);
		ChangeLookatPosition(lookPosition, 0.5f, Space.Self);
		ChangeRotationOffset(Vector3.zero, 0.3f);
		
		GameMode.Instance.ToggleIntroMode(true);
		
		Debug.Log("PRE FLIYING");
	}
	
	/// <summary>
	/// As an iterator, this runs only when started with StartCoroutine. It passes 150 to
	/// ChangeSmooth and waits the animation time, then stops fixed-update movement, pulls the
	/// follow point 3.4 back and sets the FOV to 50. After 2.2 more seconds it stops looking at the
	/// target, leaves intro mode and enters FlyingDown.
	/// </summary>
	public IEnumerator Flying(float _amimationTime){	
			
		ChangeSmooth(150f, 0.8f);
		yield return new WaitForSeconds (_amimationTime);
		fixedUpdateMovementEnabled = false;
		Vector3 position 	= new Vector3(0, 0f, -3.4f);
		
		
		ChangeTargetPosition(position, 0.5f, Space.Self);
		ChangeFov(50f, 0.5f);
		yield return new WaitForSeconds (2.2f);
		lookAtTarget = false;
			
		GameMode.Instance.ToggleIntroMode(false);	
		
		ChangeState(CAMERA_STATES.FlyingDown);
	}
	
	public IEnumerator LandAfterFly(float _amimationTime){
		avoidChangePathCameraChange = false;
		GameMode.Instance.ToggleIntroMode(true);
		lookAtTarget = true;
		ChangeFov(60f, 0.5f);
		// First passes the camera's own world position with zero duration, then a self-space
		// offset over 1 second. ResetCamera follows 0.4 seconds after the animation time.
		ChangeTargetPosition(myTransform.position, 0f, Space.World);
		
		
		ChangeTargetPosition(new Vector3(0.14f, 0.16f, -1.6f), 1, Space.Self);
		ChangeLookatPosition(new Vector3(0f, 0.77f, 0.7f), 1, Space.Self);
		

		yield return new WaitForSeconds (_amimationTime + 0.4f);
		
		ResetCamera(1);
		
		GameMode.Instance.ToggleIntroMode(false);
	}
	
	
	//POWER UPS
	public void AfterBurnerCamera(){
		ChangeTargetPosition(new Vector3(1.4f, 1, -2.0f), 2f, Space.Self);
		ChangeLookatPosition(new Vector3(0, 0, 3f), 2f, Space.Self);
		ChangeRotationOffset(Vector3.zero, 0.3f);
		fixedUpdateMovementEnabled = false;
		ChangeSmooth(120f, 1.3f);
	}
	
	//CHANGE CORNERS   
	public void PreChangeDirection(){		
		ChangeRotationOffset(Vector3.zero, 0.3f);
		ChangeTargetPosition(Vector3.forward * -2.0f + Vector3.up * 2, 0.6f, Space.Self);
		ChangeLookatPosition(Vector3.up * 1.4f, 0.8f, Space.Self);
		// Unlike PreChangeDirectionOnePath, this also blocks lane repositioning until
		// ResetCameraExitFromCorner or another action clears the flag.
		avoidChangePathCameraChange = true;
	}
	public void PreChangeDirectionOnePath(){	
		ChangeRotationOffset(Vector3.zero, 0.3f);
		ChangeTargetPosition(Vector3.forward * -2.0f + Vector3.up * 2, 0.6f, Space.Self);
		ChangeLookatPosition(Vector3.up * 1.4f, 0.8f, Space.Self);
	}
	
	
	public void ChangeDirectionRight(){
	}
	
	public void ChangeDirectionLeft(){
	}
	
	//INTRO PREPARE CAMERA
	public void IntroPrepareCamera(){
		// introEnd2 makes this run only once. It aims at the Head object, enables following and
		// looking, unparents the camera and restores the far clip.
		if(GameMode.Instance.introEnd2 == false){
			ChangeLookatPosition(GameObject.Find("Head").transform.position, 0f, Space.World);
			Camera.main.GetComponent<RunbotCamera>().enabled = true;
			followTarget = true;
			lookAtTarget = true;
			smooth = 1f;
			// Below Medium quality the restored far clip is halved; for example, an original 1000
			// becomes 500.
			if((int)QualitySettingsConfigurator.Instance.currentQualitySetting < (int)QualitySettingsConfigurator.Quality.Medium){
				Camera.main.farClipPlane = farClipPlaneOriginalDistance * 0.5f;
			}else{
				Camera.main.farClipPlane = farClipPlaneOriginalDistance ;
			}
			Camera.main.GetComponent<SunShafts>().sunTransform = null;
			myTransform.parent = null;
			GameMode.Instance.introEnd2 = true;
		}
	}
	
	
	public void DelayedResetCamera(){			
		followTarget = true;
		lookAtTarget = true;		
		ResetCamera(1.0f);
	}
	
	//GAME OVER
	public void GameOver(){
		cameraBobbing.enabled = false;
	}
	
	public void FixePathCamera(GameMode.RUNNING_PATHS _current, GameMode.RUNNING_PATHS _new){		
		// Each lane's offsets are stored before the block check, so a later ResetCamera lands on
		// the lane the player actually ended on.
		float time = 0.5f;
		switch(_new){
			case GameMode.RUNNING_PATHS.Left:
				// Left sits 1.2 units further back than the base follow offset and uses the base
				// look-at offset.
				originalFollowLeft 	= originalFollowPosition + Vector3.forward * -1.2f;
				originalLookLeft 	= originalLookAtPosition;
				if(avoidChangePathCameraChange)	return;
				PrepareCameraForNewAnimation();
				ChangeTargetPosition(originalFollowLeft, time, Space.Self);
				ChangeLookatPosition(originalLookLeft, time, Space.Self);			
				break;
			case GameMode.RUNNING_PATHS.Center:
				originalFollowCenter 	= originalFollowPosition + Vector3.forward * -0.4f;
				// Center moves the follow point 0.4 back and the look-at point 0.6 right and 0.4
				// back.
				originalLookCenter 		= originalLookAtPosition + Vector3.right * 0.6f + Vector3.forward * -0.4f;
				if(avoidChangePathCameraChange)	return;
				PrepareCameraForNewAnimation();			
				// Coming from Left, the chain plays three 0.5-second tweens one after another, 1.5
				// seconds in total. The follow point swings through a spot 1 unit right and then
				// settles on the center offset; only then does the look-at point move.
				if(_current == GameMode.RUNNING_PATHS.Left){
					pathToCenterCameraChain = new TweenChain();
					Tween tween1 = new Tween(targetToFollow, time, new TweenConfig().localPosition(originalFollowPosition + Vector3.right * 1f + Vector3.forward * -0.4f,false));
					Tween tween2 = new Tween(targetToFollow, time, new TweenConfig().localPosition(originalFollowCenter,false));
					Tween tween3 = new Tween(targetToLookAt, time, new TweenConfig().localPosition(originalLookCenter,false));
					pathToCenterCameraChain.append(tween1).append(tween2).append(tween3).play();	
				}else{			
					ChangeTargetPosition(originalFollowCenter, time, Space.Self);
					ChangeLookatPosition(originalLookCenter, time, Space.Self);
				}
				break;
			case GameMode.RUNNING_PATHS.Right:
				originalFollowRight 	= originalFollowPosition + Vector3.forward * 0.2f;
				originalLookRight 		= originalLookAtPosition + Vector3.forward * 0.2f;
				if(avoidChangePathCameraChange)	return;
				PrepareCameraForNewAnimation();		
				ChangeTargetPosition(originalFollowRight, time, Space.Self);
				ChangeLookatPosition(originalLookRight, time, Space.Self);
				break;
		}
	}
	
	public void ResetCameraExitFromCorner(){
		avoidChangePathCameraChange = false;
		ResetCamera();
	}
	
	/// <summary>
	/// Destroys every tween it holds a reference to, including the base class's positionTween and
	/// lookAtTween. The Smooth tween started in ResetCamera is never stored, so it is not stopped
	/// here.
	/// </summary>
	private void PrepareCameraForNewAnimation(){
		if(resetTweenLookAt != null) resetTweenLookAt.destroy();
		if(resetTweenPosition != null) resetTweenPosition.destroy();
		if(positionTween != null) positionTween.destroy();
		if(lookAtTween != null) lookAtTween.destroy();
		if(pathToCenterCameraChain != null) pathToCenterCameraChain.destroy();
	}
	
	
	public void ResetCamera(){
		ResetCamera(0.4f);
	}
	
	public void ResetCamera(float _time){
		// Reparenting to the player happens even while lane changes are blocked; everything after
		// it is skipped in that case.
		targetToFollow.transform.parent = runbotPlayer.transform;
		targetToLookAt.transform.parent = runbotPlayer.transform;
		if(avoidChangePathCameraChange == false){
		Vector3 temporalFollowPosition = Vector3.zero;
		Vector3 temporalLookPosition = Vector3.zero;
		// Picks the cached offsets for the controller's current lane; a lane never passed to
		// FixePathCamera yields zero offsets.
		switch(runbotController.GetCurrentPath()){
			case GameMode.RUNNING_PATHS.Left:
				temporalFollowPosition = originalFollowLeft;
				temporalLookPosition = originalLookLeft;
				break;
			
			case GameMode.RUNNING_PATHS.Center:
				temporalFollowPosition = originalFollowCenter;
				temporalLookPosition = originalLookCenter;
				break;
			
			case GameMode.RUNNING_PATHS.Right:
				temporalFollowPosition = originalFollowRight;
				temporalLookPosition = originalLookRight;
				break;
		}
		
		if(GameMode.Instance.gameState != GameMode.GAME_STATE.INTRO){
			GameMode.Instance.ToggleIntroMode(false);
		}
		
		resetTweenPosition = Go.to(targetToFollow, _time, new TweenConfig().localPosition(temporalFollowPosition,false));
		// The look-at tween starts 0.3 seconds after the follow tween. Smooth, rotation offset and
		// FOV return to their original values over the same time.
		resetTweenLookAt = Go.to(targetToLookAt, _time, new TweenConfig().localPosition(temporalLookPosition,false).setDelay(0.3f));
		Go.to(this, _time, new TweenConfig().floatProp("Smooth",originalSmooth,false));		
		ChangeRotationOffset(originalRotationOffset, _time);
		ChangeFov(originalFov, _time);
		lookAtTarget = true;
		followTarget = true;
		}
	}
	
	/// <summary>
	/// FlyingDown zeroes both position offsets and stops fixed-update movement, and Running
	/// re-enables that movement. The new state is stored in every case.
	/// </summary>
	private void ChangeState(CAMERA_STATES _stateToChange){
		switch(_stateToChange){
			case CAMERA_STATES.Running:
				fixedUpdateMovementEnabled = true;
				break;
			case CAMERA_STATES.FlyingDown:
				lookAtPositionOffset 	= Vector3.zero;
				followPositionOffset 	= Vector3.zero;
				fixedUpdateMovementEnabled = false;
				break;
		}
		currenState = _stateToChange;
	}

	public void ChangeCameraToFlyMode(Vector3 _cameraFixedOrigin, Vector3 _axisToRestric){
		SetFixedAxis(true, _axisToRestric, _cameraFixedOrigin);
	}
	
	public void ChangeCameraToNormalMode(){
		ClearFixedAxis();		
		ChangeState(CAMERA_STATES.Running);
	}
	
	public void ChangeCameraFromHelicopterToNormal(){
		ChangeState(CAMERA_STATES.Running);
		avoidChangePathCameraChange = false;
		ResetCamera();
	}
	
	public void ChangeCameraToHelicopterMode(){
		// A call with no arguments binds to this overload rather than to the optional-parameter
		// one, and it always uses intro mode.
		ChangeCameraToHelicopterMode(true);
	}
	
	public void ChangeCameraToHelicopterMode(bool _introMode = true){
		ChangeState(CAMERA_STATES.Helicopter);
		avoidChangePathCameraChange = true;
		StartCoroutine(ChangeCameraToHelicopterModeCoroutine(_introMode));
	}
	
	/// <summary>
	/// When requested, intro mode stays on for 3 seconds after the 0.8-second move is started.
	/// </summary>
	private IEnumerator ChangeCameraToHelicopterModeCoroutine(bool _introMode){
		if(_introMode){
			GameMode.Instance.ToggleIntroMode(true);
		}
		ChangeTargetPosition(new Vector3(2.23f, 1.18f, -1.9f), 0.8f, Space.Self);
		ChangeLookatPosition(new Vector3(1.89f, 2.5f, 2.2f), 0.8f, Space.Self);
		yield return new WaitForSeconds(3f);
		if(_introMode){
			GameMode.Instance.ToggleIntroMode(false);
		}
	}
	
	/// <summary>
	/// Runs only as a coroutine. It moves the look-at point to a height of 1, then 0.34 seconds
	/// later moves the follow point to a forward offset of 3.7.
	/// </summary>
	public IEnumerator LookAtHelicopterBehindYou(Transform _helicopter){
		ChangeLookatPosition(new Vector3(0f, 1f, 0), 0.6f, Space.Self);
		yield return new WaitForSeconds(0.34f);		
		ChangeTargetPosition(new Vector3(1f, 0.3f, 3.7f), 0.6f, Space.Self);
	}
}
