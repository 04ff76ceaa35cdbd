/*
 * Draws a moving street: the base body line, a dashed line along the displayed segment, and two
 * faint dashed ghost lines marking pose A and pose B. Each fixed step eases the ghost alpha toward
 * 0.25, and the fade restarts from 0 when the lines become visible again. Colours come from the
 * street's channel. Vibrate starts a countdown that FixedUpdate uses to shake the displayed
 * endpoints sideways until it runs out.
 */
using UnityEngine;

public class MovingStreetBody : StreetBody {

	[SerializeField] private DashedLine dl_bodyDashedLine;
	[SerializeField] private DashedLine dl_bodyLineGhostA;
	[SerializeField] private DashedLine dl_bodyLineGhostB;

	[SerializeField] private ParticleSystem endPointParticleSystemStart;
	[SerializeField] private ParticleSystem endPointParticleSystemEnd;

	private const float BODY_LINE_GHOST_ALPHA_TARGET = 0.25f;
	
	private const float DASH_SIZE_BODY_DASHES = 8f;
	private const float DASH_SIZE_GHOST_LINES = 7f;

	private float bodyLineGhostsAlpha = 0f;
	private MovingStreet movingStreetRef;

	/// <summary>
	/// Seconds of shaking left; -1 means idle, and FixedUpdate only shakes while it is above 0.
	/// </summary>
	private float timeLeftVibratingEndPoints = -1f;

	protected override void SetStreetRef(Street _streetRef){
		base.SetStreetRef (_streetRef);
		movingStreetRef = streetRef as MovingStreet;
	}

	protected override void CreateBodyLines(){
		dl_bodyLineGhostA.Initialize (DASH_SIZE_GHOST_LINES);
		dl_bodyLineGhostB.Initialize (DASH_SIZE_GHOST_LINES);
		dl_bodyDashedLine.Initialize (DASH_SIZE_BODY_DASHES);
		
		base.CreateBodyLines ();
	}

	protected override void FixedUpdate(){
		base.FixedUpdate ();
		UpdateBodyLineGhostAlphas ();
		if (timeLeftVibratingEndPoints > 0) UpdateVibratingEndPoints();
	}

	/// <summary>
	/// Offsets both endpoints along the street's normal by sin(t*22) * t*24, so the amplitude
	/// shrinks as t counts down. Example: Vibrate(0.3) starts with an amplitude of 7.2 units.
	/// </summary>
	private void UpdateVibratingEndPoints(){
		// New simple algorithm: Sin wave at regular frequency * motion scale reducing to 0
		float amount = Mathf.Sin(timeLeftVibratingEndPoints*22f) * (timeLeftVibratingEndPoints * 24f);
		Vector2 perpAmount = new Vector2 (-Mathf.Sin(Mathf.Deg2Rad * movingStreetRef.Angle), Mathf.Cos(Mathf.Deg2Rad * movingStreetRef.Angle)) * amount;
		startPosDisplay = movingStreetRef.StartPos + perpAmount;
		endPosDisplay = movingStreetRef.EndPos + perpAmount;
		UpdateLinePoints ();
		timeLeftVibratingEndPoints -= Time.deltaTime; // We don't use scaled time because the cart is not moving.
		// When time runs out, restores the exact street endpoints so no offset remains.
		if (timeLeftVibratingEndPoints < 0){ // Make sure we don't go negative.
			timeLeftVibratingEndPoints = -1;
			startPosDisplay = movingStreetRef.StartPos;
			endPosDisplay = movingStreetRef.EndPos;
			UpdateLinePoints ();
		}
	}

	private void UpdateBodyLineGhostAlphas () {
		if (bodyLineGhostsAlpha != BODY_LINE_GHOST_ALPHA_TARGET) {
			// Each step closes 1/40 of the gap, scaled by deltaTime and WorldTimeScaleFixed. The
			// Approximately snap lets the check above stop the recolouring.
			bodyLineGhostsAlpha += (BODY_LINE_GHOST_ALPHA_TARGET - bodyLineGhostsAlpha) / 40f * (Time.deltaTime * GameVisualProperties.WorldTimeScaleFixed);
			if (Mathf.Approximately (bodyLineGhostsAlpha, BODY_LINE_GHOST_ALPHA_TARGET)) {
				bodyLineGhostsAlpha = BODY_LINE_GHOST_ALPHA_TARGET;
			}
			UpdateLineColors ();
		}
	}
	
	protected override void SetAllLinesActive(bool _isActive){
		// Checks visibility on ghost A alone; the fade restarts only on a hidden-to-shown change.
		if (!dl_bodyLineGhostA.IsVisible && _isActive){
			bodyLineGhostsAlpha = 0;
		}
		dl_bodyLineGhostA.IsVisible = _isActive;
		dl_bodyLineGhostB.IsVisible = _isActive;
		dl_bodyDashedLine.IsVisible = _isActive;
		base.SetAllLinesActive (_isActive);
	}

	protected override void UpdateLinePoints () {
		base.UpdateLinePoints ();
		// The dashed lines take positions relative to the street's transform, so the origin is
		// subtracted.
		Vector2 originPos = streetRef.transform.localPosition;
		dl_bodyDashedLine.SetStartAndEndPos (startPosDisplay - originPos, endPosDisplay - originPos);
		dl_bodyLineGhostA.SetStartAndEndPos (movingStreetRef.startPosA - originPos, movingStreetRef.endPosA - originPos);
		dl_bodyLineGhostB.SetStartAndEndPos (movingStreetRef.startPosB - originPos, movingStreetRef.endPosB - originPos);
	}

	protected override void UpdateLineColors () {
		// The ghost lines reuse the primary channel colour with the fading alpha. The endpoint
		// particles use it at alpha 0.2.
		bodyLineColor = Colors.GetMovingStreetPrimaryColor (movingStreetRef.channel);
		bodyLineSprite.color = bodyLineColor;
		dl_bodyDashedLine.SetColor (Colors.GetMovingStreetSecondaryColor (movingStreetRef.channel ));
		dl_bodyLineGhostA.SetColor (bodyLineColor, bodyLineGhostsAlpha); 
		dl_bodyLineGhostB.SetColor (bodyLineColor, bodyLineGhostsAlpha);

		
		GameUtils.SetParticleSystemStartColor(endPointParticleSystemEnd, new Color(bodyLineColor.r, bodyLineColor.g, bodyLineColor.b, 0.2f));
		GameUtils.SetParticleSystemStartColor(endPointParticleSystemStart, new Color(bodyLineColor.r, bodyLineColor.g, bodyLineColor.b, 0.2f));
	}

	protected override void ApplyLineThickness () {
		base.ApplyLineThickness ();
		float dashedLineThickness = GameVisualProperties.StreetBodyThickness * 0.75f;
		float ghostLineThickness = GameVisualProperties.StreetBodyThickness * 0.5f;
		dl_bodyDashedLine.SetThickness (dashedLineThickness);
		dl_bodyLineGhostA.SetThickness (ghostLineThickness);
		dl_bodyLineGhostB.SetThickness (ghostLineThickness);
	}

	public void Vibrate (float duration){
		timeLeftVibratingEndPoints = duration;
	}
}
