/// <summary>
/// Plain integer codes for four light-up states, numbered 0 through 3.
/// </summary>
public class LightUpStates {

	public const int OFF = 0;
	public const int DELAYED_LIGHT_UP = 1;
	public const int LIGHTING_UP = 2;
	public const int LIT_FULL = 3;

}
