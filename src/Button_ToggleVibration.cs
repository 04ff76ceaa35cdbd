/*
 * Vibration toggle that also shakes its own label sideways for a moment whenever vibration changes
 * from off to on. The shake starts when the toggle is pressed or whenever the visuals are
 * refreshed and show a new state.
 */
using UnityEngine;
using System.Collections;
using TMPro;


public class Button_ToggleVibration : BaseToggleButton
{
	/// <summary>
	/// Last state seen by UpdateVisuals; a shake starts only on a change from false to true.
	/// </summary>
	private bool wasVibrationEnabled = false;
	/// <summary>
	/// Resting x of the label, restored after every shake.
	/// </summary>
	private float buttonTextDefaultX;


	private VibrationManager vibrationManager;




	protected override bool IsCriteriaTrue()
	{
		return vibrationManager.IsVibrationEnabled;
	}


	protected override void Start()
	{
		// The manager is cached first because IsCriteriaTrue reads it, and the starting state
		// below depends on it.
		vibrationManager = GameManagers.Instance.VibrationManager;

		// Records the starting state so that only a later change can start a shake.
		wasVibrationEnabled = IsCriteriaTrue();
		buttonTextDefaultX = buttonText.transform.localPosition.x;

		base.Start();
	}


	public void ToggleVibrationWithImmediateFeedback()
	{
		// The manager changes the setting itself; UpdateVisuals then detects the change and may
		// start the shake.
		vibrationManager.ToggleVibrationWithImmediateFeedback();

		UpdateVisuals();
	}


	public override void UpdateVisuals()
	{
		base.UpdateVisuals();

		bool isVibrationEnabledNow = IsCriteriaTrue();
		// Turning vibration off only updates the stored state, with no shake.
		if( wasVibrationEnabled != isVibrationEnabledNow )
		{
			if( isVibrationEnabledNow )
			{
				VibrateMe();
			}

			wasVibrationEnabled = isVibrationEnabledNow;
		}
	}


	private void VibrateMe()
	{
		StartCoroutine( VibrateMeCoroutine() );
	}


	/// <summary>
	/// Shakes for 0.15 s of unscaled time, so it also runs while game time is slowed or paused.
	/// </summary>
	private IEnumerator VibrateMeCoroutine()
	{
		float vibrationDuration = 0.15f;
		float timeToStopVibrating = Time.unscaledTime + vibrationDuration;

		while( Time.unscaledTime < timeToStopVibrating )
		{
			// Offset = sin(time * 120) * 1.6, a fast wobble of at most 1.6 units either side of
			// the resting x.
			float xPos = buttonTextDefaultX + ( Mathf.Sin( Time.unscaledTime * 120 ) * 1.6f );
			buttonText.transform.localPosition = new Vector3( xPos, buttonText.transform.localPosition.y, buttonText.transform.localPosition.z );

			yield return null;
		}

		buttonText.transform.localPosition = new Vector3( buttonTextDefaultX, buttonText.transform.localPosition.y, buttonText.transform.localPosition.z );
	}
}
