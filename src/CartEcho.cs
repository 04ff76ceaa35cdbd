/*
 * A cart that replays another cart's recorded input snapshots a fixed time behind it, with an
 * optional lifetime after which it expires. One Initialize overload starts from a live source cart
 * and picks the first snapshot recorded at or after timeBehindSourceCart ago; the other restores
 * from saved CartEchoData and, if the source is not loaded yet, waits for a CartInitializedEvent
 * carrying the matching guid. Each FixedUpdate advances InputSnapshotIndex, whose setter refreshes
 * currentInputSnapshot, and the overridden input, friction and time-step members read from that
 * snapshot. When the source truncates its snapshots or the echo leaves a segue street, the index
 * is shifted to stay aligned, and spawner switch events mark the echo to expire after its update.
 */
using UnityEngine;

public class CartEcho : Cart, ISerializableData <CartData>
{
	[SerializeField]
	private ParticleSystem expireParticleSystem;
	[SerializeField]
	private AudioClip expireSfx;

	public override bool AlwaysDefaultPushingAngleToStreetAngle { get { return sourceCartRef.AlwaysDefaultPushingAngleToStreetAngle; } }
	public override bool CanHoldPadkeys { get { return sourceCartRef.CanHoldPadkeys; } }
	public override bool DoesTYBounce { get { return sourceCartRef.DoesTYBounce; } }
	public override bool DoesTYHalt { get { return sourceCartRef.DoesTYHalt; } }
	public override bool DoHaltSpeedWhenPushIntoBounce { get { return sourceCartRef.DoHaltSpeedWhenPushIntoBounce; } }
	/// <summary>
	/// This property and the next fall back to 1 without a source cart; the five properties above
	/// read sourceCartRef with no such fallback.
	/// </summary>
	public override float MovementSensitivity { get { return (sourceCartRef == null ? 1 : sourceCartRef.MovementSensitivity); } }
	public override float MaxAngleDifferenceToDesiredConnection { get { return (sourceCartRef == null ? 1 : sourceCartRef.MaxAngleDifferenceToDesiredConnection); } }

	public override float ConnectionDesireRadius
	{
		// Uses the recorded radius while a snapshot is current, otherwise the base cart's own
		// value.
		get 
		{ 
			if ( IsCurrentInputSnapshot )
				return currentInputSnapshot.connectionDesireRadius;
			return base.ConnectionDesireRadius; 
		}
	}

	/// <summary>
	/// Returns true for any Enemy, and also for the Player when this echo is a finale friend; every
	/// other cart gives false.
	/// </summary>
	public override bool IsVulnerable( Cart otherCart ) 
	{
		// all Echoes kill enemies
		if ( IsFinaleFriend && otherCart is Player )
			return true;
		return ( otherCart is Enemy );
	}

	protected override bool HasVirtualJoystickAndItIsDown
	{ 
		get { return ( IsCurrentInputSnapshot && currentInputSnapshot.hasVirtualJoystickAndItIsDown ); }
	}
	
	/// <summary>
	/// In a free-player level the echo does not expire on losing its source; FixedUpdate then just
	/// skips its step.
	/// </summary>
	bool DoExpireIfNoSourceCartRef()
	{
		if ( GameManagers.Instance.DataManager.isFreePlayerLevel )
			return false;
		return true;
	}
	
	bool IsCurrentInputSnapshot { get { return ( currentInputSnapshot != null ); } }
	public Cart TEMP_GetSourceCartRef() { return sourceCartRef; }
	public float TimeBehindSourceCart { get { return timeBehindSourceCart; } }
	public System.Guid SourceSpawnerGuid { get { return sourceSpawnerGuid; } }
	CartInputSnapshot GetInputSnapshot( int index ) { return sourceCartRef.InputSnapshots[index]; }
	
	// expanded
	protected override float fTSFixed 
	{
		// Replays the frame time recorded with the current snapshot so each step moves as far as
		// the source's did; on a one-way street, or with no snapshot, the live Time.deltaTime is
		// used, and either is scaled by WorldTimeScaleFixed.
		get 
		{
			float tempDeltaTime = Time.deltaTime; // normal
			if ( OneWayStreetOn != null )
			{
				// no delay on one-way streets
			}
			else if ( IsCurrentInputSnapshot )
				tempDeltaTime = currentInputSnapshot.deltaTime;
			return tempDeltaTime * GameVisualProperties.WorldTimeScaleFixed;
		}
	}
	
	
	// cart guids
	Cart sourceCartRef;
	System.Guid sourceCartGuid;
	CartData sourceCartInitialData;
	
