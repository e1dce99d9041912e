// Stand-in for the standard sun shafts image effect: holds its settings; nothing is drawn.
using UnityEngine;

public class SunShafts : MonoBehaviour
{
	public Transform sunTransform;
	public float sunShaftIntensity = 1f;
}
