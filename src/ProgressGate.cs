using UnityEngine;

// A gate on a street that no cart passes until the player has collected enough stars in the save
// slot: numStarsRequired regular stars, or secret stars when doesRequireSecretStars. It follows the
// totals that GameController announces after every star, shows how many stars are still missing,
// and once open it stays open (saved as unlocked).
public class ProgressGate : LocerOwner, ISerializableData<ProgressGateData>
{
	private const float w = 8f;
	private const float h = 40f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private TextMesh numStarsLeftText;
	[SerializeField] private AudioClip unlockSfx;

	private bool hasBeenUnlocked;
	private int numStarsCollectedRegular;
	private int numStarsCollectedSecret;

	// Edited by PropertiesUI through these field names.
	private bool doesRequireSecretStars;
	private int numStarsRequired;

	private int NumStarsCollected { get { return doesRequireSecretStars ? numStarsCollectedSecret : numStarsCollectedRegular; } }

	public void Initialize(Level _levelRef, ProgressGateData data)
	{
		base.Initialize(_levelRef, data);
		hasBeenUnlocked = data.hasBeenUnlocked;
		doesRequireSecretStars = data.doesRequireSecretStars;
		numStarsRequired = data.numStarsRequired;

		int saveSlotIndex = GameManagers.Instance.DataManager.CurrentSaveSlotIndex;
		numStarsCollectedRegular = StarsStatuses.GetTotalStarsCollectedRegular(saveSlotIndex);
		numStarsCollectedSecret = StarsStatuses.GetTotalStarsCollectedSecret(saveSlotIndex);

		GameUtils.SizeSprite(bodySprite, w, h, false);

		GameManagers.Instance.EventManager.StarsCollectedTotalsChangedEvent += OnStarsCollectedTotalsChanged;

		UpdateIsUnlocked(false);
		UpdatePassabilityAndVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateIsUnlocked(false);
		UpdatePassabilityAndVisuals();
	}

	private void OnStarsCollectedTotalsChanged(int _numStarsRegular, int _numStarsSecret, int _numStarsNotYours)
	{
		numStarsCollectedRegular = _numStarsRegular;
		numStarsCollectedSecret = _numStarsSecret;

		UpdateIsUnlocked(true);
		UpdatePassabilityAndVisuals();
	}

	private void UpdateIsUnlocked(bool doAnnounce)
	{
		if (hasBeenUnlocked || NumStarsCollected < numStarsRequired)
		{
			return;
		}

		hasBeenUnlocked = true;
		if (doAnnounce)
		{
			sfxControllerRef.PlaySoundInLevel(levelRef, unlockSfx, myLocer.GlobalPos(), 0.6f, true);
			levelRef.OnSomethingSaveworthyChanged();
		}
	}

	private void UpdatePassabilityAndVisuals()
	{
		myLocer.SetIsPassable(hasBeenUnlocked);

		bodySprite.enabled = !hasBeenUnlocked;
		numStarsLeftText.gameObject.SetActive(!hasBeenUnlocked);
		numStarsLeftText.text = Mathf.Max(0, numStarsRequired - NumStarsCollected).ToString();
	}

	protected override void OnDestroy()
	{
		GameManagers.Instance.EventManager.StarsCollectedTotalsChangedEvent -= OnStarsCollectedTotalsChanged;
		base.OnDestroy();
	}

	// ISerializableData

	public ProgressGateData SerializeAsData()
	{
		ProgressGateData data = new ProgressGateData();
		data.pos = transform.localPosition;
		data.hasBeenUnlocked = hasBeenUnlocked;
		data.doesRequireSecretStars = doesRequireSecretStars;
		data.numStarsRequired = numStarsRequired;
		return data;
	}
}
