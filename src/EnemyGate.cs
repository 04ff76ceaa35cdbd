using UnityEngine;

// A gate on a street that the player passes freely but no other cart survives: an enemy, echo or
// finale friend whose head crosses it blows up, with the gate as the prop that killed it. A
// lockstep-only or obedient-only gate spares every other kind of enemy. An invisible gate shows
// nothing, and carts it kills go without a blow-up sound, which GameController and
// FriendVictoriesController read as a friend leaving rather than dying.
public class EnemyGate : LocerOwner, ISerializableData<EnemyGateData>
{
	private const float w = 6f;
	private const float h = 32f;
	private const float PULSATE_SPEED = 6f;

	[SerializeField] private SpriteRenderer bodySprite;

	private bool isLive;

	// Edited by PropertiesUI through these field names.
	private bool doPulsateDanger;
	private bool isInvisible;
	private bool isLockstepOnly;
	private bool isObedientOnly;

	public bool IsInvisible { get { return isInvisible; } }

	public void Initialize(Level _levelRef, EnemyGateData data)
	{
		base.Initialize(_levelRef, data);
		isLive = data.isLive;
		doPulsateDanger = data.doPulsateDanger;
		isInvisible = data.isInvisible;
		isLockstepOnly = data.isLockstepOnly;
		isObedientOnly = data.isObedientOnly;

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = !isInvisible || levelRef.IsEditMode;
		bodySprite.color = GetBodyColor();
		GameUtils.SetSpriteAlpha(bodySprite, isLive ? 1f : 0.3f);
	}

	private Color GetBodyColor()
	{
		if (isLockstepOnly)
		{
			return Colors.ENEMY_HEAD_LINE_COLOR_LOCKSTEP;
		}
		if (isObedientOnly)
		{
			return Colors.ENEMY_HEAD_LINE_COLOR_OBEDIENT;
		}
		return Colors.ENEMY_HEAD_LINE_COLOR;
	}

	public override void OnEditModeEnabledOrDisabled(bool isEditMode)
	{
		base.OnEditModeEnabledOrDisabled(isEditMode);
		UpdateVisuals();
	}

	protected override void Update()
	{
		base.Update();

		if (doPulsateDanger && isLive && bodySprite.enabled)
		{
			GameUtils.SetSpriteAlpha(bodySprite, 0.6f + 0.4f * Mathf.Abs(Mathf.Sin(Time.time * PULSATE_SPEED)));
		}
	}

	private bool DoesAffectCart(Cart cart)
	{
		if (cart is Player)
		{
			return false;
		}
		if (isLockstepOnly)
		{
			return cart is Enemy && (cart as Enemy).IsLockstep;
		}
		if (isObedientOnly)
		{
			return cart is Enemy && (cart as Enemy).IsObedient;
		}
		return true;
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1)
			return;

		if (!isLive || cart.IsDead || !DoesAffectCart(cart))
			return;

		cart.BlowUpAfterUpdate(this);
	}

	// ISerializableData

	public EnemyGateData SerializeAsData()
	{
		EnemyGateData data = new EnemyGateData();
		data.pos = transform.localPosition;
		data.isLive = isLive;
		data.doPulsateDanger = doPulsateDanger;
		data.isInvisible = isInvisible;
		data.isLockstepOnly = isLockstepOnly;
		data.isObedientOnly = isObedientOnly;
		return data;
	}
}
