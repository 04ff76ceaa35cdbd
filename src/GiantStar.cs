using UnityEngine;

// The giant star at the end of the player's victory sequence. PlayerVictoryController places it
// ahead of the free player, fades its aura while revealing it, and is told when the free player
// touches it; CollectMe then shows it collected.
public class GiantStar : MonoBehaviour
{
	private const float DIAMETER = 160f;
	private const float AURA_DIAMETER = 1200f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private SpriteRenderer auraSprite;
	[SerializeField] private CircleCollider2D circleCollider;
	[SerializeField] private ParticleSystem collectedParticleBurst;

	private PlayerVictoryController victoryControllerRef;
	private bool isCollected;

	public void Initialize(PlayerVictoryController _victoryControllerRef)
	{
		victoryControllerRef = _victoryControllerRef;
		isCollected = false;

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);
		GameUtils.SizeSprite(auraSprite, AURA_DIAMETER, AURA_DIAMETER, false);
		circleCollider.transform.localScale = Vector3.one;
		circleCollider.radius = 0.5f * DIAMETER;

		UpdateVisuals();
	}

	public void ScaleGiantAuraSpriteAlpha(float _alpha)
	{
		GameUtils.SetSpriteAlpha(auraSprite, _alpha);
	}

	public void CollectMe()
	{
		isCollected = true;
		collectedParticleBurst.Emit(60);
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = !isCollected;
		auraSprite.enabled = !isCollected;
		circleCollider.enabled = !isCollected;
	}

	// Collisions

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (isCollected)
			return;

		if (CartUtils.GetFreeCartFromCollider2D(col) is FreePlayer)
		{
			victoryControllerRef.OnFreePlayerTouchGiantStar();
		}
	}
}
