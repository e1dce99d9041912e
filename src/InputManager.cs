/*
 * Sits on a camera that draws touchable controls (the HUD camera). Each frame it reads the touches,
 * or the left mouse button as finger 0 when no finger is down, casts a ray from its camera through
 * each one and drives the UIControl the ray hits first: a touch that begins on a control belongs to
 * it until the touch ends. Moving keeps calling OnTouchMoved with the point under the finger on
 * the control's collision plane while the ray still passes through the control; moving off it
 * cancels the touch. Lifting over the control calls OnTouchUp, lifting elsewhere cancels. The ray
 * only hits layers the camera draws. Nothing is read while ignoreInput is set.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	/// <summary>
	/// What a control gets with each touch event.
	/// </summary>
	public class TouchCollision
	{
		/// <summary>
		/// The ray from the camera through the touch point on this frame.
		/// </summary>
		public Ray touchRay;

		public TouchCollision(Ray _touchRay)
		{
			touchRay = _touchRay;
		}
	}

	/// <summary>
	/// The state of one finger: the control it touches, if any, and the last touched point.
	/// </summary>
	public class TouchInfo
	{
		public Vector3 collPoint;
		public UIControl uicontrol;
	}

	private const int MAX_TOUCHES = 5;

	/// <summary>
	/// One entry per finger id, shared by every InputManager in the scene.
	/// </summary>
	public static TouchInfo[] touchInfo = CreateTouchInfo();

	public bool ignoreInput;

	private Camera myCamera;

	/// <summary>
	/// Fingers whose control was touched through this manager's camera, so several managers can
	/// share touchInfo without taking each other's touches.
	/// </summary>
	private bool[] ownedTouches = new bool[MAX_TOUCHES];

	private Vector3 lastMousePosition;

	private static TouchInfo[] CreateTouchInfo()
	{
		TouchInfo[] info = new TouchInfo[MAX_TOUCHES];
		for (int i = 0; i < info.Length; i++)
		{
			info[i] = new TouchInfo();
		}
		return info;
	}

	#region Unity functions
	private void Awake()
	{
		myCamera = camera;
	}

	private void Update()
	{
		if (ignoreInput)
		{
			return;
		}

		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.fingerId < 0 || touch.fingerId >= MAX_TOUCHES)
				{
					continue;
				}

				switch (touch.phase)
				{
					case TouchPhase.Began:
						TouchDown(touch.fingerId, touch.position);
						break;
					case TouchPhase.Moved:
						TouchMoved(touch.fingerId, touch.position);
						break;
					case TouchPhase.Ended:
						TouchUp(touch.fingerId, touch.position);
						break;
					case TouchPhase.Canceled:
						TouchCancelled(touch.fingerId);
						break;
				}
			}
		}
		else
		{
			Vector3 mousePosition = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				TouchDown(0, mousePosition);
			}
			else if (Input.GetMouseButton(0) && mousePosition != lastMousePosition)
			{
				TouchMoved(0, mousePosition);
			}
			lastMousePosition = mousePosition;

			if (Input.GetMouseButtonUp(0))
			{
				TouchUp(0, mousePosition);
			}
		}
	}
	#endregion

	#region Touch phases
	private void TouchDown(int _fingerId, Vector3 _screenPosition)
	{
		// A finger that went down again without this manager seeing it lift is let go first.
		if (ownedTouches[_fingerId])
		{
			TouchCancelled(_fingerId);
		}

		Ray ray = myCamera.ScreenPointToRay(_screenPosition);
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, Mathf.Infinity, myCamera.cullingMask))
		{
			return;
		}

		UIControl control = hit.collider.GetComponent<UIControl>();
		if (control == null)
		{
			return;
		}

		ownedTouches[_fingerId] = true;
		touchInfo[_fingerId].uicontrol = control;
		touchInfo[_fingerId].collPoint = hit.point;

		// Drags are measured on a plane through the touched point, facing the camera.
		control.collisionPlane = new Plane(myCamera.transform.forward, hit.point);
		control.touchesIds.Add(_fingerId);

		control.OnTouchDown(new TouchCollision(ray));
	}

	private void TouchMoved(int _fingerId, Vector3 _screenPosition)
	{
		if (!ownedTouches[_fingerId])
		{
			return;
		}

		UIControl control = touchInfo[_fingerId].uicontrol;
		Ray ray = myCamera.ScreenPointToRay(_screenPosition);

		if (control == null || !IsOverControl(ray, control))
		{
			TouchCancelled(_fingerId);
			return;
		}

		float distance;
		control.collisionPlane.Raycast(ray, out distance);
		Vector3 newPosition = ray.GetPoint(distance);
		touchInfo[_fingerId].collPoint = newPosition;

		control.OnTouchMoved(new TouchCollision(ray), newPosition);
	}

	private void TouchUp(int _fingerId, Vector3 _screenPosition)
	{
		if (!ownedTouches[_fingerId])
		{
			return;
		}

		UIControl control = touchInfo[_fingerId].uicontrol;
		Ray ray = myCamera.ScreenPointToRay(_screenPosition);
		bool overControl = control != null && IsOverControl(ray, control);

		// The finger is let go before the control is told, so a handler that loads a scene or
		// blocks input finds no touch held.
		Release(_fingerId);

		if (overControl)
		{
			control.OnTouchUp(new TouchCollision(ray));
		}
		else if (control != null)
		{
			control.OnTouchCancelled();
		}
	}

	private void TouchCancelled(int _fingerId)
	{
		if (!ownedTouches[_fingerId])
		{
			return;
		}

		UIControl control = touchInfo[_fingerId].uicontrol;
		Release(_fingerId);

		if (control != null)
		{
			control.OnTouchCancelled();
		}
	}
	#endregion

	#region Helpers
	private void Release(int _fingerId)
	{
		UIControl control = touchInfo[_fingerId].uicontrol;
		if (control != null)
		{
			control.touchesIds.Remove(_fingerId);
		}

		touchInfo[_fingerId].uicontrol = null;
		ownedTouches[_fingerId] = false;
	}

	/// <summary>
	/// True while the ray still passes through the control's collider, even behind other
	/// colliders.
	/// </summary>
	private bool IsOverControl(Ray _ray, UIControl _control)
	{
		foreach (RaycastHit hit in Physics.RaycastAll(_ray))
		{
			if (hit.collider.gameObject == _control.gameObject)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
}
