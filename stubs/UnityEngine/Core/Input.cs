// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: what the player feeds for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3
	}

	public enum KeyCode
	{
		Space = 32
	}

	/// <summary>One finger on the screen.</summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		/// <summary>The mouse position in pixels for this frame.</summary>
		public static Vector3 mousePosition { get; set; }

		public static int touchCount
		{
			get { return current.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return current[index];
		}

		/// <summary>Whether the key was pressed this frame.</summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key);
		}

		/// <summary>Sets the touches of the next frame.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			current = touches ?? new Touch[0];
		}

		/// <summary>Presses a key for the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			keys.Add(key);
		}

		/// <summary>Forgets the frame's touches, keys and mouse position.</summary>
		internal static void Clear()
		{
			current = new Touch[0];
			keys.Clear();
			mousePosition = new Vector3(0, 0, 0);
		}
	}
}
