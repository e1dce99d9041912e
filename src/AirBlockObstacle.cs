/*
 * Obstacle whose Initialize also reapplies a fixed local rotation.
 */
using UnityEngine;

public class AirBlockObstacle : Obstacle {

    public Vector3 rotation;

    public override void Initialize()
    {
        base.Initialize();
        transform.localEulerAngles = rotation;
    }

}
