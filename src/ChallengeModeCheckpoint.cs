using UnityEngine;

// A checkpoint mark on a challenge track's street. It is seen in challenge mode and in edit mode,
// and lights up once the player's head has crossed it during a challenge.
public class ChallengeModeCheckpoint : LocerOwner, ISerializableData<ChallengeModeCheckpointData>
{
	private const float w = 6f;
	private const float h = 36f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private AudioClip reachedSfx;

	private bool hasBeenReached;

	public void Initialize(Level _levelRef, ChallengeModeCheckpointData data)
	{
		base.Initialize(_levelRef, data);

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = ChallengeModeController.IsChallengeMode || levelRef.IsEditMode;
		GameUtils.SetSpriteAlpha(bodySprite, hasBeenReached ? 1f : 0.4f);
	}

	public override void OnEditModeEnabledOrDisabled(bool isEditMode)
	{
		base.OnEditModeEnabledOrDisabled(isEditMode);
		UpdateVisuals();
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1 || !(cart is Player) || !ChallengeModeController.IsChallengeMode || hasBeenReached)
			return;

		hasBeenReached = true;
		UpdateVisuals();
		sfxControllerRef.PlaySoundInLevel(levelRef, reachedSfx, myLocer.GlobalPos(), 0.5f, true);
	}

	// ISerializableData

	public ChallengeModeCheckpointData SerializeAsData()
	{
		ChallengeModeCheckpointData data = new ChallengeModeCheckpointData();
		data.pos = transform.localPosition;
		return data;
	}
}
