/*
 * The touch data that InputHandler hands out, the same for a finger and for the mouse.
 */
using UnityEngine;

public static class DeviceInput
{
	public enum Phase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct TouchData
	{
		public Phase phase;

		/// <summary>
		/// Screen movement in pixels since the previous frame.
		/// </summary>
		public Vector2 deltaPosition;
	}
}
