// Stand-in for the Unity engine's input: Input (touches, mouse, keys, axes, accelerometer), Touch, TouchPhase
// and KeyCode. Nothing is read from a device: the host or a test sets the values, and the frame loop turns
// presses and releases into the one-frame Down and Up states. As on a device (simulateMouseWithTouches, on by
// default), the first three fingers also drive the mouse buttons of their index, and the mouse follows the first.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	// Only the keys the game names (Alpha0..Alpha9 stay in a row: the game counts from Alpha0).
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		B = 98,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
		Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
		Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4,
		Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9
	}

	// One finger on the screen; a test makes them with the constructor.
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;

		public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2))
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			this.deltaPosition = deltaPosition;
		}
	}

	public static class Input
	{
		static Touch[] s_vTouches = new Touch[0];
		static bool s_bTouchesFresh;

		// Keys and mouse buttons: held now (as set), pressed and released since the last frame, and this frame's view.
		static readonly HashSet<KeyCode> s_vHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_vPressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_vReleased = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_vFrameHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_vFrameDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_vFrameUp = new HashSet<KeyCode>();
		static readonly bool[] s_vMouseHeld = new bool[3];
		static readonly bool[] s_vMousePressed = new bool[3];
		static readonly bool[] s_vMouseReleased = new bool[3];
		static readonly bool[] s_vMouseFrameHeld = new bool[3];
		static readonly bool[] s_vMouseFrameDown = new bool[3];
		static readonly bool[] s_vMouseFrameUp = new bool[3];
		static readonly bool[] s_vTouchMouse = new bool[3];
		static readonly Dictionary<string, float> s_vAxes = new Dictionary<string, float>();

		// Device lying flat, screen up.
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;

		// Host and tests: the fingers on the screen from now on. A touch given as Began turns Stationary after
		// its first frame, Moved turns Stationary when not set again, Ended and Canceled ones leave after a frame.
		public static void SetTouches(params Touch[] touches)
		{
			s_vTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
			s_bTouchesFresh = true;
		}

		// Host and tests: mouse position and button 0.
		public static void SetMouse(Vector3 position, bool down)
		{
			mousePosition = position;
			SetMouseButton(0, down);
		}

		public static void SetMouseButton(int button, bool down)
		{
			if (s_vMouseHeld[button] == down)
				return;
			s_vMouseHeld[button] = down;
			if (down)
				s_vMousePressed[button] = true;
			else
				s_vMouseReleased[button] = true;
		}

		// Host and tests: a key held down or let go.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down ? !s_vHeld.Add(key) : !s_vHeld.Remove(key))
				return;
			if (down)
				s_vPressed.Add(key);
			else
				s_vReleased.Add(key);
		}

		public static void SetAxis(string axisName, float value) { s_vAxes[axisName] = value; }

		// Host and tests: everything let go, no fingers, axes at rest.
		public static void Clear()
		{
			s_vTouches = new Touch[0];
			s_vHeld.Clear();
			s_vPressed.Clear();
			s_vReleased.Clear();
			s_vFrameHeld.Clear();
			s_vFrameDown.Clear();
			s_vFrameUp.Clear();
			for (int i = 0; i < 3; i++)
				s_vMouseHeld[i] = s_vMousePressed[i] = s_vMouseReleased[i] = s_vMouseFrameHeld[i] = s_vMouseFrameDown[i] = s_vMouseFrameUp[i] = s_vTouchMouse[i] = false;
			s_vAxes.Clear();
			acceleration = new Vector3(0f, 0f, -1f);
			mousePosition = Vector3.zero;
		}

		// Called by the frame loop at the start of each frame.
		internal static void BeginFrame()
		{
			if (!s_bTouchesFresh)
			{
				List<Touch> v = new List<Touch>();
				foreach (Touch t in s_vTouches)
				{
					if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
						continue;
					Touch aged = t;
					aged.phase = TouchPhase.Stationary;
					aged.deltaPosition = Vector2.zero;
					v.Add(aged);
				}
				s_vTouches = v.ToArray();
			}
			s_bTouchesFresh = false;

			s_vFrameHeld.Clear();
			s_vFrameHeld.UnionWith(s_vHeld);
			s_vFrameDown.Clear();
			s_vFrameDown.UnionWith(s_vPressed);
			s_vFrameUp.Clear();
			s_vFrameUp.UnionWith(s_vReleased);
			s_vPressed.Clear();
			s_vReleased.Clear();
			for (int i = 0; i < 3; i++)
			{
				s_vMouseFrameHeld[i] = s_vMouseHeld[i];
				s_vMouseFrameDown[i] = s_vMousePressed[i];
				s_vMouseFrameUp[i] = s_vMouseReleased[i];
				s_vMousePressed[i] = s_vMouseReleased[i] = false;

				// A finger down from its Began frame to the frame before its Ended one.
				bool bTouch = i < s_vTouches.Length && s_vTouches[i].phase != TouchPhase.Ended && s_vTouches[i].phase != TouchPhase.Canceled;
				s_vMouseFrameHeld[i] |= bTouch;
				s_vMouseFrameDown[i] |= bTouch && !s_vTouchMouse[i];
				s_vMouseFrameUp[i] |= !bTouch && s_vTouchMouse[i];
				s_vTouchMouse[i] = bTouch;
			}
			if (s_vTouches.Length > 0)
				mousePosition = s_vTouches[0].position;
		}

		public static Touch[] touches { get { return (Touch[])s_vTouches.Clone(); } }

		public static int touchCount { get { return s_vTouches.Length; } }

		public static Touch GetTouch(int index) { return s_vTouches[index]; }

		public static bool GetMouseButton(int button) { return s_vMouseFrameHeld[button]; }

		public static bool GetMouseButtonDown(int button) { return s_vMouseFrameDown[button]; }

		public static bool GetMouseButtonUp(int button) { return s_vMouseFrameUp[button]; }

		public static bool GetKey(KeyCode key) { return s_vFrameHeld.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return s_vFrameDown.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return s_vFrameUp.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float f;
			return s_vAxes.TryGetValue(axisName, out f) ? f : 0f;
		}
	}
}
