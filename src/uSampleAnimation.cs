/*
 * Jumps the object's default Animation clip to its end pose when the event fires, and stops the
 * animation when the event stops or is undone.
 */
using UnityEngine;


/// <summary>Samples an animation with uSequencer <see cref="USEventBase"/></summary>
[USequencerEventAttribute("Animation/Sample at last")]
[USequencerFriendlyNameAttribute("Animation. Sample al last")]
public class uSampleAnimation : USEventBase
{
    /// <summary> Event setup</summary>
    public override void FireEvent()
    {
        Animation animation = (Animation)AffectedObject.GetComponent<Animation>();
        // Setting the state's time to the clip length and calling Sample applies the last frame's
        // pose at once, before Play runs on from there.
        animation[animation.clip.name].time = animation.clip.length;
        animation.Sample();
        animation.Play();
    }
    /// <summary> Event loop</summary>
    public override void ProcessEvent(float deltaTime)
    {
    }
    /// <summary> Stops the event</summary>
    public override void StopEvent()
    {
        UndoEvent();
    }
    /// <summary> Stops the animation</summary>
    public override void UndoEvent()
    {
        Animation animation = (Animation)AffectedObject.GetComponent<Animation>();
        if (animation)
            animation.Stop();
    }
}
