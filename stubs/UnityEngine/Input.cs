// Engine stand-in: Input as state that the host (Player, tests) sets between frames: keys, mouse
// buttons and position, touches and acceleration. Down and up edges are worked out per frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Host calls between frames fill keys, buttons and touches; BeginFrame copies them into the
	/// per-frame snapshot that every Get method reads, and EndFrame keeps that snapshot as the
	/// previous frame.
	/// </summary>
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysLastFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysFrame = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] buttonsLastFrame = new bool[3];
		static readonly bool[] buttonsFrame = new bool[3];
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }

		#region Set by the host
		public static void SetKey(KeyCode _key, bool _pressed) { if (_pressed) keys.Add(_key); else keys.Remove(_key); }
		public static void SetMouseButton(int _button, bool _pressed) { buttons[_button] = _pressed; }
		/// <summary>The touches of the next frame.</summary>
		public static void SetTouches(params Touch[] _touches) { touchList = _touches ?? new Touch[0]; }
		#endregion

		public static bool GetKey(KeyCode _key) { return keysFrame.Contains(_key); }
		public static bool GetKeyDown(KeyCode _key) { return keysFrame.Contains(_key) && !keysLastFrame.Contains(_key); }
		public static bool GetKeyUp(KeyCode _key) { return !keysFrame.Contains(_key) && keysLastFrame.Contains(_key); }
		public static bool GetMouseButton(int _button) { return buttonsFrame[_button]; }
		public static bool GetMouseButtonDown(int _button) { return buttonsFrame[_button] && !buttonsLastFrame[_button]; }
		public static bool GetMouseButtonUp(int _button) { return !buttonsFrame[_button] && buttonsLastFrame[_button]; }

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int _index) { return frameTouches[_index]; }
		static Touch[] frameTouches = new Touch[0];


		internal static void BeginFrame()
		{
			keysFrame.Clear();
			keysFrame.UnionWith(keys);
			for (int i = 0; i < 3; i++) buttonsFrame[i] = buttons[i];
			// The same touches, with their phases unchanged, repeat every frame until the host
			// calls SetTouches again, whereas Unity reports each frame's touches from the device.
			frameTouches = touchList;
		}

		internal static void EndFrame()
		{
			keysLastFrame.Clear();
			keysLastFrame.UnionWith(keysFrame);
			for (int i = 0; i < 3; i++) buttonsLastFrame[i] = buttonsFrame[i];
		}

		internal static void Reset()
		{
			keys.Clear(); keysLastFrame.Clear(); keysFrame.Clear();
			for (int i = 0; i < 3; i++) buttons[i] = buttonsLastFrame[i] = buttonsFrame[i] = false;
			touchList = frameTouches = new Touch[0];
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310,
		Mouse0 = 323, Mouse1, Mouse2
	}
}
