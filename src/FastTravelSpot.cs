using UnityEngine;

// A fast travel spot on a street. The player's cart makes it available by driving into it (kept in
// the level's data), and EventManager is told each time the player enters and leaves it.
// GameController.TeleportPlayerToFTSpotInLevel brings the player to a level's first spot.
public class FastTravelSpot : LocerOwner, ISerializableData<FastTravelSpotData>
{
	private const float DIAMETER = 36f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private CircleCollider2D circleCollider;
	[SerializeField] private AudioClip becomeAvailableSfx;

	private bool isAvailable;


	public void Initialize(Level _levelRef, FastTravelSpotData data)
	{
		base.Initialize(_levelRef, data);
		isAvailable = data.isAvailable;

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);
		circleCollider.transform.localScale = Vector3.one;
		circleCollider.radius = 0.5f * DIAMETER;

		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		GameUtils.SetSpriteAlpha(bodySprite, isAvailable ? 1f : 0.35f);
	}

	// Collisions

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (CartUtils.IsCollider2DFromCartHead(col) && CartUtils.GetCartFromCollider2D(col) is Player)
		{
			OnPlayerTriggerEnterMe();
		}
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		if (CartUtils.IsCollider2DFromCartHead(col) && CartUtils.GetCartFromCollider2D(col) is Player)
		{
			GameManagers.Instance.EventManager.OnPlayerTriggerExitFastTravelSpot();
		}
	}

	private void OnPlayerTriggerEnterMe()
	{
		if (!isAvailable)
		{
			isAvailable = true;
			UpdateVisuals();
			sfxControllerRef.PlaySoundInLevel(levelRef, becomeAvailableSfx, myLocer.GlobalPos(), 0.5f, true);
			levelRef.OnSomethingSaveworthyChanged();
		}

		GameManagers.Instance.EventManager.OnPlayerTriggerEnterFastTravelSpot();
	}

	// ISerializableData

	public FastTravelSpotData SerializeAsData()
	{
		FastTravelSpotData data = new FastTravelSpotData();
		data.pos = transform.localPosition;
		data.isAvailable = isAvailable;
		return data;
	}
}
