/*
 * Draws a one-way street with a dashed line whose texture scrolls at Speed*0.6 per second, so the
 * arrows follow the sign of Speed. Body and dash colours blend between reverse and forward
 * palettes by the level's push direction. They are recoloured every frame only when that direction
 * is not exactly -1 or 1.
 */
using UnityEngine;

public class OneWayStreetBody : StreetBody {
	
	[SerializeField] private DashedLine dl_bodyDashedLine;
	private Color dashedLineColor;

	private const float DASH_SIZE = 20f;

	private float scrollValue;

	private OneWayStreet oneWayStreetRef;

	/*
	 * The direction of the scroll determines the direction of the arrows on the street.
	 */
	private float ScrollSpeed {
		get { return oneWayStreetRef.Speed * 0.6f; }
	}

	protected override void SetStreetRef (Street _streetRef) {
		base.SetStreetRef (_streetRef);
		oneWayStreetRef = streetRef as OneWayStreet;
	}

	protected override void CreateBodyLines () {
		dl_bodyDashedLine.Initialize (DASH_SIZE);
		base.CreateBodyLines ();
	}

	void Update () {
		UpdateDashedLineScroll();
		UpdateStreetColor();
	}

	private void UpdateDashedLineScroll() {
		scrollValue += ScrollSpeed * Time.deltaTime;
		// Subtracts 1 once the value passes 1, keeping the offset small while speed is positive.
		if (scrollValue >  1) scrollValue -= 1;
		
		dl_bodyDashedLine.TextureOffsetX = -scrollValue; // The counterintuitive *-1 makes them scroll appropriately.
	}
	
	private void UpdateStreetColor () {
		float pushDir = streetRef.GetLevelRef().OneWayStreetsPushDir;
		// At exactly -1 or 1 the colours set earlier remain correct, so recolouring is skipped.
		if (pushDir != -1 && pushDir != 1) { // We're in level create, and we need to update the colors every frame.
			UpdateLineColors();
		}
	}

	protected override void SetAllLinesActive (bool _isActive){
		dl_bodyDashedLine.IsVisible = _isActive;
		base.SetAllLinesActive (_isActive);
	}

	protected override void UpdateLinePoints () {
		base.UpdateLinePoints ();
		Vector2 originPos = streetRef.transform.localPosition;
		dl_bodyDashedLine.SetStartAndEndPos (startPosDisplay - originPos, endPosDisplay - originPos);
	}

	protected override void UpdateLineColors () {
		if (streetRef.GetLevelRef () == null) return; // If it's unset, we're just asking for points here. Bail!
		float pushDir = streetRef.GetLevelRef().OneWayStreetsPushDir;
		// Maps push direction -1..1 to 0..1: -1 gives the reverse colours, 1 the forward colours,
		// and 0 an even mix.
		float totalPushPercent = (pushDir + 1) * 0.5f;
		bodyLineColor = Color.Lerp (Colors.ONE_WAY_STREET_COLOR_REVERSE, Colors.ONE_WAY_STREET_COLOR_FORWARD, totalPushPercent);
		dashedLineColor = Color.Lerp (Colors.ONE_WAY_STREET_DASH_COLOR_REVERSE, Colors.ONE_WAY_STREET_DASH_COLOR_FORWARD, totalPushPercent);
		bodyLineSprite.color = bodyLineColor;
		dl_bodyDashedLine.SetColor (dashedLineColor);
	}

	protected override void ApplyLineThickness () {
		base.ApplyLineThickness ();
		float dashedLineThickness = GameVisualProperties.StreetBodyThickness * 0.75f;
		dl_bodyDashedLine.SetThickness (dashedLineThickness);
	}
}
