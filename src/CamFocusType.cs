/*
 * Camera focus types for props, as the ints that Prop.SetCamFocusType takes (Prop's
 * CamFocusType_None, _Always and _OnlyFinale).
 */
public static class CamFocusType
{
	public const int NotSet = Prop.CamFocusType_None;
	public const int Always = Prop.CamFocusType_Always;
	public const int OnlyFinale = Prop.CamFocusType_OnlyFinale;
}
