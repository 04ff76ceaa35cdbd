/*
 * Toggle button that mirrors and flips the full-screen setting.
 */
using UnityEngine;

public class Button_ToggleFullscreen : BaseToggleButton
{
	protected override bool IsCriteriaTrue()
	{
		return Screen.fullScreen;
	}


	public void ToggleFullscreen()
	{
		Screen.fullScreen = !Screen.fullScreen;
	}
}
