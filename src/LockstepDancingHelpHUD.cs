/*
 * The help that appears when the player seems to be dancing back and forth near lockstep enemies,
 * telling them to hold the lockstep button instead. Appear and Disappear fade its canvas group in
 * and out; while open, holding the button shrinks it by the percentage toward disappearing that
 * LockstepDanceChecker sends (1 is full size, 0 is gone).
 */
using UnityEngine;

public class LockstepDancingHelpHUD : MonoBehaviour {

	private const float FADE_SPEED = 5f;

	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private Transform contentTF;

	private bool isOpen;
	private float alpha;
	private float percentageRemaining = 1f;

	public bool IsOpen { get { return isOpen; } }

	private void Awake() {
		if (canvasGroup == null) {
			canvasGroup = GetComponent<CanvasGroup>();
		}
		if (contentTF == null) {
			contentTF = transform;
		}
		alpha = 0f;
		ApplyVisuals();
	}

	public void Appear() {
		isOpen = true;
		percentageRemaining = 1f;
		ApplyVisuals();
	}

	public void Disappear() {
		isOpen = false;
	}

	public void SetPercentageTowardsDisappearing(float _percentageRemaining) {
		percentageRemaining = Mathf.Clamp01(_percentageRemaining);
		ApplyVisuals();
	}

	private void Update() {
		float alphaTarget = isOpen ? 1f : 0f;
		if (alpha != alphaTarget) {
			alpha = Mathf.MoveTowards(alpha, alphaTarget, Time.deltaTime * FADE_SPEED);
			ApplyVisuals();
		}
	}

	private void ApplyVisuals() {
		canvasGroup.alpha = alpha * percentageRemaining;
		canvasGroup.blocksRaycasts = false;
		contentTF.localScale = Vector3.one * Mathf.Lerp(0.6f, 1f, percentageRemaining);
	}
}
