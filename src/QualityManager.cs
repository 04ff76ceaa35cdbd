/*
 * The graphics quality level and the mobile battery saver. The quality level is Unity's
 * QualitySettings level, saved and restored when this is built; the camera's bloom and fisheye
 * effects are on from their minimum levels up. Conserving battery (mobile only) lowers the frame
 * rate and turns both camera effects off.
 */
using UnityEngine;

public class QualityManager
{
	#region Private variables

	private const int MIN_QUALITY_LEVEL_BLOOM = 1;
	private const int MIN_QUALITY_LEVEL_FISHEYE = 2;
	private const int CONSERVE_BATTERY_FRAME_RATE = 30;

	private bool isMobileConserveBattery;

	#endregion


	#region Public properties

	public bool IsMobileConserveBattery { get { return isMobileConserveBattery; } }

	public bool IsCameraBloom
	{
		get { return !IsConservingBattery && QualitySettings.GetQualityLevel() >= MIN_QUALITY_LEVEL_BLOOM; }
	}

	public bool IsCameraFisheye
	{
		get { return !IsConservingBattery && QualitySettings.GetQualityLevel() >= MIN_QUALITY_LEVEL_FISHEYE; }
	}

	#endregion


	#region Private properties

	private bool IsConservingBattery
	{
		get { return isMobileConserveBattery && PlatformManager.IsPlatformMobile(); }
	}

	#endregion


	#region Public methods

	public QualityManager()
	{
		if (PlayerPrefs.HasKey(SaveKeys.QUALITY_LEVEL))
		{
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(SaveKeys.QUALITY_LEVEL), true);
		}

		isMobileConserveBattery = PlayerPrefs.GetInt(SaveKeys.MOBILE_CONSERVE_BATTERY, 0) == 1;
		ApplyFrameRate();
	}

	public void SetQualityLevel(int _qualityLevel)
	{
		QualitySettings.SetQualityLevel(_qualityLevel, true);
		PlayerPrefs.SetInt(SaveKeys.QUALITY_LEVEL, QualitySettings.GetQualityLevel());
		PlayerPrefs.Save();
	}

	public void ToggleMobileConserveBattery()
	{
		isMobileConserveBattery = !isMobileConserveBattery;
		PlayerPrefs.SetInt(SaveKeys.MOBILE_CONSERVE_BATTERY, isMobileConserveBattery ? 1 : 0);
		PlayerPrefs.Save();
		ApplyFrameRate();
	}

	#endregion


	#region Private methods

	private void ApplyFrameRate()
	{
		Application.targetFrameRate = IsConservingBattery ? CONSERVE_BATTERY_FRAME_RATE : GameVisualProperties.TargetFrameRate;
	}

	#endregion
}