	// input snapshots
	CartInputSnapshot currentInputSnapshot;
	int inputSnapshotIndex;
	/// <summary>
	/// Every write goes through this setter so currentInputSnapshot is re-fetched for the new
	/// index.
	/// </summary>
	int InputSnapshotIndex 
	{ 
		get { return inputSnapshotIndex; }
		set
		{
			inputSnapshotIndex = value;
			UpdateCurrentInputSnapshot();
		}
	}
	public int GetInputSnapshotIndex() { return InputSnapshotIndex; }
	
	private void Debug_PrintPracticalTimeBehindSourceCartFromSnapshots()
	{
		float totalTime = 0, avgTime = 0, mostTime = 0, leastTime = 9999;
		// The total of recorded frame times from the current index to the newest snapshot is how
		// far behind the source the replay actually runs.
		int dist = sourceCartRef.InputSnapshots.Count - inputSnapshotIndex;
		for ( int i = inputSnapshotIndex; i < sourceCartRef.InputSnapshots.Count; i++ )
		{
			float iTime = GetInputSnapshot(i).deltaTime;
			totalTime += iTime;
			mostTime = Mathf.Max( mostTime, iTime );
			leastTime = Mathf.Min( leastTime, iTime );
		}
		avgTime = totalTime / dist;
		Debug.Log( "totalTime: " + totalTime + ", avgTime: " + avgTime + ", mostTime: " + mostTime + ", leastTime: " + leastTime);
	}
	
	// input overwriting
	float timeUntilResumeUsingSourceCartInputSnapshots = -1;
	public void OverwriteInputSnapshotIndex( int _inputSnapshotIndex ) 
	{
		InputSnapshotIndex = _inputSnapshotIndex; 
	}
	
	
	void UpdateCurrentInputSnapshot()
	{		
		// Any index outside the list, including the negative ones from the Initialize fallback or
		// from truncation, yields no snapshot, so the echo gets zero input force.
		if ( timeUntilResumeUsingSourceCartInputSnapshots > 0 || sourceCartRef == null || inputSnapshotIndex < 0 || inputSnapshotIndex >= sourceCartRef.InputSnapshots.Count )
		{
			currentInputSnapshot = null;
		}
		else
		{
			currentInputSnapshot = GetInputSnapshot( inputSnapshotIndex );
		}
	}
	
	
	
	//----- LIFETIME STUFF --------------------------
	
	bool doExpireAfterUpdate;
	Color headColor;
	Color bodyLineColor;
	float lifetimeDuration; // -1 means infinite time
	float timeAlive;
	float timeBehindSourceCart;
	System.Guid sourceSpawnerGuid = System.Guid.Empty;
	Prop propThatExpiredMe;
	
	
	public void Initialize( Level _levelRef, CartEchoSpawner _sourceSpawner, Cart _sourceCartRef, CartData _sourceCartInitialData, float _lifetimeDuration, float _timeBehindSourceCart )
	{
		sourceCartRef = _sourceCartRef;
		lifetimeDuration = _lifetimeDuration;
		timeBehindSourceCart = _timeBehindSourceCart;
		sourceSpawnerGuid = _sourceSpawner.MyGuid;
		sourceCartInitialData = _sourceCartInitialData;
		// The initial data gets a new guid before base.Initialize, so the echo's guid differs from
		// the one that data carried.
		sourceCartInitialData.myGuid = System.Guid.NewGuid();
		
		base.Initialize( _levelRef, sourceCartInitialData );
		timeAlive = 0;
		UpdateColorsFromSourceCartInitialData();
		
		// start at the snapshot recorded timeBehindSourceCart ago
		InputSnapshotIndex = -1;
		for ( int i = 0; i < sourceCartRef.InputSnapshots.Count; i++ )
		{
			// Example: world time 20 with timeBehindSourceCart 3 picks the first snapshot stamped
			// at 17 or later.
			if ( GetInputSnapshot(i).timeSinceLoadedWorld >= levelRef.WorldRef.WorldTime - timeBehindSourceCart )
			{
				InputSnapshotIndex = i;
				break;
			}
		}
		if ( inputSnapshotIndex == -1 )
		{
			Debug.LogWarning( "Hmm, a new CartEcho wants to mimic a Cart, but the Cart didn't start recording its inputSnapshots early enough. Was this intentional?" );
			// If timeBehindSourceCart times WorldTimeScaleFixed is 150, the index starts at -150,
			// so nothing is replayed until FixedUpdate's increments bring it to 0.
			InputSnapshotIndex = (int)( -timeBehindSourceCart * GameVisualProperties.WorldTimeScaleFixed );
		}
		
		AddEventListeners();
	}
	
