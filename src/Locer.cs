/*
 * A point on a street, given as a loc, that carts can cross in either direction. Separate forward
 * and reverse flags record whether it can be passed each way. Cart, lighting and destroy events
 * reach it from outside and are passed on to its owner when there is one; with no owner they are
 * dropped.
 */
using System;
using UnityEngine;

public class Locer
{
	private bool isPassableF, isPassableR;
	private float loc;
	protected Street street;
	private LocerOwner myLocerOwner;

	public Locer(Street _Street, float _Loc, LocerOwner _MyLocerOwner = null)
	{
		Loc = _Loc;
		Street = _Street;
		myLocerOwner = _MyLocerOwner;

		// Locers are passable by default.
		IsPassableF = true;
		IsPassableR = true;
	}

	/// <summary>
	/// Returns null for an unowned locer.
	/// </summary>
	public Type MyLocerOwnerType { get { 
			return myLocerOwner == null ? null : myLocerOwner.GetType();
		} }

	public Street Street
	{
		get
		{
			return street;
		}
		set
		{
			street = value;
		}
	}

	public bool IsFullyPassable { get { return isPassableF && isPassableR; } }
	/// <summary>
	/// Each passability setter notifies the owner on its own, so setting both flags through these
	/// properties notifies twice.
	/// </summary>
	public bool IsPassableF
	{
		get
		{
			return isPassableF;
		}
		set
		{
			isPassableF = value;

			if (myLocerOwner != null)
				myLocerOwner.OnMyLocerChangedPassability();
		}
	}
	public bool IsPassableR
	{
		get
		{
			return isPassableR;
		}
		set
		{
			isPassableR = value;

			if (myLocerOwner != null)
				myLocerOwner.OnMyLocerChangedPassability();
		}
	}

	public bool IsPassableInDir(int dir)
	{
		// The forward flag covers dir -1, the reverse flag covers dir 1, and dir 0 passes if
		// either flag is set.
		return (isPassableF && dir <= 0) || (isPassableR && dir >= 0);
	}

	public void SetIsPassable(bool _isPassableFAndR)
	{
		SetIsPassable(_isPassableFAndR, _isPassableFAndR);
	}

	/// <summary>
	/// Both fields are written before the single owner notification, so the owner never sees one
	/// flag updated and the other stale.
	/// </summary>
	public void SetIsPassable(bool _isPassableF, bool _isPassableR)
	{
		isPassableF = _isPassableF;
		isPassableR = _isPassableR;

		if (myLocerOwner != null)
			myLocerOwner.OnMyLocerChangedPassability();
	}

	public float Loc
	{
		get
		{
			return loc;
		}
		set
		{
			loc = value;
		}
	}
	public virtual Vector2 Pos()
	{
		return Street.GetPosFromLoc(Loc);
	}
	public virtual Vector2 PosWorld()
	{
		return Street.GetPosWorldFromLoc(Loc);
	}
	public virtual Vector2 GlobalPos()
	{
		return Street.GetPosGlobalFromLoc(Loc);
	}

	public virtual void OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(Cart cart, bool wasHead, int unitIndex, bool didPassAcross)
	{
		if (myLocerOwner != null)
			myLocerOwner.OnCartHeadOrTailUnitPassAcrossOrBounceOffMyLocer(cart, wasHead, unitIndex, didPassAcross);
	}

	public void OnCartCreatedOrDestroyedOverMe(bool wasCreated)
	{
		if (myLocerOwner != null)
			myLocerOwner.OnCartCreatedOrDestroyedOverMyLocer(wasCreated);
	}

	public void LightOff()
	{
		if (myLocerOwner != null)
			myLocerOwner.LightOff();
	}

	public void DestroyImmediateMyLocerOwner()
	{
		if (myLocerOwner != null)
			MonoBehaviour.DestroyImmediate(myLocerOwner.gameObject);
	}

	/// <summary>
	/// Only the delay and the level reach the owner; lightUpSourceType and wasSourceSecretStreet
	/// are not used here.
	/// </summary>
	public virtual void LightUpWithDelay(float delay, Level lightLevelSource, int lightUpSourceType, bool wasSourceSecretStreet)
	{
		if (myLocerOwner != null)
			myLocerOwner.LightUpWithDelay(delay, lightLevelSource);
	}
}
