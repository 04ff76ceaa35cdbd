/*
 * Sound-effect toggle whose on state means volume above zero; toggling sets the volume to 0 or to
 * full (1).
 */
using UnityEngine;

public class Button_ToggleSfx : BaseToggleButton
{
	protected override bool IsCriteriaTrue()
	{
		return GameManagers.Instance.SoundManager.Volume_Sfx > 0;
	}


	public void ToggleSfx()
	{
		// A partial volume such as 0.4 counts as on and is switched to 0.
		float newVolume = IsCriteriaTrue() ? 0 : 1;
		GameManagers.Instance.SoundManager.SetVolume_Sfx( newVolume );
	}
}
