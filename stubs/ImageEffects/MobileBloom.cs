// Stand-in for the mobile bloom image effect: a component that can be turned on and off; nothing is
// drawn.
using UnityEngine;

public class MobileBloom : MonoBehaviour
{
}
