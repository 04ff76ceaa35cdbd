using UnityEngine;

// The look of a star, shared by Star in a level and StarFacade on a level's facade. One prefab a
// star type (Prefabs/Props/StarBodyRegular, StarBodySecret, StarBodyNotYours). An uncollected star
// shows its filled body and glow; a collected one shows only its hollow outline.
public class StarBody : MonoBehaviour
{
	private const float DIAMETER = 32f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private SpriteRenderer hollowSprite;
	[SerializeField] private ParticleSystem glowParticles;
	[SerializeField] private ParticleSystem collectedParticleBurst;

	private bool isCollected;
	private bool areParticleSystemsDisabled;

	public bool IsCollected
	{
		get { return isCollected; }
		set
		{
			if (isCollected != value)
			{
				isCollected = value;
				UpdateComponentVisibilities();
			}
		}
	}

	public void Initialize(StarData data, bool _isCollected)
	{
		isCollected = _isCollected;
		areParticleSystemsDisabled = false;

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);
		GameUtils.SizeSprite(hollowSprite, DIAMETER, DIAMETER, false);

		UpdateComponentVisibilities();
	}

	public void DisableAllParticleSystems()
	{
		areParticleSystemsDisabled = true;
		GameUtils.SetParticleSystemEmissionEnabled(glowParticles, false);
		GameUtils.SetParticleSystemEmissionEnabled(collectedParticleBurst, false);
	}

	public void UpdateComponentVisibilities()
	{
		bodySprite.enabled = !isCollected;
		hollowSprite.enabled = isCollected;
		if (!areParticleSystemsDisabled)
		{
			GameUtils.SetParticleSystemEmissionEnabled(glowParticles, !isCollected);
		}
	}

	public void PlayCollectedEffect()
	{
		if (!areParticleSystemsDisabled)
		{
			glowParticles.Clear();
			collectedParticleBurst.Emit(30);
		}
	}
}