	public void Initialize( Level _levelRef, CartEchoData _data )
	{
		// "save" values
		lifetimeDuration = _data.lifetimeDuration;
		timeAlive = _data.timeAlive;
		timeBehindSourceCart = _data.timeBehindSourceCart;
		// Set before sourceCartRef is known, so the setter only stores the index and leaves
		// currentInputSnapshot null.
		InputSnapshotIndex = _data.inputSnapshotIndex;
		sourceCartInitialData = _data.sourceCartInitialData;
		sourceSpawnerGuid = _data.sourceSpawnerGuid;

		base.Initialize( _levelRef, _data );
		UpdateColorsFromSourceCartInitialData();
		
		// The source may initialize after this echo; its guid is then kept so OnACartInitialized
		// can bind it later.
		sourceCartRef = LevelUtils.GetCartByGuid( levelRef.WorldRef, _data.sourceCartGuid );
		if ( sourceCartRef != null )
			SetSourceCartRef( sourceCartRef );
		else
		{
			GameManagers.Instance.EventManager.CartInitializedEvent += OnACartInitialized;
			sourceCartGuid = _data.sourceCartGuid;
		}
		
		AddEventListeners();
	}
	
	void AddEventListeners()
	{
		GameManagers.Instance.EventManager.CartEchoSpawnerSwitchTriggeredEvent += OnCartEchoSpawnerSwitchTriggered;
		GameManagers.Instance.EventManager.CartTruncatedInputSnapshotsEvent += OnCartTruncatedInputSnapshots;
	}
	
	void SetSourceCartRef( Cart _sourceCart )
	{
		sourceCartRef = _sourceCart;
		sourceCartRef.StartRecordingInputSnapshots( timeBehindSourceCart ); // we now keep track of the last X seconds of data
	}
	
	void OnACartInitialized( Cart newCart )
	{
		// Unsubscribes on the first matching cart, so later initializations are ignored.
		if ( newCart.MyGuid == sourceCartGuid )
		{
			GameManagers.Instance.EventManager.CartInitializedEvent -= OnACartInitialized;
			SetSourceCartRef( newCart );
		}
	}
	
	
	
	//------------------------
	// VISUALS
	//------------------------
	void UpdateColorsFromSourceCartInitialData()
	{
		headColor = Colors.GetCartEchoHeadColor( sourceCartInitialData );
		bodyLineColor = Colors.GetCartEchoBodyColor( sourceCartInitialData );
		if ( isFinaleFriend )
		{
			headColor = Colors.GetFinaleFriendVersionOfColor( headColor );
			bodyLineColor = Colors.GetFinaleFriendVersionOfColor( bodyLineColor );
		}
		UpdateBodyColors();
	}
	
	void AddSnuffedEchoEffect( )
	{
		SnuffedCartEchoEffect snuffedEchoEffectInstance = ( Instantiate( Resources.Load( "Prefabs/Effects/SnuffedCartEchoEffect" ) as GameObject ) as GameObject ).GetComponent<SnuffedCartEchoEffect>();
		snuffedEchoEffectInstance.Initialize( this );
	}
	
	
	//------------------
	// UPDATE
	//------------------
	protected override void FixedUpdate()
	{
		// trying to die. don't do anything else
		if ( !isDead )
		{
			// we don't have enough data to keep going!
			if ( sourceCartRef == null || ( sourceCartRef is CartEcho && ( sourceCartRef as CartEcho ).sourceCartRef == null ) )
			{
				if ( DoExpireIfNoSourceCartRef() )
					Expire( null );
				// Returns even when not expiring, so in a free-player level the echo stays frozen
				// until a source appears.
				return;
			}
		}
		
		// paused, or already dead
		if ( Time.timeScale == 0 || isDead )
			return;

		// Refreshed before base.FixedUpdate so the overridden input, friction and time-step
		// members all read the same snapshot this step.
		UpdateCurrentInputSnapshot();
		UpdateFriction();
		
		base.FixedUpdate();
		
		// color updates are related to life spans here
		UpdateBodyColors();
	
		
		// life span stuff
		timeAlive += Time.deltaTime;
		
		// update input
		// not-updating grants the echo shorter path between streets
		if ( timeUntilResumeUsingSourceCartInputSnapshots < 0 )
		{
			InputSnapshotIndex++;
			
			// update sourceCartRef on how do dissolve
			if ( timeAlive > timeBehindSourceCart && sourceCartRef != null )
			{
				// The remaining time is lifetime minus timeAlive minus the delay, e.g. lifetime
				// 10, alive 4 and delay 3 give 3; it is sent only once timeAlive exceeds the
				// delay.
				sourceCartRef.UpdateVisualsFromEchoRecordingMe( headColor, bodyLineColor, lifetimeDuration - ( timeAlive + timeBehindSourceCart ) );
			}
			
			// try-expire...
			if ( lifetimeDuration != -1 && timeAlive >= lifetimeDuration )
			{
				Expire(null);
			}
		}
		else 
		{
			timeUntilResumeUsingSourceCartInputSnapshots -= Time.deltaTime;
		}

		
		// die check occurs after update
		if ( doExpireAfterUpdate )
		{
			// Acts on the flag set by OnCartEchoSpawnerSwitchTriggered, passing the switch so
			// Expire plays the snuffed effect.
			Expire( propThatExpiredMe );
		}
	}

