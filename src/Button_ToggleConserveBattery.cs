/*
 * Toggle button whose on state mirrors the mobile conserve-battery setting in the QualityManager.
 */
using UnityEngine;

public class Button_ToggleConserveBattery : BaseToggleButton
{
	protected override bool IsCriteriaTrue()
	{
		// Read by the base toggle to decide which state the button shows.
		return GameManagers.Instance.QualityManager.IsMobileConserveBattery;
	}


	public void ToggleConserveBattery()
	{
		GameManagers.Instance.QualityManager.ToggleMobileConserveBattery();
	}
}
