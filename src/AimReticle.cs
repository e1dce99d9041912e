/*
 * Keeps a reticle sprite facing the main camera, pulses its scale between a fraction of its
 * starting size and that size, and snaps it each frame onto a followed target. Following ends
 * through UnTarget when the target leaves the hierarchy or its LifeModule reports a kill. UnTarget
 * then deactivates the reticle, and OnDisable drops the kill subscription.
 */
using UnityEngine;

public class AimReticle : MonoBehaviour 
{
	private Transform 				cameraTransform;
	private Transform 				myTransform;
	private Vector3 				originalScale;
	
	private bool					scaleUp;
	
	private LifeModule				lifeModule;
	private Transform				targetToFollow;

	public float 					pulseSpeed 				= 10.0f;
	public float					minScaleMultiplier		= 0.5f;

	//==========================================================================================
	// Methods:
	//==========================================================================================
	void Awake()
	{
		cameraTransform		= Camera.main.transform;
		myTransform 		= transform;
		
		originalScale 	= myTransform.localScale;
	}

	void Update()
	{
		// The negated up vector is passed as the up hint, so the reticle faces the camera with
		// that axis flipped.
		myTransform.LookAt(cameraTransform.position, -Vector3.up);
		
		if (targetToFollow != null)
		{
			if (!targetToFollow.gameObject.activeInHierarchy)
				UnTarget();
		}
		
		// Direction flips at the two bounds, compared on x only: original x 1 and
		// minScaleMultiplier 0.5 shrink until x ≤ 0.5, then grow until x ≥ 1.
		if(myTransform.localScale.x >= originalScale.x)
			scaleUp = false;

		if(myTransform.localScale.x <= originalScale.x * minScaleMultiplier)
			scaleUp = true;
	    
		if(scaleUp)
		{
			myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, originalScale, Time.deltaTime * pulseSpeed);
		}
		else
		{
			myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, Vector3.zero, Time.deltaTime * pulseSpeed);
		}
		
		if (targetToFollow != null)
			myTransform.position = targetToFollow.position;
	}

	public void SetTargetToFollow(Transform _targetToFollow)
	{
		targetToFollow 	= _targetToFollow;
		myTransform.position 	= _targetToFollow.position;
		
		if (lifeModule != null)
			lifeModule.OnKilled -= TargetKilled;
		lifeModule		= targetToFollow.GetComponent<LifeModule>();
		// The previous module's handler is removed above; the current one is removed in OnDisable.
		if (lifeModule != null)
			lifeModule.OnKilled += TargetKilled;
	}
	
	public void UnTarget()
	{
		targetToFollow = null;
		myTransform.parent = null;
		
		gameObject.SetActive(false);
	}
	
	void TargetKilled(GameObject _whoHasDied)
	{
		UnTarget();
	}
	
	void OnDisable()
	{
		if (lifeModule != null)
			lifeModule.OnKilled -= TargetKilled;
	}
}
