using UnityEngine;

// Where a player's cart begins in a level: player 0's start (and player 1's, in two-player
// levels). GameController and SequenceController put the player on its street and loc, and the
// snapshot of a new game takes its position and playerLength. It is only drawn in edit mode.
public class PlayerStart : LocerOwner, ISerializableData<PlayerStartData>
{
	private const float DIAMETER = 24f;

	[SerializeField] private SpriteRenderer bodySprite;

	private int playerIndex = -1;

	// Edited by PropertiesUI through this field name.
	private float playerLength;

	public int PlayerIndex { get { return playerIndex; } }
	public float PlayerLength { get { return playerLength; } }

	// Player 0's start can't be deleted from a level.
	public override bool CanBeDestroyedFromLevel { get { return playerIndex != 0; } }

	public void Initialize(Level _levelRef, PlayerStartData data, int _playerIndex)
	{
		playerIndex = _playerIndex;
		playerLength = data.playerLength;
		base.Initialize(_levelRef, data);

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);
		bodySprite.color = Colors.GetPlayerHeadLineColor(playerIndex);

		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = levelRef.IsEditMode;
	}

	public override void OnEditModeEnabledOrDisabled(bool isEditMode)
	{
		base.OnEditModeEnabledOrDisabled(isEditMode);
		UpdateVisuals();
	}

	// ISerializableData

	public PlayerStartData SerializeAsData()
	{
		PlayerStartData data = new PlayerStartData();
		data.pos = transform.localPosition;
		data.playerLength = playerLength;
		return data;
	}
}
