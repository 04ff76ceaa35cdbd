/*
 * The game's colours in one place: each world's background theme and the background and street
 * colours of each theme, the colours of carts, enemies, echoes, one-way and moving streets and
 * coverups, and the player's street opacity (an option, saved), which is the alpha of every
 * street colour. Finale friends are drawn in a paler, brighter version of their usual colour.
 */
using UnityEngine;

public static class Colors
{
	#region Cart and street constants

	public static readonly Color ENEMY_HEAD_LINE_COLOR = new Color(1f, 0.27f, 0.27f);
	public static readonly Color ENEMY_HEAD_LINE_COLOR_CHASE = new Color(1f, 0.5f, 0.1f);
	public static readonly Color ENEMY_HEAD_LINE_COLOR_LOCKSTEP = new Color(0.75f, 0.35f, 1f);
	public static readonly Color ENEMY_HEAD_LINE_COLOR_OBEDIENT = new Color(0.2f, 0.85f, 0.55f);
	public static readonly Color ENEMY_HEAD_LINE_COLOR_USES_PLAYER_INPUT = new Color(1f, 0.45f, 0.7f);
	public static readonly Color OTHER_PLAYER_NPC_HEAD = new Color(0.55f, 0.85f, 1f);

	public static readonly Color ONE_WAY_STREET_COLOR_FORWARD = new Color(0.35f, 0.9f, 1f);
	public static readonly Color ONE_WAY_STREET_COLOR_REVERSE = new Color(1f, 0.6f, 0.25f);
	public static readonly Color ONE_WAY_STREET_DASH_COLOR_FORWARD = new Color(0.75f, 0.97f, 1f);
	public static readonly Color ONE_WAY_STREET_DASH_COLOR_REVERSE = new Color(1f, 0.85f, 0.65f);

	private static readonly Color[] PLAYER_HEAD_LINE_COLORS = new Color[]
	{
		new Color(1f, 0.92f, 0.3f),		// player A
		new Color(0.4f, 0.8f, 1f),		// player B
	};

	private static readonly Color ECHO_OF_PLAYER_COLOR = new Color(0.55f, 0.95f, 1f);
	private static readonly Color ECHO_OF_ENEMY_COLOR = new Color(0.95f, 0.6f, 1f);
	private const float ECHO_BODY_ALPHA = 0.6f;
	private const float ECHO_FADE_OUT_DURATION = 1.5f;		// seconds before an echo expires that it starts to fade
	private const float ECHO_MIN_COLOR_VOLUME = 0.25f;

	// One hue per channel; channels beyond these wrap around.
	private static readonly float[] CHANNEL_HUES = new float[] { 0.13f, 0.55f, 0.83f, 0.33f, 0.04f, 0.7f };

	private const float FINALE_FRIEND_SATURATION_SCALE = 0.45f;
	private const float FINALE_FRIEND_MIN_BRIGHTNESS = 0.95f;

	#endregion


	#region Street opacity

	private static float streetOpacity = 1f;

	public static float StreetOpacity { get { return streetOpacity; } }

	/// <summary>
	/// Sets the alpha of every street colour. When _doSaveAndNotify is set (the player changed
	/// it), it is saved and the streets are told to redraw.
	/// </summary>
	public static void SetStreetOpacity(float _opacity, bool _doSaveAndNotify)
	{
		streetOpacity = Mathf.Clamp01(_opacity);

		if (_doSaveAndNotify)
		{
			PlayerPrefs.SetFloat(SaveKeys.STREET_OPACITY, streetOpacity);
			GameManagers.Instance.EventManager.OnStreetOpacityChanged();
		}
	}

	#endregion


	#region Background themes

