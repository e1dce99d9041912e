/*
 * Moves the affected object under newParent when the event fires, and puts back the old parent
 * when the event stops or is undone. The saved world pose is restored only when moveToParent
 * snapped the object onto the parent.
 */
using UnityEngine;


[USequencerEventAttribute("Transform/Change Parent")]
[USequencerFriendlyNameAttribute("Change GameObject Parent")]
/// <summary> Changes the object transform parent</summary>
public class uMakeParent : USEventBase
{
    /// <summary> Target transform</summary>
    public Transform newParent;
    /// <summary> Reset the local rotation and position after moving to the new parent transform</summary>
    public bool moveToParent;
    Transform originalParent;
    //Store the transformations
    Quaternion sourceRotation = Quaternion.identity;
    Vector3 sourcePosition = Vector3.zero;

    /// <summary> Setup method </summary>
    public override void FireEvent()
    {
        originalParent = AffectedObject.transform.parent;
        sourceRotation = AffectedObject.transform.rotation;
        sourcePosition = AffectedObject.transform.position;

        // Setting parent keeps the world position and rotation, so without moveToParent the object
        // stays where it is and undo needs no pose restore.
        AffectedObject.transform.parent = newParent;

        if (moveToParent)
        {
            // Zero local angles and position place the object exactly on the new parent's origin
            // and orientation.
            AffectedObject.transform.localEulerAngles = Vector3.zero;
            AffectedObject.transform.localPosition = Vector3.zero;
        }
    }
    /// <summary> Process event method </summary>
    public override void ProcessEvent(float deltaTime)
    {

    }

    /// <summary>Undo Method</summary>
    public override void StopEvent()
    {
        UndoEvent();
    }

    //Reset the transform values
    /// <summary> Undo event method </summary>
    public override void UndoEvent()
    {
        // The affected object may already be destroyed when the sequence stops, and Unity's null
        // check catches that.
        if (!AffectedObject)
            return;

        AffectedObject.transform.parent = originalParent;
        if (moveToParent)
        {
            AffectedObject.transform.rotation = sourceRotation;
            AffectedObject.transform.position = sourcePosition;
        }
    }
}
