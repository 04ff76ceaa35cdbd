using UnityEngine;

// A padlock on a street. While locked, no cart gets past it. A cart holding the padkey of the same
// channel that runs into it opens it for good: the key is used up and dropped, and the lock stays
// open (saved as not locked). The opening waits for the padlock's next Update so that it never
// happens in the middle of the cart's own movement step.
public class Padlock : LocerOwner, ISerializableData<PadlockData>
{
	private const float w = 16f;
	private const float h = 24f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private Sprite[] padlockSprites;
	[SerializeField] private AudioClip unlockSfx;

	// Edited by PropertiesUI through this field name.
	private int channel;
	private bool isLocked;

	private Cart cartOpeningMe;


	public void Initialize(Level _levelRef, PadlockData data)
	{
		base.Initialize(_levelRef, data);
		channel = data.channel;
		isLocked = data.isLocked;

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdatePassability();
		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void UpdatePassability()
	{
		myLocer.SetIsPassable(!isLocked);
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = isLocked;
		if (channel >= 0 && channel < padlockSprites.Length)
		{
			bodySprite.sprite = padlockSprites[channel];
		}
	}

	protected override void OnCartHeadOrTailUnitBounceOffMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (isLocked && cartOpeningMe == null && cart.PadkeyHolding != null && cart.PadkeyHoldingChannel == channel)
		{
			cartOpeningMe = cart;
		}
	}

	protected override void Update()
	{
		base.Update();

		if (cartOpeningMe != null)
		{
			Cart cart = cartOpeningMe;
			cartOpeningMe = null;
			if (isLocked && !cart.IsDead && cart.PadkeyHolding != null && cart.PadkeyHoldingChannel == channel)
			{
				GetUnlockedByCart(cart);
			}
		}
	}

	private void GetUnlockedByCart(Cart cart)
	{
		Padkey padkey = cart.PadkeyHolding;
		padkey.OnUsed();
		cart.OnUsePadkey();

		isLocked = false;
		UpdatePassability();
		UpdateVisuals();

		sfxControllerRef.PlaySoundInLevel(levelRef, unlockSfx, myLocer.GlobalPos(), 0.6f, true);
		levelRef.OnSomethingSaveworthyChanged();
	}

	// ISerializableData

	public PadlockData SerializeAsData()
	{
		PadlockData data = new PadlockData();
		data.pos = transform.localPosition;
		data.channel = channel;
		data.isLocked = isLocked;
		return data;
	}
}
