/*
 * Drives the affected object along a Bezier spline over the event's duration and turns it toward a
 * look point. That point is lookAtTarget if set, else the matching point on a second spline, else
 * the path tangent. FireEvent saves the starting pose and builds the iterators. Then ProcessEvent,
 * fed by the sequencer, or FixedUpdate, when updateInPhysicsUpdate is set, places the object each
 * step. Both share accumulatedTime and initialPositionSet, and StopEvent or UndoEvent puts the
 * saved pose back and re-arms the initial snap.
 */
using UnityEngine;


[USequencerEventAttribute("Transform/Move object over spline")]
[USequencerFriendlyNameAttribute("Move object over spline")]
/// <summary> Move object over a spline </summary>
public class uMoveOverSpline : USEventBase
{

#pragma warning disable 0219

    /// <summary>Spline used as movement trajectory</summary>
    public BezierSplineComponent moveBezierSpline;
    /// <summary>Spline used as look-at trajectory</summary>
    public BezierSplineComponent lookBezierSpline;
    ///<summary>Transform target to look at</summary>
    public Transform lookAtTarget;
    ///<summary>Speed to look at another position in its path</summary>
    public float lookSpeed = 3;
    ///<summary>Does the object start looking instantly in the correct direction?</summary>
    public bool startLookingInstantly = true;
    ///<summary>UpVector</summary>
    public Vector3 upVector = Vector3.up;

    ///<summary>Are we using physiscUpdate for this spline?</summary>
    public bool updateInPhysicsUpdate;

    /// <summary>Iterator to move the object</summary>
    BaseSpline.SplineIterator moveIterator;
    /// <summary>Iterator to look at different targets</summary>
    BaseSpline.SplineIterator lookIterator;

    /// <summary>
    /// In sequencer mode this holds the running time of the previous ProcessEvent call. In physics
    /// mode it is the sum of fixed steps since the event fired.
    /// </summary>
    float accumulatedTime;

    bool initialPositionSet;

    Vector3 lookAtPosition = Vector3.zero;

    //Store the transformations
    Quaternion sourceRotation = Quaternion.identity;
    Vector3 sourcePosition = Vector3.zero;

    Transform lookTransform;
    /// <summary>Setup event method</summary>
    public override void FireEvent()
    {
        if (!moveBezierSpline)
        {
            Debug.LogWarning("The USMatchObjectEvent event does not provice a spline", this);
            return;
        }

        accumulatedTime = 0.0f;

        // Rotation is saved in local space and position in world space, the same spaces UndoEvent
        // writes them back in.
        sourceRotation = AffectedObject.transform.localRotation;
        sourcePosition = AffectedObject.transform.position;

        moveIterator = moveBezierSpline.Spline.GetIterator();
        moveIterator.SetTransform(moveBezierSpline.transform);

        if(lookBezierSpline != null)
        {
            lookIterator = lookBezierSpline.Spline.GetIterator();
            lookTransform = lookBezierSpline.transform;
        }

        // With startLookingInstantly the object snaps to the start of the path and faces its look
        // point at once, instead of turning toward it over the first steps.
        if (moveIterator != null && startLookingInstantly)
        {
            if (!initialPositionSet)
                SetInitialTransform();
        }
    }

    /// <summary>Event loop</summary>
    public override void ProcessEvent(float deltaTime)
    {
        if (!moveBezierSpline)
        {
            Debug.LogWarning("The USMatchObjectEvent event does not provice a a spline", this);

            return;
        }

        if (updateInPhysicsUpdate)
            return;

        // The value is passed on as an absolute offset along the spline, so deltaTime acts as the
        // running time since the event fired. For example, a spline of length 20, a Duration of 4
        // and a deltaTime of 1 give an offset of 5, a quarter of the way along.
        float timeDelta = (float)(moveBezierSpline.Spline.Length * deltaTime / Duration);

        if (moveIterator == null)
            return;

        if (startLookingInstantly)
        {
            if (!initialPositionSet)
                SetInitialTransform();
        }

        moveIterator.SetOffset(timeDelta);

        Vector3 lookAtDirection;
        if(lookAtTarget == null && lookBezierSpline != null)
        {
            timeDelta = (float)(lookBezierSpline.Spline.Length * deltaTime / Duration);
            lookIterator.SetOffset(timeDelta);
            // moveIterator was given the spline's transform in FireEvent but lookIterator was not,
            // so its point is turned into world space here.
            lookAtPosition = lookTransform.TransformPoint(lookIterator.GetPosition());
            lookAtDirection = (lookAtPosition - AffectedObject.transform.position).normalized;
        }
        else if(lookAtTarget != null)
        {
            lookAtPosition = lookAtTarget.position;
            lookAtDirection = (lookAtPosition - AffectedObject.transform.position).normalized;
        }
        else
        {
            // With neither a target nor a look spline, the object faces along its direction of
            // travel.
            lookAtDirection = moveIterator.GetTangent();
        }

        AffectedObject.transform.position = moveIterator.GetPosition();
        // This is the step since the previous call, kept positive so scrubbing backwards still
        // turns the object. Lerp clamps its factor at 1, so with lookSpeed 3 a step of 0.1 covers
        // 30% of the remaining turn and a step of 0.5 finishes it.
        float time = deltaTime - accumulatedTime;
        AffectedObject.transform.localRotation = Quaternion.Lerp(AffectedObject.transform.localRotation, Quaternion.LookRotation(lookAtDirection, upVector), Mathf.Abs(time) * lookSpeed);

        accumulatedTime = deltaTime;
    }


