/*
 * Lights a segue street gradually by widening its min and max light-end locs toward the player's
 * head circle and toward joints on it. It also carries a SubsequentContentSign kept just beyond
 * the lit edge. Once light reaches the end and the best-fit end connection is another SegueStreet,
 * the sign passes to that street, which is fully lit and given a sign with the same number.
 * SetLightUpState holds lighting at 0.95 while there is a sign but no end connection to pass it
 * to.
 */
using UnityEngine;

public class SegueStreetBody : StreetBody {

	/// <summary>
	/// Radius, in level-local units, of the circle around the player that is tested against the
	/// street.
	/// </summary>
	private const float PLAYER_CIRCLE_RADIUS = 120f;

	private SubsequentContentSign subsequentContentSign;

	/// <summary>
	/// True while light spreading from the start has not reached the end. The player circle is then
	/// tested near the end; otherwise near the start.
	/// </summary>
	private bool IsPartiallyLitFromStart {
		get { return maxLightEndLoc < 1 || GetLightingUpLocEnd () < 1; }
	}

	private bool IsBFCEndLitUp () {
		for (int i = 0; i < streetRef.bestFitConnectionsEnd.Count; i++) {
			if (streetRef.bestFitConnectionsEnd[i].OtherStreet.Body.LightUpState != LightUpStates.OFF) return true;
		}
		return false;
	}

	// Return true if there's a best fit connection at the end to hand off to.
	private bool IsOtherStreetToHandSubsequentContentSignTo () {
		return streetRef.bestFitConnectionsEnd.Count > 0;
	}

	/// <summary>
	/// Replaces any existing sign, parents the new one to this body's parent, and shows it dark
	/// when the street is off.
	/// </summary>
	public void AddSubsequentContentSign(int signNumberToDisplay) {
		DestroySubsequentContentSign ();
		GameObject subsequentContentSignPrefab = (GameObject)Resources.Load ("Prefabs/Effects/SubsequentContentSign");
		subsequentContentSign = ((GameObject)Instantiate (subsequentContentSignPrefab)).GetComponent<SubsequentContentSign>();
		subsequentContentSign.Initialize (transform.parent, signNumberToDisplay);
		if (LightUpState == LightUpStates.OFF) subsequentContentSign.LightOff ();
	}

	/// <summary>
	/// Lights the other body and copies the sign number only if that body is off. When a target
	/// exists, the local sign is removed either way; otherwise an error is logged and the sign
	/// stays.
	/// </summary>
	private void HandOffSubsequentContentSignToOtherSegueStreet () {
		SegueStreet otherSegueStreet = (streetRef as SegueStreet).GetOtherSegueStreet();
		if (IsOtherStreetToHandSubsequentContentSignTo () && otherSegueStreet != null){
			SegueStreetBody otherBody = otherSegueStreet.Body as SegueStreetBody;
			if (otherBody.LightUpState == LightUpStates.OFF){
				otherBody.SetMaxLightEndLoc (1f);
				otherBody.SetMinLightEndLoc (1f);
				otherBody.LightUpWithDelay(0,1,true);
				if (subsequentContentSign != null) otherBody.AddSubsequentContentSign(subsequentContentSign.SignNumber);
			}
			DestroySubsequentContentSign ();
		} else {
			Debug.LogError("Ack, can't hand off a SubsequentContentSign! " + streetRef.streetName);
		}
	}

	protected override void FixedUpdate () {
		base.FixedUpdate ();
		UpdateLightingFromPlayerHead ();
		UpdateLightingFromJointsOnMe ();
		UpdateSubsequentContentSignPos ();
	}

	public void UpdateLightingFromPlayerHead () { // This gets local player pos and figures out where to lightup the street before we can see past the end
		if (!IsPartiallyLit()) return;

		Vector2 pPos = GameManagers.Instance.DataManager.playerGlobalPos;
		// Converts the global player position to level-local space by subtracting the level's
		// AbsolutePos.
		Vector2 pLocalPos = new Vector2(pPos.x, pPos.y) - streetRef.GetLevelRef().AbsolutePos;

		float lightUpLoc = 0;
		Vector2 endCircleCenter = IsPartiallyLitFromStart ? streetRef.EndPos : streetRef.StartPos;
		// A NaN x in the result means the circle misses the street.
		Vector2 iPoint = LineUtils.ClosestIntersectionCircleToLine (pLocalPos, PLAYER_CIRCLE_RADIUS, streetRef.StartPos, streetRef.EndPos, endCircleCenter );
		// If there's an intersection point
		if (!float.IsNaN (iPoint.x)) {
			// An intersection off the segment snaps to whichever endpoint is nearer.
			if (!LineUtils.Are3PointsInALine(streetRef.StartPos, iPoint, streetRef.EndPos)){
				if (Vector2.Distance(streetRef.StartPos, iPoint) < Vector2.Distance(streetRef.EndPos, iPoint)){
					iPoint = streetRef.StartPos;
				} else {
					iPoint = streetRef.EndPos;
				}
			} 
			lightUpLoc = streetRef.GetLocFromPos(iPoint);
		} else {
			// With no intersection, the loc falls back to the side the light started from.
			lightUpLoc = IsPartiallyLitFromStart ? 0 : 1;
		}

		// Clamped to 0..1 so the light edges never leave the street.
		lightUpLoc = Mathf.Max(0, Mathf.Min(1, lightUpLoc));

		// Captured before the setters below, which can change which side counts as partly lit.
		bool partialFromStart = IsPartiallyLitFromStart;
		if (maxLightEndLoc < lightUpLoc){
			SetMaxLightEndLoc(lightUpLoc);
		}
		if (minLightEndLoc > lightUpLoc) {
			SetMinLightEndLoc(lightUpLoc);
		}

		if (partialFromStart && (maxLightEndLoc >= 1) && (streetRef.bestFitConnectionsEnd.Count > 0) && (streetRef.bestFitConnectionsEnd[0].OtherStreet is SegueStreet)){ // When segue is lit, light up next one as well
			HandOffSubsequentContentSignToOtherSegueStreet ();
		}
	}