	void UpdateBodyColors()
	{
		float colorVolume = 1;
		float timeLeftUntilExpired = lifetimeDuration - timeAlive;
		
		// negative lifetime indicates it's indefinitely active
		if ( lifetimeDuration < 0 )
			timeLeftUntilExpired = 99999;
		
		colorVolume = Colors.GetEchoColorVolume( timeLeftUntilExpired, true );
		
		// Only the alpha is scaled by the volume; the RGB stays the head color.
		Color headColorGrounded = new Color( headColor.r, headColor.g, headColor.b, headColor.a * colorVolume );
		cartBody.SetColors( headColorGrounded );
	}
	
	protected override void UpdateInputForce()
	{
		if ( sourceCartRef == null )
			return;
		if ( IsCurrentInputSnapshot )
			inputForce = currentInputSnapshot.inputForce;
		// this makes the echo end so nicely
		else
			inputForce = Vector2.zero;
	}
	
	void UpdateFriction()
	{
		if ( !IsCurrentInputSnapshot )
			return;
		friction = currentInputSnapshot.friction;
	}
	
	protected override void UpdateKeyDropFromInput()
	{
		if ( !IsCurrentInputSnapshot )
			return;
		if ( currentInputSnapshot.isButtonDown_keyDrop )
			DropPadkeyHolding();
	}
	
	protected override void UpdateObedientPullFromInput()
	{
		if ( !IsCurrentInputSnapshot )
			return;
		isObedientPulling = currentInputSnapshot.isButtonDown_pullObedients;
		// Pulling is forced off for echoes in the level keyed "finaleFriendsObedient1", even when
		// the source was pulling.
		if ( isObedientPulling && levelRef.LevelKey == "finaleFriendsObedient1" )
			isObedientPulling = false;
	}
	
	
	//--------------------------
	// DEATH STUFF
	//--------------------------

	public override void Die( Prop _propThatKilledMe )
	{
		Cart sourceCartRefTemp = sourceCartRef;
		// Cleared before base.Die runs; the saved reference then lets the source reconsider its
		// snapshot recording once death is done.
		sourceCartRef = null;
		
		base.Die( _propThatKilledMe );
		
		if ( sourceCartRefTemp != null )
			sourceCartRefTemp.ReconsiderRecordingInputSnapshots();
	}
	

	
	
	// not the same as dying... can't do wave transitions as a this guy
	void Expire( Prop _propThatExpiredMe )
	{
		// Guards against expiring twice, e.g. a lifetime end and a switch flag in the same step.
		if ( isDead )
			return;
		
		// A switch expiry spawns the snuffed effect; any other cause emits 5 particles, stops
		// further emission and plays the expire sound at the echo's position.
		if ( _propThatExpiredMe is CartEchoSpawnerSwitch )
		{
			AddSnuffedEchoEffect();
		}
		else
		{
			expireParticleSystem.Emit( 5 );
			GameUtils.SetParticleSystemEmissionEnabled( expireParticleSystem, false );
			sfxControllerRef.PlaySound( expireSfx, GlobalPos, 0.3f, false, 0f );
		}
		
		// deactivate myself = everything die!
		Die ( null );
	}
	
	
	//--------------------------
	// GENERAL EVENT STUFF
	//--------------------------
	void OnCartEchoSpawnerSwitchTriggered( CartEchoSpawnerSwitch _spawnerSwitch, Cart _cartThatTriggered )
	{
		if ( isDead )
			return;
		// Cart/CartEchoes must be on same level in order to expire each other, but the player just needs to be on ANY level (new levels -> new wave transitions + new echofruit)
		if ( !(_cartThatTriggered is Player) && _spawnerSwitch.GetLevelRef() != levelRef )
			return;
		doExpireAfterUpdate = true;
		propThatExpiredMe = _spawnerSwitch;
	}
	
