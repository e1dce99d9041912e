/*
 * Base for touchable controls: subclasses override the empty touch hooks and the Enable property,
 * whose value lives in _controlEnable and starts as true.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UIControl : MonoBehaviour
{
	[HideInInspector]
	public Vector3 relativeHitPosition ;
	
	protected Transform myTransform;
	protected bool _controlEnable = true;
	
	[HideInInspector]
	public List<int> touchesIds = new List<int>( 5 );

	[HideInInspector]
	public Plane collisionPlane = new Plane(new Vector3(), 0);
	
	public virtual bool Enable { get {return _controlEnable;}
	set{ _controlEnable = value;}
	}

	private void Awake ()
	{
		myTransform = transform;
	}
	
	private void Start ()
    {
	}

    public void UpdateMovableFinger()
    {
        if ( touchesIds.Count > 0 )
        {
            // Only the first tracked touch counts: an object at (5, 2, 0) hit at (3, 1, 0) stores
            // (2, 1, 0). With no touches, the previous value stays.
            relativeHitPosition = transform.position - InputManager.touchInfo[touchesIds[0]].collPoint;
        }
    }
	
	public virtual void OnTouchDown ( InputManager.TouchCollision _collisionInfo )
	{

	}
	
	public virtual void OnTouchMoved( InputManager.TouchCollision _collisionInfo, Vector3 _newPosition )
	{
	
	}
	
	public virtual void OnTouchUp ( InputManager.TouchCollision _collisionInfo )
	{
	
	}
	
	public virtual void OnTouchCancelled()
	{
	
	}
}
