/*
 * Slider bound to sound-effect volume: it starts at the SoundManager's current value and writes
 * changes back.
 */
using UnityEngine;

public class Slider_SfxVolume : BaseSlider
{
	private SoundManager soundManager;


	protected override void Start()
	{
		base.Start();

		// Stops here outside Play mode, so no manager is looked up in the editor.
		if( Application.isPlaying == false )
		{
			return;
		}

		soundManager = GameManagers.Instance.SoundManager;

		SetSliderValue( soundManager.Volume_Sfx );
	}


	protected override void ApplySliderValue()
	{
		// Reads the manager cached in Start.
		soundManager.SetVolume_Sfx( sliderValue );
	}
}
