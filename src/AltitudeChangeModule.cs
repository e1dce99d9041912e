using UnityEngine;

public class AltitudeChangeModule : Module {
	
	public Vector3 forceForJump;
	
	public Transform nextModulePosition;
	
	/// <summary>
	/// The corner type is ignored; the next module always attaches at nextModulePosition.
	/// </summary>
	public override Vector3 GetNextModuleAttachPosition(CORNER_TYPE _cornerType)
	{
		//return the entrance of the next module relative to the connector provided
		Vector3 position = nextModulePosition.position;
		
		// Pushes this module's jump force to its obstacle as a side effect of being asked for the
		// attach point.
		if(transform.GetComponentInChildren<AltitudeJumpObstacle>() != null)
		{
			transform.GetComponentInChildren<AltitudeJumpObstacle>().jumpForce = forceForJump;
		}
		
		return position;
	}
}
