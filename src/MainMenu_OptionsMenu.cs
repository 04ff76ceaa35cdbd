/*
 * Options panel that places its items at an x offset of one tenth of the screen width in canvas
 * units. On mobile it shrinks the button group to 0.8 in landscape, reapplying that on each
 * orientation change from Awake until OnDestroy.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_OptionsMenu : BaseMenu_MainMenu
{
	[SerializeField]							GameObject go_optionsButtons;

	
	
	/// <summary>
	/// Screen pixels divided by ScreenScale, times 0.1; for example, a width of 1920 with
	/// ScreenScale 2 gives 96.
	/// </summary>
	protected override float SelectablesXOffset		{ get { return Screen.width / GameVisualProperties.ScreenScale * 0.1f; } }



	protected override void Awake()
	{
		// base.Awake runs first, so layout using this offset is done before the group is scaled.
		base.Awake();

		FitContentsToDeviceOrientation();
		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent += FitContentsToDeviceOrientation;
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent -= FitContentsToDeviceOrientation;
	}


	void FitContentsToDeviceOrientation ()
	{
		if ( PlatformManager.IsPlatformMobile() )
			go_optionsButtons.transform.localScale = Vector3.one * ( ScreenController.IsDeviceOrientationLandscape() ? 0.8f : 1f );
	}
}
