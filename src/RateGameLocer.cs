using UnityEngine;

// One choice of a star rating for the game, on a street of the rate-the-game levels. It shows its
// starRating, and when the player's head crosses it the player has given the game that rating: it
// lights up and the choice is logged.
public class RateGameLocer : LocerOwner, ISerializableData<RateGameLocerData>
{
	private const float DIAMETER = 28f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private TextMesh starRatingText;
	[SerializeField] private AudioClip chosenSfx;

	// Edited by PropertiesUI through this field name.
	private int starRating;

	private bool hasBeenChosen;

	public void Initialize(Level _levelRef, RateGameLocerData data)
	{
		base.Initialize(_levelRef, data);
		starRating = data.starRating;

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);

		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		starRatingText.text = starRating.ToString();
		GameUtils.SetSpriteAlpha(bodySprite, hasBeenChosen ? 1f : 0.5f);
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1 || !(cart is Player))
			return;

		hasBeenChosen = true;
		UpdateVisuals();
		sfxControllerRef.PlaySoundInLevel(levelRef, chosenSfx, myLocer.GlobalPos(), 0.5f, true);
		Debug.Log("The player rated the game " + starRating + " stars.");
	}

	// The rating reads upright whatever street it sits on.
	protected override void UpdateAngle()
	{
		transform.localEulerAngles = Vector3.zero;
	}

	// ISerializableData

	public RateGameLocerData SerializeAsData()
	{
		RateGameLocerData data = new RateGameLocerData();
		data.pos = transform.localPosition;
		data.starRating = starRating;
		return data;
	}
}
