using UnityEngine;
using UnityEngine.UI;

// The player's input into its cart. Player makes one and calls Update at the start of each of its
// fixed updates; the cart then reads the axes and buttons from it. On platforms with a virtual
// joystick, a held touch steers through the joystick; otherwise InputManager's movement axis does,
// with y negated, the same convention as VirtualJoystick and FreePlayerJoystickController
// (pushing up gives negative y).
public class PlayerController
{
	private Player playerRef;
	private VirtualJoystick virtualJoystick;

	private bool isDropKey;
	private bool isLockstepAdvancing;
	private bool isObedientPulling;
	private Vector2 inputAxes;
	private Vector2 inputAxesRaw;

	public PlayerController(Player _playerRef)
	{
		playerRef = _playerRef;
		virtualJoystick = new VirtualJoystick(playerRef);
	}

	public Vector2 InputAxes { get { return inputAxes; } }
	public Vector2 InputAxesRaw { get { return inputAxesRaw; } }
	public bool IsDropKey { get { return isDropKey; } }
	public bool IsLockstepAdvancing { get { return isLockstepAdvancing; } }
	public bool IsObedientPulling { get { return isObedientPulling; } }
	public bool IsVirtualJoystickDown { get { return VirtualJoystick.IsEnabled && virtualJoystick.IsDown; } }
	public VirtualJoystick VirtualJoystickRef { get { return virtualJoystick; } }

	public void Update()
	{
		InputManager inputManager = GameManagers.Instance.InputManager;

		Vector2 movementAxis = inputManager.MovementAxis;
		inputAxes = new Vector2(movementAxis.x, -movementAxis.y);
		inputAxesRaw = inputAxes;

		isDropKey = inputManager.GetButtonDown_DropKey();
		isObedientPulling = inputManager.IsButtonDown_PullObedients;
		isLockstepAdvancing = inputManager.IsButtonDown_PullObedients;

		if (VirtualJoystick.IsEnabled)
		{
			virtualJoystick.Update();

			if (virtualJoystick.IsDown)
			{
				inputAxes = virtualJoystick.JoystickAxes;
				inputAxesRaw = virtualJoystick.JoystickAxesRaw;
			}

			isObedientPulling = isObedientPulling || virtualJoystick.IsObedientPullDown;
			isLockstepAdvancing = isLockstepAdvancing || virtualJoystick.IsLockstepAdvancing;
		}
	}

	public void VirtualJoystickResetCenter()
	{
		virtualJoystick.ResetCenter();
	}

	public void Debug_SetVJTriggerIcons(Image[] is_triggerIcons)
	{
		virtualJoystick.is_triggerIcons = is_triggerIcons;
	}
}
