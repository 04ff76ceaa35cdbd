/*
 * ShowGoText puts the localized go text on screen, then lowers its alpha by 0.01 each frame until
 * it is at most 0.01 and disables the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeModeCountdownHUD : MonoBehaviour {

	[SerializeField] Text countdownText;
	
	public void ShowGoText () {
		countdownText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("ChallengeMode_Go");
		StartCoroutine(FadeOutCountdownTextCoroutine());
	}

	IEnumerator FadeOutCountdownTextCoroutine () {
		// Starting from alpha 1, the fade takes about 99 frames.
		while (countdownText.color.a > 0.01f) {
			GameUtils.SetUIGraphicAlpha(countdownText, countdownText.color.a - 0.01f);
			yield return null;
		}
		countdownText.enabled = false;
	}
}
