/*
 * Player is the user-driven cart: each fixed step it reads its PlayerController, picks friction
 * from whether there is input and whether the head street is a flourish street, runs the base cart
 * physics, and publishes its position and velocity to the data manager. It overrides street
 * switching to bounce off streets outside an allowed level and to flip a lockstep direction sign
 * on end-to-end joins, and feeds joystick state into connection radius and halting thresholds.
 * Initialize must run before any physics step, since it sets the controller and game controller
 * reference. SerializeAsData returns a PlayerData filled from the base cart data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : Cart
{
	public const float ESTIMATED_MAX_SPEED = 5.4f; // NOTE: this number is pretty guessy, and with the loss of Apple Arcade speedometer, we separately no longer know precisely what the Player's max speed is. However, at the time of this writing, we've decided it's not 100% essential to our core verification loop, so we're not going to sweat deriving this number from first principles. While it's true we've merely inherited the code for the speedometer, this number *is* necessary to accurately calculate Lockstep controller adjustments, which *is* mission-critical.
	/// <summary>
	/// UpdateFriction picks YES_INPUT when inputForce is nonzero and NO_INPUT when it is zero;
	/// flourish streets override both.
	/// </summary>
	public const float FRICTION_YES_INPUT = 0.82f;
	public const float FRICTION_NO_INPUT = 0.72f;
	private const float FRICTION_FLOURISH_STREET = 0.99f;
	public const float MOVEMENT_SENSITIVITY_DEFAULT = 1.2f;
	private const float MOVEMENT_SENSITIVITY_FLOURISH_STREET = 0.1f;
	/// <summary>
	/// ConnectionDesireRadius uses 60 while the virtual joystick is down and 40 otherwise.
	/// </summary>
	public const float CONNECTION_DESIRE_RADIUS_VJ_DOWN = 60f;
	public const float CONNECTION_DESIRE_RADIUS_VJ_UP = 40f;

	/// <summary>
	/// Set from outside; obedient pulling needs it along with input and being alive.
	/// </summary>
	private bool areAnyObedientsAround = false;
	/// <summary>
	/// Empty means no restriction; otherwise any street in another level is refused.
	/// </summary>
	private string onlyLevelAllowedIn = string.Empty;
	private bool isHeadReplacedByFacade = false;
	private int playerIndex = -1;
    public int LockstepDirSyncedDir { get { return lockstepDirSyncedDir; } }
    /// <summary>
    /// Starts at 1 and flips on every 0-to-0 or 1-to-1 connection, since those joins reverse the
    /// direction in which loc runs.
    /// </summary>
    private int lockstepDirSyncedDir = 1;
	private PlayerController myController = null;
	private CameraEffectZone cameraEffectZoneTouching = null;
	private GameController gameControllerRef = null;

	public bool IsInKnownTrappedScenario{ get; set; }
	public CameraEffectZone CameraEffectZoneTouching{ get{ return cameraEffectZoneTouching; } }
	public PlayerController Controller { get { return myController; } }
	public int PlayerIndex { get { return playerIndex; } }
	private EventManager eventManager { get { return GameManagers.Instance.EventManager; }}

	// Determination of Player-like behaviors via bool parameters
	public override bool CanBeDestroyedFromLevel{ get { return false; } }
	public override bool CanHoldPadkeys{ get { return true; } }
	public override bool CanCollectStars{ get { return true; } }
	public override bool DoesTYBounce{ get { return false; } }
	public override bool DoesTYHalt{ get { return true; } }
	public override bool DoHaltSpeedWhenPushIntoBounce{ get { return true; }}
	public override bool IsVulnerable (Cart otherCart)
	{
		// Finale friends and other players cannot harm it.
		if(otherCart.IsFinaleFriend || otherCart is Player)
		{
			return false;
		}
		return true;
	}

	public override float ConnectionDesireRadius{ get { return (myController.IsVirtualJoystickDown ? CONNECTION_DESIRE_RADIUS_VJ_DOWN : CONNECTION_DESIRE_RADIUS_VJ_UP); } }
	/// <summary>
	/// 20 while the virtual joystick is down, 1 otherwise.
	/// </summary>
	protected override float TyHaltPerpThreshold{ get { return (myController.IsVirtualJoystickDown ? 20f : 1f); } }
	protected override float PushingAngleRaw{ get{ return LineUtils.GetAngle_Degrees(myController.InputAxesRaw); } }
	protected override bool HasVirtualJoystickAndItIsDown{ get{ return myController.IsVirtualJoystickDown; } }

	/// <summary>
	/// Index 0 and 1 each get a fixed Guid; any other index logs an error and returns a default
	/// Guid.
	/// </summary>
	public static Guid HackGetPlayerADefaultGuid(int _playerIndex)
	{
		if(_playerIndex == 0)
		{
			return new Guid("00000000-0000-0000-0000-000000000001");
		}
		if(_playerIndex == 1)
		{
			return new Guid("00000000-0000-0000-0000-000000000002");
		}
		Debug.LogError("Hey! We're trying to get the default Guid for a Player with playerIndex " + _playerIndex + ", but only playerIndex 0 or 1 are allowed.");
		return new Guid();
	}
	private bool IsSpeciallyForbiddenFromEnteringStreet(Street _street)
	{
		// True only when a restriction is set and the street's level key differs from it.
		if(onlyLevelAllowedIn != string.Empty)
		{
			if(_street.GetLevelRef().LevelKey != onlyLevelAllowedIn)
			{
				return true;
			}
		}
		return false;
	}

	// Essentially Setters
    public void SetAreAnyObedientsAround(bool _areAnyObedientsAround)
	{
		areAnyObedientsAround = _areAnyObedientsAround;
	}
	public void SetIsHeadReplacedByFacade(bool _isHeadReplacedByFacade)
	{
		isHeadReplacedByFacade = _isHeadReplacedByFacade;
		// The cart body is hidden while a facade stands in for the head.
		cartBody.gameObject.SetActive(!isHeadReplacedByFacade);
	}
    public void OverwriteInputSnapshots(List<CartInputSnapshot> _inputSnapshots, float relevantRecordingTime)
	{
		// Replaces the recorded input, recomputes the truncation range from the recording time and
		// clears the saved segue exit snapshots.
		inputSnapshots = _inputSnapshots;
		SetNumSnapshotsToTruncateFromAndTo(relevantRecordingTime);
		mySnapshotDatasWhenExitedSegueStreets = new List<CartData>();
	}
	public void SetOnlyLevelAllowedIn(string _onlyLevelAllowedIn)
	{
		onlyLevelAllowedIn = _onlyLevelAllowedIn;
	}
	public void Debug_SetVJTriggerIcons(Image[] is_triggerIcons)
	{
		myController.Debug_SetVJTriggerIcons(is_triggerIcons);
	}

	// Mono Lifecycle
	public void Initialize(GameController _gameControllerRef, PlayerData data, int _playerIndex)
	{
		gameControllerRef = _gameControllerRef;
		playerIndex = _playerIndex;
		// The level comes from the current world by the saved level key; per-run state
		// (controller, camera zone, trapped flag, level restriction) is reset before the base cart
		// initializes.
		Level levelRef = gameControllerRef.CurrentWorld.GetLevel(data.currentLevelKey);
		cartBody.SetColors(Colors.GetPlayerHeadLineColor(playerIndex));
		myController = new PlayerController(this);
		cameraEffectZoneTouching = null;
		IsInKnownTrappedScenario = false;
		SetOnlyLevelAllowedIn(string.Empty);
		base.Initialize (levelRef, data);
	}

	// Getters and Setters
	public override void SetLength(float _length, float potentialNewTailLoc = -1f)
	{
		base.SetLength (_length, potentialNewTailLoc);
		// Raises the event with the length field after the base call.
		eventManager.OnPlayerLengthChanged(length);
	}
	void UpdateMovementValuesFromHeadStreet()
	{
		UpdateFriction();
		UpdateMovementSensitivity();
	}
    void UpdateFriction()
	{
		// Guarded because FixedUpdate calls this before the base step.
		if(Head == null)
		{
			return;
		}
		if(Head.Street.IsFlourishStreet)
		{
			friction = FRICTION_FLOURISH_STREET;
		}
		else
		{
			if(inputForce == Vector2.zero)
			{
				friction = FRICTION_NO_INPUT;
			}
			else
			{
				friction = FRICTION_YES_INPUT;
			}
		} 
	}
	void UpdateMovementSensitivity() // This code prevents the user from becoming desperate when on the Flourish Streets. We want it to feel like the cart is just auto flourishing while the user holds the joystick
	{
		movementSensitivity = Head.Street.IsFlourishStreet ? MOVEMENT_SENSITIVITY_FLOURISH_STREET : MOVEMENT_SENSITIVITY_DEFAULT;
	}

	// Updates
	protected override void HeadSwitchStreet(StreetConnection connection, int switchDirection)
	{
		if(IsSpeciallyForbiddenFromEnteringStreet(connection.OtherStreet))
		{
			// A forbidden street bounces the head back instead, and the lockstep sign is left
			// alone.
			HeadUnitBounceOffLocer(1, connection, switchDirection);
		}
		else
		{
			base.HeadSwitchStreet (connection, switchDirection);
			// We do this here instead of OnChangedState because Carts do not enter lockstep when Marked for Destruction
			if(connection.Loc == 0 && connection.OtherLoc == 0 || connection.Loc == 1 && connection.OtherLoc == 1)
			{
				// Example: leaving at loc 1 into the other street's loc 1 turns 1 into -1; a
				// 1-to-0 join leaves it unchanged.
				lockstepDirSyncedDir *= -1;
			}
		}
	}
	protected override void SetHeadStreet(Street _street)
	{
		base.SetHeadStreet (_street);
		// Friction and sensitivity are refreshed on every head street change, then the game
		// controller gets the previous and current street.
		UpdateMovementValuesFromHeadStreet();
		gameControllerRef.OnPlayerSetHeadStreet(Head.PStreet, Head.Street);
	}
	protected override void TYHalt()
	{
		base.TYHalt ();
		// The virtual joystick is re-centered on every halt.
		myController.VirtualJoystickResetCenter();
	}
	protected override void FixedUpdate()
	{
		// The controller is read first so friction and physics use this step's input state.
		myController.Update();

		UpdateFriction();
		base.FixedUpdate();
		// Maintain GameManager values
		GameManagers.Instance.DataManager.playerGlobalPos = GlobalPos;
        if(Head != null && Head.Street != null)
		{
			// Velocity points along the street's angle with length Speed; example: angle 90 and
			// Speed 2 give about (0, 2).
			GameManagers.Instance.DataManager.playerVelocity = new Vector2(
					Mathf.Cos(Head.Street.Angle * Mathf.Deg2Rad) * Speed,
					Mathf.Sin(Head.Street.Angle * Mathf.Deg2Rad) * Speed
			);
		}
		if(!isDead)
		{
			// Cleared each step while alive, so the zone persists only while OnTriggerStay2D keeps
			// setting it; once dead the last zone is kept.
			cameraEffectZoneTouching = null;
		}
	}
	protected override void UpdateKeyDropFromInput()
	{
		if(myController.IsDropKey)
		{
			DropPadkeyHolding();
		}
	}
	protected override void UpdateObedientPullFromInput()
	{
		isObedientPulling = myController.IsObedientPulling && areAnyObedientsAround && !isDead;
	}
	protected override void UpdateInputForce()
	{
		// Locked input yields a zero force, which UpdateFriction treats as no input.
		if(gameControllerRef.IsPlayerInputLocked())
		{
			inputForce = Vector2.zero;
		}
		else
		{
			inputForce = myController.InputAxes;
		}
	}

	// Handle Player's interactions with particular triggers
    public override void OnTriggerStay2D(Collider2D col)
	{
		CameraEffectZone cameraEffectZoneCompTouching = col.gameObject.GetComponent<CameraEffectZone>();
		// Colliders without a CameraEffectZone are ignored; with several zones, the last callback
		// wins.
		if(cameraEffectZoneCompTouching)
		{
			cameraEffectZoneTouching = cameraEffectZoneCompTouching;
		}
	}
	public override void BlowUp(Prop _propThatKilledMe)
	{
		// A second call logs and returns, so analytics and the death event fire once.
		if(isDead)
		{
			Debug.LogError("Whoops, we're trying to blow up a cart " + this + ", but it's ALREADY dead.");
			return;
		}
		// Analytics are logged before the base BlowUp and the death event is raised after it.
		GameManagers.Instance.AnalyticsManager.OnPlayerDied(gameControllerRef.CurrentLevel, Head.Pos());
		base.BlowUp(_propThatKilledMe);

		GameManagers.Instance.EventManager.OnPlayerDied(gameControllerRef.CurrentLevel);
	}

    public override CartData SerializeAsData()
    {
        PlayerData playerData = new PlayerData();
        CartData cartData = base.SerializeAsData();

        playerData.baseSpeed = baseSpeed;
		playerData.camFocusType = camFocusType;
		playerData.friction = Friction;
		// Copied into a new list so later recording does not change the saved data.
		playerData.inputSnapshots = new List<CartInputSnapshot>(inputSnapshots);
		playerData.isDead = isDead;
		playerData.isFinaleFriend = isFinaleFriend;
		playerData.jointDatas = cartData.jointDatas;
		playerData.length = length;
		playerData.levelRefKey = levelRef.LevelKey;
		playerData.myGuid = myGuid;
		playerData.numInputSnapshotsToTruncateFrom = cartData.numInputSnapshotsToTruncateFrom;
		playerData.numInputSnapshotsToTruncateTo = cartData.numInputSnapshotsToTruncateTo;
        // Both level key fields come from the same level.
        playerData.currentLevelKey = levelRef.LevelKey;
        playerData.currentWorldIndex = levelRef.WorldIndex;
		return playerData;
    }
}
