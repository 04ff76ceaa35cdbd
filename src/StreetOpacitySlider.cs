/*
 * Slider for street opacity. It starts at the current value from Colors, writes changes back to
 * Colors and also uses the value as the alpha of two preview images.
 */
using UnityEngine;
using UnityEngine.UI;

public class StreetOpacitySlider : BaseSlider
{
	[SerializeField] private Image dashImage;
	[SerializeField] private Image streetImage;


	protected override void Start()
	{
		base.Start();

		// Stops here outside Play mode, so Colors is not read in the editor.
		if( Application.isPlaying == false )
		{
			return;
		}

		SetSliderValue( Colors.StreetOpacity );
	}


	protected override void ApplySliderValue()
	{
		// Saves the opacity first, then refreshes the two preview images to match.
		Colors.SetStreetOpacity( sliderValue, true );
		ApplyOpacityAlpha();
	}

	void ApplyOpacityAlpha()
	{
		// The slider value is used directly as the alpha of both preview images.
		GameUtils.SetUIGraphicAlpha( streetImage, sliderValue );
		GameUtils.SetUIGraphicAlpha( dashImage, sliderValue );
	}
}
