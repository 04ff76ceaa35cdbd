/*
 * Two black bars at the top and bottom of the screen. ShowBlackout closes them: each grows from its
 * edge to half the screen's height over BLACKOUT_DURATION, easing out, until together they black
 * out the whole view. They open again when the game starts at its next level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Letterbox : MonoBehaviour {

	private const float BLACKOUT_DURATION = 1.2f;

	[SerializeField] private Image barTop;
	[SerializeField] private Image barBottom;

	private IEnumerator closeCoroutine;

	private void Awake() {
		SetBarsHeight(0f);
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += OnGameControllerStartedGameAtLevel;
	}

	private void OnDestroy() {
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= OnGameControllerStartedGameAtLevel;
	}

	/// <summary>
	/// The game moving on to a level (the credits, after the victory sequence) opens the bars again;
	/// the fade from black is the scrim's.
	/// </summary>
	private void OnGameControllerStartedGameAtLevel(Level _level) {
		if (closeCoroutine != null) {
			StopCoroutine(closeCoroutine);
			closeCoroutine = null;
		}
		SetBarsHeight(0f);
	}

	public void ShowBlackout() {
		if (closeCoroutine != null) {
			StopCoroutine(closeCoroutine);
		}
		closeCoroutine = CloseBarsCoroutine(Screen.height * 0.5f, BLACKOUT_DURATION);
		StartCoroutine(closeCoroutine);
	}

	private IEnumerator CloseBarsCoroutine(float _heightTarget, float _duration) {
		float heightStart = barTop.rectTransform.sizeDelta.y;
		float timeElapsed = 0f;
		while (timeElapsed < _duration) {
			float loc = timeElapsed / _duration;
			loc = 1f - (1f - loc) * (1f - loc);
			SetBarsHeight(Mathf.Lerp(heightStart, _heightTarget, loc));
			yield return null;
			timeElapsed += Time.deltaTime;
		}
		SetBarsHeight(_heightTarget);
		closeCoroutine = null;
	}

	private void SetBarsHeight(float _height) {
		barTop.rectTransform.sizeDelta = new Vector2(Screen.width, _height);
		barBottom.rectTransform.sizeDelta = new Vector2(Screen.width, _height);
		barTop.enabled = _height > 0f;
		barBottom.enabled = _height > 0f;
	}
}
