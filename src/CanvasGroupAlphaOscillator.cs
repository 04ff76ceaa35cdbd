/*
 * Pulses the group's alpha on unscaled time, so it keeps pulsing while paused.
 */
using UnityEngine;

// Changes visibility of Canvas Group for "pulsing" UI effect.
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupAlphaOscillator : MonoBehaviour
{
	[SerializeField] private CanvasGroup
		canvasGroup;

	private void Update ()
	{
		// The value swings from 0.5 to 1.1, about once every 0.9 seconds.
		canvasGroup.alpha = 0.8f + Mathf.Sin(Time.unscaledTime * 7f) * 0.3f;
	}
}
