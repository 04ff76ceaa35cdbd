/*
 * Slider bound to music volume: it starts at the SoundManager's current value and writes changes
 * back to it.
 */
using UnityEngine;

public class Slider_MusicVolume : BaseSlider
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

		SetSliderValue( soundManager.Volume_Music );
	}


	protected override void ApplySliderValue()
	{
		// Reads the manager cached in Start.
		soundManager.SetVolume_Music( sliderValue );
	}
}
