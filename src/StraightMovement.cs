using UnityEngine;

public class StraightMovement : AbstractMovement {

	// Public vars
	public Vector3 velocity = Vector3.zero;

	// Main function
	protected override void Update () 
	{
		// Call base updaet function (checks for lifetime)
		base.Update ();

		// Move an actual transform
		myTransform.Translate(velocity * Time.deltaTime, Space.Self);
	}
}
