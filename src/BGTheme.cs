/*
 * The look of a background: its colours, the colours of the streets drawn over it and whether
 * gradient wallpaper plays behind it. Colors.GetBGTheme gives each world its theme; the menus pick
 * theirs by name.
 */
public enum BGTheme
{
	SolidBackground,
	PlacidBlue,
	SeacrestSlide,
	CoolAbyss,
	RainbowRide,
	ChallengeModeMenu
}
