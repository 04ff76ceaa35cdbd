/*
 * The pause screen's count of the stars collected in the save slot: regular, secret and
 * not-yours. It keeps the totals that GameController sends with every change; the secret and
 * not-yours rows show only once one of those stars has been found. Show and Hide fade its canvas
 * group on unscaled time, since the game is paused while it is seen.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarsCollectedHUD : MonoBehaviour {

	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private Text text_numStarsRegular;
	[SerializeField] private Text text_numStarsSecret;
	[SerializeField] private Text text_numStarsNotYours;
	[SerializeField] private GameObject go_rowSecret;
	[SerializeField] private GameObject go_rowNotYours;

	private int numStarsRegular;
	private int numStarsSecret;
	private int numStarsNotYours;

	private bool isShowing;
	private float alpha;

	private void Awake() {
		if (canvasGroup == null) {
			canvasGroup = GetComponent<CanvasGroup>();
		}
		alpha = 0f;
		ApplyAlpha();
		GameManagers.Instance.EventManager.StarsCollectedTotalsChangedEvent += OnStarsCollectedTotalsChanged;
	}

	private void OnDestroy() {
		GameManagers.Instance.EventManager.StarsCollectedTotalsChangedEvent -= OnStarsCollectedTotalsChanged;
	}

	public void Show() {
		isShowing = true;
		gameObject.SetActive(true);
		UpdateTexts();
	}

	public void Hide() {
		isShowing = false;
	}

	private void Update() {
		float alphaTarget = isShowing ? 1f : 0f;
		if (alpha != alphaTarget) {
			alpha = Mathf.MoveTowards(alpha, alphaTarget, Time.unscaledDeltaTime * 4f);
			ApplyAlpha();
		}
	}

	private void OnStarsCollectedTotalsChanged(int _numStarsRegular, int _numStarsSecret, int _numStarsNotYours) {
		numStarsRegular = _numStarsRegular;
		numStarsSecret = _numStarsSecret;
		numStarsNotYours = _numStarsNotYours;
		UpdateTexts();
	}

	private void UpdateTexts() {
		text_numStarsRegular.text = numStarsRegular.ToString();
		text_numStarsSecret.text = numStarsSecret.ToString();
		text_numStarsNotYours.text = numStarsNotYours.ToString();
		if (go_rowSecret != null) {
			go_rowSecret.SetActive(numStarsSecret > 0);
		}
		if (go_rowNotYours != null) {
			go_rowNotYours.SetActive(numStarsNotYours > 0);
		}
	}

	private void ApplyAlpha() {
		canvasGroup.alpha = alpha;
		text_numStarsRegular.enabled = alpha > 0f;
		text_numStarsSecret.enabled = alpha > 0f;
		text_numStarsNotYours.enabled = alpha > 0f;
	}
}