	private void UpdateLightingFromJointsOnMe () {
		if (!IsPartiallyLit() || streetRef.JointsOnMe.Count == 0) return;
		bool partialFromStart = IsPartiallyLitFromStart;
		for (int i = 0; i < streetRef.JointsOnMe.Count; i++) {
			// Each joint lights Radius*2/Length on each side of its centre loc. Example: LocCenter
			// 0.5, radius 10, length 200 gives 0.4 to 0.6.
			float maxLoc = streetRef.JointsOnMe[i].LocCenter+streetRef.JointsOnMe[i].Radius*2/streetRef.Length;
			if (maxLightEndLoc < maxLoc){
				SetMaxLightEndLoc(maxLoc);
			} 
			float minLoc = streetRef.JointsOnMe[i].LocCenter-streetRef.JointsOnMe[i].Radius*2/streetRef.Length;
			if (minLightEndLoc > minLoc) {
				SetMinLightEndLoc (minLoc);
			}
		}
		if (partialFromStart && (maxLightEndLoc >= 1) && (streetRef.bestFitConnectionsEnd.Count > 0) && (streetRef.bestFitConnectionsEnd[0].OtherStreet is SegueStreet)){ // When segue is lit, light up next one as well
			HandOffSubsequentContentSignToOtherSegueStreet ();
		}
	}

	private void UpdateSubsequentContentSignPos() {
		if (subsequentContentSign == null) return; // Early out
		float subsequentContentSignLoc;
		// The sign's offset is converted from units to loc and applied ahead of the lit edge, in
		// the direction the light is moving.
		float offsetLoc = subsequentContentSign.GetLocOffset () / streetRef.Length;
		if (IsPartiallyLitFromStart) {
			subsequentContentSignLoc = GetLightingUpLocEnd() + offsetLoc;
		} else {
			subsequentContentSignLoc = GetLightingUpLocStart() - offsetLoc;
		}
		subsequentContentSign.transform.localPosition = streetRef.GetPosFromLoc(subsequentContentSignLoc);
	}

	protected override void SetLightUpState(int _lightUpState){
		// Reports the state as lighting up with the cap at 0.95, so a sign with nowhere to go is
		// never marked fully lit.
		if (_lightUpState == LightUpStates.LIT_FULL && subsequentContentSign != null && !IsOtherStreetToHandSubsequentContentSignTo ()) {
			// This prevents segues from lighting the next segue up when the light reaches the end if there's no other fully connected segue.
			_lightUpState = LightUpStates.LIGHTING_UP;
			SetMaxLightEndLoc (0.95f);
		}
		
		base.SetLightUpState (_lightUpState);
		
		if (LightUpState == LightUpStates.OFF) {
			if (subsequentContentSign != null) {
				subsequentContentSign.LightOff ();
			}
		} else if (LightUpState == LightUpStates.LIT_FULL && subsequentContentSign != null) { 
			HandOffSubsequentContentSignToOtherSegueStreet(); // When the light is full, hand off the SubsequentContentSign.
		}
		// If any best-fit end street is lit, this street lights through to its end.
		if (LightUpState != LightUpStates.OFF && IsBFCEndLitUp ()) SetMaxLightEndLoc (1);
	}
	
	protected override void BeginLightingUp (float _lightingUpSourceLoc, bool _doLightConnectingStreets) {
		base.BeginLightingUp (_lightingUpSourceLoc, _doLightConnectingStreets);
		if (subsequentContentSign != null) {
			UpdateLightingFromPlayerHead();
			UpdateSubsequentContentSignPos();
			if (subsequentContentSign != null){ // The UpdateLightingFromPlayerHead function might have ended up passing this off to another SegueStreet with a subsequent content sign on it, so null-check it again.
				float signLoc = streetRef.GetLocFromPos(subsequentContentSign.transform.localPosition);
				subsequentContentSign.LightUpWithDelay(StreetUtils.GetLightUpDelayBetweenLocs(streetRef.Length, _lightingUpSourceLoc, signLoc));
			}
		}
	}

	/// <summary>
	/// Fades the sign out and clears the field, so the null checks elsewhere treat it as gone.
	/// </summary>
	private void DestroySubsequentContentSign() {
		if (subsequentContentSign != null) {
			subsequentContentSign.DisappearAndDestroy();
			subsequentContentSign = null;
		}
	}
}