    void FixedUpdate()
    {
        if (!updateInPhysicsUpdate || !moveBezierSpline)
            return;

        // The offset comes from the time summed before this step, so the first physics step places
        // the object at offset 0.
        float timeDelta = (float)(moveBezierSpline.Spline.Length * accumulatedTime / Duration);

        if (moveIterator == null)
            return;

        if (startLookingInstantly)
        {
            if (!initialPositionSet)
                SetInitialTransform();
        }

        moveIterator.SetOffset(timeDelta);

        Vector3 lookAtDirection;
        if (lookAtTarget == null && lookBezierSpline != null)
        {
            timeDelta = (float)(lookBezierSpline.Spline.Length * accumulatedTime / Duration);
            lookIterator.SetOffset(timeDelta);
            
            lookAtPosition = lookTransform.TransformPoint(lookIterator.GetPosition());
            
            lookAtDirection = (lookAtPosition - AffectedObject.transform.position).normalized;
        }
        else if (lookAtTarget != null)
        {
            lookAtPosition = lookAtTarget.position;
            lookAtDirection = (lookAtPosition - AffectedObject.transform.position).normalized;
        }
        else
        {
            lookAtDirection = moveIterator.GetTangent();
        }

        AffectedObject.transform.position = moveIterator.GetPosition();
        // Each physics step turns by a fixed fraction, e.g. a 0.02 second step times lookSpeed 3
        // gives 6% of the remaining angle.
        AffectedObject.transform.localRotation = Quaternion.Lerp(AffectedObject.transform.localRotation, Quaternion.LookRotation(lookAtDirection, upVector), Time.fixedDeltaTime * lookSpeed);

        accumulatedTime += Time.fixedDeltaTime;
    }

    /// <summary>Undo logic upon stopping</summary>
    public override void StopEvent()
    {

        UndoEvent();
        // UndoEvent clears this too but returns early when the affected object is gone, so the
        // flag is cleared here as well.
        initialPositionSet = false;
    }

    public override void UndoEvent()
    {
        if (moveIterator == null)
            return;

        moveIterator = null;
        accumulatedTime = 0.0f;

        if (!AffectedObject)
            return;


        initialPositionSet = false;
        AffectedObject.transform.localRotation = sourceRotation;
        AffectedObject.transform.position = sourcePosition;
    }

    /// <summary>
    /// Sets the initial transform if not already started.
    /// </summary>
    void SetInitialTransform()
    {
        initialPositionSet = true;

        moveIterator.SetOffset(0.0f);
        AffectedObject.transform.position = moveIterator.GetPosition();

        Vector3 lookAtDirection;
        if (lookAtTarget == null && lookBezierSpline != null)
        {
            lookIterator.SetOffset(0.0f);
            lookAtPosition = lookTransform.TransformPoint(lookIterator.GetPosition());
            lookAtDirection = (lookAtPosition - AffectedObject.transform.position).normalized;
        }
        else if (lookAtTarget != null)
        {
            lookAtPosition = lookAtTarget.position;
            lookAtDirection = (lookAtPosition - AffectedObject.transform.position).normalized;
        }
        else
        {
            lookAtDirection = moveIterator.GetTangent();
        }

        AffectedObject.transform.localRotation = Quaternion.LookRotation(lookAtDirection, upVector);
    }

    /// <summary>
    /// Shows the last computed look point as a red sphere with a line from the object. It stays at
    /// the world origin until a target or look spline has set it.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(lookAtPosition, 0.2f);
        Gizmos.DrawLine(AffectedObject.transform.position, lookAtPosition);
    }

#pragma warning restore 0219
}
