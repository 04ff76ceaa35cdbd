/*
 * Drives a non-player cart that acts like a player (collects stars, holds padkeys, halts) but
 * steers itself by setting a target loc on its head's street. Initialize places it on street 1 and
 * picks one of two behavior sets by level key, a release-level set and a star-level set, each
 * reacting to the head switching streets, its street's connection count changing, and moving
 * street channels finishing a move. UpdateInputForce turns the target into a push along the
 * street; a target of -1 means no push. Collecting a star starts a one-second pause before it
 * moves on.
 */
using System;
using UnityEngine;

// This cart will autonomously try to move towards a Star
public class OtherPlayerNPC : Cart
{
	private delegate void FinishedHeadSwitchStreetEvent();
	private delegate void OnHeadStreetNumConnectionsChangedEvent();
	
	private const float FRICTION_DEFAULT = 0.82f;
	/// <summary>
	/// Negative means idle; values from 0 to 1 are a loc along the head's current street.
	/// </summary>
	private float locTarget = -1f;
	/// <summary>
	/// Negative while no pause is running.
	/// </summary>
	private float timeUntilFinishDramaticPause = -1f;
	private bool hasCollectedStar = false;
	/// <summary>
	/// Connection count last seen on the head street, compared each fixed step to detect changes.
	/// </summary>
	private int headStreetPNumConnections = -1;
	/// <summary>
	/// Bound once in Initialize and called without null checks, so Initialize must run before
	/// FixedUpdate or any street switch.
	/// </summary>
	private FinishedHeadSwitchStreetEvent FinishedHeadSwitchStreet = null;
	private OnHeadStreetNumConnectionsChangedEvent OnHeadStreetNumConnectionsChanged = null;
	private EventManager.LevelChannelAction OnMovingStreetChannelFinishedMoving = null;


	// Determination of Player-like behaviors via bool parameters
	public override bool CanBeDestroyedFromLevel{ get { return false; } }
	public override bool CanCollectStars { get { return true; } }
	public override bool CanHoldPadkeys { get { return true; } }
	public override bool DoesTYBounce { get { return false; } }
	public override bool DoesTYHalt { get { return true; } }
	public override bool DoHaltSpeedWhenPushIntoBounce { get { return true; }}
	/// <summary>
	/// Only finale friend carts cannot harm it.
	/// </summary>
	public override bool IsVulnerable (Cart otherCart)
	{
		if (otherCart.IsFinaleFriend)
		{
			return false;
		}
		return true;
	}

	// Starting
	public override void Initialize (Level _levelRef, CartData _data)
	{
		cartBody.SetColors(Colors.OTHER_PLAYER_NPC_HEAD);
		movementSensitivity = 1.2f;

		// The start state is fixed: loc 0.25 on street 1, zero base speed and default friction.
		float initLoc = 0.25f;
		int initStreetIndex = 1;
		JointData jointData = new JointData(initStreetIndex, initLoc, 1, _levelRef.streets[initStreetIndex].GetPosGlobalFromLoc(initLoc));
		CartData startData = new CartData();startData.jointDatas =  new JointData[]{ jointData };startData.baseSpeed = 0f;startData.friction = FRICTION_DEFAULT;
		base.Initialize( _levelRef, startData );

		// Seeded so the first FixedUpdate does not report a change.
		headStreetPNumConnections = Head.Street.NumConnections;

		if( levelRef.LevelKey == "oneOffOtherPlayerNPCRelease" )
		{
			FinishedHeadSwitchStreet = FinishedHeadSwitchStreet_ReleaseLevel;
			OnHeadStreetNumConnectionsChanged = OnHeadStreetNumConnectionsChanged_ReleaseLevel;
			OnMovingStreetChannelFinishedMoving = OnMovingStreetChannelFinishedMoving_ReleaseLevel;
		}
		else
		{
			FinishedHeadSwitchStreet = FinishedHeadSwitchStreet_StarLevel;
			OnHeadStreetNumConnectionsChanged = OnHeadStreetNumConnectionsChanged_StarLevel;
			OnMovingStreetChannelFinishedMoving = OnMovingStreetChannelFinishedMoving_StarLevel;
		}
		// The same delegate field is removed in OnDestroy, so the subscription is undone exactly.
		GameManagers.Instance.EventManager.MovingStreetChannelFinishedMovingEvent += OnMovingStreetChannelFinishedMoving;
	}
	protected override void OnDestroy ()
	{
		GameManagers.Instance.EventManager.MovingStreetChannelFinishedMovingEvent -= OnMovingStreetChannelFinishedMoving;
		base.OnDestroy ();
	}

