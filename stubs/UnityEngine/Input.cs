// Stand-in for UnityEngine.Input, Touch and KeyCode (Unity engine): input state that the host and
// tests set (stand-in members Set*/Press*/Release*); "Down"/"Up" last for the frame in which they were
// set. On Android the back key is KeyCode.Escape.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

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
		private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		private static readonly Dictionary<KeyCode, int> s_KeysDown = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<KeyCode, int> s_KeysUp = new Dictionary<KeyCode, int>();
		private static readonly bool[] s_Buttons = new bool[3];
		private static readonly int[] s_ButtonsDown = { -1, -1, -1 };
		private static readonly int[] s_ButtonsUp = { -1, -1, -1 };
		private static readonly List<Touch> s_Touches = new List<Touch>();

		public static Vector3 mousePosition { get; set; }
		public static int touchCount => s_Touches.Count;
		public static Touch GetTouch(int index) => s_Touches[index];

		// The frame in which a "Down"/"Up" set now is seen: the next frame that runs.
		private static int NextFrame => Time.frameCount + 1;

		public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_KeysDown.TryGetValue(key, out int f) && f == Time.frameCount;
		public static bool GetKeyUp(KeyCode key) => s_KeysUp.TryGetValue(key, out int f) && f == Time.frameCount;
		public static bool GetMouseButton(int button) => s_Buttons[button];
		public static bool GetMouseButtonDown(int button) => s_ButtonsDown[button] == Time.frameCount;
		public static bool GetMouseButtonUp(int button) => s_ButtonsUp[button] == Time.frameCount;

		/// <summary>Stand-in: presses a key; GetKeyDown is true during the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			s_Keys.Add(key);
			s_KeysDown[key] = NextFrame;
		}

		/// <summary>Stand-in: releases a key; GetKeyUp is true during the next frame.</summary>
		public static void ReleaseKey(KeyCode key)
		{
			s_Keys.Remove(key);
			s_KeysUp[key] = NextFrame;
		}

		/// <summary>Stand-in: presses a mouse button at a screen position (next frame sees Down).</summary>
		public static void PressMouseButton(int button, Vector3 position)
		{
			mousePosition = position;
			s_Buttons[button] = true;
			s_ButtonsDown[button] = NextFrame;
		}

		/// <summary>Stand-in: releases a mouse button at a screen position (next frame sees Up).</summary>
		public static void ReleaseMouseButton(int button, Vector3 position)
		{
			mousePosition = position;
			s_Buttons[button] = false;
			s_ButtonsUp[button] = NextFrame;
		}

		/// <summary>Stand-in: sets the current touches.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches.Clear();
			s_Touches.AddRange(touches);
		}

		internal static void ResetStandIn()
		{
			s_Keys.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			for (int i = 0; i < 3; i++)
			{
				s_Buttons[i] = false;
				s_ButtonsDown[i] = -1;
				s_ButtonsUp[i] = -1;
			}
			s_Touches.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		BackQuote = 96,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2
	}
}
