/*
 * Reads the touches of the frame from Input, or the left mouse button as a single touch when no
 * finger is down, so drag code works the same on a device and in the editor. The data is read
 * once per frame, on the first access of that frame. The first access also makes a kept object
 * that reads the input on every frame after, so the mouse movement is always measured from the
 * frame before.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour
{
	private static InputHandler instance;
	private static DeviceInput.TouchData[] touches = new DeviceInput.TouchData[0];
	private static int lastReadFrame = -1;
	private static Vector3 lastMousePosition;

	public static int TouchCount
	{
		get
		{
			ReadInput();
			return touches.Length;
		}
	}

	public static DeviceInput.TouchData[] Touches
	{
		get
		{
			ReadInput();
			return touches;
		}
	}

	private void Update()
	{
		ReadInput();
	}

	private static void ReadInput()
	{
		if (instance == null)
		{
			instance = new GameObject("InputHandler").AddComponent<InputHandler>();
			DontDestroyOnLoad(instance.gameObject);
			lastMousePosition = Input.mousePosition;
		}

		if (lastReadFrame == Time.frameCount)
		{
			return;
		}
		lastReadFrame = Time.frameCount;

		if (Input.touchCount > 0)
		{
			touches = new DeviceInput.TouchData[Input.touchCount];
			for (int i = 0; i < touches.Length; i++)
			{
				Touch touch = Input.GetTouch(i);
				touches[i].phase = ToPhase(touch.phase);
				touches[i].deltaPosition = touch.deltaPosition;
			}
			return;
		}

		// A press starts with no delta.
		Vector3 mousePosition = Input.mousePosition;
		Vector3 mouseDelta = mousePosition - lastMousePosition;
		lastMousePosition = mousePosition;

		if (Input.GetMouseButtonDown(0))
		{
			touches = new DeviceInput.TouchData[1];
			touches[0].phase = DeviceInput.Phase.Began;
			touches[0].deltaPosition = Vector2.zero;
		}
		else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
		{
			touches = new DeviceInput.TouchData[1];
			touches[0].deltaPosition = new Vector2(mouseDelta.x, mouseDelta.y);
			if (Input.GetMouseButtonUp(0))
			{
				touches[0].phase = DeviceInput.Phase.Ended;
			}
			else if (mouseDelta != Vector3.zero)
			{
				touches[0].phase = DeviceInput.Phase.Moved;
			}
			else
			{
				touches[0].phase = DeviceInput.Phase.Stationary;
			}
		}
		else
		{
			touches = new DeviceInput.TouchData[0];
		}
	}

	private static DeviceInput.Phase ToPhase(TouchPhase _phase)
	{
		switch (_phase)
		{
			case TouchPhase.Began:
				return DeviceInput.Phase.Began;
			case TouchPhase.Moved:
				return DeviceInput.Phase.Moved;
			case TouchPhase.Ended:
				return DeviceInput.Phase.Ended;
			case TouchPhase.Canceled:
				return DeviceInput.Phase.Canceled;
			default:
				return DeviceInput.Phase.Stationary;
		}
	}
}