	protected override void FixedUpdate ()
	{
		base.FixedUpdate();
		// Once dead, the pause countdown and connection checks stop.
		if(isDead)
		{
			return;
		}
		UpdateDramaticPauseCountdown();
		UpdateIfStreetNumConnectionsChanged();
	}
	
	void UpdateDramaticPauseCountdown()
	{
		// Runs only while a countdown is set; OnFinishDramaticPause resets it to -1 so it fires
		// once.
		if(timeUntilFinishDramaticPause >= 0)
		{
			timeUntilFinishDramaticPause -= Time.deltaTime;
			if(timeUntilFinishDramaticPause <= 0)
			{
				OnFinishDramaticPause();
			}
		}
	}
	void UpdateIfStreetNumConnectionsChanged()
	{
		if(headStreetPNumConnections != Head.Street.NumConnections)
		{
			headStreetPNumConnections = Head.Street.NumConnections;
			OnHeadStreetNumConnectionsChanged();
		}
	}

	protected override void UpdateInputForce ()
	{
		if(locTarget >= 0f)
		{
			float directionMag = GameMathUtils.Sign(locTarget - Head.LocCenter);
			if(locTarget > 0.15f && locTarget < 0.85f) // If our Loc target is not one of the streets direct endpoints (besides lockstep)
			{
				// Away from the ends, the push shrinks with distance and hits zero near the
				// target. Example: on a street of length 300, 30 / 300 = 0.1, so with the target
				// at 0.5 and the head at 0.3 the magnitude is 0.4 - 0.1 = 0.3; within 0.05 of the
				// target it is 0.
				directionMag *= Mathf.Max(0, Mathf.Abs(locTarget - Head.LocCenter) * 2f - 30f / Head.Street.Length); // Poor man's "circle arrival"
			}
			inputForce = StreetUtils.GetInputFromForceOnStreet(Head.Street, directionMag);
		}
		else
		{
			inputForce = Vector2.zero;
		}
		if(Head.Street.NumConnections > 0 && doesOurStreetHaveConnectionAtLocTarget())
		{
			float distFromLocTarget = Mathf.Abs(Head.LocCenter - locTarget) * Head.Street.Length;
			// The extra push is along world x, +1 before the star is collected and -1 after, not
			// along the street.
			if(distFromLocTarget < 24) // we're hovering around our target. Our friction is low, so we'll just oscillate around our center, barely making contact with it
			{
				if(hasCollectedStar)
				{
					inputForce += new Vector2(-1, 0);
				}
				else
				{
					inputForce += new Vector2(1, 0);
				}
			}
		}
		// Normalizing keeps only the direction; a zero force stays zero.
		inputForce.Normalize();
	}
	
	void SetLocTarget(float _locTarget)
	{
		locTarget = _locTarget;
	}
	
	public override void OnCollectedStar(Star starCollected)
	{
		hasCollectedStar = true;
		// Starts the one-second pause checked each fixed step.
		timeUntilFinishDramaticPause = 1f;
	}
	void OnFinishDramaticPause()
	{
		timeUntilFinishDramaticPause = -1f;
		// After the pause it heads for the first connection only when it is on the star street and
		// that connection sits at loc 0.
		if(isOnStarStreet() && hasCollectedStar && streetFirstConnectionLoc() == 0)
		{
			SetLocTarget(streetFirstConnectionLoc());
		}
	}

	protected override void HeadSwitchStreet(StreetConnection connection, int switchDirection)
	{
		base.HeadSwitchStreet (connection, switchDirection);
		// Refreshed before the behavior runs so the new street's count is not seen as a change on
		// the next step.
		headStreetPNumConnections = Head.Street.NumConnections;
		FinishedHeadSwitchStreet();
	}
	