	void OnCartTruncatedInputSnapshots( Cart _cart, int _numRemoved )
	{
		if ( _cart == sourceCartRef )
		{
			// Keeps the index on the same snapshot after the source drops entries, e.g. index 40
			// with 10 removed becomes 30.
			InputSnapshotIndex -= _numRemoved;
		}
	}
	
	
	//--------------------------
	// VERIFIED SEAM STUFF
	//--------------------------
	protected override void OnExitedSegueStreetToNonSegueStreet()
	{
		base.OnExitedSegueStreetToNonSegueStreet();
		if ( sourceCartRef.MySnapshotDatasWhenExitedSegueStreets.Count == 0 )
			return;
		
		// The exit data list is known to be non-empty here, so the best-fit search returns a real
		// index.
		int dataIndex = GetBestFitSourceCartSegueExitSnapshotIndex();
		
		CartData data = sourceCartRef.MySnapshotDatasWhenExitedSegueStreets[dataIndex];
		if ( data.levelRefKey != levelRef.LevelKey )
			return;

		
		int incomingStreetIndex = data.jointDatas[0].streetIndex;
		SegueStreet thisStreet = levelRef.streets[incomingStreetIndex].GetFirstSegueStreetConnectedTo() as SegueStreet;
		SegueStreet previousStreet = Head.PStreet as SegueStreet;
		// The echo's previous segue street and the one matching the source's exit must lead to the
		// same other level, match in length within 1 unit and match exactly in angle, or no
		// realignment happens.
		if ( previousStreet.OtherLevelKey != thisStreet.OtherLevelKey )
			return;
			
		if ( Mathf.Abs( previousStreet.Length - thisStreet.Length ) > 1 || previousStreet.Angle != thisStreet.Angle )
		{
			Debug.LogWarning( "Heyo, layout problem: SegueStreets to the SAME level in Echo levels MUST be the same length AND angle!" );
			return;
		}
		
		// use the new speed and "cut" our inputs to match matching loading... rather proper
		Debug.Log( "CartEcho changing speed/inputSnapshotIndex: " + baseSpeed + " to " + data.baseSpeed + "; " + inputSnapshotIndex + " to " + data.inputSnapshots.Count );
		baseSpeed = data.baseSpeed;
		// The index jumps to the snapshot count stored in the chosen exit data, and speed is taken
		// from the same data.
		InputSnapshotIndex = data.inputSnapshots.Count;
		
		// use sourceCartRef's exitSnapshot as guidance/gauge for next inputSnapshots
		sourceCartRef.OnEchoRecordingMeUseMySnapshotDataWhenExitedSegueStreet( dataIndex );
		
		// determine time til resume
		float timeSpentRecording = 0;
		for ( int i = inputSnapshotIndex; i < sourceCartRef.InputSnapshots.Count; i++ )
		{
			timeSpentRecording += GetInputSnapshot(i).deltaTime;
		}
		// The pause is the delay minus the recorded time still ahead, e.g. delay 3 with 2.5
		// seconds of snapshots ahead gives 0.5 seconds of holding the index; a negative result
		// means no pause.
		timeUntilResumeUsingSourceCartInputSnapshots = timeBehindSourceCart - timeSpentRecording;
		Debug.Log( "CartEcho timeUntilResumeUsingSourceCartInputSnapshots: " + timeUntilResumeUsingSourceCartInputSnapshots + "    (" + timeBehindSourceCart + ", " + timeSpentRecording + ")" );
	}
	
