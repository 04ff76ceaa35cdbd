/*
 * Moves a street segment between two editable poses, A (startPosA to endPosA) and B (startPosB to
 * endPosB), following the Loc value of the level's moving-street channel picked by channel.
 * UpdateAngleLengthPosition caches each pose's angle and length. UpdatePosFromMovingChannel blends
 * centre, angle and length by Loc and writes StartPos and EndPos. Update repeats that only while
 * the channel is moving. Six extra editor handles edit the poses, and each edit refreshes the
 * caches before the street is placed again. The class also tracks whether a cart straddles the
 * street and tells the level when that flag flips.
 */
using UnityEngine;

public class MovingStreet : Street, ISerializableData<MovingStreetData> {

	/// <summary>
	/// Looked up in OnPropertyChanged, so IsMoving, Update and UpdatePosFromMovingChannel need
	/// OnPropertyChanged to have run first.
	/// </summary>
	private MovingStreetChannel myMovingChannel;

	/// <summary>
	/// Set in UpdateAngleLengthPosition: true when that end lies more than 1 unit apart between
	/// pose A and pose B.
	/// </summary>
	public bool doesStartPosMove, doesEndPosMove;

	/// <summary>
	/// Index into levelRef.MovingStreetChannels and must be in range for it. It is also sent to the
	/// level on straddle changes and used by the body to pick colours.
	/// </summary>
	public int channel;

	/// <summary>
	/// Set only by RecalculateIsStraddledByCart, and reset to false in Initialize.
	/// </summary>
	private bool isStraddledByCart = false;

	/// <summary>
	/// Cached degrees and lengths of pose A and pose B. The angles may be shifted by 360 so that
	/// blending them turns the short way.
	/// </summary>
	private float 
	angleA,
	angleB,
	lengthA,
	lengthB;

	public Vector2 startPosA, endPosA, startPosB, endPosB;
	
	public bool IsMoving {
		get { return myMovingChannel.IsMoving; }
	}

	public bool IsStraddledByCart {
		get { return isStraddledByCart; }
	}

	private Vector2 centerPosA(){
		return Vector2.Lerp(startPosA, endPosA, 0.5f);
	}
	private Vector2 centerPosB(){
		return Vector2.Lerp(startPosB, endPosB, 0.5f);
	}


	/// <summary>
	/// Returns the point half of _length from basePos along _angle, so a negative length gives the
	/// opposite end. Example: angle 0, length 10, base (5,5) gives (10,5); length -10 gives (0,5).
	/// </summary>
	private Vector2 GetPosFromAngleLength(float _angle, float _length, Vector3 basePos){
		_angle *= Mathf.Deg2Rad;
		Vector2 objPos = new Vector2(basePos.x, basePos.y);
		Vector2 deltaPos = new Vector2( Mathf.Cos(_angle) * _length * 0.5f, Mathf.Sin(_angle) * _length *0.5f );
		return objPos + deltaPos;
	}

	/// <summary>
	/// Writes pose A into data.startPos and data.endPos, changing the passed data. The base
	/// Initialize then builds the street at pose A, and OnPropertyChanged moves it to the channel's
	/// current Loc.
	/// </summary>
	public void Initialize(Level _levelRef, string _streetName, MovingStreetData data ) {
		startPosA = data.startPosA;
		endPosA = data.endPosA;
		startPosB = data.startPosB;
		endPosB = data.endPosB;
		data.startPos = startPosA;
		data.endPos = endPosA;
		channel = data.channel;

		Initialize (_levelRef, _levelRef.StreetsLayerTF, _streetName, data);
		isStraddledByCart = false;
		OnPropertyChanged ();
	}

	public override void OnPropertyChanged(){
		base.OnPropertyChanged ();
		myMovingChannel = levelRef.MovingStreetChannels[channel];
		UpdatePosFromMovingChannel ();
	}

	/// <summary>
	/// Runs after the base recompute. The endpoint-mobility flags and the pose caches read the A
	/// and B fields, not the live endpoints.
	/// </summary>
	protected override void UpdateAngleLengthPosition(){
		base.UpdateAngleLengthPosition ();
		doesStartPosMove = Vector2.Distance (startPosA, startPosB) > 1f;
		doesEndPosMove = Vector2.Distance (endPosA, endPosB) > 1f;
		angleA = LineUtils.GetAngle (startPosA, endPosA);
		angleB = LineUtils.GetAngle (startPosB, endPosB);
		lengthA = Vector2.Distance (startPosA, endPosA);
		lengthB = Vector2.Distance (startPosB, endPosB);

		// Keeps the two angles within 180° so Lerp rotates the short way. Example: angleA 190,
		// angleB -170 differ by 360; angleA ≥ 180 becomes -170, so the blend does not spin. Only
		// the first matching branch applies.
		if (Mathf.Abs (angleA - angleB) > 180f) {
			if (angleA <= -180f) {
				angleA += 360f;
			} else if (angleA >= 180f){
				angleA -= 360f;
			} else if (angleB <= -180f) {
				angleB += 360f;
			} else if (angleB >= 180f){
				angleB -= 360f;
			}
		}
	}

