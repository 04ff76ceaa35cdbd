/*
 * Base for props pinned to a street through a Locer. On initialize it finds the street closest to
 * the saved position, registers the locer there, and subscribes to that street's geometry event so
 * the transform follows the street as it changes. It also runs a light-up state machine: off means
 * hidden at z -100, waiting counts a delay down each unscaled frame, and on puts the prop back at
 * z 0. Cart events from the locer are split into pass-across and bounce hooks for subclasses.
 */
using UnityEngine;

public abstract class LocerOwner : Prop
{
	private const int LIGHT_STATE_OFF = 0;
	private const int LIGHT_STATE_WAITING = 1;
	private const int LIGHT_STATE_ON = 3;
	private const float HIDDEN_Z = -100f;

	protected Locer myLocer;
	private float timeUntilBeginLightingUp = -1f;
	/// <summary>
	/// Starts at -1, which matches no state, so CanLightUpWithDelay refuses until LightOff sets it
	/// to 0.
	/// </summary>
	protected int lightUpState = -1;

	public Locer MyLocer{ get { return myLocer; } }

	protected bool AreAllSpritesDisabled { get { return lightUpState != LIGHT_STATE_ON; } }

	public bool CanLightUpWithDelay(float delay)
	{
		// A waiting prop only accepts a sooner start: with 2 seconds left it takes a delay of 0.5
		// but ignores 3.
		return lightUpState == LIGHT_STATE_OFF || (lightUpState == LIGHT_STATE_WAITING && delay < timeUntilBeginLightingUp);
	}

	public virtual void Initialize(Level _levelRef, LocerData data)
	{
		base.Initialize(_levelRef);

		Vector2 myPos = data.pos;
		Street street = StreetUtils.GetStreetClosestToLocalPoint(this.levelRef, myPos);
		float loc = street.GetLocFromPos(myPos);
		// The locer starts with a null street, so SetMyLocerStreet always sees a change and
		// registers it.
		myLocer = new Locer(null, -1, this);


		SetMyLocerStreet(street, loc);

		// On mobile, locers are made slightly bigger so they are easier to touch.
		if( PlatformManager.IsPlatformMobile())
		{
			transform.localScale = Vector3.one * 1.2f;
		}
	}

	protected void SetMyLocerStreet(Street street, float loc)
	{
		myLocer.Loc = loc;
		// Only a street change moves the subscription; moving along the same street just updates
		// loc and position.
		if (myLocer.Street != street)
		{
			RemoveMyLocerFromItsStreet();
			myLocer.Street = street;
			myLocer.Street.AddLocerOnMe(myLocer);

			// Joining an unlit street puts this prop in the off state, which hides it.
			if (myLocer.Street.Body.LightUpState == LIGHT_STATE_OFF)
				LightOff();

			myLocer.Street.UpdateAngleLengthPositionEvent += UpdatePosAndAngle;
		}

		UpdatePosAndAngle();
	}

	protected void RemoveMyLocerFromItsStreet()
	{
		if (myLocer.Street != null)
		{
			myLocer.Street.UpdateAngleLengthPositionEvent -= UpdatePosAndAngle;
			myLocer.Street.RemoveLocerOnMe(myLocer);
			myLocer.Street = null;
			// Loc -1 together with a null street marks the locer as off any street.
			myLocer.Loc = -1;
		}
	}

	protected void UpdatePosAndAngle()
	{
		UpdatePos();
		UpdateAngle();
	}

	protected virtual void UpdatePos()
	{
		// telescope to Locer's retrieved Pos
		Vector2 pos = myLocer.Pos();
		transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
	}

	protected virtual void UpdateAngle()
	{
		transform.localEulerAngles = new Vector3(0, 0, myLocer.Street.Angle);
	}

	public void OnCartHeadOrTailUnitPassAcrossOrBounceOffMyLocer(Cart cart, bool wasHead, int unitIndex, bool didPassAcross)
	{
		if (didPassAcross)
			OnCartHeadOrTailUnitPassAcrossMyLocer(cart, wasHead, unitIndex);
		else
			OnCartHeadOrTailUnitBounceOffMyLocer(cart, wasHead, unitIndex);
	}

	protected virtual void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
	}

	protected virtual void OnCartHeadOrTailUnitBounceOffMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
	}

	public virtual void OnCartCreatedOrDestroyedOverMyLocer(bool wasCreated)
	{
	}

	public virtual void OnMyLocerChangedPassability()
	{
	}

	protected virtual void Update()
	{
		if (Time.timeScale == 0)
			return;

		UpdateLightingUp();
	}

	public virtual void LightUpWithDelay(float delay, Level lightLevelSource)
	{
		if (CanLightUpWithDelay(delay))
		{
			timeUntilBeginLightingUp = delay;
			lightUpState = LIGHT_STATE_WAITING;
		}
	}

	public virtual void LightOff()
	{
		lightUpState = LIGHT_STATE_OFF;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, HIDDEN_Z);
	}

	protected virtual void LightUp()
	{
		lightUpState = LIGHT_STATE_ON;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
	}

	private void UpdateLightingUp()
	{
		// The timer check keeps a prop that is waiting with a negative countdown from ever
		// lighting up.
		if (lightUpState == LIGHT_STATE_WAITING && timeUntilBeginLightingUp >= 0)
		{
			timeUntilBeginLightingUp -= Time.deltaTime;

			if (timeUntilBeginLightingUp <= 0)
				LightUp();
		}
	}

	public override void OnEditModeEnabledOrDisabled(bool isEditMode)
	{
		// Edit mode forces the prop to show whatever its light state was.
		if (isEditMode && lightUpState != LIGHT_STATE_ON)
			LightUp();

		base.OnEditModeEnabledOrDisabled(isEditMode);
	}

	protected override void OnMainHandlePositionChanged(Vector3 handlePos)
	{
		SetPos(handlePos);
	}

	private void SetPos(Vector3 _newPos)
	{
		Street street = StreetUtils.GetStreetClosestToLocalPoint(this.levelRef, _newPos);
		float loc = street.GetLocFromPos(_newPos);
		SetMyLocerStreet(street, loc);
		UpdatePosAndAngle();

		PositionHandles();
	}

	protected override void OnDestroy()
	{
		// Unsubscribing here stops the street's event from calling into a destroyed prop.
		RemoveMyLocerFromItsStreet();
		base.OnDestroy();
	}
}
