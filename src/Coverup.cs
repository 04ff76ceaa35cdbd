using UnityEngine;

// A spot on a street that a cart covers by lying across it (not just touching it with its head),
// facing the way the coverup points when it has a dirFacing. When every coverup of a channel is
// covered at once, the channel unlocks and its CoverupLocks open (CoverupChannel).
public class Coverup : LocerOwner, ISerializableData<CoverupData>
{
	private const float w = 20f;
	private const float h = 20f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private SpriteRenderer arrowSprite;
	[SerializeField] private AudioClip turnOnSfx;

	// Edited by PropertiesUI through these field names.
	private int channel;
	private int dirFacing;

	private bool isOn;

	public int Channel { get { return channel; } }
	public int DirFacing { get { return dirFacing; } }
	public bool IsOn { get { return isOn; } }

	private bool IsChannelValid { get { return channel >= 0 && channel < levelRef.coverupChannels.Length; } }

	public void Initialize(Level _levelRef, CoverupData data)
	{
		base.Initialize(_levelRef, data);
		channel = data.channel;
		dirFacing = data.dirFacing;
		isOn = false;

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	public void OnCoverupStateChanged()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		if (IsChannelValid)
		{
			bodySprite.color = Colors.GetCoverupColor(channel);
		}
		bool isChannelUnlocked = IsChannelValid && !levelRef.coverupChannels[channel].IsLocked;
		GameUtils.SetSpriteAlpha(bodySprite, (isOn || isChannelUnlocked) ? 1f : 0.35f);

		arrowSprite.enabled = dirFacing != 0;
		GameUtils.SizeSprite(arrowSprite, dirFacing < 0 ? -w : w, h, false);
	}

	protected override void Update()
	{
		base.Update();

		if (Time.timeScale == 0)
			return;

		bool isCoveredNow = IsCoveredByACart();
		if (isCoveredNow != isOn)
		{
			isOn = isCoveredNow;
			if (isOn)
			{
				sfxControllerRef.PlaySoundInLevel(levelRef, turnOnSfx, myLocer.GlobalPos(), 0.4f, true);
			}
			if (IsChannelValid)
			{
				levelRef.coverupChannels[channel].OnCoverupInChannelChangedIsOn();
			}
			UpdateVisuals();
		}
	}

	private bool IsCoveredByACart()
	{
		if (levelRef.allCarts == null || myLocer.Street == null)
			return false;

		for (int i = 0; i < levelRef.allCarts.Count; i++)
		{
			Cart cart = levelRef.allCarts[i];
			if (cart.IsDead)
				continue;
			if (CartUtils.IsCartOverStreetLoc(cart, myLocer.Street, myLocer.Loc) && CartUtils.IsCartFacingRightWayInCoverup(cart, this))
				return true;
		}
		return false;
	}

	// ISerializableData

	public CoverupData SerializeAsData()
	{
		CoverupData data = new CoverupData();
		data.pos = transform.localPosition;
		data.channel = channel;
		data.dirFacing = dirFacing;
		return data;
	}
}
