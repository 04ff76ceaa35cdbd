/*
 * Top-level menu that writes the lowercase version name into its label on Awake. On mobile it also
 * scales and places its first two selectables at fixed anchored positions for portrait or
 * landscape, reapplied on each orientation change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_PrimaryMenu : BaseMenu_MainMenu
{
	[SerializeField]							Button playButton;
	[SerializeField]							Image gameLogoImage;
	[SerializeField]							TextMeshProUGUI tmp_versionNumber;
	
	
	
	public GameObject PlayButtonGO { get { return playButton.gameObject; } }
	
	
	
	protected override void Awake ()
	{
		base.Awake();

		tmp_versionNumber.text = GameProperties.GetVersionName().ToLower();

		SetContentsPositions();
		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent += SetContentsPositions;
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent -= SetContentsPositions;
	}


	/// <summary>
	/// Runs after base.Awake, so on mobile these positions replace the column layout for
	/// selectables 0 and 1 (play and scores). Portrait values are written first and then
	/// overwritten when the device is in landscape. Other platforms keep the base layout.
	/// </summary>
	void SetContentsPositions ()
	{
		if ( PlatformManager.IsPlatformMobile() )
		{
			RectTransform rt_play = selectables[0].GetComponent<RectTransform>(),
						  rt_scores = selectables[1].GetComponent<RectTransform>();

			rt_play.localScale = Vector2.one * 1.8f;
			rt_scores.localScale = Vector2.one * 1.6f;

			// Portrait:
			rt_play.anchoredPosition = new Vector2 ( -85, 490);
			rt_scores.anchoredPosition = new Vector2 ( -85, 360);

			// Landscape:
			if ( ScreenController.IsDeviceOrientationLandscape() )
			{
				rt_play.anchoredPosition = new Vector2 ( -140, 390);
				rt_scores.anchoredPosition = new Vector2 ( -140, 260);

			}
		}
	}
}
