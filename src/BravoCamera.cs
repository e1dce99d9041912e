/*
 * Base for cameras that chase one transform and aim at another, each with an offset, moved in
 * FixedUpdate or LateUpdate depending on fixedUpdateMovementEnabled. Awake records the starting
 * target positions, smoothing and rotation offset so ResetCamera can tween back to them, snaps the
 * camera into place and wraps it in a helper parent used only for shaking. GoKit tweens move the
 * targets or animate Fov, Smooth and RotationOffset through their properties, while Shake jitters
 * the helper parent and iTween restores its rotation afterwards.
 */
using UnityEngine;


public abstract class BravoCamera : MonoBehaviour {
	public Transform targetToFollow;
	public Transform targetToLookAt;
	public bool followTarget, lookAtTarget;
	public float smooth;
	public Vector3 rotationOffset;
	public Vector3 followPositionOffset, lookAtPositionOffset;
	public bool localLookAtUpVector;
	
	public bool fixedAxis;
	public Vector3 fixedAxisConfiguration;
	
	public Vector3 TargetToFollowPosition{
		get{
			return targetToFollow.transform.localPosition;
		}
		set{
			targetToFollow.transform.localPosition = value;
		}
	}
	
	public Vector3 TargetToLookAtPosition{
		get{
			return targetToLookAt.transform.localPosition;
		}
		set{
			targetToLookAt.transform.localPosition = value;
		}
	}
	
	public float Smooth{
		get{
			return smooth;
		}
		set{
			smooth = value;
		}
	}
	
	public float Fov{
		get{
			return GetComponent<Camera>().fieldOfView;
		}
		set{
			GetComponent<Camera>().fieldOfView = value;
		}
	}
	
	public Vector3 RotationOffset{
		get{
			return rotationOffset;
		}
		set{
			rotationOffset = value;
		}
	}
	
	protected Transform myTransform;
	protected Vector3 originalFollowPosition, originalLookAtPosition;
	protected float originalSmooth, originalFov;
	protected Vector3 originalRotationOffset;
	protected bool fixedUpdateMovementEnabled = true;
	protected Vector3 referencePosition;
	
	protected float shakeDecay;
	protected float shakeIntensity;
	protected bool shakeEnabled;
	protected Quaternion cameraRotationBeforeShake;
	protected bool shakeRotation;
	protected Transform shakeParent;
	
	protected virtual void Awake() {
		myTransform = transform;
		
		// Local positions of both targets are stored here and restored by ResetCamera.
		originalFollowPosition = TargetToFollowPosition;
		originalLookAtPosition = TargetToLookAtPosition;
		originalSmooth = smooth;
		originalRotationOffset = rotationOffset;
		
		if(followTarget){
			myTransform.position = GetTargetPosition();
		}
		
		if(lookAtTarget){
			Vector3 myLookAtVector = (GetLookAtPosition()-myTransform.position).normalized;
			myTransform.forward = myLookAtVector;
		}
		
		//Camera shake initialization
		shakeParent = new GameObject().transform;
		// The camera becomes a child of this helper, so shaking moves the parent while follow and
		// look-at work on the camera itself.
		shakeParent.position = myTransform.position;
		shakeParent.rotation = myTransform.rotation;
		shakeParent.name = "CameraShakeHelper";
		myTransform.parent = shakeParent;
	}

	protected virtual void Start(){
		// Field of view is captured in Start rather than Awake, alongside the other originals used
		// by ResetCamera.
		originalFov = camera.fieldOfView;
	}
	
	protected virtual void Update() {
		
	}
	
	void LateUpdate(){
		// Follow and look-at run in exactly one loop, chosen by fixedUpdateMovementEnabled;
		// shaking always runs here.
		if(!fixedUpdateMovementEnabled){
			FollowTargetUpdate();		
			LookTargetUpdate();
		}
		
		ShakeAnimation();
	}
	
	void FixedUpdate(){
		if(fixedUpdateMovementEnabled){
			FollowTargetUpdate();
			
			LookTargetUpdate();
		}
	}
	