	/// <summary>
	/// Each world's theme: index 0 (the menus' world) and world 1 are placid blue; the bonus and
	/// unnumbered worlds after 9 fall back to placid blue too.
	/// </summary>
	public static BGTheme GetBGTheme(int _worldIndex)
	{
		switch (_worldIndex)
		{
			case 2: return BGTheme.SeacrestSlide;
			case 3: return BGTheme.CoolAbyss;
			case 4: return BGTheme.SeacrestSlide;
			case 5: return BGTheme.CoolAbyss;
			case 6: return BGTheme.RainbowRide;
			case 7: return BGTheme.SolidBackground;
			case 8: return BGTheme.RainbowRide;
			case 9: return BGTheme.CoolAbyss;
			default: return BGTheme.PlacidBlue;
		}
	}

	/// <summary>The background colour when the camera is at gameplay zoom.</summary>
	public static Color GetBGColor_ViewGameplay(BGTheme _bgTheme)
	{
		switch (_bgTheme)
		{
			case BGTheme.SolidBackground: return new Color(0.05f, 0.05f, 0.08f);
			case BGTheme.SeacrestSlide: return new HSBColor(0.53f, 0.62f, 0.22f).ToColor();
			case BGTheme.CoolAbyss: return new Color(0f, 42f / 255, 69f / 255);
			case BGTheme.RainbowRide: return new HSBColor(0.5f, 0.8f, 0.3f).ToColor();
			case BGTheme.ChallengeModeMenu: return new HSBColor(0.62f, 0.55f, 0.18f).ToColor();
			default: return new HSBColor(0.58f, 0.7f, 0.3f).ToColor();
		}
	}

	/// <summary>The background colour when the camera is zoomed out to all the worlds: the
	/// gameplay colour with less saturation and a fixed brightness.</summary>
	public static Color GetBGColor_ViewAllWorlds(BGTheme _bgTheme)
	{
		HSBColor hsb = new HSBColor(GetBGColor_ViewGameplay(_bgTheme));
		return new HSBColor(hsb.h, hsb.s * 0.6f, 0.4f).ToColor();
	}

	/// <summary>Big background motes: pale, with a hue that drifts across the screen.</summary>
	public static Color GetBGParticleBigColor(BGTheme _bgTheme, Vector3 _localPos)
	{
		HSBColor hsb = new HSBColor(GetBGColor_ViewGameplay(_bgTheme));
		return new HSBColor(hsb.h + GetHueShiftFromPos(_localPos), hsb.s * 0.5f, 0.85f, 0.12f).ToColor();
	}

	/// <summary>Dust motes: near white, tinted with the theme's hue.</summary>
	public static Color GetBGParticleDustColor(BGTheme _bgTheme, Vector3 _localPos)
	{
		HSBColor hsb = new HSBColor(GetBGColor_ViewGameplay(_bgTheme));
		return new HSBColor(hsb.h + GetHueShiftFromPos(_localPos), hsb.s * 0.25f, 1f, 0.5f).ToColor();
	}

	#endregion


	#region Street colours

	public static Color GetStreetColorDefault(BGTheme _bgTheme)
	{
		HSBColor hsb = new HSBColor(GetBGColor_ViewGameplay(_bgTheme));
		return new HSBColor(hsb.h, hsb.s * 0.3f, 0.9f, streetOpacity).ToColor();
	}

	public static Color GetStreetColorSecretStreet(BGTheme _bgTheme)
	{
		return WithStreetOpacity(new Color(0.45f, 1f, 0.5f));
	}

	public static Color GetStreetColorExcludeEnemy(BGTheme _bgTheme)
	{
		return WithStreetOpacity(new Color(1f, 0.9f, 0.55f));
	}

	public static Color GetStreetColorExcludePlayer(BGTheme _bgTheme)
	{
		return WithStreetOpacity(new Color(1f, 0.55f, 0.55f));
	}

	public static Color GetStreetColorCartSpeedScale(BGTheme _bgTheme)
	{
		return WithStreetOpacity(new Color(0.6f, 0.75f, 1f));
	}

	public static Color GetStreetColorFlourish(BGTheme _bgTheme)
	{
		HSBColor hsb = new HSBColor(GetBGColor_ViewGameplay(_bgTheme));
		return new HSBColor(hsb.h + 0.5f, 0.5f, 1f, streetOpacity).ToColor();
	}

