// Stand-in for the Unity engine's immediate-mode GUI (GUI.*), called from OnGUI in its rect coordinates (pixels, y down from the top of the screen).
// Labels, boxes, toggles and text fields drawn this frame are kept in a list that the host's `screen` command reads (DrawnThisFrame). A toggle
// flips when the left mouse button goes down inside its rect; a text field takes the keyboard focus when clicked (a click anywhere else drops it)
// or through FocusControl with the name given by SetNextControlName, and while focused takes the typed characters of Input.inputString ("\b"
// deletes one). GUI.changed tells whether a control changed its value this frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		// Stand-in only: a control drawn this frame, as the `screen` command lists it.
		public class DrawnControl
		{
			public string kind;
			public Rect rect;
			public string text;
			public bool hasKeyboardFocus;
		}

		private static readonly List<DrawnControl> s_Drawn = new List<DrawnControl>();

		private static int s_Frame = -1;

		private static GUISkin s_Skin;

		private static string s_NextControlName = string.Empty;

		private static bool s_HasFocus;

		private static string s_FocusedName = string.Empty;

		private static bool s_FocusedRectKnown;

		private static Rect s_FocusedRect;

		public static bool changed { get; set; }

		public static Color contentColor { get; set; } = Color.white;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					s_Skin = new GUISkin();
					s_Skin.name = "GameSkin";
				}
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		// Stand-in only: the labels, boxes, toggles and text fields drawn in the current frame (empty when no OnGUI drew any this frame).
		public static IList<DrawnControl> DrawnThisFrame
		{
			get { return s_Frame == Time.frameCount ? s_Drawn.AsReadOnly() : new List<DrawnControl>().AsReadOnly(); }
		}

		#region Frame and focus

		// The first GUI call of a frame starts the frame's list; a mouse press drops the keyboard focus (a text field under the mouse takes it back).
		private static void BeginControl()
		{
			if (s_Frame == Time.frameCount)
			{
				return;
			}
			s_Frame = Time.frameCount;
			s_Drawn.Clear();
			changed = false;
			if (Input.GetMouseButtonDown(0))
			{
				s_HasFocus = false;
			}
		}

		private static string TakeControlName()
		{
			string controlName = s_NextControlName;
			s_NextControlName = string.Empty;
			return controlName;
		}

		private static bool IsClickedThisFrame(Rect _rect)
		{
			if (!Input.GetMouseButtonDown(0))
			{
				return false;
			}
			Vector3 mouse = Input.mousePosition;
			return _rect.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
		}

		private static bool HasKeyboardFocus(string _controlName, Rect _rect)
		{
			if (!s_HasFocus || s_FocusedName != _controlName)
			{
				return false;
			}
			if (!s_FocusedRectKnown)
			{
				if (_controlName == string.Empty)
				{
					return false;
				}
				s_FocusedRectKnown = true;
				s_FocusedRect = _rect;
			}
			return s_FocusedRect.Equals(_rect);
		}

		private static void Record(string _kind, Rect _rect, string _text, bool _hasKeyboardFocus)
		{
			DrawnControl control = new DrawnControl();
			control.kind = _kind;
			control.rect = _rect;
			control.text = _text;
			control.hasKeyboardFocus = _hasKeyboardFocus;
			s_Drawn.Add(control);
		}

		public static void SetNextControlName(string name)
		{
			s_NextControlName = name ?? string.Empty;
		}

		public static string GetNameOfFocusedControl()
		{
			return s_HasFocus ? s_FocusedName : string.Empty;
		}

		public static void FocusControl(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				s_HasFocus = false;
				return;
			}
			s_HasFocus = true;
			s_FocusedName = name;
			s_FocusedRectKnown = false;
		}

		#endregion

		#region Controls

		public static void Label(Rect position, string text)
		{
			Label(position, text, skin.GetStyle("Label"));
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			BeginControl();
			TakeControlName();
			Record("Label", position, text, false);
		}

		public static void Box(Rect position, string text)
		{
			BeginControl();
			TakeControlName();
			Record("Box", position, text, false);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			BeginControl();
			TakeControlName();
			if (IsClickedThisFrame(position))
			{
				value = !value;
				changed = true;
			}
			Record("Toggle", position, (value ? "[x] " : "[ ] ") + text, false);
			return value;
		}

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			BeginControl();
			string controlName = TakeControlName();
			text = text ?? string.Empty;

			if (IsClickedThisFrame(position))
			{
				s_HasFocus = true;
				s_FocusedName = controlName;
				s_FocusedRectKnown = true;
				s_FocusedRect = position;
			}

			bool isFocused = HasKeyboardFocus(controlName, position);
			if (isFocused)
			{
				string edited = text;
				foreach (char c in Input.inputString)
				{
					if (c == '\b')
					{
						if (edited.Length > 0)
						{
							edited = edited.Substring(0, edited.Length - 1);
						}
					}
					else if (c != '\n' && c != '\r')
					{
						edited += c;
					}
				}
				if (edited != text)
				{
					text = edited;
					changed = true;
				}
			}

			Record("TextField", position, text, isFocused);
			return text;
		}

		#endregion
	}
}
