/*
 * A full-screen UI image that covers the view in a colour: shown at once, or faded from one colour
 * to another over a duration on unscaled time, so fades run while the game is paused too. The flag
 * that each call takes says whether the scrim blocks pointer input while it shows. The image turns
 * itself off whenever its alpha reaches 0, and starts hidden. When a game starts at a level after a
 * victory sequence asked for it, the scrim fades that level in from black. ShowLoadingText turns on the loading text that sits on
 * the scrim (its words come from the text's own localisation); Hide clears both.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FullScrim : MonoBehaviour {

	[SerializeField] private Image scrimImage;
	[SerializeField] private Text loadingText;

	private IEnumerator fadeCoroutine;
	private bool isFading;

	public bool IsFading { get { return isFading; } }

	private void Awake() {
		if (scrimImage == null) {
			scrimImage = GetComponent<Image>();
		}
		ApplyColor(Color.clear);
		HideLoadingText();
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += OnGameControllerStartedGameAtLevel;
	}

	private void OnDestroy() {
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= OnGameControllerStartedGameAtLevel;
	}

	/// <summary>
	/// A finished victory sequence asks, through DataManager, for the next level's start to come out
	/// of black over a given duration; the request is used once.
	/// </summary>
	private void OnGameControllerStartedGameAtLevel(Level _level) {
		DataManager dataManager = GameManagers.Instance.DataManager;
		if (dataManager.gameSceneFadeFromBlackDuration > 0f) {
			FadeFromAtoB(Color.black, Color.clear, dataManager.gameSceneFadeFromBlackDuration, false);
			dataManager.gameSceneFadeFromBlackDuration = 0f;
		}
	}

	#region Show/Hide

	public void Show(Color _color, float _alpha, bool _doBlockInput) {
		StopFading();
		FillScreen();
		scrimImage.raycastTarget = _doBlockInput;
		ApplyColor(new Color(_color.r, _color.g, _color.b, _alpha));
	}

	public void Hide() {
		StopFading();
		ApplyColor(Color.clear);
		HideLoadingText();
	}

	public void ShowLoadingText() {
		if (loadingText == null) { return; }
		loadingText.enabled = true;
		loadingText.gameObject.SetActive(true);
	}

	private void HideLoadingText() {
		if (loadingText == null) { return; }
		loadingText.enabled = false;
	}

	#endregion

	#region Fading

	public void FadeFromAtoB(Color _colorA, Color _colorB, float _duration, bool _doBlockInput) {
		StopFading();
		FillScreen();
		scrimImage.raycastTarget = _doBlockInput;
		ApplyColor(_colorA);

		fadeCoroutine = FadeCoroutine(_colorA, _colorB, _duration);
		isFading = true;
		StartCoroutine(fadeCoroutine);
	}

	/// <summary>
	/// Fades from whatever the scrim shows now; a hidden scrim starts from B's colour at alpha 0.
	/// </summary>
	public void FadeToB(Color _colorB, float _duration, bool _doBlockInput) {
		Color colorA = scrimImage.enabled ? scrimImage.color : new Color(_colorB.r, _colorB.g, _colorB.b, 0f);
		FadeFromAtoB(colorA, _colorB, _duration, _doBlockInput);
	}

	private IEnumerator FadeCoroutine(Color _colorA, Color _colorB, float _duration) {
		float timeElapsed = 0f;
		while (timeElapsed < _duration) {
			ApplyColor(Color.Lerp(_colorA, _colorB, timeElapsed / _duration));
			yield return null;
			timeElapsed += Time.unscaledDeltaTime;
		}
		ApplyColor(_colorB);
		isFading = false;
		fadeCoroutine = null;
	}

	private void StopFading() {
		if (fadeCoroutine != null) {
			StopCoroutine(fadeCoroutine);
			fadeCoroutine = null;
		}
		isFading = false;
	}

	#endregion

	private void FillScreen() {
		gameObject.SetActive(true);
		scrimImage.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
	}

	private void ApplyColor(Color _color) {
		scrimImage.color = _color;
		scrimImage.enabled = (_color.a > 0f);
	}
}
