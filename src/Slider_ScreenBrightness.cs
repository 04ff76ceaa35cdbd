/*
 * Slider bound to screen brightness on the referenced camera controller: it starts at the
 * controller's current value and writes changes back.
 */
using UnityEngine;

public class Slider_ScreenBrightness : BaseSlider
{
	[SerializeField] private BaseCameraController cameraControllerRef;


	protected override void Start()
	{
		base.Start();

		// Stops here outside Play mode, so the camera controller is not read in the editor.
		if( Application.isPlaying == false )
		{
			return;
		}

		SetSliderValue( cameraControllerRef.ScreenBrightness );
	}


	protected override void ApplySliderValue()
	{
		// Passes the slider value straight to the camera controller.
		cameraControllerRef.SetScreenBrightness( sliderValue );
	}
}
