using UnityEngine;

// A switch on a street for the moving streets of its channel. A cart whose head crosses it flips
// them to their other position (Level.OnStreetFlipperFlipped). While a cart straddles one of those
// moving streets they can't move, so the flipper then blocks carts instead, and a cart bouncing off
// it makes the straddled streets shake. Its two caps show where the channel's streets are.
public class StreetFlipper : LocerOwner, ISerializableData<StreetFlipperData>
{
	private const float w = 6f;
	private const float h = 24f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private StreetFlipperCap capA;
	[SerializeField] private StreetFlipperCap capB;
	[SerializeField] private AudioClip flipSfx;

	// Edited by PropertiesUI through this field name.
	private int channel;

	private bool isStraddled;

	private bool IsChannelValid { get { return channel >= 0 && channel < levelRef.MovingStreetChannels.Length; } }

	public void Initialize(Level _levelRef, StreetFlipperData data)
	{
		base.Initialize(_levelRef, data);
		channel = data.channel;

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	public void UpdateVisuals()
	{
		if (!IsChannelValid)
			return;

		Color color = Colors.GetMovingStreetPrimaryColor(channel);
		bodySprite.color = color;
		GameUtils.SetSpriteAlpha(bodySprite, isStraddled ? 0.4f : 1f);

		float channelLoc = levelRef.MovingStreetChannels[channel].Loc;
		capA.SetColor(color, 1f - channelLoc);
		capB.SetColor(color, channelLoc);
	}

	protected override void Update()
	{
		base.Update();

		if (IsChannelValid && levelRef.MovingStreetChannels[channel].IsMoving)
		{
			UpdateVisuals();
		}
	}

	public void OnMovingStreetStraddledByCartChanged(int _channel, bool _isStraddled)
	{
		if (_channel != channel)
			return;

		isStraddled = _isStraddled;
		myLocer.SetIsPassable(!isStraddled);
		UpdateVisuals();
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1 || !IsChannelValid)
			return;

		sfxControllerRef.PlaySoundInLevel(levelRef, flipSfx, myLocer.GlobalPos(), 0.5f, true);
		levelRef.OnStreetFlipperFlipped(channel);
		levelRef.OnSomethingSaveworthyChanged();
	}

	protected override void OnCartHeadOrTailUnitBounceOffMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		levelRef.OnCartHeadOrTailBounceOffStreetFlipper(channel);
	}

	// ISerializableData

	public StreetFlipperData SerializeAsData()
	{
		StreetFlipperData data = new StreetFlipperData();
		data.pos = transform.localPosition;
		data.channel = channel;
		return data;
	}
}
