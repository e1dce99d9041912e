using UnityEngine;

public class CornerObstacle : Obstacle {
    public Transform turnPointLeft;
    public Transform turnPointRight;
    public Transform nextModuleLeftPosition;
    public Transform nextModuleRightPosition;
}