	public static Color GetMovingStreetPrimaryColor(int _channel)
	{
		return new HSBColor(GetChannelHue(_channel), 0.65f, 1f).ToColor();
	}

	public static Color GetMovingStreetSecondaryColor(int _channel)
	{
		return new HSBColor(GetChannelHue(_channel), 0.3f, 1f, 0.7f).ToColor();
	}

	public static Color GetCoverupColor(int _channel)
	{
		return new HSBColor(GetChannelHue(_channel + 1), 0.5f, 0.85f).ToColor();
	}

	#endregion


	#region Cart colours

	public static Color GetPlayerHeadLineColor(int _playerIndex)
	{
		return PLAYER_HEAD_LINE_COLORS[Mathf.Clamp(_playerIndex, 0, PLAYER_HEAD_LINE_COLORS.Length - 1)];
	}

	/// <summary>An echo's head: pale blue for an echo of the player (or of nothing known), pale
	/// violet for an echo of an enemy.</summary>
	public static Color GetCartEchoHeadColor(CartData _sourceCartInitialData)
	{
		return (_sourceCartInitialData is EnemyData) ? ECHO_OF_ENEMY_COLOR : ECHO_OF_PLAYER_COLOR;
	}

	public static Color GetCartEchoBodyColor(CartData _sourceCartInitialData)
	{
		Color head = GetCartEchoHeadColor(_sourceCartInitialData);
		return new Color(head.r, head.g, head.b, head.a * ECHO_BODY_ALPHA);
	}

	/// <summary>
	/// How strongly an echo (or a cart being recorded by one) is coloured, from 1 down to a
	/// minimum: full until the last seconds before it expires, then fading, and pulsing as it
	/// fades when _doPulse is set.
	/// </summary>
	public static float GetEchoColorVolume(float _timeLeft, bool _doPulse)
	{
		if (_timeLeft >= ECHO_FADE_OUT_DURATION)
		{
			return 1f;
		}

		float t = Mathf.Clamp01(_timeLeft / ECHO_FADE_OUT_DURATION);
		float volume = Mathf.Lerp(ECHO_MIN_COLOR_VOLUME, 1f, t);
		if (_doPulse)
		{
			// Pulses faster as it nears the end.
			float pulse = 0.5f + 0.5f * Mathf.Cos((1f - t) * (1f - t) * 40f);
			volume = Mathf.Lerp(ECHO_MIN_COLOR_VOLUME, volume, pulse);
		}
		return volume;
	}

	/// <summary>A lockstep enemy's trail: the lockstep colour, paler the faster it goes.</summary>
	public static Color GetLockstepTrailColor(float _baseSpeed)
	{
		float paleness = Mathf.Clamp01(Mathf.Abs(_baseSpeed) / 10f) * 0.5f;
		return Color.Lerp(ENEMY_HEAD_LINE_COLOR_LOCKSTEP, Color.white, paleness);
	}

	public static Color GetFinaleFriendVersionOfColor(Color _color)
	{
		HSBColor hsb = new HSBColor(_color);
		hsb.s *= FINALE_FRIEND_SATURATION_SCALE;
		hsb.b = Mathf.Max(hsb.b, FINALE_FRIEND_MIN_BRIGHTNESS);
		return hsb.ToColor();
	}

	#endregion


	#region Private methods

	private static Color WithStreetOpacity(Color _color)
	{
		return new Color(_color.r, _color.g, _color.b, streetOpacity);
	}

	private static float GetChannelHue(int _channel)
	{
		int index = ((_channel % CHANNEL_HUES.Length) + CHANNEL_HUES.Length) % CHANNEL_HUES.Length;
		return CHANNEL_HUES[index];
	}

	private static float GetHueShiftFromPos(Vector3 _localPos)
	{
		return (_localPos.x + _localPos.y) * 0.0001f;
	}

	#endregion
}