	private void FollowTargetUpdate(){
		if(followTarget){
			// Moves a fraction of the remaining distance each step: smooth 5 with a 0.02 second
			// step covers 10 percent. Inside FixedUpdate, Time.deltaTime gives the fixed step.
			myTransform.position = Vector3.Lerp(myTransform.position, GetTargetPosition(), Time.deltaTime * smooth);
		}
	}

	private void LookTargetUpdate(){
		if(lookAtTarget){
			Vector3 myLookAtVector = (GetLookAtPosition()-myTransform.position).normalized;
			// rotationOffset turns the aim direction before the look rotation is built; the turn
			// uses a fixed rate of 10, not smooth.
			myLookAtVector = Quaternion.Euler(rotationOffset)* myLookAtVector;
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(myLookAtVector, localLookAtUpVector ? myTransform.up : Vector3.up), Time.deltaTime *  10);
		}
	}

	private Vector3 GetTargetPosition(){
		Vector3 myTargetPosition = Vector3.zero;
		if(fixedAxis){
			// Per axis, a 1 in fixedAxisConfiguration takes target plus offset and a 0 takes
			// referencePosition: target (3,2,7), config (1,0,1) and reference (0,5,0) give
			// (3,5,7).
			myTargetPosition =  Vector3.Scale(targetToFollow.position + this.followPositionOffset, fixedAxisConfiguration) + 
				Vector3.Scale(referencePosition, Vector3.one - fixedAxisConfiguration);
		}
		else{
			myTargetPosition = targetToFollow.position + this.followPositionOffset ;
		}
		return myTargetPosition;
	}
	
	private Vector3 GetLookAtPosition(){
		return targetToLookAt.position + this.lookAtPositionOffset;
	}
	
	public void ChangeTargetPosition(Vector3 _newPosition, float _time, Space _space = Space.Self){
		// Any running tween is destroyed first, so only the latest request moves the target. A
		// time of 0 moves at once; a negative time only stops the old tween.
		if(positionTween != null){
			positionTween.destroy();
		}
		if(_space == Space.Self){
			if(_time > 0){
				positionTween = Go.to(targetToFollow, _time, new TweenConfig().localPosition(_newPosition).onComplete(ChangeTargetPositionEnded));
			}
			else if(_time == 0){
				targetToFollow.localPosition = _newPosition;
			}
		}
		else{
			if(_time > 0){
				positionTween = Go.to(targetToFollow, _time, new TweenConfig().position(_newPosition).onComplete(ChangeTargetPositionEnded));
			}
			else if(_time == 0){
				targetToFollow.position = _newPosition;
			}
		}
	}
	
	private void ChangeTargetPositionEnded(AbstractTween _tween){
		
	}
	
	public void ChangeLookatPosition(Vector3 _newPosition, float _time, Space _space = Space.Self){
		// Same rules as ChangeTargetPosition, applied to the look-at target.
		if(lookAtTween != null){
			lookAtTween.destroy();
		}
		if(_space == Space.Self){
			if(_time > 0){
				lookAtTween = Go.to(targetToLookAt, _time, new TweenConfig().localPosition(_newPosition).onComplete(ChangeLookatPositionEnded));
			}
			else if(_time == 0){
				targetToLookAt.localPosition = _newPosition;
			}
		}
		else{
			if(_time > 0){
				lookAtTween = Go.to(targetToLookAt, _time, new TweenConfig().position(_newPosition).onComplete(ChangeLookatPositionEnded));
			}
			else if(_time == 0){
				targetToLookAt.position = _newPosition;
			}
		}
	}
	
	private void ChangeLookatPositionEnded(AbstractTween _tween){
		
	}
	
	public void LookAt(Vector3 _direction, float _duration, Vector3 _up){
		Go.to(myTransform, _duration, new TweenConfig().rotation(Quaternion.LookRotation(_direction, _up).eulerAngles));
	}
	
	public void ChangeFov(float _targetFov, float _duration){
		// Tweens reach Fov, Smooth and RotationOffset by property name, so renaming those
		// properties breaks these calls.
		Go.to(this, _duration, new TweenConfig().floatProp("Fov", _targetFov, false));
	}
	
	public void ChangeSmooth(float _targetSmooth, float _duration){
		Go.to(this, _duration, new TweenConfig().floatProp("Smooth", _targetSmooth, false));
	}
	
	public void ChangeRotationOffset(Vector3 _targetRotationOffset, float _duration){
		Go.to(this, _duration, new TweenConfig().vector3Prop("RotationOffset", _targetRotationOffset, false));
	}
	
	public void Shake(float _intensity, bool _enableShakeRotation = false){
		// Ignored while a shake runs. Intensity drops 0.02 per LateUpdate, so 0.3 lasts 15 frames.
		if(!shakeEnabled){
			shakeIntensity = _intensity; 
			shakeDecay = 0.02f;
			cameraRotationBeforeShake = shakeParent.localRotation;
			originalPositionBeforeShake = shakeParent.position;
			shakeRotation = _enableShakeRotation;
			shakeEnabled = true;
		}
	}
	
	public void InitializeCameraShake(){
		shakeParent.position = myTransform.position;
		shakeParent.rotation = myTransform.rotation;
		myTransform.parent = shakeParent;
	}
	
	Vector3 originalPositionBeforeShake;
	void ShakeAnimation(){
		
		if(shakeIntensity > 0 && shakeEnabled){
			// Offsets the helper from its pre-shake position by a random point within a sphere of
			// radius shakeIntensity.
			shakeParent.position = originalPositionBeforeShake + Random.insideUnitSphere * shakeIntensity;
			
			if(shakeRotation){
				shakeParent.localRotation = new Quaternion(cameraRotationBeforeShake.x + Random.Range(-shakeIntensity, shakeIntensity) * .1f,
				                                     	  cameraRotationBeforeShake.y + Random.Range(-shakeIntensity, shakeIntensity) * .1f,
					                                      cameraRotationBeforeShake.z + Random.Range(-shakeIntensity, shakeIntensity) * .1f,
					                                      cameraRotationBeforeShake.w + Random.Range(-shakeIntensity, shakeIntensity) * .1f);
			}
			
			shakeIntensity -= shakeDecay;
		}
		else if(shakeIntensity <= 0 && shakeEnabled){
			// A rotation shake is eased back to the pre-shake local rotation over 0.6 seconds.
			shakeEnabled = false;
			if(shakeRotation){
				iTween.RotateTo(shakeParent.gameObject, iTween.Hash("rotation", cameraRotationBeforeShake.eulerAngles, "islocal", true, "time", 0.6f));
			}
		}
	}	
	
	public void ResetCamera(float _time){
		Go.to(targetToFollow, _time, new TweenConfig().localPosition(originalFollowPosition));
		Go.to(targetToLookAt, _time, new TweenConfig().localPosition(originalLookAtPosition));
		Go.to(this, _time, new TweenConfig().floatProp("Smooth", originalSmooth));
		ChangeFov(originalFov, _time);
		ChangeRotationOffset(originalRotationOffset, _time);
	}
	
	protected Tween positionTween, lookAtTween;
	
	/// <summary>
	/// Draws the follow point in green and the look-at point in blue; both targets must be
	/// assigned.
	/// </summary>
	void OnDrawGizmos(){
		//follow position
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(GetTargetPosition(), 0.4f);
		
		//lookAt position
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(GetLookAtPosition(), 0.4f);
		Gizmos.DrawLine(GetTargetPosition(), GetLookAtPosition());
	}
	
	/// <summary>
	/// As GetTargetPosition shows, components of _axisToFix set to 1 follow the target and those
	/// set to 0 stay at _referencePosition.
	/// </summary>
	public void SetFixedAxis(bool _fixedAxis, Vector3 _axisToFix, Vector3 _referencePosition){
		fixedAxis = _fixedAxis;
		fixedAxisConfiguration = _axisToFix;
		referencePosition = _referencePosition;
	}
	
	public void ClearFixedAxis(){
		fixedAxis = false;
	}
}
