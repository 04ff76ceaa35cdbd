/*
 * Keeps a street lock's passability and looks in step with its coverup channel. Initialize reads
 * the channel's lock state once. After that, the channel's callbacks reach SetIsLocked, which sets
 * the locer's passability and then redraws. LED sprites are rebuilt only in RemakeLedLightSprites
 * (also run by OnPropertyChanged), so the LED count follows a channel change only after that call.
 */
using UnityEngine;
using System.Collections.Generic;

// A lock on a street that no cart passes while its coverup channel is locked. It carries one LED a
// coverup of its channel, lit while that coverup is covered, and opens for good when the channel
// unlocks (CoverupChannel drives all three).
public class CoverupLock : LocerOwner, ISerializableData<CoverupLockData>
{
	private const float w = 10f;
	private const float h = 32f;
	private const float LED_DIAMETER = 6f;
	private const float LED_SPACING = 9f;
	private const float LED_ALPHA_OFF = 0.25f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private Sprite ledSprite;
	[SerializeField] private AudioClip unlockSfx;

	// Edited by PropertiesUI through this field name.
	private int channel;

	private bool isLocked = true;
	private List<SpriteRenderer> ledLightSprites = new List<SpriteRenderer>();

	public int Channel { get { return channel; } }

	/// <summary>
	/// Guards every index into levelRef.coverupChannels. An out-of-range channel gives a locked,
	/// white lock with no LEDs.
	/// </summary>
	private bool IsChannelValid { get { return channel >= 0 && channel < levelRef.coverupChannels.Length; } }

	public void Initialize(Level _levelRef, CoverupLockData data)
	{
		base.Initialize(_levelRef, data);
		channel = data.channel;

		GameUtils.SizeSprite(bodySprite, w, h, false);

		SetIsLocked(!IsChannelValid || levelRef.coverupChannels[channel].IsLocked);
	}

	public override void OnPropertyChanged()
	{
		RemakeLedLightSprites();
		UpdateVisuals();
	}

	public void RemakeLedLightSprites()
	{
		for (int i = ledLightSprites.Count - 1; i >= 0; i--)
		{
			Destroy(ledLightSprites[i].gameObject);
		}
		ledLightSprites.Clear();

		int numLeds = IsChannelValid ? Mathf.Max(0, levelRef.coverupChannels[channel].NumCoverupsInChannel) : 0;
		for (int i = 0; i < numLeds; i++)
		{
			SpriteRenderer led = new GameObject("LedLight").AddComponent<SpriteRenderer>();
			led.sprite = ledSprite;
			led.transform.SetParent(transform);
			led.transform.localScale = Vector3.one;
			led.transform.localEulerAngles = Vector3.zero;
			// Centres the column of LEDs on the lock. With 3 LEDs, i = 0, 1, 2 gives y = -9, 0, 9.
			led.transform.localPosition = new Vector3(0f, (i - (numLeds - 1) * 0.5f) * LED_SPACING, -0.1f);
			GameUtils.SizeSprite(led, LED_DIAMETER, LED_DIAMETER, false);
			ledLightSprites.Add(led);
		}
		UpdateVisuals();
	}

	public void OnCoverupInChannelChangedIsOn(bool _isLocked, bool[] isCoverupOns)
	{
		for (int i = 0; i < ledLightSprites.Count; i++)
		{
			// An unlocked channel lights every LED. Otherwise LED i follows isCoverupOns[i], and a
			// null or short array leaves the remaining LEDs at LED_ALPHA_OFF.
			bool isLit = !_isLocked || (isCoverupOns != null && i < isCoverupOns.Length && isCoverupOns[i]);
			GameUtils.SetSpriteAlpha(ledLightSprites[i], isLit ? 1f : LED_ALPHA_OFF);
		}
		SetIsLocked(_isLocked);
	}

	public void OnCoverupChannelJustUnlocked()
	{
		sfxControllerRef.PlaySoundInLevel(levelRef, unlockSfx, myLocer.GlobalPos(), 0.6f, true);
		SetIsLocked(false);
	}

	private void SetIsLocked(bool _isLocked)
	{
		isLocked = _isLocked;
		myLocer.SetIsPassable(!isLocked);
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		Color color = IsChannelValid ? Colors.GetCoverupColor(channel) : Color.white;
		bodySprite.color = color;
		// Hiding the body and LEDs is how an unlocked lock disappears.
		bodySprite.enabled = isLocked;
		for (int i = 0; i < ledLightSprites.Count; i++)
		{
			// Keeps each LED's alpha, which holds its lit state, and takes only the channel
			// colour's rgb.
			ledLightSprites[i].color = new Color(color.r, color.g, color.b, ledLightSprites[i].color.a);
			ledLightSprites[i].enabled = isLocked;
		}
	}

	// ISerializableData

	public CoverupLockData SerializeAsData()
	{
		CoverupLockData data = new CoverupLockData();
		// Lock state is not saved; Initialize derives it from the channel again.
		data.pos = transform.localPosition;
		data.channel = channel;
		return data;
	}
}
