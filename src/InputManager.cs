/*
 * The game's view of the player's input, over Unity's Input. Movement is the Horizontal and
 * Vertical axes (y-up). The game's buttons are Submit and Cancel (Unity's own buttons) and Pause,
 * ResetLevel, DropKey and PullObedients, each a set of keyboard keys and gamepad buttons.
 *
 * Menu and game-flow buttons (Submit, Cancel, Pause, ResetLevel) are read in Update, and report a
 * press in the frame it happens, as Unity's Input does. The cart's DropKey is read in the game's
 * ticks instead, which are "dependent": the scene's controller calls DependentFlexibleUpdate once
 * per tick (from FixedUpdate, or from Update when the time scale is not 1), and a press is
 * reported from the tick after it happens until the next tick, so each tick's readers see it once
 * even when a frame has no tick or several (GameManagers notes presses every frame for the next
 * tick). Where no controller ticks the input, DropKey is read as the other buttons are.
 *
 * The mouse is read in screen pixels and, once the scene tells where its camera is, relative to
 * the current level (or map) in its own units. The controller type (keyboard, Xbox or PS4
 * buttons) follows the device last used; it is saved, and a change is sent through the
 * EventManager.
 */
using UnityEngine;

public class InputManager
{
	#region Types

	/// <summary>One game button: its keys and, for a tick-dependent one, whether it went down or up
	/// since the last tick.</summary>
	private class GameButton
	{
		private readonly string unityButtonName;
		private readonly KeyCode[] keys;
		public readonly bool isTickDependent;

		private int frameDownNoted = -1;
		private int frameUpNoted = -1;
		private bool isDownPending;
		private bool isUpPending;

		public bool isDown;
		public bool isUp;

		public GameButton(bool _isTickDependent, string _unityButtonName, params KeyCode[] _keys)
		{
			isTickDependent = _isTickDependent;
			unityButtonName = _unityButtonName;
			keys = _keys;
		}

