/*
 * The burst shown when a medal lands on the challenge results: a ring the medal's size sits on the
 * medal, grows outward and fades away, then the effect removes itself. Better ranks (lower values)
 * grow the ring further. It runs on unscaled time, as the medal's own animation does.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMedalLandingEffect : MonoBehaviour {

	private const float DURATION = 0.6f;
	private const float ALPHA_START = 0.8f;

	[SerializeField] private Image ringImage;

	public void Initialize(Transform _medalTF, float _medalDiameter, int _rank) {
		transform.SetParent(_medalTF);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.SetAsLastSibling();

		if (ringImage == null) {
			ringImage = GetComponentInChildren<Image>();
		}
		ringImage.rectTransform.sizeDelta = new Vector2(_medalDiameter, _medalDiameter);

		// Gold (0) grows to 2.2 times the medal, silver to 1.9, bronze to 1.6.
		float scaleEnd = 2.2f - Mathf.Clamp(_rank, 0, 2) * 0.3f;
		StartCoroutine(AnimateCoroutine(scaleEnd));
	}

	private IEnumerator AnimateCoroutine(float _scaleEnd) {
		float timeAlive = 0f;
		while (timeAlive < DURATION) {
			float loc = timeAlive / DURATION;
			// The ring eases out: fast at first, slowing as it reaches its end size.
			ringImage.transform.localScale = Vector3.one * Mathf.Lerp(1f, _scaleEnd, 1f - (1f - loc) * (1f - loc));
			GameUtils.SetUIGraphicAlpha(ringImage, ALPHA_START * (1f - loc));
			yield return null;
			timeAlive += Time.unscaledDeltaTime;
		}
		Destroy(gameObject);
	}
}