	protected override void Update () {
		// base.Update runs every frame; repositioning happens only while the channel reports
		// movement.
		if (IsMoving) {
			UpdatePosFromMovingChannel();
		}
		base.Update ();
	}

	/// <summary>
	/// Blending centre, angle and length keeps the length steady during rotation. Example: both
	/// poses centred at (0,0), length 10, angles 0 and 90, Loc 0.5 gives angle 45 and ends near
	/// (±3.54, ±3.54), length 10. Blending the endpoints instead would give length 7.07.
	/// </summary>
	public void UpdatePosFromMovingChannel () {
		float loc = myMovingChannel.Loc;
		float angle = Mathf.Lerp (angleA, angleB, loc) * Mathf.Deg2Rad;
		float length = Mathf.Lerp (lengthA, lengthB, loc);
		Vector2 centerPos = Vector2.Lerp (centerPosA(), centerPosB(), loc);

		Vector2 deltaPos = new Vector2 (Mathf.Cos (angle) * length, Mathf.Sin (angle) * length) * 0.5f;
		Vector2 newStartPos = centerPos - deltaPos;
		Vector2 newEndPos = centerPos + deltaPos;

		// Rounded to four decimals, then the caches are rebuilt from the A and B fields.
		StartPos = GameMathUtils.RoundVector2To4DPs(newStartPos);
		EndPos = GameMathUtils.RoundVector2To4DPs(newEndPos);
		UpdateAngleLengthPosition ();
	}

	public override void OnMyIntersectionJointOnMeChanged(){
		RecalculateIsStraddledByCart ();
	}

	/// <summary>
	/// Straddled when any connection to a different street has an intersection holding a joint
	/// whose connection includes this street. Joints at the best-fit start or end are skipped when
	/// that end is the same in both poses.
	/// </summary>
	private void RecalculateIsStraddledByCart () {
		// Doing "straddling logic" -- if there's an intersection on me that has a joint on me, 
		// and this joint's connection is one of my connections, and it touches one of my ends, and this moving street in in too far towards its start or end angle, it's straddled by the cart.
		bool oldStraddle = isStraddledByCart;
		isStraddledByCart = false;
		for (int i = 0; i < connections.Count; i++) {
			if (connections[i].Street == connections[i].OtherStreet) continue; // If it connects to itself, ignore this check.
			if (connections [i].MyIntersection.JointOnMe != null) {
				StreetConnection otherConnection = connections [i].MyIntersection.JointOnMe.MyConnection;
				if (otherConnection.Street == this || otherConnection.OtherStreet == this) {
					// An empty best-fit list gives null, so that end is never matched.
					StreetIntersection myStart = bestFitConnectionsStart.Count == 0 ? null : bestFitConnectionsStart [0].MyIntersection;
					StreetIntersection myEnd = bestFitConnectionsEnd.Count == 0 ? null : bestFitConnectionsEnd [0].MyIntersection;
					// If my middle points are equal, it doesn't matter if I have a best fit end or not, the cart shouldn't change direction. 
					if (otherConnection.MyIntersection == myStart && startPosA == startPosB) continue;
					if (otherConnection.MyIntersection == myEnd && endPosA == endPosB) continue;
					isStraddledByCart = true; 
				} 
			}
		}
		// The level is notified only when the value actually changes.
		if (isStraddledByCart != oldStraddle) levelRef.OnMovingStreetStraddledByCartChanged (channel);
	}

	/// <summary>
	/// Requires the body to be a MovingStreetBody; shakes it for 0.3 seconds.
	/// </summary>
	public void DoVisualFeedbackAsStraddledMovingStreet(){
		(body as MovingStreetBody).Vibrate(0.3f);
	}






	#region ExtraHandles

	/// <summary>
	/// Indexes 0–2 are start, end and centre of pose A, and 3–5 the same for pose B.
	/// PositionExtraHandles and both listener methods depend on this order.
	/// </summary>
	protected override int NUM_EXTRA_HANDLES {
		get {
			return 6;
		}
	}

	protected override void PositionExtraHandles() {
		extraHandles [0].transform.localPosition = startPosA;
		extraHandles [1].transform.localPosition = endPosA;
		extraHandles [2].transform.localPosition = centerPosA ();
		extraHandles [3].transform.localPosition = startPosB;
		extraHandles [4].transform.localPosition = endPosB;
		extraHandles [5].transform.localPosition = centerPosB ();
	}

	protected override void AddEventListenersToExtraHandles() {
		extraHandles [0].OnMyPositionChanged += OnStartAHandleMoved;
		extraHandles [1].OnMyPositionChanged += OnEndAHandleMoved;
		extraHandles [2].OnMyPositionChanged += OnCenterAHandleMoved;
		extraHandles [3].OnMyPositionChanged += OnStartBHandleMoved;
		extraHandles [4].OnMyPositionChanged += OnEndBHandleMoved;
		extraHandles [5].OnMyPositionChanged += OnCenterBHandleMoved;
	}
	
