/*
 * The virtual joystick's first-use explanation, shown by the intro sequence when the player is
 * first asked to move. It only shows where the virtual joystick is enabled. While shown, its
 * VJFUETouchDownHere part animates the "touch down here" hint against the player's joystick, and
 * the explanation fades away by itself once the player puts a finger down on the joystick.
 */
using UnityEngine;

public class VJFUE : MonoBehaviour {

	private const float FADE_SPEED = 3f;

	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private VJFUETouchDownHere touchDownHere;
	[SerializeField] private GameController gameControllerRef;

	private bool isShowing;
	private float alpha;

	private VirtualJoystick VJRef {
		get {
			if (gameControllerRef == null || gameControllerRef.Player == null) { return null; }
			return gameControllerRef.Player.Controller.VirtualJoystickRef;
		}
	}

	private void Awake() {
		if (canvasGroup == null) {
			canvasGroup = GetComponent<CanvasGroup>();
		}
		alpha = 0f;
		canvasGroup.alpha = 0f;
	}

	public void Show() {
		if (!VirtualJoystick.IsEnabled) { return; }

		isShowing = true;
		gameObject.SetActive(true);
		touchDownHere.gameObject.SetActive(true);
		if (VJRef != null) {
			touchDownHere.StartAnimation_TouchDownHere(VJRef);
		}
	}

	public void Hide() {
		isShowing = false;
	}

	private void Update() {
		if (isShowing && VJRef != null && VJRef.IsDown) {
			Hide();
		}

		float alphaTarget = isShowing ? 1f : 0f;
		if (alpha != alphaTarget) {
			alpha = Mathf.MoveTowards(alpha, alphaTarget, Time.unscaledDeltaTime * FADE_SPEED);
			canvasGroup.alpha = alpha;
			if (alpha == 0f) {
				touchDownHere.gameObject.SetActive(false);
			}
		}
	}
}
