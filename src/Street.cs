/*
 * Models a street as a line segment from startPos to endPos in level-local space, where a position
 * along it is a normalized loc: 0 at the start and 1 at the end. It keeps locersOnMe (connections
 * and dead-end markers) and jointsOnMe (cart joints) sorted by loc, so segment indexes, lighting
 * delays and neighbour collision checks can walk them in order. Initialize must run before most
 * other methods, because it creates the lists, sets up the body and adds dead-end locers at both
 * ends. Lighting starts at a source loc on the body and spreads to each locer and cart joint, with
 * a delay that grows with distance. Editor handles move the start, the end or the center, and each
 * geometry change recomputes angle, length and the transform before the handles are placed again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved through SerializeAsData and rebuilt through Initialize; the name, connections and locers
/// are not part of that data.
/// </summary>
public class Street : Prop, ISerializableData<StreetData> {
	/// <summary>
	/// When isFlourishStreet is set, InitializeBody replaces this with a FlourishStreetBody, so
	/// other code should read it through Body after Initialize.
	/// </summary>
	[SerializeField] protected StreetBody body;

	/// <summary>
	/// Null until Initialize, and NumConnections counts null as zero. Every entry is also in
	/// locersOnMe: AddStreetConnection adds to both lists and RemoveLocerOnMe removes from both.
	/// </summary>
	public List<StreetConnection> connections;

	bool doAllowEnemy = true;
	bool doAllowPlayer = true;
	bool doFadeOutToEnd;
	/// <summary>
	/// Set by OnBodyLitFull and saved; together with isSecretStreet it drives IsVirginSecretStreet.
	/// </summary>
	protected bool hasEverBeenLit;
	bool isFlourishStreet;
	bool isSecretStreet;
	float cartSpeedScale = 1f;

	/// <summary>
	/// angle and length are cached by UpdateAngleLengthPosition, so they are stale between a change
	/// to StartPos or EndPos and the next call.
	/// </summary>
	protected float angle;
	protected float length;

	#region Events (standard .NET events)
	public event BodyEvent OnStartPosChangedEvent;
	public event BodyEvent OnEndPosChangedEvent;
	public event BodyEvent UpdateLineColorsEvent;
	public event BodyEvent UpdateAngleLengthPositionEvent;
	public event BodyColorParamEvent OnMainHandleColorChangedEvent;

	/// <summary>
	/// An event with no subscribers is null, so each invoker checks before raising it.
	/// </summary>
	protected void CallOnStartPosChangedEvent() {
		if (OnStartPosChangedEvent != null) {
			OnStartPosChangedEvent();
		}
	}

	protected void CallOnEndPosChangedEvent() {
		if (OnEndPosChangedEvent != null) {
			OnEndPosChangedEvent();
		}
	}

	protected void CallUpdateLineColorsEvent() {
		if (UpdateLineColorsEvent != null) {
			UpdateLineColorsEvent();
		}
	}

	protected void CallUpdateAngleLengthPositionEvent() {
		if (UpdateAngleLengthPositionEvent != null) {
			UpdateAngleLengthPositionEvent();
		}
	}

	protected void CallOnMainHandleColorChangedEvent(Color color, bool isDefaultColor) {
		if (OnMainHandleColorChangedEvent != null) {
			OnMainHandleColorChangedEvent(color, isDefaultColor);
		}
	}
	#endregion Events (standard .NET events)

	public bool WasUsedInSearchAlgorithm { get; set; }

	public bool DoAllowEnemy { get { return doAllowEnemy; } }
	public bool DoAllowPlayer { get { return doAllowPlayer; } }
	public bool DoFadeOutToEnd { get { return doFadeOutToEnd; } }
	public bool IsFlourishStreet { get { return isFlourishStreet; } }
	public bool IsSecretStreet { get { return isSecretStreet; } }
	/// <summary>
	/// True only for a secret street that has never been fully lit; LightUpWithDelay then ignores
	/// all lighting except a direct cart entry or lighting passed on from another secret street.
	/// </summary>
	public bool IsVirginSecretStreet() { return isSecretStreet && !hasEverBeenLit; }

	public float Angle { get { return angle; } }
	public float Length { get { return length; } }

	public float CartSpeedScale {
		get { return cartSpeedScale; }
	}

	public Level GetLevelRef() {
		return levelRef;
	}

	public int NumConnections {
		get {
			if (connections == null)
				return 0;
			return connections.Count;
		}
	}

	Vector2 centerPos() {
		return LineUtils.GetCenterPos(startPos, endPos);
	}

	/// <summary>
	/// startPos is level-local, so the level's PosWorld is added; this needs levelRef, which
	/// base.Initialize sets.
	/// </summary>
	public Vector2 StartPosWorld { get { return startPos + levelRef.PosWorld; } }

	public Vector2 EndPosWorld { get { return endPos + levelRef.PosWorld; } }

	public StreetBody Body { get { return body; } }

	Vector2 startPos;

	/// <summary>
	/// The event fires only on a real change; the setter does not refresh angle or length, so
	/// callers follow it with UpdateAngleLengthPosition.
	/// </summary>
	public Vector2 StartPos {
		get { return startPos; }
		set {
			if (startPos != value) {
				startPos = value;
				CallOnStartPosChangedEvent();
			}
		}
	}

	Vector2 endPos;

	public Vector2 EndPos {
		get { return endPos; }
		set {
			if (endPos != value) {
				endPos = value;
				CallOnEndPosChangedEvent();
			}
		}
	}

	public string streetName;

	/// <summary>
	/// Sorted ascending by LocCenter when a joint is inserted; the collision search depends on
	/// neighbours in this list being neighbours on the street.
	/// </summary>
	List<Joint> jointsOnMe;
	public List<Joint> JointsOnMe { get { return jointsOnMe; } }

	/// <summary>
	/// Sorted ascending by Loc; locer i is the upper boundary of segment i, and the last segment
	/// lies past every locer.
	/// </summary>
	List<Locer> locersOnMe;

	/// <summary>
	/// Created empty in Initialize and filled elsewhere; the search takes the first valid entry, so
	/// earlier entries count as better fits.
	/// </summary>
	public List<StreetConnection> bestFitConnectionsStart;
	public List<StreetConnection> bestFitConnectionsEnd;

	/// <summary>
	/// CartEcho is treated as an enemy, and the is checks also match subclasses.
	/// </summary>
	public bool IsCartAllowedOnMe(Cart cart) {
		// try to handle if the cart is a subclass type of player or enemy or infinity
		if (!doAllowEnemy && (cart is Enemy || cart is CartEcho)) {
			return false;
		}
		if (!doAllowPlayer && cart is Player) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Takes the first valid connection for the cart, then the next valid one after it, and reports
	/// a tie when their AngleDifference values are approximately equal.
	/// </summary>
	public bool AreTwoEqualBestFitConnectionsStart(Cart cart) {
		StreetConnection connectionA = GetBestFitConnectionStart(cart);

		if (bestFitConnectionsStart.Count < 2)
			return false;

		if (connectionA == null)
			return false;

		StreetConnection connectionB = GetNextBestFitConnectionFromList(bestFitConnectionsStart, cart, bestFitConnectionsStart.IndexOf(connectionA) + 1);

		if (connectionB == null)
			return false;

		return Mathf.Approximately(connectionA.AngleDifference, connectionB.AngleDifference);
	}

	public bool AreTwoEqualBestFitConnectionsEnd(Cart cart) {
		StreetConnection connectionA = GetBestFitConnectionEnd(cart);

		if (bestFitConnectionsEnd.Count < 2)
			return false;

		if (connectionA == null)
			return false;

		StreetConnection connectionB = GetNextBestFitConnectionFromList(bestFitConnectionsEnd, cart, bestFitConnectionsEnd.IndexOf(connectionA) + 1);

		if (connectionB == null)
			return false;

		return Mathf.Approximately(connectionA.AngleDifference, connectionB.AngleDifference);
	}

	/// <summary>
	/// Compares Type objects for equality, so an owner whose type is a subclass of type does not
	/// match.
	/// </summary>
	public bool DoHaveLocerOwnerOfType(Type type) {
		for (int i = 0; i < locersOnMe.Count; i++) {
			if (locersOnMe[i].MyLocerOwnerType == type) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns -1 if this street is not in the level's streets list.
	/// </summary>
	public int IndexInLevel() {
		return levelRef.streets.IndexOf(this);
	}

	/// <summary>
	/// Returns only the first match; a street can hold several connections to the same other street
	/// at different OtherLoc values.
	/// </summary>
	public StreetConnection GetConnectionToStreet(Street otherStreet) {
		for (int i = 0; i < connections.Count; i++) {
			if (connections[i].OtherStreet == otherStreet) {
				return connections[i];
			}
		}

		return null;
	}

	public SegueStreet GetFirstSegueStreetConnectedTo() {
		for (int i = 0; i < connections.Count; i++) {
			if (connections[i].OtherStreet is SegueStreet) {
				return connections[i].OtherStreet as SegueStreet;
			}
		}

		return null;
	}

	/// <summary>
	/// Order matters: positions are rounded first, base.Initialize sets levelRef before the body
	/// needs it, and the connection and locer lists are created last.
	/// </summary>
	public void Initialize(Level _levelRef, Transform _streetsLayerTF, string _streetName, StreetData data) {
		// Flourish is forced off in challenge mode before InitializeBody chooses the body type.
		if (ChallengeModeController.IsChallengeMode)
			data.isFlourishStreet = false;
		
		// Rounding to four decimal places happens only on load; SerializeAsData saves positions as
		// they are.
		StartPos = GameMathUtils.RoundVector2To4DPs(data.startPos);
		EndPos = GameMathUtils.RoundVector2To4DPs(data.endPos);

		streetName = _streetName;
		doAllowEnemy = data.doAllowEnemy;
		doAllowPlayer = data.doAllowPlayer;
		doFadeOutToEnd = data.doFadeOutToEnd;
		hasEverBeenLit = data.hasEverBeenLit;
		isFlourishStreet = data.isFlourishStreet;
		isSecretStreet = data.isSecretStreet;
		cartSpeedScale = data.cartSpeedScale;

		bestFitConnectionsStart = new List<StreetConnection>();
		bestFitConnectionsEnd = new List<StreetConnection>();

		gameObject.name = streetName;

		base.Initialize(_levelRef);

		transform.SetParent(_streetsLayerTF);

		// Runs once so the transform is placed before the body initializes, and again afterwards
		// so the recomputed values and their event follow the body setup.
		UpdateAngleLengthPosition();

		InitializeBody(_streetsLayerTF);		// need levelRef for GetLevelDepthFromLevelRef()
			
		UpdateAngleLengthPosition();

		CallUpdateAngleLengthPositionEvent();

		// UpdateDeadEndLocers returns early while connections is null, so it can do nothing until
		// this list exists.
		connections = new List<StreetConnection>();

		jointsOnMe = new List<Joint>();
		locersOnMe = new List<Locer>();

		// With no connections yet, this adds a DeadEndLocer at loc 0 and another at loc 1.
		UpdateDeadEndLocers();

		CallUpdateLineColorsEvent();
	}

	/// <summary>
	/// A flourish street drops the serialized body and adds a FlourishStreetBody to the same
	/// GameObject, then initializes that one.
	/// </summary>
	void InitializeBody(Transform _streetsLayerTF) {
		if (isFlourishStreet) {
			Destroy(body);
			body = gameObject.AddComponent<FlourishStreetBody>();
		}

		body.Initialize(this, _streetsLayerTF);
	}

	/// <summary>
	/// Walks backwards, so the loop stays valid if each call removes its locer from locersOnMe.
	/// </summary>
	public void DestroyImmediateLocerOwnersOnMe() {
		for (int i = locersOnMe.Count - 1; i >= 0; i--) {
			locersOnMe[i].DestroyImmediateMyLocerOwner();
		}
	}

	public override void OnPropertyChanged() {
		// this will trigger if there are any property changers attached, or if using force changed listener
		base.OnPropertyChanged();

		CallUpdateLineColorsEvent();
	}

	/// <summary>
	/// The transform sits at the midpoint with z fixed at 0.5; for a start of (0,0) and an end of
	/// (4,0), length is 4 and the position is (2,0,0.5).
	/// </summary>
	protected virtual void UpdateAngleLengthPosition() {
		angle = LineUtils.GetAngle(startPos, endPos);
		length = LineUtils.GetLength(startPos, endPos);
		transform.localPosition = new Vector3(centerPos().x, centerPos().y, 0.5f);	// don't want to miss out on one of these
		CallUpdateAngleLengthPositionEvent();
	}

	/// <summary>
	/// A connection lives both in connections and in locersOnMe, and the body is told whenever the
	/// count changes.
	/// </summary>
	public void AddStreetConnection(StreetConnection newConnection) {
		connections.Add(newConnection);
		AddLocerOnMe(newConnection);
		body.OnNumStreetConnectionsChanged();
	}

	/// <summary>
	/// Inserts before the first locer with a strictly greater Loc, so equal values go after
	/// existing ones. For Locs [0, 0.5, 1], a new 0.5 lands at index 2. DeadEndLocers are not
	/// StreetConnections, so adding one here does not call UpdateDeadEndLocers again.
	/// </summary>
	public void AddLocerOnMe(Locer newLocer) {
		int index = 0;
		for (int i = 0; i < locersOnMe.Count + 1; i++) {
			index = i;
			if (i >= locersOnMe.Count) {
				break;
			}
			if (newLocer.Loc < locersOnMe[i].Loc) {
				break;
			}
		}

		locersOnMe.Insert(index, newLocer);
		
		if (newLocer is StreetConnection) {
			UpdateDeadEndLocers();
		}
		// Inserting shifts segment indexes, so carts on this street must recompute theirs.
		UpdateJointsOnMeSegmentIndexes();
	}

	/// <summary>
	/// Removing a connection marks it destroyed and refreshes the dead ends, which may add a
	/// DeadEndLocer at the end it left. Removing a DeadEndLocer skips that refresh, so
	/// UpdateDeadEndLocers can call this without recursing.
	/// </summary>
	public void RemoveLocerOnMe(Locer locer) {
		locersOnMe.Remove(locer);

		if (locer is StreetConnection) {		// this is a special case, since it's one of them
			(locer as StreetConnection).IsDestroyed = true;
			connections.Remove(locer as StreetConnection);
			body.OnNumStreetConnectionsChanged();
		}
		
		if (locer is StreetConnection) {
			UpdateDeadEndLocers();
		}
		UpdateJointsOnMeSegmentIndexes();
	}

	/// <summary>
	/// Called once per joint, so a cart with several joints on this street is reset more than once.
	/// </summary>
	void UpdateJointsOnMeSegmentIndexes() {
		for (int i = 0; i < jointsOnMe.Count; i++) {
			jointsOnMe[i].CartRef.ResetJointsLocerSegmentIndex();
		}
	}

	/// <summary>
	/// Uses the same insertion rule as AddLocerOnMe, but by LocCenter; a duplicate is logged and
	/// ignored. Order is set only on insert and is not re-sorted when joints move.
	/// </summary>
	public void AddJointOnMe(Joint joint) {
		if (!jointsOnMe.Contains(joint)) {
			int index = 0;
			for (int i = 0; i < jointsOnMe.Count + 1; i++) {
				index = i;
				if (i >= jointsOnMe.Count) {
					break;
				}
				if (joint.LocCenter < jointsOnMe[i].LocCenter) {
					break;
				}
			}

			jointsOnMe.Insert(index, joint);
		} else {
			Debug.LogError("A joint is trying to ADD itself to street: " + streetName + ", but it's ALREADY in this street's jointsOnMe list.");
		}
	}

	public void RemoveJointOnMe(Joint joint) {
		if (jointsOnMe.Contains(joint)) {
			jointsOnMe.Remove(joint);
		} else {
			Debug.LogError("A joint is trying to REMOVE itself from street: " + streetName + ", but it's NOT in this street's jointsOnMe list.");
		}
	}

	/// <summary>
	/// An end counts as connected when some connection has Loc &lt;= 0 or Loc &gt;= 1. Example:
	/// with one connection at loc 1, a missing dead end at 0 is added and an existing dead end at 1
	/// is removed.
	/// </summary>
	void UpdateDeadEndLocers() {
		if (connections == null) {		// lets us generate one before connections has been initialized
			return;
		}

		DeadEndLocer deadEndLocer0 = null;
		DeadEndLocer deadEndLocer1 = null;
		for (int i = 0; i < locersOnMe.Count; i++) {
			if (!(locersOnMe[i] is DeadEndLocer)) {
				continue;
			}

			if (locersOnMe[i].Loc <= 0) {		// ~ 0
				deadEndLocer0 = locersOnMe[i] as DeadEndLocer;
			} else if (locersOnMe[i].Loc >= 1) {	// ~ 1
				deadEndLocer1 = locersOnMe[i] as DeadEndLocer;
			}
		}

		bool has0 = false;
		bool has1 = false;
		for (int i = 0; i < connections.Count; i++) {
			if (connections[i].Loc <= 0) {
				has0 = true;
			}
			if (connections[i].Loc >= 1) {
				has1 = true;
			}
		}

		if (!has0 && deadEndLocer0 == null) {
			AddLocerOnMe(new DeadEndLocer(this, 0));
		} else if (has0 && deadEndLocer0 != null) {
			RemoveLocerOnMe(deadEndLocer0);
		}

		if (!has1 && deadEndLocer1 == null) {
			AddLocerOnMe(new DeadEndLocer(this, 1));
		} else if (has1 && deadEndLocer1 != null) {
			RemoveLocerOnMe(deadEndLocer1);
		}
	}

	/// <summary>
	/// Walks backwards because RemoveLocerOnMe also removes from connections; dead ends added
	/// during the removals stay on the street.
	/// </summary>
	public void ClearConnections() {
		if (connections != null) {
			for (int i = connections.Count - 1; i >= 0; i--) {
				RemoveLocerOnMe(connections[i]);
			}
		}
		connections = new List<StreetConnection>();
		body.OnNumStreetConnectionsChanged();
	}

	/// <summary>
	/// Local, world and global forms differ only by the level offset added here or subtracted in
	/// the GetLocFrom methods.
	/// </summary>
	public Vector2 GetPosFromLoc(float loc) {
		return LineUtils.GetPosFromLoc(startPos, endPos, loc);
	}

	public Vector2 GetPosWorldFromLoc(float loc) {
		return levelRef.PosWorld + GetPosFromLoc(loc);
	}

	public Vector2 GetPosGlobalFromLoc(float loc) {
		return levelRef.AbsolutePos + GetPosFromLoc(loc);
	}

	public float GetLocFromPos(Vector2 pos) {
		return LineUtils.GetLocFromPos(startPos, endPos, pos);
	}

	public float GetLocFromPosWorld(Vector2 posWorld) {
		return GetLocFromPos(posWorld - levelRef.PosWorld);
	}

	public float GetLocFromPosGlobal(Vector2 globalPos) {
		return GetLocFromPos(globalPos - levelRef.AbsolutePos);
	}

	/// <summary>
	/// Offsets from the transform's current position by half the length along the angle in degrees,
	/// so a negative length gives the opposite end. For a center of (2,0) and angle 0, length 4
	/// gives (4,0) and -4 gives (0,0).
	/// </summary>
	Vector2 GetPosFromAngleLength(float _angle, float _length) {
		_angle *= Mathf.Deg2Rad;
		Vector2 centerPos = new Vector2(transform.localPosition.x, transform.localPosition.y);
		return centerPos + new Vector2(Mathf.Cos(_angle) * _length * 0.5f, Mathf.Sin(_angle) * _length * 0.5f);
	}

	/// <summary>
	/// Returns the number of locers with Loc &lt;= loc, which is the index of the first locer
	/// strictly past loc. With Locs [0, 0.5, 1]: 0.3 gives 1, 0.5 gives 2, -0.1 gives 0 and 1.2
	/// gives 3.
	/// </summary>
	public int GetLocerSegmentIndexFromLoc(float loc) {
		if (loc < 0) {
			return 0;
		}
		if (loc > 1) {
			return locersOnMe.Count;
		}

		// inefficient, should be a better way... mostly should get deprecated anyway with segue streets change
		for (int i = 0; i < locersOnMe.Count; i++) {
			if (loc < locersOnMe[i].Loc) {
				return i;
			}
		}
		return locersOnMe.Count;
	}

	/// <summary>
	/// Gives the Loc of a segment's upper boundary, clamped to 0 for negative indexes and to 1 past
	/// the last locer.
	/// </summary>
	public float GetLocerSegmentLocFromIndex(int segmentIndex) {
		if (segmentIndex < 0) {
			return 0;
		}
		if (segmentIndex >= locersOnMe.Count) {
			return 1;
		}

		return locersOnMe[segmentIndex].Loc;
	}

	public bool DoesAlreadyHaveConnection(Street otherStreet, float otherLoc) {
		for (int i = 0; i < connections.Count; i++) {
			StreetConnection connection = connections[i];
			if (connection.OtherStreet == otherStreet) {
				// Two connections to the same street count as one when their OtherLoc values are
				// within 0.05.
				if (Mathf.Abs(connection.OtherLoc - otherLoc) < 0.05f) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Gets the best fit connection based on incoming cart's angle direction, and whether or not it can enter that connection's street
	/// </summary>
	public StreetConnection GetBestFitConnectionStart(Cart cart) {
		return GetBestFitConnectionFromList(bestFitConnectionsStart, cart);
	}

	public StreetConnection GetBestFitConnectionEnd(Cart cart) {
		return GetBestFitConnectionFromList(bestFitConnectionsEnd, cart);
	}

	/// <summary>
	/// With no cart, the first entry is returned without any validity check.
	/// </summary>
	StreetConnection GetBestFitConnectionFromList(List<StreetConnection> connectionsList, Cart cart) {
		if (cart == null) {
			if (connectionsList.Count == 0) {
				return null;
			}

			return connectionsList[0];
		} else {
			StreetConnection bestFit = GetNextBestFitConnectionFromList(connectionsList, cart, 0);

			// if I am a fork intersection, and this is a *tie*, make the cart turn around if it can't make a choice!
			if (cart.DoesTYBounce) {
				StreetConnection nextBestFit = GetNextBestFitConnectionFromList(connectionsList, cart, connectionsList.IndexOf(bestFit) + 1);
				if (nextBestFit != null && Mathf.Approximately(bestFit.AngleDifference, nextBestFit.AngleDifference)) {
					return null;
				}
				if (bestFit != null && bestFit.AngleDifference == 90 && (bestFit.OtherLoc > 0.0001f && bestFit.OtherLoc < 0.9999f)) {
					return null;	// don't do *half* turns
				}
			}
			return bestFit;
		}
	}

	/// <summary>
	/// Scans recursively from index and skips a one-way street that refuses entry at OtherLoc or a
	/// street that disallows the cart; returns null when it runs past the end of the list.
	/// </summary>
	StreetConnection GetNextBestFitConnectionFromList(List<StreetConnection> connectionsList, Cart cart, int index) {
		if (index < 0 || index >= connectionsList.Count) {
			return null;
		}

		bool isConnectionValid = true;

		StreetConnection connection = connectionsList[index];

		if (connection.OtherStreet is OneWayStreet) {
			if (!(connection.OtherStreet as OneWayStreet).CanCartEnterFromLoc(connection.OtherLoc)) {
				isConnectionValid = false;
			}
		}

		if (cart != null) {
			if (!connection.OtherStreet.IsCartAllowedOnMe(cart)) {
				isConnectionValid = false;
			}
		}

		if (isConnectionValid) {
			return connection;
		} else {
			return GetNextBestFitConnectionFromList(connectionsList, cart, index + 1);
		}
	}

	public bool DoesHaveConnectionOfIntersection(StreetIntersection intersection) {
		for (int i = 0; i < connections.Count; i++) {
			if (connections[i].MyIntersection == intersection) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns null for any index outside locersOnMe.
	/// </summary>
	public Locer GetLocer(int segmentIndex) {
		if (segmentIndex < 0 || segmentIndex >= locersOnMe.Count) {
			return null;
		}
		return locersOnMe[segmentIndex];
	}

	/// <summary>
	/// Does nothing in this class.
	/// </summary>
	public virtual void OnMyIntersectionJointOnMeChanged() {
	}

	/// <summary>
	/// Lights from the head's LocCenter with no delay when the head's Street or PStreet is in the
	/// current level, or when PStreet's body is fully lit. The direct source type also gets past
	/// the secret-street gate.
	/// </summary>
	public void OnCartHeadEnterMe(Cart cart) {
		if (cart.Head.Street.GetLevelRef().IsCurrentLevel || cart.Head.PStreet.GetLevelRef().IsCurrentLevel || cart.Head.PStreet.Body.LightUpState == LightUpStates.LIT_FULL) {
			LightUpWithDelay(0, levelRef, cart.Head.LocCenter, LightUpSourceTypes.CART_ENTRY_DIRECT, false);
		}
	}

	/// <summary>
	/// Does nothing while the whole world is being torn down.
	/// </summary>
	public void OnCartJointsCreatedOrDestroyed(Joint jointA, Joint jointB, bool wereCreated) {
		if (levelRef.IsEntireWorldBeingDestroyed) {
			return;
		}

		float locA = GetLocFromPosGlobal(jointA.GlobalPos());
		float locB = GetLocFromPosGlobal(jointB.GlobalPos());

		if (locA > locB) {
			float temp = locB;
			locB = locA;
			locA = temp;
		}

		// With the index rule of GetLocerSegmentIndexFromLoc, the loop reaches locers with locA <
		// Loc <= locB. Example: Locs [0, 0.5, 1] with locA 0.2 and locB 0.7 give indexes 1 and 2,
		// so only the locer at 0.5 is told.
		int indexA = GetLocerSegmentIndexFromLoc(locA);
		int indexB = GetLocerSegmentIndexFromLoc(locB);

		for (int i = indexA; i < indexB; i++) {		// careful, this goes UP TO (and not including) indexB
			if (i < 0 || i >= locersOnMe.Count) {
				continue;
			}

			Locer locer = locersOnMe[i];
			locer.OnCartCreatedOrDestroyedOverMe(wereCreated);
		}

		// A newly created cart that covers another cart's joint, inclusive of both ends, is
		// reported once for each such joint.
		if (wereCreated) {
			for (int i = 0; i < jointsOnMe.Count; i++) {
				if (jointsOnMe[i].LocCenter < locA || jointsOnMe[i].LocCenter > locB) {
					continue;
				}
				if (jointA.CartRef == jointsOnMe[i].CartRef) {
					continue;
				}

				CartCollisionUtils.OnCartCreatedIllegallyInsideAnotherCart(jointA.CartRef, jointsOnMe[i].CartRef);
			}
		}
	}

	/// <summary>
	/// A cart with several joints here receives LightOff once for each joint.
	/// </summary>
	public void LightOff() {
		body.SetLightUpStateToOff();
		for (int i = 0; i < locersOnMe.Count; i++) {
			if (!(locersOnMe[i] is StreetConnection)) {		// light off had to not affect StreetConnection's which could connect to a the start or the end of a streeet
				locersOnMe[i].LightOff();
			}
		}
		for (int i = 0; i < jointsOnMe.Count; i++) {
			jointsOnMe[i].CartRef.LightOff();
		}
	}

	// OK, this is somewhat complicated because of Level Map -> Level Browse transitions. Basically, it needs to know what level the source lighting came from. This is because we should only
	// *fade* lighting up, as this could happen while changing levels
	public void LightUpWithDelay(float delay, Level levelSource, float _lightUpSourceLoc, int lightUpSourceType, bool wasSourceSecretStreet) {
		if (IsVirginSecretStreet() && lightUpSourceType != LightUpSourceTypes.CART_ENTRY_DIRECT && !wasSourceSecretStreet) {
			return;
		}

		// The body can refuse a request for this delay, which ends the whole spread.
		if (!body.CanLightUpWithDelay(delay)) {
			return;
		}

		// A street that is not yet lit only takes light from its own level; lighting from another
		// level can only continue a spread that has already started.
		if (!body.IsPartiallyLit() && levelSource != levelRef) {
			return;
		}

		bool currentLevelSource = levelSource == levelRef;

		// If the street is already partly lit, the range opens to the full street and the spread
		// continues from the body's existing start loc, not from the new source.
		if (body.IsPartiallyLit()) {
			body.SetMinLightEndLoc(0);
			body.SetMaxLightEndLoc(1);
			_lightUpSourceLoc = body.GetLightingUpLocStart();
		} else {
			body.LightUpWithDelay(delay, _lightUpSourceLoc, currentLevelSource);
		}

		int newSourceType = lightUpSourceType;
		// Neighbours see an indirect source, so a virgin secret neighbour stays dark unless this
		// street is secret, which is passed on as wasSourceSecretStreet.
		if (lightUpSourceType == LightUpSourceTypes.CART_ENTRY_DIRECT) {
			newSourceType = LightUpSourceTypes.CART_ENTRY_INDIRECT;
		}

		for (int i = 0; i < locersOnMe.Count; i++) {
			float delayOffset = StreetUtils.GetLightUpDelayBetweenLocs(length, _lightUpSourceLoc, locersOnMe[i].Loc);

			// Connections pass light on only when the source is this street's own level; other
			// locers always do.
			if (!(locersOnMe[i] is StreetConnection) || currentLevelSource) {
				locersOnMe[i].LightUpWithDelay(delay + delayOffset, levelRef, newSourceType, isSecretStreet);
			}		
		}

		for (int i = 0; i < jointsOnMe.Count; i++) {
			float delayOffset = StreetUtils.GetLightUpDelayBetweenLocs(length, _lightUpSourceLoc, jointsOnMe[i].LocCenter);
			jointsOnMe[i].CartRef.LightUpWithDelay(delay + delayOffset);
		}
	}

	public void OnBodyLitFull() {
		hasEverBeenLit = true;
	}

	public void OnStreetBodyLitUpPortion(float ploc, float loc) {
		if (ploc == loc) {			// SHOULD NEVER HAPPEN, you're SOL if it does
			return;
		}

		for (int i = 0; i < locersOnMe.Count; i++) {
			float myLoc = locersOnMe[i].Loc;
			if (myLoc < ploc) {
				continue;
			}

			if (ploc <= myLoc && myLoc <= loc) {
			}
		}
		// Joints whose LocCenter lies inside [ploc, loc] are told the light has reached them; if
		// loc < ploc, none match.
		for (int i = 0; i < jointsOnMe.Count; i++) {
			float myLocCenter = jointsOnMe[i].LocCenter;
			if (myLocCenter < ploc) {
				continue;
			}

			if (ploc <= myLocCenter && myLocCenter <= loc) {
				jointsOnMe[i].CartRef.OnStreetLightingUpReachMe();
			}
		}
	}

    // Update is called once per frame
    protected virtual void Update () {
        
		if (Time.timeScale == 0) {
			return;
		}
	}

	/// <summary>
	/// A collision with another joint of the same cart, or with a cart that does not interact, is
	/// ignored. If OnJointsCollide returns true, that call has handled the collision and nothing
	/// more is done here.
	/// </summary>
	public void CheckAndResolveCollisionsWithJoint(Joint thisJoint) {
		Joint adjacentJointCollidingWith = AdjacentJointThisJointIsCollidingWith(thisJoint);
		// added (thisJoint.CartRef != adjacentJointCollidingWith.CartRef) because magenta S gets a false collision with itself when it gets off the end and is the only thing on the segue
		if (adjacentJointCollidingWith != null && thisJoint.CartRef != adjacentJointCollidingWith.CartRef) {
				if (!CartCollisionUtils.DoCartsInteract(thisJoint.CartRef, adjacentJointCollidingWith.CartRef)) {
					return;
				}

				if (CartCollisionUtils.OnJointsCollide(adjacentJointCollidingWith, thisJoint)) {
			return;
		}
			
			int indexOfThis = jointsOnMe.IndexOf(thisJoint);
			int indexOfOther = jointsOnMe.IndexOf(adjacentJointCollidingWith);

			// Example: this joint comes after the other in jointsOnMe, LocCenters are 0.52 and
			// 0.50, radii are 0.5 each and the length is 20, so LocSum is 0.05, LocDif is 0.02 and
			// the overlap is 0.03 in loc units.
			float jointOverlap = JointOverlapAmount(thisJoint, adjacentJointCollidingWith, GameMathUtils.Sign(indexOfThis - indexOfOther, true));

			int direction = GameMathUtils.Sign(indexOfThis - indexOfOther, true);

			// This cart takes this share of the correction and the other takes the rest, and each
			// is pushed in the opposite direction.
			float collisionCorrectionWeightThis = CartUtils.GetCollisionCorrectionDistribution(thisJoint.CartRef, adjacentJointCollidingWith.CartRef);

			bool doSlowDownThis = thisJoint.CartRef.DoesBounceOffOtherCartEnds;
			// doSlowDownOther is true when the other cart bounces or this one does not, so at
			// least one of the two is slowed.
			bool doSlowDownOther = adjacentJointCollidingWith.CartRef.DoesBounceOffOtherCartEnds || !doSlowDownThis;		
			// too weird ^... and the doSlowDown() won't be doSlowDownOther if 2 heads hit

			thisJoint.CartRef.OnJointCollideWithAdjacentJoint(thisJoint, adjacentJointCollidingWith, jointOverlap, direction, collisionCorrectionWeightThis, doSlowDownThis);
			adjacentJointCollidingWith.CartRef.OnJointCollideWithAdjacentJoint(adjacentJointCollidingWith, thisJoint, jointOverlap, -direction, 1f - collisionCorrectionWeightThis, doSlowDownOther);
		}
	}

	/// <summary>
	/// Checks the previous neighbour before the next; a neighbour is returned when the two centers
	/// are out of list order or when they overlap.
	/// </summary>
	Joint AdjacentJointThisJointIsCollidingWith(Joint joint) {
		if (jointsOnMe.Count < 2) {
			return null;
		}

		int indexOfJointOnMe = jointsOnMe.IndexOf(joint);
		if (indexOfJointOnMe > 0) {
			if (joint.LocCenter < jointsOnMe[indexOfJointOnMe - 1].LocCenter) {
				return jointsOnMe[indexOfJointOnMe - 1];
			}

			if (DoJointsOverlap(joint, jointsOnMe[indexOfJointOnMe - 1], 1)) {
				return jointsOnMe[indexOfJointOnMe - 1];
			}
		}

		if (indexOfJointOnMe < jointsOnMe.Count - 1) {
			if (joint.LocCenter > jointsOnMe[indexOfJointOnMe + 1].LocCenter) {
				return jointsOnMe[indexOfJointOnMe + 1];
			}

			if (DoJointsOverlap(joint, jointsOnMe[indexOfJointOnMe + 1], -1)) {
				return jointsOnMe[indexOfJointOnMe + 1];
			}
		}
		
		return null;
	}

	bool DoJointsOverlap(Joint jointA, Joint jointB, int indexDir) {
		return JointOverlapAmount(jointA, jointB, indexDir) > 0;
	}

	/// <summary>
	/// The sum of the radii is turned into loc units by dividing by Length, then the signed center
	/// distance is subtracted; a positive result is an overlap and a negative one is a gap.
	/// </summary>
	float JointOverlapAmount(Joint jointA, Joint jointB, int indexDir) {
		float LocDif = (jointA.LocCenter - jointB.LocCenter) * indexDir;
		float LocSum = (jointA.Radius + jointB.Radius) / Length;
		float overlap = LocSum - LocDif;

		return overlap;
	}
	
	public void EnableBody() {
		body.enabled = true;			// wtf did I do this for, do I even need to disable body, also its buggy
	}

	public void DisableBody() {
		body.enabled = false;
	}

	/// <summary>
	/// The two extra handles are the start and end points, and all handles snap to the grid.
	/// </summary>
	protected override bool DoMyHandlesSnapToGrid { get { return true; } }
	protected override int NUM_EXTRA_HANDLES { get { return 2; } }

	/// <summary>
	/// Leaving edit mode recomputes the geometry, because handles may have moved the endpoints.
	/// </summary>
	public override void OnEditModeEnabledOrDisabled(bool isEditMode) {
		base.OnEditModeEnabledOrDisabled(isEditMode);

		if (!isEditMode) {
			UpdateAngleLengthPosition();
		}
		body.OnEditModeEnabledOrDisabled(isEditMode);
	}


	protected override void OnMainHandlePositionChanged(Vector3 handlePos) {
		OnCenterHandleMoved(handlePos);
	}

	/// <summary>
	/// Handle 0 drives the start and handle 1 the end, and both forward color changes;
	/// RemoveEventListenersFromExtraHandles must mirror these subscriptions exactly.
	/// </summary>
	protected override void AddEventListenersToExtraHandles() {
		for (int i = 0; i < extraHandles.Length; i++) {
			extraHandles[i].OnColorChanged += OnMainHandleColorChanged;
		}

		extraHandles[0].OnMyPositionChanged += OnStartHandleMoved;
		extraHandles[1].OnMyPositionChanged += OnEndHandleMoved;
	}

	protected override void RemoveEventListenersFromExtraHandles() {
		for (int i = 0; i < extraHandles.Length; i++) {
			extraHandles[i].OnColorChanged -= OnMainHandleColorChanged;
		}

		extraHandles[0].OnMyPositionChanged -= OnStartHandleMoved;
		extraHandles[1].OnMyPositionChanged -= OnEndHandleMoved;
	}

	protected override void PositionExtraHandles() {
		extraHandles[0].transform.localPosition = (Vector3)startPos;
		extraHandles[1].transform.localPosition = (Vector3)endPos;

		CallUpdateAngleLengthPositionEvent();
	}

	protected override void OnMainHandleColorChanged(Color newColor, bool isDefaultColor) {
		CallOnMainHandleColorChangedEvent(newColor, isDefaultColor);
	}

	/// <summary>
	/// The order is set position, recompute geometry, then place the handles, so the handles follow
	/// the new endpoints.
	/// </summary>
	void OnStartHandleMoved(Vector3 handlePos) {
		StartPos = handlePos;
		UpdateAngleLengthPosition();
		PositionExtraHandles();
	}

	void OnEndHandleMoved(Vector3 handlePos) {
		EndPos = handlePos;
		UpdateAngleLengthPosition();
		PositionExtraHandles();
	}

	/// <summary>
	/// The transform moves first, then both endpoints are rebuilt around it from the cached angle
	/// and length, so the street moves without turning or changing size.
	/// </summary>
	void OnCenterHandleMoved(Vector3 handlePos) {
		transform.localPosition = handlePos;
		StartPos = GetPosFromAngleLength(angle, -Length);
		EndPos = GetPosFromAngleLength(angle, Length);
		PositionExtraHandles();
	}

	/// <summary>Moves both points of the street</summary>
	public virtual void MoveAllCoordinates(Vector2 moveVector) {
		StartPos += moveVector;
		EndPos += moveVector;
		UpdateAngleLengthPosition();
		PositionExtraHandles();
	}

	/// <summary>Multiplies both coordinates by a single vector</summary>
	public virtual void MultiplyAllCoordinates(Vector3 multVector) {
		StartPos = Vector3.Scale(StartPos, multVector);
		EndPos = Vector3.Scale(EndPos, multVector);
		UpdateAngleLengthPosition();
		PositionExtraHandles();
	}

	/// <summary>Rotates both start and end pos around the origin</summary>
	public virtual void RotateAllCoordinatesAroundOrigin(float degrees) {
		StartPos = GameMathUtils.GetRotatedVector3(StartPos, degrees);
		EndPos = GameMathUtils.GetRotatedVector3(EndPos, degrees);
		UpdateAngleLengthPosition();
		PositionExtraHandles();
	}

	/// <summary>
	/// Each locer's Loc is mirrored as 1 - Loc, so 0.25 becomes 0.75, before the endpoints trade
	/// places.
	/// </summary>
	public void SwapStartAndEndPos() {
		// flip all locers
		for (int i = 0; i < locersOnMe.Count; i++) {
			locersOnMe[i].Loc = -locersOnMe[i].Loc + 1;
		}
		locersOnMe.Reverse();

		// swap start and end pos
		Vector2 temp = EndPos;
		Vector2 temp2 = StartPos;
		StartPos = temp;
		EndPos = temp2;

		UpdateAngleLengthPosition();
		PositionHandles();
	}

	/// <summary>
	/// Does nothing, so no eyes are added to a street.
	/// </summary>
	public override void AddCharacterEyes() {
	}

	/// <summary>
	/// Saves the positions as they are, without rounding; the name, connections and locers are not
	/// written.
	/// </summary>
	public StreetData SerializeAsData() {
		StreetData data = new StreetData();
		data.doAllowEnemy = doAllowEnemy;
		data.doAllowPlayer = doAllowPlayer;
		data.doFadeOutToEnd = doFadeOutToEnd;
		data.hasEverBeenLit = hasEverBeenLit;
		data.isFlourishStreet = isFlourishStreet;
		data.isSecretStreet = isSecretStreet;
		data.cartSpeedScale = cartSpeedScale;
		data.startPos = startPos;
		data.endPos = endPos;

		return data;
	}

	#region Nested Types
	public delegate void BodyColorParamEvent(Color color, bool isDefaultColor);
	public delegate void BodyEvent();
	#endregion
}
