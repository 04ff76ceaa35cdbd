/*
 * Visual constants and the screen's scale. The game is laid out for an original screen size; the
 * screen scale is how many real pixels one original pixel takes on the current screen (the
 * original size fitted inside the screen), and the relative screen size is the screen measured in
 * original pixels. Frame-based motion multiplies the frame's seconds by the world time scale
 * (60, the frame rate the game was tuned at), in Update and FixedUpdate alike. Mobile screens are
 * laid out for a smaller original size, so everything looks bigger, with thicker lines.
 */
using UnityEngine;

public static class GameVisualProperties
{
	#region Constants

	public const float WorldTimeScale = 60f;
	public const float WorldTimeScaleFixed = 60f;

	public const float DefaultScreenBrightness = 0f;		// neutral: -1 darkest, 1 brightest
	public const float DefaultStreetBrightness = 0.8f;		// the streets' opacity

	private static readonly Vector2 ORIGINAL_SCREEN_SIZE_DEFAULT = new Vector2(1280f, 720f);
	private static readonly Vector2 ORIGINAL_SCREEN_SIZE_MOBILE = new Vector2(1024f, 576f);

	#endregion


	#region Private variables

	private static Vector2 originalScreenSize = ORIGINAL_SCREEN_SIZE_DEFAULT;
	private static float screenScale = 1f;
	private static Vector2 relativeScreenSize = ORIGINAL_SCREEN_SIZE_DEFAULT;

	private static int targetFrameRate = 60;
	private static float streetBodyThickness = 2f;
	private static float cartBodyThickness = 3f;
	private static float cartBodyEndThickness = 2f;

	#endregion


	#region Public properties

	public static Vector2 OriginalScreenSize { get { return originalScreenSize; } }
	public static float ScreenScale { get { return screenScale; } }
	public static Vector2 RelativeScreenSize { get { return relativeScreenSize; } }

	public static int TargetFrameRate { get { return targetFrameRate; } }
	public static float StreetBodyThickness { get { return streetBodyThickness; } }
	public static float CartBodyThickness { get { return cartBodyThickness; } }
	public static float CartBodyEndThickness { get { return cartBodyEndThickness; } }

	#endregion


	#region Public methods

	static GameVisualProperties()
	{
		OnScreenSizeChanged();
	}

	public static void SetPropertiesByCurrentPlatform()
	{
		if (PlatformManager.IsPlatformMobile())
		{
			originalScreenSize = ORIGINAL_SCREEN_SIZE_MOBILE;
			streetBodyThickness = 3f;
			cartBodyThickness = 4f;
			cartBodyEndThickness = 3f;
		}
		else
		{
			originalScreenSize = ORIGINAL_SCREEN_SIZE_DEFAULT;
			streetBodyThickness = 2f;
			cartBodyThickness = 3f;
			cartBodyEndThickness = 2f;
		}
		targetFrameRate = 60;

		OnScreenSizeChanged();
	}

	public static void OnScreenSizeChanged()
	{
		float width = Mathf.Max(1, Screen.width);
		float height = Mathf.Max(1, Screen.height);

		screenScale = Mathf.Min(width / originalScreenSize.x, height / originalScreenSize.y);
		relativeScreenSize = new Vector2(width / screenScale, height / screenScale);
	}

	#endregion
}
