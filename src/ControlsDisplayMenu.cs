/*
 * Menu that opens and closes its ControlsDisplay overlay together with itself, after the base menu
 * has opened or closed.
 */
using UnityEngine;

public class ControlsDisplayMenu : BaseMenu
{
	[SerializeField] private ControlsDisplay controlsDisplay;


	public override void Open()
	{
		base.Open();
		controlsDisplay.Open();
	}

	public override void Close( bool isSucceededByAnotherMenu )
	{
		base.Close( isSucceededByAnotherMenu );
		controlsDisplay.Close();
	}


}