	void FinishedHeadSwitchStreet_ReleaseLevel()
	{
		if(pisOnMovingStreet())
		{
			// Records the release for the current save slot once Head.PStreet is a moving street.
			GameManagers.Instance.DataManager.OnReleasedOneOffOtherPlayerNPC(GameManagers.Instance .DataManager.CurrentSaveSlotIndex );
		}
	}
	void OnHeadStreetNumConnectionsChanged_ReleaseLevel()
	{
	}
	void OnMovingStreetChannelFinishedMoving_ReleaseLevel(Level level, int channel)
	{
		if(isDead)
		{
			return;
		}
		// Events from other levels are ignored.
		if(level == levelRef)
		{
			// If the level's first moving street has 2 or more connections it heads to loc 1;
			// otherwise, if its head is above the level's origin in y, it stops.
			if(GetMovingStreetNumConnections() >= 2)
			{
				SetLocTarget(1f);
			}
			else if(Head.GlobalPos().y > levelRef.AbsolutePos.y)
			{
				SetLocTarget(-1f);
			}
		}
	}
	void FinishedHeadSwitchStreet_StarLevel()
	{
		// On a moving street it stops; with a star it heads to loc 1 on any other street; without
		// a star it heads to loc 1 only on the star street, and on the starting street the target
		// is unchanged.
		if(isOnMovingStreet())
		{
			SetLocTarget(-1f);
		}
		else if(hasCollectedStar)
		{
			if(isOnStartingStreet())
			{
				SetLocTarget(1f);
			}
			else
			{
				SetLocTarget(1f);
			}
		}
		else if(isOnStarStreet())
		{
			SetLocTarget(1f);
		}
	}
	void OnHeadStreetNumConnectionsChanged_StarLevel()
	{
		if(!hasCollectedStar)
		{
			if(isOnStartingStreet())
			{
				// Without a star on the starting street: 2 or fewer connections means stop, more
				// means head to the middle at 0.5.
				if(Head.Street.NumConnections <= 2)
				{
					SetLocTarget(-1f);
				}
				else
				{
					SetLocTarget(0.5f);
				}
			}
			else if(isOnMovingStreet() && streetFirstConnectionLoc() == 1)
			{
				SetLocTarget(streetFirstConnectionLoc());
			}
		}
		else if(isOnStarStreet())
		{
			// With no connection, streetFirstConnectionLoc gives -1, so the cart stops.
			SetLocTarget(streetFirstConnectionLoc());
		}
		else if(isOnMovingStreet())
		{
			// Example: a first connection at 0.2 becomes the target; one at 0.8 stops the cart,
			// and so does no connection, since -1 is below 0.5.
			if(streetFirstConnectionLoc() < 0.5f)
			{
				SetLocTarget(streetFirstConnectionLoc());
			}
			else
			{
				SetLocTarget(-1f);
			}
		}
	}
	void OnMovingStreetChannelFinishedMoving_StarLevel(Level level, int channel)
	{
	}

	// Helper Methods
	bool isOnStartingStreet()
	{
		// Index 1 matches the street Initialize starts the cart on.
		return Head.Street.IndexInLevel() == 1;
	}
	bool isOnMovingStreet()
	{
		return Head.Street is MovingStreet;
	}
	bool pisOnMovingStreet()
	{
		return Head.PStreet is MovingStreet;
	}
	bool isOnStarStreet()
	{
		// Any street that is neither the starting street nor a moving street counts as the star
		// street.
		return !isOnStartingStreet() && !isOnMovingStreet();
	}
	bool doesOurStreetHaveConnectionAtLocTarget()
	{
		for(int i = 0; i < Head.Street.connections.Count; i++)
		{
			// Exact float equality: targets copied from a connection's Loc match, while 0.5 or 1
			// match only if a connection sits exactly there.
			if(locTarget == Head.Street.connections[i].Loc)
			{
				return true;
			}
		}
		return false;
	}
	StreetConnection streetFirstConnection()
	{
		return Head.Street.NumConnections == 0 ? null : Head.Street.connections[0];
	}
	float streetFirstConnectionLoc()
	{
		// -1 when the street has no connections, which doubles as the "no target" value.
		return streetFirstConnection() == null ? -1 : streetFirstConnection().Loc;
	}
	int GetMovingStreetNumConnections()
	{
		// Uses the first MovingStreet in level order; -1 if the level has none.
		for(int i = 0; i < levelRef.streets.Count; i++)
		{
			if(levelRef.streets[i] is MovingStreet)
			{
				return levelRef.streets[i].NumConnections;
			}
		}
		return -1;
	}
}
