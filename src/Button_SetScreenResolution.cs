/*
 * Holds one screen resolution for a button in a resolution list, labels the button with that
 * resolution and applies it on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button_SetScreenResolution : MonoBehaviour
{
	[SerializeField] private Text buttonText;


	private Resolution myResolution;
	public Resolution MyResolution { get { return myResolution; } }


	/// <summary>
	/// Also renames the GameObject after the resolution, e.g. "Button_SetResolution_1280x720".
	/// </summary>
	public void SetMyResolution( Resolution _resolution )
	{
		myResolution = _resolution;
		buttonText.text = myResolution.width + "x" + myResolution.height;
		this.gameObject.name = "Button_SetResolution_" + myResolution.width + "x" + myResolution.height;
	}


	public void ApplyMyResolution()
	{
		// Keeps the current full-screen setting and applies the stored refresh rate.
		Screen.SetResolution( myResolution.width, myResolution.height, Screen.fullScreen, myResolution.refreshRate );
	}
}
