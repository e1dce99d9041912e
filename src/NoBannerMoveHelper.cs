/*
 * Holds only an inspector-set quantity value and has no behavior of its own.
 */
using UnityEngine;

public class NoBannerMoveHelper : MonoBehaviour 
{
	public float quantity;
}
