/*
 * One of the bulbs spaced along a flourish street. It sits at its loc on the street, in the street
 * body's space, starts dim and lights up for good once the player's head comes within the same
 * radius that paints the street (or at once in challenge mode, where the street starts painted).
 * Lighting eases the bulb's alpha and size up to full.
 */
using UnityEngine;

public class FlourishStreetBulb : MonoBehaviour {

	private const float PLAYER_CIRCLE_RADIUS = 60.0f;
	private const float DIAMETER_UNLIT = 6f;
	private const float DIAMETER_LIT = 12f;
	private const float ALPHA_UNLIT = 0.25f;
	private const float ALPHA_LIT = 1f;

	[SerializeField] private SpriteRenderer bulbSprite;

	private Street streetRef;
	private FlourishStreetBody bodyRef;
	private float loc;
	private bool isLit;
	private float litAmount;

	public void Initialize(Street _streetRef, FlourishStreetBody _bodyRef, float _loc) {
		streetRef = _streetRef;
		bodyRef = _bodyRef;
		loc = _loc;

		gameObject.name = "FlourishStreetBulb";
		transform.SetParent(bodyRef.transform);
		transform.localScale = Vector3.one;
		Vector2 bodyLocalPos = new Vector2(bodyRef.transform.localPosition.x, bodyRef.transform.localPosition.y);
		Vector2 posLocal = streetRef.GetPosFromLoc(loc) - bodyLocalPos;
		transform.localPosition = new Vector3(posLocal.x, posLocal.y, 0f);

		if (bulbSprite == null) {
			bulbSprite = GetComponentInChildren<SpriteRenderer>();
		}

		isLit = ChallengeModeController.IsChallengeMode;
		litAmount = isLit ? 1f : 0f;
		ApplyVisuals();
	}

	private void FixedUpdate() {
		if (streetRef == null) { return; }

		if (!isLit) {
			UpdateIsLitFromPlayerHead();
		}

		if (isLit && litAmount < 1f) {
			litAmount = Mathf.Min(1f, litAmount + (1f - litAmount) / 6f + 0.01f);
			ApplyVisuals();
		}
	}

	private void UpdateIsLitFromPlayerHead() {
		Level levelRef = streetRef.GetLevelRef();
		if (levelRef == null || levelRef.PlayerRef == null) { return; }

		Vector2 playerPos = levelRef.PlayerRef.GlobalPos;
		Vector2 playerPosRelativeToLevel = playerPos - levelRef.AbsolutePos;
		if (Vector2.Distance(playerPosRelativeToLevel, streetRef.GetPosFromLoc(loc)) <= PLAYER_CIRCLE_RADIUS) {
			isLit = true;
		}
	}

	private void ApplyVisuals() {
		if (bulbSprite == null) { return; }

		float diameter = Mathf.Lerp(DIAMETER_UNLIT, DIAMETER_LIT, litAmount);
		GameUtils.SizeSprite(bulbSprite, diameter, diameter);
		GameUtils.SetSpriteAlpha(bulbSprite, Mathf.Lerp(ALPHA_UNLIT, ALPHA_LIT, litAmount));
	}
}