	int GetBestFitSourceCartSegueExitSnapshotIndex()
	{
		float bestCurrentTimeBehindSourceCart = timeBehindSourceCart * GameVisualProperties.WorldTimeScaleFixed;
		int bestExitSnapshotIndex = -1;
		float bestScore = 99999; // low, the better
		for ( int i = 0; i < sourceCartRef.MySnapshotDatasWhenExitedSegueStreets.Count; i++ )
		{
			// Each exit is scored by how far the source's current snapshot count minus that exit's
			// count lies from the delay in steps; the smallest wins, e.g. 150 steps against
			// candidates at 140 and 170 picks 140.
			int exitSnapshotInputIndex = sourceCartRef.InputSnapshots.Count - sourceCartRef.MySnapshotDatasWhenExitedSegueStreets[i].inputSnapshots.Count;
			float score = Mathf.Abs( bestCurrentTimeBehindSourceCart - exitSnapshotInputIndex );
			if ( bestScore > score )
			{
				bestScore = score;
				bestExitSnapshotIndex = i;
			}
		}
		
		return bestExitSnapshotIndex;
	}
	
	//--------------------------
	// STORING / SERIAL STUFF
	//--------------------------
	public override CartData SerializeAsData()
	{
		// The base fields are copied one by one from base.SerializeAsData into the echo-specific
		// data object before the echo's own fields are added.
		CartEchoData data = new CartEchoData();
		
		// store starting stuff
		CartData cartData = base.SerializeAsData();
		data.baseSpeed = cartData.baseSpeed;
		data.camFocusType = cartData.camFocusType;
		data.friction = cartData.friction;
		data.isDead = cartData.isDead;
		data.isFinaleFriend = cartData.isFinaleFriend;
		data.inputSnapshots = cartData.inputSnapshots;
		data.jointDatas = cartData.jointDatas;
		data.length = cartData.length;
		data.levelRefKey = cartData.levelRefKey;
		data.myGuid = cartData.myGuid;
		data.numInputSnapshotsToTruncateFrom = cartData.numInputSnapshotsToTruncateFrom;
		data.numInputSnapshotsToTruncateTo = cartData.numInputSnapshotsToTruncateTo;
		
		data.lifetimeDuration = lifetimeDuration;
		data.timeAlive = timeAlive;
		data.timeBehindSourceCart = timeBehindSourceCart;
		data.inputSnapshotIndex = inputSnapshotIndex;
		data.sourceSpawnerGuid = sourceSpawnerGuid;
		data.sourceCartInitialData = sourceCartInitialData;
		if ( sourceCartRef != null )
			data.sourceCartGuid = sourceCartRef.MyGuid;
		else
		{
			Debug.LogError( "A CartEcho's trying to serialize to data, but its sourceCartRef is null." );
			// Without a source the echo expires here, yet the data is still returned without
			// sourceCartGuid being set.
			Expire( null );
		}
		
		return data;
	}







	//--------------------------
	// CLEAN UP
	//--------------------------
	protected override void OnDestroy()
	{
		// All three handlers are removed, including CartInitializedEvent in case the source never
		// appeared.
		GameManagers.Instance.EventManager.CartInitializedEvent -= OnACartInitialized;
		GameManagers.Instance.EventManager.CartEchoSpawnerSwitchTriggeredEvent -= OnCartEchoSpawnerSwitchTriggered;
		GameManagers.Instance.EventManager.CartTruncatedInputSnapshotsEvent -= OnCartTruncatedInputSnapshots;
		
		base.OnDestroy();
	}
}




/// <summary>
/// One recorded frame of a cart's input, with the frame time and world time it was captured at;
/// CartEcho replays these by index, using deltaTime as its step length and timeSinceLoadedWorld to
/// find its starting snapshot.
/// </summary>
[System.Serializable]
public class CartInputSnapshot
{
	// input values + input-based deltaTime
	public Vector2 inputForce;
	public bool hasVirtualJoystickAndItIsDown;
	public bool isButtonDown_keyDrop;
	public bool isButtonDown_pullObedients;
	
	public float deltaTime;
	public float friction;
	public float timeSinceLoadedWorld;
	public float connectionDesireRadius;

	
	public CartInputSnapshot ( Vector2 _inputForce, float _friction, float _connectionDesireRadius, bool _hasVirtualJoystickAndItIsDown, bool _isButtonDown_keyDrop, bool _isButtonDown_pullObedients, float _timeSinceLoadedWorld, float _deltaTime  )
	{
		inputForce = _inputForce;
		friction = _friction;
		connectionDesireRadius = _connectionDesireRadius;
		hasVirtualJoystickAndItIsDown = _hasVirtualJoystickAndItIsDown;
		isButtonDown_keyDrop = _isButtonDown_keyDrop;
		isButtonDown_pullObedients = _isButtonDown_pullObedients;
		timeSinceLoadedWorld = _timeSinceLoadedWorld;
		deltaTime = _deltaTime;
	}
}
