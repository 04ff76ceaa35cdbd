/*
 * Whether the device vibrates on strong gameplay moments, saved as an on/off choice (on by
 * default). The vibration goes through Handheld.Vibrate, which only mobile devices have, and
 * lasts as long as the device's own short buzz whatever duration the caller asks for.
 */
using UnityEngine;

public class VibrationManager
{
	#region Private variables

	private bool isVibrationEnabled;

	#endregion


	#region Public properties

	public bool IsVibrationEnabled { get { return isVibrationEnabled; } }

	#endregion


	#region Public methods

	public VibrationManager()
	{
		isVibrationEnabled = PlayerPrefs.GetInt(SaveKeys.IS_VIBRATION_ENABLED, 1) == 1;
	}

	public void Vibrate(float _duration)
	{
		if (!isVibrationEnabled || !PlatformManager.IsPlatformMobile())
		{
			return;
		}

		Handheld.Vibrate();
	}

	/// <summary>
	/// Switches vibration on or off; switching it on vibrates once, so the player feels the change.
	/// </summary>
	public void ToggleVibrationWithImmediateFeedback()
	{
		isVibrationEnabled = !isVibrationEnabled;
		PlayerPrefs.SetInt(SaveKeys.IS_VIBRATION_ENABLED, isVibrationEnabled ? 1 : 0);
		PlayerPrefs.Save();

		if (isVibrationEnabled)
		{
			Vibrate(0.15f);
		}
	}

	#endregion
}
