/*
 * An abstract Selectable drawn as two Images: a backing at full width and a fill whose width is
 * the full width times the applied location. While this slider is the EventSystem selection,
 * horizontal input builds up a velocity that decays each frame. That velocity moves a location
 * clamped to 0–1, and the location snaps to the default whenever it comes close. Each change
 * resizes the fill, updates the colours and calls the subclass's ApplySliderValue, which reads
 * sliderValue by mapping the location onto the min–max range.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class BaseSlider : Selectable
{
	private const float SLIDER_SPEED = 0.006f;

	/// <summary>
	/// Example: a default location of 0.5 turns any location between 0.46 and 0.54 into exactly
	/// 0.5.
	/// </summary>
	private const float LOC_DISTANCE_TO_SNAP_TO_DEFAULT = 0.04f;

	private readonly Color backingColorSelected = new Color(1, 0.9f, 0.1f, 0.16f);
	private readonly Color backingColorUnselected = new Color(1, 1, 1, 0.16f);
	private readonly Color fillColorSelected = new Color(1, 0.9f, 0.1f, 0.7f);
	private readonly Color fillColorSelectedAndInDefaultZone = new Color(1, 0.6f, 0, 0.8f);
	private readonly Color fillColorUnselected = new Color(1, 1, 1, 0.7f);

	[SerializeField] private Image backingImage;
	[SerializeField] private Image fillImage;

	[SerializeField] private float sliderValueMin;
	[SerializeField] private float sliderValueDefault = 0.5f;
	[SerializeField] private float sliderValueMax = 1f;

	private float sliderHeight = 3f;
	private float sliderWidthFull = 100f;

	private bool isInDefaultZone;

	/// <summary>
	/// sliderLoc is the raw position, while sliderLocApplied is the shown and reported one, which
	/// may be snapped. Velocity builds on the raw value, so held input can push back out of the
	/// default zone.
	/// </summary>
	private float sliderLoc, sliderLocApplied, sliderLocDefault, sliderLocVel; // location: 0 to 1

	private bool IsSelected { get { return CurrentlySelectedGameObject() == gameObject; } }

	private EventSystem currentEventSystem { get { return EventSystem.current; } }

	private GameObject CurrentlySelectedGameObject()
	{
		if (currentEventSystem == null)
		{
			return null;
		}
		return currentEventSystem.currentSelectedGameObject;
	}

	private float frameTimeScale
	{
		// Converts elapsed time into frame-equivalents, capped at 3, so one long frame can move
		// the slider at most three steps' worth.
		get { return Mathf.Min(3, Time.unscaledDeltaTime * GameVisualProperties.WorldTimeScale); }
	}

	protected float sliderValue
	{
		get { return Mathf.Lerp(sliderValueMin, sliderValueMax, sliderLocApplied); }
	}

	protected override void Start()
	{
		base.Start();

		if (!Application.isPlaying)
		{
			return;
		}

		// Maps the default value into location space. With min 0, max 1 and default 0.5, the
		// result is 0.5.
		sliderLocDefault = Mathf.InverseLerp(sliderValueMin, sliderValueMax, sliderValueDefault);

		ApplyColors();

		ApplyColors();

		ApplyBarSize();
	}

	public void SetBarSize(float _width, float _height)
	{
		sliderWidthFull = _width;
		sliderHeight = _height;
		ApplyBarSize();
	}

	private void ApplyBarSize()
	{
		GameUtils.SizeUIGraphic(backingImage, sliderWidthFull, sliderHeight);
		GameUtils.SizeUIGraphic(fillImage, sliderWidthFull * sliderLocApplied, sliderHeight);
	}

	protected void SetSliderValue(float _value)
	{
		float valueRange = sliderValueMax - sliderValueMin;
		// Example: with min 0 and max 10, a value of 7.5 becomes location 0.75.
		SetSliderLoc((_value - sliderValueMin) / valueRange);
	}

	protected void SetSliderLoc(float _loc)
	{
		sliderLoc = Mathf.Clamp(_loc, 0, 1);
		sliderLocApplied = sliderLoc;

		bool wasInDefaultZone = isInDefaultZone;
		isInDefaultZone = Mathf.Abs(sliderLocApplied - sliderLocDefault) < LOC_DISTANCE_TO_SNAP_TO_DEFAULT;
		if (isInDefaultZone)
		{
			sliderLocApplied = sliderLocDefault;
			// Velocity is cleared only when the location enters the zone, so a moving slider comes
			// to rest on the default once.
			if (!wasInDefaultZone)
			{
				sliderLocVel = 0;
			}
		}

		ApplyBarSize();

		ApplySliderValue();
		ApplyColors();
	}

	protected abstract void ApplySliderValue();

	private void ApplyColors()
	{
		if (IsSelected)
		{
			backingImage.color = backingColorSelected;
			if (isInDefaultZone)
			{
				fillImage.color = fillColorSelectedAndInDefaultZone;
			}
			else
			{
				fillImage.color = fillColorSelected;
			}
		}
		else
		{
			backingImage.color = backingColorUnselected;
			fillImage.color = fillColorUnselected;
		}
	}

	private void Update()
	{
		if (Application.isPlaying && fillImage.gameObject.activeInHierarchy)
		{
			UpdateSliderLocVel();
			ApplySliderLocVel();
			ApplyColors();
		}
	}

	private void ApplySliderLocVel()
	{
		if (sliderLocVel != 0)
		{
			SetSliderLoc(sliderLoc + (sliderLocVel * frameTimeScale));
		}
	}

	private void UpdateSliderLocVel()
	{
		// Velocity adjusts

		sliderLocVel *= Mathf.Pow(0.84f, frameTimeScale);

		if (IsSelected)
		{
			sliderLocVel += GameManagers.Instance.InputManager.MovementAxis.x * SLIDER_SPEED * frameTimeScale;
		}

		// Snap velocity
		if (GameManagers.Instance.InputManager.MovementAxis.x == 0 && Mathf.Abs(sliderLocVel) < .001f)
		{
			sliderLocVel = 0;
		}
	}
}