		public bool IsHeld
		{
			get
			{
				if (unityButtonName != null && Input.GetButton(unityButtonName))
				{
					return true;
				}
				for (int i = 0; i < keys.Length; i++)
				{
					if (Input.GetKey(keys[i]))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsDownThisFrame
		{
			get
			{
				if (unityButtonName != null && Input.GetButtonDown(unityButtonName))
				{
					return true;
				}
				for (int i = 0; i < keys.Length; i++)
				{
					if (Input.GetKeyDown(keys[i]))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsUpThisFrame
		{
			get
			{
				if (unityButtonName != null && Input.GetButtonUp(unityButtonName))
				{
					return true;
				}
				for (int i = 0; i < keys.Length; i++)
				{
					if (Input.GetKeyUp(keys[i]))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>Notes this frame's press and release, once a frame.</summary>
		public void Observe()
		{
			int frame = Time.frameCount;
			if (frameDownNoted != frame && IsDownThisFrame)
			{
				frameDownNoted = frame;
				isDownPending = true;
			}
			if (frameUpNoted != frame && IsUpThisFrame)
			{
				frameUpNoted = frame;
				isUpPending = true;
			}
		}

		/// <summary>Reports the noted press and release to this tick.</summary>
		public void Tick()
		{
			Observe();
			isDown = isDownPending;
			isUp = isUpPending;
			isDownPending = false;
			isUpPending = false;
		}
	}

	#endregion


	#region Private variables

	private readonly GameButton button_submit = new GameButton(false, "Submit");
	private readonly GameButton button_cancel = new GameButton(false, "Cancel");
	private readonly GameButton button_pause = new GameButton(false, null, KeyCode.Escape, KeyCode.JoystickButton7, KeyCode.JoystickButton9);
	private readonly GameButton button_resetLevel = new GameButton(false, null, KeyCode.R, KeyCode.JoystickButton3);
	private readonly GameButton button_dropKey = new GameButton(true, null, KeyCode.X, KeyCode.JoystickButton2);
	private readonly GameButton button_pullObedients = new GameButton(false, null, KeyCode.Space, KeyCode.JoystickButton0);
	private readonly GameButton[] buttons;

	private int frameOfLastTick = -1;

	private ControllerTypes controllerType;
	private bool hasControllerTypeBeenSet;
	private bool wasGamepadLastUsed;
	private bool hasAnyInputBeenUsed;

	private Vector3 mousePosRelative;
	private Vector3 cameraPosRelative;
	private float cameraZoomAmount = 1f;

	#endregion


	#region Public properties

	/// <summary>The movement axes, -1 to 1 each, y-up.</summary>
	public Vector2 MovementAxis
	{
		get
		{
			Vector2 axis = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
			float magnitude = Mathf.Sqrt(axis.x * axis.x + axis.y * axis.y);
			return magnitude > 1f ? axis / magnitude : axis;
		}
	}

	public bool IsButtonDown_PullObedients { get { return button_pullObedients.IsHeld; } }

	public Vector3 MousePosScreen { get { return Input.mousePosition; } }

	/// <summary>
	/// The mouse in the units of the current level (or map), from the last UpdateMousePosRelative.
	/// </summary>
	public Vector3 MousePosRelative { get { return mousePosRelative; } }

	public ControllerTypes ControllerType { get { return controllerType; } }

	public string ControllerTypeDisplayName
	{
		get
		{
			switch (controllerType)
			{
				case ControllerTypes.KEYBOARD: return "Keyboard";
				case ControllerTypes.XBOXONE: return "Xbox One";
				case ControllerTypes.PS4_WIRED: return "PS4 (USB)";
				case ControllerTypes.PS4_BLUETOOTH: return "PS4 (Bluetooth)";
				default: return controllerType.ToString();
			}
		}
	}

	#endregion


	#region Public methods

	public InputManager()
	{
		buttons = new GameButton[] { button_submit, button_cancel, button_pause, button_resetLevel, button_dropKey, button_pullObedients };

		hasControllerTypeBeenSet = PlayerPrefs.HasKey(SaveKeys.CONTROLLER_TYPE);
		controllerType = hasControllerTypeBeenSet ? (ControllerTypes)PlayerPrefs.GetInt(SaveKeys.CONTROLLER_TYPE) : GetDefaultControllerType();
	}

	/// <summary>
	/// Called by the scene's controller once per game tick: reports the presses since the last
	/// tick and notes which device was last used.
	/// </summary>
	public void DependentFlexibleUpdate()
	{
		frameOfLastTick = Time.frameCount;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].Tick();
		}
		UpdateLastUsedDevice();
	}

	/// <summary>
	/// Notes this frame's presses for the next tick; GameManagers calls it every frame.
	/// </summary>
	public void ObserveFrame()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].Observe();
		}
		UpdateLastUsedDevice();
	}

	/// <summary>
	/// Works out the mouse relative to the level: _cameraPosRelative is the camera's position in
	/// the level's units, and _zoomAmount its zoom (1 shows the original screen size).
	/// </summary>
	public void UpdateMousePosRelative(Vector3 _cameraPosRelative, float _zoomAmount)
	{
		cameraPosRelative = _cameraPosRelative;
		cameraZoomAmount = _zoomAmount;

		float pixelsPerUnit = GameVisualProperties.ScreenScale * cameraZoomAmount;
		Vector3 mouseFromCenter = Input.mousePosition - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		mousePosRelative = new Vector3(
			cameraPosRelative.x + mouseFromCenter.x / pixelsPerUnit,
			cameraPosRelative.y + mouseFromCenter.y / pixelsPerUnit,
			0f);
	}

	public bool GetButtonDown_Submit() { return IsDown(button_submit); }
	public bool GetButtonDown_Cancel() { return IsDown(button_cancel); }
	public bool GetButtonDown_Pause() { return IsDown(button_pause); }
	public bool GetButtonDown_ResetLevel() { return IsDown(button_resetLevel); }
	public bool GetButtonUp_ResetLevel() { return IsUp(button_resetLevel); }
	public bool GetButtonDown_DropKey() { return IsDown(button_dropKey); }

	/// <summary>The mouse button (0 left, 1 right, 2 middle) pressed this frame, or -1.</summary>
	public int GetMouseButtonDown()
	{
		for (int i = 0; i < 3; i++)
		{
			if (Input.GetMouseButtonDown(i))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>The mouse button released this frame, or -1.</summary>
	public int GetMouseButtonUp()
	{
		for (int i = 0; i < 3; i++)
		{
			if (Input.GetMouseButtonUp(i))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// On a PC, a gamepad is being used whose buttons the game has not been told.
	/// </summary>
	public bool DoesGameRequireControllerTypeSetup()
	{
		return PlatformManager.IsRuntimePlatformPC() && !hasControllerTypeBeenSet && IsGamepadInUse();
	}

	/// <summary>
	/// Follows the device last used: the keyboard, or a gamepad (a gamepad type already set is
	/// kept; otherwise the platform's own, Xbox elsewhere).
	/// </summary>
	public void AutomaticallyUpdateControllerType()
	{
		UpdateLastUsedDevice();
		if (!hasAnyInputBeenUsed)
		{
			return;
		}

		if (!wasGamepadLastUsed)
		{
			SetControllerType(ControllerTypes.KEYBOARD);
		}
		else if (controllerType == ControllerTypes.KEYBOARD)
		{
			SetControllerType(GetDefaultGamepadType());
		}
	}

	/// <summary>Steps to the next controller type, wrapping round.</summary>
	public void CycleControllerType()
	{
		int numTypes = System.Enum.GetValues(typeof(ControllerTypes)).Length;
		SetControllerType((ControllerTypes)(((int)controllerType + 1) % numTypes));
	}

	#endregion


	#region Private methods

	private bool IsDown(GameButton _button)
	{
		if (_button.isTickDependent && IsTickedByAController())
		{
			return _button.isDown;
		}
		return _button.IsDownThisFrame;
	}

	private bool IsUp(GameButton _button)
	{
		if (_button.isTickDependent && IsTickedByAController())
		{
			return _button.isUp;
		}
		return _button.IsUpThisFrame;
	}

	/// <summary>Whether a scene controller has ticked the input in this frame or the last few.</summary>
	private bool IsTickedByAController()
	{
		return frameOfLastTick >= 0 && Time.frameCount - frameOfLastTick <= 3;
	}

	private void SetControllerType(ControllerTypes _controllerType)
	{
		hasControllerTypeBeenSet = true;
		if (controllerType == _controllerType && PlayerPrefs.HasKey(SaveKeys.CONTROLLER_TYPE))
		{
			return;
		}

		controllerType = _controllerType;
		PlayerPrefs.SetInt(SaveKeys.CONTROLLER_TYPE, (int)controllerType);
		PlayerPrefs.Save();

		GameManagers.Instance.EventManager.OnSetControllerType((int)controllerType);
	}

	private void UpdateLastUsedDevice()
	{
		if (IsGamepadInUse())
		{
			wasGamepadLastUsed = true;
			hasAnyInputBeenUsed = true;
		}
		else if (Input.anyKeyDown)
		{
			wasGamepadLastUsed = false;
			hasAnyInputBeenUsed = true;
		}
	}

	private static bool IsGamepadInUse()
	{
		for (KeyCode key = KeyCode.JoystickButton0; key <= KeyCode.JoystickButton19; key++)
		{
			if (Input.GetKey(key))
			{
				return true;
			}
		}
		return false;
	}

	private static ControllerTypes GetDefaultControllerType()
	{
		if (PlatformManager.IsRuntimePlatformPlayStation() || PlatformManager.IsRuntimePlatformXbox())
		{
			return GetDefaultGamepadType();
		}
		return ControllerTypes.KEYBOARD;
	}

	private static ControllerTypes GetDefaultGamepadType()
	{
		return PlatformManager.IsRuntimePlatformPlayStation() ? ControllerTypes.PS4_WIRED : ControllerTypes.XBOXONE;
	}

	#endregion
}
