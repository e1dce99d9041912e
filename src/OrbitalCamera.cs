/*
 * Orbits the camera around target using touch drags. Movement of the first touch builds up a speed
 * that decays after release, and that speed turns the yaw and pitch angles. The camera is then
 * placed distance units back along the rotation and aimed at target. Start takes the initial
 * angles from the current rotation and clamps distance once. LateUpdate does nothing while target
 * is missing or IgnoreInput is set.
 */
using UnityEngine;
 
public class OrbitalCamera : MonoBehaviour
{
	public Transform 	target;
	public float 		distance 		= 10.0f;
	
	public float 		yMinLimit 		= 1 ;
	public float 		yMaxLimit 		= 35;
	
	public float 		distanceMin 	= 8 ;
	public float 		distanceMax 	= 16;
	
	private float x = 0.0f;
    private float y = 0.0f;
    private float touchDistance;
    
    private float  		clampedSpeed 	= 500;
	private Vector2 	speed 			= Vector2.zero;
	
	public bool IgnoreInput{ get; set; }
	
    void Start () 
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		distance = Mathf.Clamp(distance + touchDistance*0.0001f, distanceMin, distanceMax);
		
		Vector3 negDistance	= new Vector3(0.0f, 0.0f, -distance);
		Vector3 position 	= transform.rotation * negDistance + target.position;
		transform.position 	= position;
		
		transform.LookAt(target);
	}
	
	void LateUpdate () 
	{
		if (target && !IgnoreInput) 
		{
			if (InputHandler.TouchCount > 0 && !IsTouchingUIControl() && InputHandler.Touches[0].phase == DeviceInput.Phase.Moved) {
				speed.x += InputHandler.Touches[0].deltaPosition.x * 20 * Time.deltaTime ;
				speed.y += InputHandler.Touches[0].deltaPosition.y * 20 * Time.deltaTime ;
			}
			else
			{
				// Without a moving touch, the speed eases toward zero by 3 times its value per
				// second, so the orbit coasts to a stop.
				speed.x += (0-speed.x) * 3 * Time.deltaTime;
				speed.y += (0-speed.y) * 3 * Time.deltaTime;
			}
			
			x 		+= Mathf.Clamp(speed.x,-clampedSpeed, clampedSpeed) * Time.deltaTime;
			// Vertical speed is subtracted, so dragging up lowers the pitch. The pitch is then
			// held between yMinLimit and yMaxLimit.
			y 		-= Mathf.Clamp(speed.y,-clampedSpeed, clampedSpeed) * Time.deltaTime;
			
			y 		= ClampAngle(y, yMinLimit, yMaxLimit);
			
			Quaternion rotation 	= Quaternion.Euler(y, x, 0);
			Vector3 negDistance	= new Vector3(0.0f, 0.0f, -distance);
			Vector3 position 		= rotation * negDistance + target.position;
			
			transform.position 	= position;
			
			transform.LookAt(target);
		}
	}
	
    public bool IsTouchingUIControl()
	{
        foreach (InputManager.TouchInfo ti in InputManager.touchInfo) 
		{
            if (ti.uicontrol != null) 
			{
                return true;
            }
        }
        return false;
    }
	
    /// <summary>
    /// Wraps an angle by one turn when it lies beyond ±360 and then clamps it; for example, 370
    /// becomes 10, which stays inside 1 to 35.
    /// </summary>
    static public float ClampAngle(float angle, float min, float max) 
	{
		if (angle < -360) angle += 360;
		if (angle > 360) angle -= 360;
        return Mathf.Clamp (angle, min, max);
    }
}
