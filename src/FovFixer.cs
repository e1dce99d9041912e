using UnityEngine;

public class FovFixer : MonoBehaviour 
{

	/// <summary>
	/// Defines the possible adjust modes.
	/// </summary>
	public enum ADJUST_MODE
	{
		/// <summary>
		/// The camera keeps the original fov according to the width.
		/// </summary>
		FIXED_W = 0,

		/// <summary>
		/// The camera keeps the original height size.
		/// </summary>
		FIXED_H,

		/// <summary>
		/// The camera keeps the minium amount of both width and height size.
		/// </summary>
		FIXED_MINIMUM
	}

	public ADJUST_MODE adjustMode;

	public float originalW = 1024.0f;
	public float originalH = 768.0f;

	private float originalFovH;
	private float originalFovV;
	private float originalAspectRatio;

	private Camera cam;

	private int w;
	private int h;

	private ADJUST_MODE previous_mode;

	/// <summary>
	/// Original horizontal and vertical FOVs and ortho size come from the design resolution,
	/// default 1024x768.
	/// </summary>
	void Awake ()
	{
		cam = camera;
		if ( cam == null)
			Debug.LogError ("FovFixer needs a camera");
		originalAspectRatio = originalW/ originalH;
		
		w = (int)originalW;
		h = (int)originalH;
		previous_mode = adjustMode;

		// Horizontal FOV in radians from the vertical one; at 4:3 and 60 degrees this is about
		// 1.71 radians.
		originalFovH = (2.0f * Mathf.Atan( originalAspectRatio * Mathf.Tan(cam.fieldOfView/2.0f * 0.01745329f)));
		originalFovV = cam.fieldOfView;

		// Ortho size is half the design height in world units, so one unit matches one design
		// pixel.
		originalOrthoSize = originalH / 2;
	}

	private float originalOrthoSize;

	void Start ()
	{
		Fit();
	}
	
	private void Fit()
	{
		w = Screen.width;
		h = Screen.height;
		previous_mode = adjustMode;

		float screenAspectRatio = (float)Screen.width/ (float)Screen.height; 

		if( camera.orthographic )
		{
			switch (adjustMode)
			{
				//Mode: The width of the camera is fixed, the height is automatically calculated.
			case ADJUST_MODE.FIXED_W:
				
				// E.g. a 16:9 screen on a 4:3 design gives 384 / (1.778 / 1.333) = 288, keeping
				// the design width visible.
				cam.orthographicSize = ( originalOrthoSize / ( screenAspectRatio / originalAspectRatio ));
								
				break;
				//Mode: The height of the camera is fixed, the width is automatically calculated.
			case ADJUST_MODE.FIXED_H:
				
				cam.orthographicSize = originalOrthoSize;

				break;
				//Mode: Both the width and height of the camera are fixed. The fixed values are calculated as always ensuring that no content will be missed when adjusting the device's screen.
			case ADJUST_MODE.FIXED_MINIMUM:
				
				// Narrower screens widen the view to keep the full width; wider ones keep the
				// height, so no design content is cut.
				if( screenAspectRatio < originalAspectRatio )
				{
					cam.orthographicSize = originalOrthoSize / ( screenAspectRatio / originalAspectRatio );
				}
				else
				{
					cam.orthographicSize = originalOrthoSize;
				}
				
				break;
			}			
		}
		else
		{
			switch (adjustMode)
			{
			    //Mode: The width of the camera is fixed, the height is automatically calculated.
			case ADJUST_MODE.FIXED_W:
				
				
				// Rebuilds the vertical FOV in degrees from the stored horizontal FOV in radians.
				cam.fieldOfView = 2 * Mathf.Atan( Mathf.Tan( originalFovH / 2 )  / screenAspectRatio) * 57.29578f;
				
				break;
			    //Mode: The height of the camera is fixed, the width is automatically calculated.
			case ADJUST_MODE.FIXED_H:
				
				cam.fieldOfView = originalFovV;
				
				break;
				//Mode: Both the width and height of the camera are fixed. The fixed values are calculated as always ensuring that no content will be missed when adjusting the device's screen.
			case ADJUST_MODE.FIXED_MINIMUM:
				
				if( screenAspectRatio < originalAspectRatio )
				{
					cam.fieldOfView = 2 * Mathf.Atan( Mathf.Tan( originalFovH / 2 ) / screenAspectRatio) * 57.29578f;
				}
				else
				{
					cam.fieldOfView = originalFovV;
				}
				
				break;
			}
			
		}
		

	}

	/// <summary>
	/// Returns the horizontal FOV in radians, not an orthographic size.
	/// </summary>
	public float GetOriginalOrtographicSize ()
	{
		return originalFovH;
	}

	void OnDrawGizmos ()
	{

		Vector3 dimension = new Vector3 (originalW, originalH, 1000);

		Gizmos.color = Color.red;

		Gizmos.DrawWireCube (transform.position + new Vector3(0f, 0f, dimension.z/2), dimension);	
	}

}