	/// <summary>
	/// Must remove exactly the handlers added above, at the same indexes.
	/// </summary>
	protected override void RemoveEventListenersFromExtraHandles() {
		extraHandles [0].OnMyPositionChanged -= OnStartAHandleMoved;
		extraHandles [1].OnMyPositionChanged -= OnEndAHandleMoved;
		extraHandles [2].OnMyPositionChanged -= OnCenterAHandleMoved;
		extraHandles [3].OnMyPositionChanged -= OnStartBHandleMoved;
		extraHandles [4].OnMyPositionChanged -= OnEndBHandleMoved;
		extraHandles [5].OnMyPositionChanged -= OnCenterBHandleMoved;
	}

	private void OnStartAHandleMoved(Vector3 handlePos) {
		startPosA = handlePos;
		OnAnyHandleMoved ();
	}
	private void OnStartBHandleMoved(Vector3 handlePos) {
		startPosB = handlePos;
		OnAnyHandleMoved ();
	}
	private void OnEndAHandleMoved(Vector3 handlePos) {
		endPosA = handlePos;
		OnAnyHandleMoved ();
	}
	private void OnEndBHandleMoved(Vector3 handlePos) {
		endPosB = handlePos;
		OnAnyHandleMoved ();
	}
	/// <summary>
	/// Moves the whole pose A to the handle while keeping the cached angleA and lengthA, so those
	/// caches must be current.
	/// </summary>
	private void OnCenterAHandleMoved(Vector3 handlePos) {
		startPosA = GetPosFromAngleLength (angleA, -lengthA, handlePos);
		endPosA = GetPosFromAngleLength (angleA, lengthA, handlePos);
		OnAnyHandleMoved ();
	}
	
	private void OnCenterBHandleMoved(Vector3 handlePos) {
		startPosB = GetPosFromAngleLength (angleB, -lengthB, handlePos);
		endPosB = GetPosFromAngleLength (angleB, lengthB, handlePos);
		OnAnyHandleMoved ();
	}
	/// <summary>
	/// Caches are refreshed before UpdatePosFromMovingChannel because it blends angleA, angleB,
	/// lengthA and lengthB.
	/// </summary>
	private void OnAnyHandleMoved(){
		PositionHandles ();
		UpdateAngleLengthPosition ();
		UpdatePosFromMovingChannel ();
	}

	#endregion

	/// <summary>
	/// Translation leaves angles and lengths unchanged. UpdatePosFromMovingChannel refreshes the
	/// caches at its end anyway.
	/// </summary>
	public override void MoveAllCoordinates(Vector2 moveVector){
		base.MoveAllCoordinates (moveVector);
		startPosA += moveVector;
		startPosB += moveVector;
		endPosA += moveVector;
		endPosB += moveVector;

		PositionHandles ();
		UpdatePosFromMovingChannel ();
	}
	/// <summary>
	/// Vector3.Scale on a Vector2 field drops z. Scaling changes lengths, and angles too when the
	/// scale is uneven, so the caches are rebuilt before the blend.
	/// </summary>
	public override void MultiplyAllCoordinates(Vector3 multVector){
		base.MultiplyAllCoordinates (multVector);
		startPosA = Vector3.Scale(startPosA, multVector);
		startPosB = Vector3.Scale(startPosB, multVector);
		endPosA = Vector3.Scale(endPosA, multVector);
		endPosB = Vector3.Scale(endPosB, multVector);

		PositionHandles ();
		UpdateAngleLengthPosition ();
		UpdatePosFromMovingChannel ();
	}
	/// <summary>
	/// Rotating changes every cached angle, so the caches and extra handle positions are rebuilt.
	/// </summary>
	public override void RotateAllCoordinatesAroundOrigin(float degrees){
		base.RotateAllCoordinatesAroundOrigin (degrees);
		startPosA = GameMathUtils.GetRotatedVector3 (startPosA, degrees);
		startPosB = GameMathUtils.GetRotatedVector3 (startPosB, degrees);
		endPosA = GameMathUtils.GetRotatedVector3 (endPosA, degrees);
		endPosB = GameMathUtils.GetRotatedVector3 (endPosB, degrees);

		UpdateAngleLengthPosition ();
		PositionExtraHandles ();
	}


	/*
	 * ISerializableData 
	 */
	public MovingStreetData SerializeAsData() {
		// Stores the four pose points and channel but no startPos or endPos; Initialize derives
		// those from pose A.
		return new MovingStreetData {
			cartSpeedScale = CartSpeedScale,
			doAllowEnemy = DoAllowEnemy,
			doAllowPlayer = DoAllowPlayer,
			doFadeOutToEnd = DoFadeOutToEnd,
			hasEverBeenLit = hasEverBeenLit,
			isSecretStreet = IsSecretStreet,
			isFlourishStreet = IsFlourishStreet,

			channel = channel,
			startPosA = startPosA,
			startPosB = startPosB,
			endPosA = endPosA,
			endPosB = endPosB,
		};
	}

}
