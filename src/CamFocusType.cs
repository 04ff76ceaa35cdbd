/*
 * Camera focus types for props, as the ints that Prop.SetCamFocusType takes: NotSet is Prop's
 * CamFocusType_None.
 */
public static class CamFocusType
{
	public const int NotSet = Prop.CamFocusType_None;
}
