using UnityEngine;

// A switch on a street that snuffs out echoes. It is active while there is an echo alive in its
// level or an echo spawner preparing one (Level.UpdateCartEchoSpawnerSwitchesActivity); when a
// cart's head crosses an active switch, it is triggered: the echoes of its level (of every level,
// when the player triggered it) expire and the spawners stop preparing.
public class CartEchoSpawnerSwitch : LocerOwner, ISerializableData<CartEchoSpawnerSwitchData>
{
	private const float w = 14f;
	private const float h = 26f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private AudioClip triggerSfx;

	private bool areAnyEchoesInMyLevel;

	public void Initialize(Level _levelRef, CartEchoSpawnerSwitchData data)
	{
		base.Initialize(_levelRef, data);

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdateVisuals();
	}

	public Level GetLevelRef()
	{
		return levelRef;
	}

	public void SetAreAnyEchoesInMyLevel(bool _areAnyEchoesInMyLevel)
	{
		if (areAnyEchoesInMyLevel != _areAnyEchoesInMyLevel)
		{
			areAnyEchoesInMyLevel = _areAnyEchoesInMyLevel;
			UpdateVisuals();
		}
	}

	private void UpdateVisuals()
	{
		bodySprite.color = Colors.GetCartEchoHeadColor(null);
		GameUtils.SetSpriteAlpha(bodySprite, areAnyEchoesInMyLevel ? 1f : 0.3f);
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1 || !areAnyEchoesInMyLevel || cart.IsDead)
			return;

		sfxControllerRef.PlaySoundInLevel(levelRef, triggerSfx, myLocer.GlobalPos(), 0.5f, true);
		GameManagers.Instance.EventManager.OnCartEchoSpawnerSwitchTriggered(this, cart);
	}

	// ISerializableData

	public CartEchoSpawnerSwitchData SerializeAsData()
	{
		CartEchoSpawnerSwitchData data = new CartEchoSpawnerSwitchData();
		data.pos = transform.localPosition;
		return data;
	}
}
