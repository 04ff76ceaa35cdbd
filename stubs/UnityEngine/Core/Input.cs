// Stand-in for the Unity engine's Input: keys, buttons and axes by Unity's default names, mouse, typed text and (absent) touches, all set by the host through the stand-in-only setters below.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private sealed class VirtualAxis
		{
			public KeyCode[] positive;
			public KeyCode[] negative;

			public VirtualAxis(KeyCode[] positive, KeyCode[] negative)
			{
				this.positive = positive;
				this.negative = negative;
			}
		}

		private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_ReleaseNextFrame = new HashSet<KeyCode>();
		private static readonly Queue<char> s_TypedText = new Queue<char>();
		private static string s_InputString = "";
		private static Vector3 s_MousePosition;

		/// Unity's default input axes (Edit > Project Settings > Input).
		private static readonly Dictionary<string, VirtualAxis> s_Axes = new Dictionary<string, VirtualAxis>
		{
			{ "Horizontal", new VirtualAxis(new[] { KeyCode.RightArrow, KeyCode.D }, new[] { KeyCode.LeftArrow, KeyCode.A }) },
			{ "Vertical", new VirtualAxis(new[] { KeyCode.UpArrow, KeyCode.W }, new[] { KeyCode.DownArrow, KeyCode.S }) },
			{ "Fire1", new VirtualAxis(new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 }, new KeyCode[0]) },
			{ "Fire2", new VirtualAxis(new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 }, new KeyCode[0]) },
			{ "Fire3", new VirtualAxis(new[] { KeyCode.LeftShift, KeyCode.Mouse2, KeyCode.JoystickButton2 }, new KeyCode[0]) },
			{ "Jump", new VirtualAxis(new[] { KeyCode.Space, KeyCode.JoystickButton3 }, new KeyCode[0]) },
			{ "Submit", new VirtualAxis(new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 }, new KeyCode[0]) },
			{ "Cancel", new VirtualAxis(new[] { KeyCode.Escape, KeyCode.JoystickButton1 }, new KeyCode[0]) },
			{ "Mouse X", new VirtualAxis(new KeyCode[0], new KeyCode[0]) },
			{ "Mouse Y", new VirtualAxis(new KeyCode[0], new KeyCode[0]) },
			{ "Mouse ScrollWheel", new VirtualAxis(new KeyCode[0], new KeyCode[0]) }
		};

		#region Keys

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		public static bool anyKey { get { return s_Held.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }
		/// <summary>
		/// Here this holds at most one character per frame, set by BeginFrame, whereas Unity's
		/// inputString holds every character typed during the frame.
		/// </summary>
		public static string inputString { get { return s_InputString; } }

		/// Unity's key names for GetKey(string): "a", "space", "left shift", "up", "[1]", "mouse 0"...
		private static KeyCode KeyFromName(string name)
		{
			KeyCode key;
			string compact = name.Replace(" ", "");
			switch (name)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
			}
			if (name.Length == 1 && char.IsDigit(name[0]))
			{
				return KeyCode.Alpha0 + (name[0] - '0');
			}
			if (name.StartsWith("[") && name.EndsWith("]") && name.Length == 3 && char.IsDigit(name[1]))
			{
				return KeyCode.Keypad0 + (name[1] - '0');
			}
			if (name.StartsWith("mouse "))
			{
				return KeyCode.Mouse0 + int.Parse(name.Substring(6));
			}
			if (Enum.TryParse(compact, true, out key))
			{
				return key;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		#endregion

		#region Buttons and axes

		private static VirtualAxis Axis(string name)
		{
			VirtualAxis axis;
			if (!s_Axes.TryGetValue(name, out axis))
			{
				throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			}
			return axis;
		}

		private static bool Any(KeyCode[] keys, HashSet<KeyCode> set)
		{
			foreach (KeyCode k in keys)
			{
				if (set.Contains(k))
				{
					return true;
				}
			}
			return false;
		}

		public static bool GetButton(string buttonName) { return Any(Axis(buttonName).positive, s_Held); }
		public static bool GetButtonDown(string buttonName) { return Any(Axis(buttonName).positive, s_Down); }
		public static bool GetButtonUp(string buttonName) { return Any(Axis(buttonName).positive, s_Up); }

		/// <summary>
		/// Mouse X, Mouse Y and Mouse ScrollWheel have no keys here, so they always read 0, whereas
		/// Unity gives the mouse movement and scroll for them.
		/// </summary>
		public static float GetAxisRaw(string axisName)
		{
			VirtualAxis axis = Axis(axisName);
			return (Any(axis.positive, s_Held) ? 1f : 0f) - (Any(axis.negative, s_Held) ? 1f : 0f);
		}

		/// <summary>
		/// This gives the raw -1, 0 or 1 at once, whereas Unity's GetAxis eases toward that value
		/// through each axis's sensitivity and gravity, so a keyboard axis ramps over several
		/// frames.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		#endregion

		#region Mouse and touch

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		/// <summary>
		/// No touch is ever reported here, even on a handheld platform, whereas Unity on a touch
		/// device reports the screen's touches; so GetTouch fails for every index.
		/// </summary>
		public static bool touchSupported { get { return false; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		/// A handheld device is held as its screen's shape gives: in landscape on a wide screen. Elsewhere (a PC player, a console) Unknown.
		public static DeviceOrientation deviceOrientation
		{
			// PortraitUpsideDown, LandscapeRight, FaceUp and FaceDown never occur here because
			// only the screen's shape decides, whereas Unity reads the device's sensors.
			get { return !Application.isMobilePlatform ? DeviceOrientation.Unknown : Screen.width > Screen.height ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait; }
		}

		#endregion

		#region Host setters (stand-in only)

		/// Resolves a KeyCode name ("Return", "a", "Mouse0") or a button/axis name ("Submit": its first key; "Horizontal": its positive key, "-Horizontal": its negative key).
		public static bool TryResolve(string name, out KeyCode key)
		{
			VirtualAxis axis;
			bool negative = name.StartsWith("-");
			string axisName = negative ? name.Substring(1) : name;
			if (s_Axes.TryGetValue(axisName, out axis))
			{
				KeyCode[] keys = negative ? axis.negative : axis.positive;
				key = keys.Length > 0 ? keys[0] : KeyCode.None;
				return keys.Length > 0;
			}
			if (!negative && Enum.TryParse(name, true, out key) && !int.TryParse(name, out int _))
			{
				return true;
			}
			try
			{
				key = KeyFromName(name);
				return true;
			}
			catch (ArgumentException)
			{
				key = KeyCode.None;
				return false;
			}
		}

		/// Presses a key for one frame: down in the next frame, released (up) in the frame after.
		public static void Press(KeyCode key)
		{
			Hold(key);
			s_ReleaseNextFrame.Add(key);
		}

		/// Holds a key down until Release.
		public static void Hold(KeyCode key)
		{
			if (!s_Held.Contains(key))
			{
				s_Held.Add(key);
				s_Down.Add(key);
			}
			s_ReleaseNextFrame.Remove(key);
		}

		/// Releases a held key: up in the next frame.
		public static void Release(KeyCode key)
		{
			if (s_Held.Remove(key))
			{
				s_Up.Add(key);
			}
			s_ReleaseNextFrame.Remove(key);
		}

		/// Moves the mouse, in screen pixels from the bottom left.
		public static void SetMousePosition(float x, float y)
		{
			s_MousePosition = new Vector3(x, y, 0f);
		}

		/// Queues text for inputString, one character a frame; letters, digits and space also press their key.
		public static void Type(string text)
		{
			foreach (char ch in text)
			{
				s_TypedText.Enqueue(ch);
			}
		}

		/// Whether typed text is still waiting to be delivered.
		public static bool IsTyping { get { return s_TypedText.Count > 0; } }

		internal static void BeginFrame()
		{
			s_InputString = "";
			if (s_TypedText.Count > 0)
			{
				char ch = s_TypedText.Dequeue();
				s_InputString = ch.ToString();
				KeyCode key = KeyForChar(ch);
				if (key != KeyCode.None)
				{
					Press(key);
				}
			}
		}

		private static KeyCode KeyForChar(char ch)
		{
			char lower = char.ToLowerInvariant(ch);
			if (lower >= 'a' && lower <= 'z')
			{
				return KeyCode.A + (lower - 'a');
			}
			if (ch >= '0' && ch <= '9')
			{
				return KeyCode.Alpha0 + (ch - '0');
			}
			switch (ch)
			{
				case ' ': return KeyCode.Space;
				case '\n': return KeyCode.Return;
				case '\b': return KeyCode.Backspace;
				case '-': return KeyCode.Minus;
				case '=': return KeyCode.Equals;
				default: return KeyCode.None;
			}
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			foreach (KeyCode key in s_ReleaseNextFrame)
			{
				if (s_Held.Remove(key))
				{
					s_Up.Add(key);
				}
			}
			s_ReleaseNextFrame.Clear();
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_ReleaseNextFrame.Clear();
			s_TypedText.Clear();
			s_InputString = "";
			s_MousePosition = Vector3.zero;
		}

		#endregion
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}
}
