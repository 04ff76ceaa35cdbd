using UnityEngine;

public class Lengther : LocerOwner, ISerializableData<LengtherData>
{
	private Cart cartOnMe;
	[SerializeField] LengtherBody body;

	private float lengthCapacity;
	private float lengthLeft;

	private float pdistanceToHead;

	private int dirFacing;
	public int DirFacing{ get { return dirFacing; } }

	public float LengthLeft{ get{ return lengthLeft; } }
	public float LengthCapacity{ get{ return lengthCapacity; } }

	public void Initialize(Level _levelRef, LengtherData data)
	{
		base.Initialize(_levelRef, data);
		this.dirFacing = data.dirFacing;
		this.lengthCapacity = data.lengthCapacity;
		this.lengthLeft = data.lengthLeft;

		body.Initialize();
		OnPropertyChanged();
	}

	public override void OnPropertyChanged ()
	{
		body.UpdateBackLines(lengthCapacity);
		body.SetDirFacing(dirFacing);
		UpdateVisuals();
	}

	public void UpdateVisuals()
	{
		body.UpdateFillLines(lengthCapacity, lengthLeft);
	}


	// Returns the distance between the cartOnMe Head and this Locer, measured dirnally.
	// Positive if cartOnMe is ahead of me (dirFacing), and negative if cartOnMe is behind me.
	private float CalculateDistanceToCartOnMeHead()
	{
		float distance = CartUtils.CalculateCartHeadCenterDistanceFromStreetLoc(cartOnMe, myLocer.Street, myLocer.Loc);
		if (cartOnMe.Head.Street == myLocer.Street && CartUtils.IsCartOnOneStreet(cartOnMe))
		{
			if ((cartOnMe.Head.LocCenter < myLocer.Loc && this.dirFacing == 1) ||
			    (cartOnMe.Head.LocCenter > myLocer.Loc && this.dirFacing == -1))
			{
				distance *= -1;
			}
		}
		return distance;
	}

	private bool IsCartOverMyLocer(Cart cart)
	{
		return CartUtils.IsCartOverStreetLoc(cart, myLocer.Street, myLocer.Loc);
	}

	private void SetCartOnMe(Cart cart, bool wasHead)
	{
		if (cartOnMe == null)
		{
			cartOnMe = cart;

			if (wasHead && cart.joints.Count > 1)
				cartOnMe.SetLengtherExchangingWithHead(this);
			else
				cartOnMe.SetLengtherExchangingWithTail(this);

			body.OnSetCartOnMe(cartOnMe);
			pdistanceToHead = CalculateDistanceToCartOnMeHead();
		}
		else
		{
			Debug.LogError("Lengther problem! Setting cartOnMe, but cartOnMe isn't null!");
		}
	}

	private void NullifyCartOnMe()
	{
		if (cartOnMe != null)
		{
			cartOnMe.NullifyALengtherExchangingWith(this);
			cartOnMe = null;
			pdistanceToHead = -1f;
			body.OnSetCartOnMe(cartOnMe);

			lengthLeft = Mathf.Round(lengthLeft * 10000f) / 10000f;
		}
		else
		{
			Debug.LogError("Lengther problem! Nullifying cartOnMe, but cartOnMe is ALREADY null!");
		}
	}

	protected override void Update()
	{
		if (Time.timeScale == 0)
			return;

		base.Update();
		UpdateCartOnMeLength();
	}

	private void UpdateCartOnMeLength()
	{
		if (cartOnMe == null)
			return;
		float newDistanceToHead = CalculateDistanceToCartOnMeHead();
		float deltaDist = newDistanceToHead - pdistanceToHead;

		float lengthToTransfer = deltaDist;
		TransferLengthWithCartOnMe(lengthToTransfer);
		pdistanceToHead = newDistanceToHead;
	}

	public void OnCartInMeMovedHead()
	{
		// Immediately upon Cart's movement, and before Cart does anything else,
		// this function is called. Thus, the pdistanceToHead and new distance to head calculations
		// will include the movement turn that just happened.

		float newDistanceToHead = CalculateDistanceToCartOnMeHead();
		float deltaDist = newDistanceToHead - pdistanceToHead;

		float lengthToTransfer = deltaDist;
		TransferLengthWithCartOnMe(lengthToTransfer);
		pdistanceToHead = newDistanceToHead;
	}

