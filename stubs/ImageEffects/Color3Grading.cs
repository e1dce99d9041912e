// Stand-in for the 3D colour grading image effect: a component that can be turned on and off; nothing
// is drawn.
using UnityEngine;

public class Color3Grading : MonoBehaviour
{
}
