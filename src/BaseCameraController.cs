/*
 * Applies saved screen brightness and a colour saturation through the colour-correction effect,
 * and gives subclasses a per-tick hook with a frame time step. Awake loads the brightness and
 * makes red, green and blue share one keyframe array. Each tick, exactly one of Update or
 * FixedUpdate runs FlexibleUpdate, depending on whether the time scale is 1. UpdateColorCorrection
 * then writes the brightness into the curve's middle key and turns the effect on only when the
 * image changes.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class BaseCameraController : MonoBehaviour
{
	protected const float COLOR_SATURATION_NORMAL = 1f;

	[SerializeField] protected Camera
		primaryCamera;
	[SerializeField] private ColorCorrectionCurves
		colorCorrectionScript;

	private float _frameTimeScale;
	protected float frameTimeScale { get { return _frameTimeScale; } }
	protected float frameTimeScaleUnscaled { get { return Time.unscaledDeltaTime * GameVisualProperties.WorldTimeScale; } }

	protected float colorSaturation;
	protected float screenBrightness;
	private Keyframe[] colorCorrectionRGBKeys;

	protected virtual float GetAppliedBrightness () { return screenBrightness; }
	public float ScreenBrightness { get { return screenBrightness; } }
	public void SetScreenBrightness (float _value)
	{
		// Storage is written only when the value actually changes.
		if (screenBrightness != _value)
		{
			screenBrightness = _value;
			PlayerPrefs.SetFloat(SaveKeys.SCREEN_BRIGHTNESS, screenBrightness);
		}
	}

	private void Awake ()
	{
		screenBrightness = PlayerPrefs.GetFloat(SaveKeys.SCREEN_BRIGHTNESS, GameVisualProperties.DefaultScreenBrightness);
		colorSaturation = COLOR_SATURATION_NORMAL;
		// The red curve needs at least three keys, because index 1 and tangents 0 to 2 are used
		// later.
		colorCorrectionRGBKeys = colorCorrectionScript.redChannel.keys;
		colorCorrectionScript.redChannel.keys = colorCorrectionRGBKeys;
		colorCorrectionScript.greenChannel.keys = colorCorrectionRGBKeys;
		colorCorrectionScript.blueChannel.keys = colorCorrectionRGBKeys;
	}

	private void Update ()
	{
		if (Time.timeScale != 1f)
		{
			_frameTimeScale = Time.deltaTime * GameVisualProperties.WorldTimeScale;
			FlexibleUpdate();
		}
	}

	private void FixedUpdate ()
	{
		if (Time.timeScale == 1f)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
			_frameTimeScale = Time.deltaTime * GameVisualProperties.WorldTimeScaleFixed;
			FlexibleUpdate();
		}
	}

	protected virtual void FlexibleUpdate ()
	{
		UpdateColorCorrection();
	}

	protected virtual void UpdateColorCorrection ()
	{
		// Brightness 0 gives 0.5 (the neutral midpoint), 1 gives 1.0 and -1 gives 0.
		float rgbValue = 0.5f + GetAppliedBrightness() * 0.5f;
		colorCorrectionRGBKeys[1].value = rgbValue;
		colorCorrectionScript.redChannel.keys = colorCorrectionRGBKeys;
		colorCorrectionScript.redChannel.SmoothTangents(0, 1f);
		colorCorrectionScript.redChannel.SmoothTangents(1, 1f);
		colorCorrectionScript.redChannel.SmoothTangents(2, 1f);

		// Green and blue get the same curve object as red.
		colorCorrectionScript.greenChannel = colorCorrectionScript.redChannel;
		colorCorrectionScript.blueChannel = colorCorrectionScript.redChannel;

		colorCorrectionScript.saturation = colorSaturation;
		// The effect switches off only at normal saturation with brightness 0.
		colorCorrectionScript.enabled = colorCorrectionScript.saturation != COLOR_SATURATION_NORMAL || rgbValue != 0.5f;

		if (colorCorrectionScript.enabled)
			colorCorrectionScript.UpdateParameters();
	}
}
