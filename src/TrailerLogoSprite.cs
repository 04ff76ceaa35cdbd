/*
 * Fades this sprite's alpha linearly from alphaFrom to alphaTo over currentFadeDuration, starting
 * at timeWhenBeginFade and recomputed from Time.time every frame; the controller drives it through
 * Reset and BeginFadeOut.
 */
using UnityEngine;

public class TrailerLogoSprite : MonoBehaviour
{
	private SpriteRenderer sprite;

	private float currentFadeDuration;

	private float timeWhenBeginFade;

	private float alphaFrom;

	private float alphaTo;

	[SerializeField]
	private float fadeInDelay = 3f;

	[SerializeField]
	private float fadeInDuration = 0.6f;

	private void Awake()
	{
		sprite = GetComponent<SpriteRenderer>();
	}

	public void Reset()
	{
		timeWhenBeginFade = Time.time + fadeInDelay;
		alphaFrom = 0f;
		alphaTo = 1f;
		currentFadeDuration = fadeInDuration;
		ApplyAlpha();
	}

	public void BeginFadeOut()
	{
		timeWhenBeginFade = Time.time;
		alphaFrom = 1f;
		alphaTo = 0f;
		currentFadeDuration = 3f;
	}

	private void Update()
	{
		ApplyAlpha();
	}

	private void ApplyAlpha()
	{
		float max = timeWhenBeginFade + currentFadeDuration;
		// Clamped to 0 before the start, so after Reset at time 10 alpha stays 0 until 13 and
		// reaches 1 at 13.6.
		float t = Mathf.InverseLerp(timeWhenBeginFade, max, Time.time);
		float a = Mathf.Lerp(alphaFrom, alphaTo, t);
		sprite.color = new Color(1f, 1f, 1f, a);
	}
}
