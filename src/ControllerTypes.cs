/*
 * The kinds of controller whose buttons the game shows. Saved as an int and sent with
 * EventManager.OnSetControllerType, so keep the order.
 */
public enum ControllerTypes
{
	KEYBOARD,
	XBOXONE,
	PS4_WIRED,
	PS4_BLUETOOTH
}
