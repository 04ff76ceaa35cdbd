/*
 * Draws a pulsing frame around the UI object passed to UpdateSelection. It reparents itself under
 * that object, and on each FixedUpdate moves a third of the remaining distance toward a padded
 * rect around the target while the padding and the alpha oscillate over time.
 */
using UnityEngine;


public class ChallengesMenu_SelectionHighlight : MonoBehaviour
{
	const float EASE_SPEED = 3f;
	[SerializeField] UnityEngine.UI.Image image;



	RectTransform targetRTRef;

	Rect GetTargetRect()
	{
		// The padding swings between 17 and 23 units. The rect is centred on (0,0) in the target's
		// local space, so the frame settles on the target's origin.
		float padSize = 20 + Mathf.Sin(Time.unscaledTime * 2.5f) * 3f;
		Vector2 wh = targetRTRef.sizeDelta + new Vector2(padSize, padSize);
		Rect targetRect = new Rect(-wh * 0.5f, wh);

		return targetRect;
	}

	private void Awake()
	{
		this.targetRTRef = null;
	}

	private void Start()
	{
		if (this.targetRTRef != null)
		{
			Rect targetRect = GetTargetRect();
			this.image.rectTransform.anchoredPosition = targetRect.center;
			this.image.rectTransform.sizeDelta = targetRect.size;
		}
	}

	public void UpdateSelection(GameObject go)
	{
		// A null object, or one without a RectTransform, leaves the previous target in place.
		if (go != null)
		{
			RectTransform rt = go.GetComponent<RectTransform>();
			if (rt != null)
			{
				this.targetRTRef = rt;
				this.transform.SetParent(go.transform);
			}
		}
	}

	private void FixedUpdate()
	{
		if (this.targetRTRef != null)
		{
			Rect targetRect = GetTargetRect();
			// Each fixed step covers a third of the remaining gap: a 30-unit gap becomes 20, then
			// about 13.3.
			this.image.rectTransform.anchoredPosition += (targetRect.center - this.image.rectTransform.anchoredPosition ) / EASE_SPEED;
			this.image.rectTransform.sizeDelta        += (targetRect.size   - this.image.rectTransform.sizeDelta        ) / EASE_SPEED;
		}
		// Alpha pulses between 0.44 and 0.76, using the same 2.5 frequency as the padding.
		GameUtils.SetUIGraphicAlpha(this.image, 0.6f - Mathf.Sin(Time.unscaledTime * 2.5f) * 0.16f);
	}
}
