/*
 * Music toggle whose on state means music volume above zero; toggling sets the volume to 0 or to
 * full (1).
 */
using UnityEngine;

public class Button_ToggleMusic : BaseToggleButton
{
	protected override bool IsCriteriaTrue()
	{
		return GameManagers.Instance.SoundManager.Volume_Music > 0;
	}


	public void ToggleMusic()
	{
		// Any volume above zero counts as on, so for example 0.4 is switched to 0, not raised to
		// 1.
		float newVolume = IsCriteriaTrue() ? 0 : 1;
		GameManagers.Instance.SoundManager.SetVolume_Music( newVolume );
	}
}