	// Reciprocated from Cart
	public void CartInMeRequestLengthTransfer(float lengthToTransfer)
	{
		TransferLengthWithCartOnMe(lengthToTransfer);
	}

	private void TransferLengthWithCartOnMe(float lengthToTransfer)
	{
		ModifyLength(lengthToTransfer, true);
	}

	// Either my cart modifies for me, or Level modifies for me;
	// I can modify something's cart or modify my own length.
	public void ModifyLength(float lengthToTransfer, bool doReciprocateCartLength)
	{
		// release the cart if there is nothing to transfer
		if ((lengthLeft <= 0 && lengthToTransfer > 0) ||
			(lengthLeft >= lengthCapacity && lengthToTransfer < 0) ||
			(cartOnMe.Length <= 0 && lengthToTransfer <= 0))
		{
			NullifyCartOnMe();
			return;
		}

		// Clamp lengthToTransfer if it would cause lengthLeft to exceed its bounds,
		// and also clamp it if it would cause cart length to be negative
		if (lengthToTransfer > lengthLeft)
			lengthToTransfer = lengthLeft;
		else if (lengthToTransfer < lengthLeft - lengthCapacity)
			lengthToTransfer = lengthLeft - lengthCapacity;
		if (lengthToTransfer < -cartOnMe.Length)
			lengthToTransfer = -cartOnMe.Length;

		if (lengthToTransfer != 0)
		{
			lengthLeft -= lengthToTransfer;

			cartOnMe.SetLength(cartOnMe.Length + lengthToTransfer, myLocer.Loc);

		}
		UpdateVisuals();
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer (Cart thisCart, bool wasHead, int unitIndex)
	{
		if (unitIndex != 1)
			return; // always the one out of 1 and 2 unit indices, since unit index 2 doesn't matter - all get boiled to just one Charging index

		if (lengthLeft <= 0 && thisCart.Length <= 0)
			return;

		// Calculate if Cart is on dirFacing side of Locer
		Joint head_or_tail = wasHead ? thisCart.Head : thisCart.Tail;
		bool thisCartHeadisOnFacingSide = myLocer.Loc < head_or_tail.LocCenter;
		if (this.dirFacing == -1)
		{
			thisCartHeadisOnFacingSide = !thisCartHeadisOnFacingSide;
		}

		// If thisCart is already exchanging with me and leaves on the non-facing side, drain it and release it instead
		if (thisCart.LengtherExchangingWithHead == this || thisCart.LengtherExchangingWithTail == this)
		{
			if (!thisCartHeadisOnFacingSide)
			{
				TransferLengthWithCartOnMe(-thisCart.Length); // even if length is zero, the nullify cart on me will happen
				if (cartOnMe != null)
				{
					NullifyCartOnMe();
				}
				return;
			}
		}

		if (thisCart.Length > 0 && !CartUtils.IsCartOverStreetLoc(thisCart, myLocer.Street, myLocer.Loc))
		{
			if (thisCartHeadisOnFacingSide)
			{
				if (lengthLeft <= 0)
				{
					return;
				}
				SetCartOnMe(thisCart, wasHead);
			}
			else
			{
				return;
			}
		}
		else
		{
			if (thisCartHeadisOnFacingSide)
			{
				if (lengthLeft <= 0)
				{
					return;
				}
				if (thisCart.Length <= 0)
				{
					SetCartOnMe(thisCart, wasHead);
				}
				else
				{
					return;
				}
			}
			else
			{
				if (lengthLeft >= lengthCapacity)
				{
					return;
				}
				if (thisCart.Length <= 0)
				{
					return;
				}
				SetCartOnMe(thisCart, wasHead);
			}
		}
	}

	public void OnCartInMeDied()
	{
		NullifyCartOnMe();
	}

	public LengtherData SerializeAsData()
	{
		LengtherData data = new LengtherData();
		data.pos = transform.localPosition;
		data.dirFacing = dirFacing;
		data.lengthCapacity = lengthCapacity;
		data.lengthLeft = lengthLeft;

		return data;
	}
}
