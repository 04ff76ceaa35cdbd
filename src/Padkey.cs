/*
 * A key on a street that a cart head picks up on touch, provided the key is unused, not already
 * held, and the cart accepts it. Once taken, it leaves its street and each frame follows the cart
 * head through the overridden position and angle updates. Dropping reattaches it to the nearest
 * street at its current position. OnUsed marks it used, drops it and hides its sprite.
 */
using UnityEngine;

public class Padkey : LocerOwner, ISerializableData<PadkeyData>
{
	private SpriteRenderer bodySprite;
	[SerializeField] AudioClip dropSfx;
	[SerializeField] AudioClip takeSfx;
	private Color bodyColor;

	private const float w = 12f;
	private const float h = 24f;

	private bool doSaveSnapshotWhenTaken;

	private bool isUsed;
	private int channel;

	private Cart cartHoldingMe;

	[SerializeField] Sprite[] padkeySprites;

	public bool DoSaveSnapshotWhenTaken { get { return doSaveSnapshotWhenTaken; } }
	public int Channel { get { return channel; } }
	public bool IsUsed { get { return isUsed; } }

	public void Initialize(Level _levelRef, PadkeyData data)
	{
		base.Initialize(_levelRef, data);
		this.channel = data.channel;
		this.isUsed = data.isUsed;
		this.doSaveSnapshotWhenTaken = data.doSaveSnapshotWhenTaken;

		bodySprite = GetComponentInChildren<SpriteRenderer>();

		GameUtils.SizeSprite(bodySprite, w, h, false);

		GetComponentInChildren<BoxCollider2D>().size = new Vector2(w, h);

		UpdateAngle();
		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = !isUsed;
		// Channel indexes padkeySprites, so it must lie within that array even while the key is
		// hidden.
		bodySprite.sprite = padkeySprites[channel];
	}

	protected override void Update()
	{
		base.Update();

		if (cartHoldingMe != null)
		{
			UpdatePosAndAngle();
		}
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (CartUtils.IsCollider2DFromCartHead(col))
		{
			Cart cart = CartUtils.GetCartFromCollider2D(col);
			OnCartHeadTouchMe(cart);
		}
	}

	private void OnCartHeadTouchMe(Cart thisCart)
	{
		if (isUsed || cartHoldingMe != null || !thisCart.CanTakePadkey(this))
			return;

		GetTakenByCart(thisCart);
	}

	private void GetTakenByCart(Cart thisCart)
	{
		cartHoldingMe = thisCart;
		thisCart.OnTakePadkey(this);

		sfxControllerRef.PlaySoundInLevel(levelRef, takeSfx, myLocer.GlobalPos(), 0.3f, true);

		// Off the street, street events no longer move it; Update now places it on the cart head.
		RemoveMyLocerFromItsStreet();
	}

	public void OnUsed()
	{
		isUsed = true;
		CartHoldingMeDropMe();
		UpdateVisuals();
	}

	public void OnCartHoldingMeChangeLevel(Level newLevel)
	{
		levelRef = newLevel;
		// Reparenting keeps local positions measured in the new level's space.
		transform.SetParent(levelRef.transform);
	}

	public void CartHoldingMeDropMe()
	{
		cartHoldingMe = null;
		// The drop point is where the head held it last, snapped to the closest street.
		Street street = StreetUtils.GetStreetClosestToLocalPoint(levelRef, transform.localPosition);
		float loc = street.GetLocFromPos(transform.localPosition);
		SetMyLocerStreet(street, loc);
		sfxControllerRef.PlaySoundInLevel(levelRef, dropSfx, myLocer.GlobalPos(), 0.6f, true);
	}

	protected override void UpdatePos()
	{
		if (cartHoldingMe != null)
		{
			// With no head, the key keeps its last position.
			if (cartHoldingMe.Head != null)
				transform.localPosition = cartHoldingMe.Head.Pos();
		}
		else
		{
			base.UpdatePos();
		}
	}

	protected override void UpdateAngle()
	{
		// use heads's street's angle, so that there are no jumps between street Bsides when
		// the Padkey is picked up and carted away

		if (cartHoldingMe != null)
		{
			if (cartHoldingMe.Head != null)
			{
				float turnAngle = cartHoldingMe.Head.Street.Angle;
				transform.localEulerAngles = new Vector3(0, 0, turnAngle);
			}
		}
		else
		{
			base.UpdateAngle();
		}

		// Keep the angle within (-90, 90] so the key is never shown upside down.
		float angle_adjust = transform.localEulerAngles.z;
		// For example, 200 becomes -160 and then 20, and 270 becomes -90 and then 90.
		if (angle_adjust > 180f)
		{
			angle_adjust -= 360f;
		}
		if (angle_adjust > 90f)
		{
			angle_adjust -= 180f;
		}
		else if (angle_adjust <= -90f)
		{
			angle_adjust += 180f;
		}
		transform.localEulerAngles = new Vector3(0f, 0f, angle_adjust);
	}

	public PadkeyData SerializeAsData()
	{
		PadkeyData data = new PadkeyData();
		data.channel = channel;
		data.pos = transform.localPosition;
		data.isUsed = isUsed;
		data.doSaveSnapshotWhenTaken = doSaveSnapshotWhenTaken;
		return data;
	}
}
