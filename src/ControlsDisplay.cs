/*
 * Overlay that shows the control layout for the current controller type and fades in and out.
 * Start records every Graphic under this object together with its original colour. The fade scales
 * each colour's original alpha by one shared master alpha. Open shows the overlay at once and
 * starts fading it in. Close only clears the open flag; Update fades the overlay out and
 * deactivates it once it is nearly invisible.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;

public class ControlsDisplay : MonoBehaviour
{
	[SerializeField] private GameObject allContentsGO;
	[SerializeField] private GameObject contentsGO_ds4;
	[SerializeField] private GameObject contentsGO_keyboard;
	[SerializeField] private GameObject contentsGO_xbox;
	[SerializeField] private Image scrim;


	/// <summary>
	/// Every Graphic in this object's hierarchy, including this object itself; the colour at the
	/// same index in the array below belongs to it.
	/// </summary>
	private List<Graphic> allGraphics;
	/// <summary>
	/// Original colours; the master alpha multiplies these, so repeated fades never build up
	/// changes.
	/// </summary>
	private Color[] allGraphicsDefaultColor;


	private bool isOpen = false;

	private float masterAlpha = 0f;
	private float timeSinceOpened = 0f;




	/// <summary>
	/// Uses unscaled frame time so the fade runs while game time is stopped; it is not capped, so a
	/// long frame makes a larger step.
	/// </summary>
	private float frameTimeScaleUnscaled { get { return Time.unscaledDeltaTime * GameVisualProperties.WorldTimeScale; } }




	void Start()
	{
		allGraphics = new List<Graphic>();
		IdentifyComponentsRecursively( this.transform );

		allGraphicsDefaultColor = new Color[allGraphics.Count];
		for( int i = 0; i < allGraphicsDefaultColor.Length; i++ )
		{
			allGraphicsDefaultColor[i] = allGraphics[i].color;
		}

		GameManagers.Instance.EventManager.ScreenSizeChangedEvent += OnScreenSizeChanged;
	}

	void OnDestroy()
	{
		GameManagers.Instance.EventManager.ScreenSizeChangedEvent -= OnScreenSizeChanged;
	}

	void IdentifyComponentsRecursively( Transform t )
	{
		// A GameObject holds at most one Graphic, so each GameObject adds at most one entry.
		if( t.gameObject.GetComponent<Graphic>() != null )
		{
			allGraphics.Add( t.gameObject.GetComponent<Graphic>() );
		}

		foreach( Transform child in t )
		{
			IdentifyComponentsRecursively( child );
		}
	}

	/// <summary>
	/// Hides all three layouts first so exactly one stays active.
	/// </summary>
	void UpdateAllComponents()
	{
		contentsGO_ds4.SetActive( false );
		contentsGO_xbox.SetActive( false );
		contentsGO_keyboard.SetActive( false );

		// Keyboard shows the keyboard layout, both PS4 connection types show the DS4 layout, and
		// Xbox One or any other type shows the Xbox layout.
		switch( GameManagers.Instance.InputManager.ControllerType )
		{
		case ControllerTypes.KEYBOARD:
			contentsGO_keyboard.SetActive( true );
			break;
		case ControllerTypes.PS4_WIRED:
		case ControllerTypes.PS4_BLUETOOTH:
			contentsGO_ds4.SetActive( true );
			break;
		case ControllerTypes.XBOXONE:
			contentsGO_xbox.SetActive( true );
			break;
		default:
			contentsGO_xbox.SetActive( true );
			break;
		}
	}

	void OnScreenSizeChanged()
	{
		UpdateAllComponents();
	}

	public void Open()
	{
		UpdateAllComponents();

		scrim.enabled = true;
		allContentsGO.SetActive( true );

		isOpen = true;
		timeSinceOpened = 0f;

		// Applies the master alpha at once, so the overlay is drawn from its current alpha and
		// does not flash at full strength.
		ApplyMasterAlpha();
	}

	public void Close()
	{
		// Only clears the flag; the fade-out and hiding happen in Update.
		isOpen = false;
	}

	void CloseImmediately()
	{
		masterAlpha = 0f;
		scrim.enabled = false;
		allContentsGO.SetActive( false );
	}


	void Update()
	{
		if( allContentsGO.activeSelf == true )
		{
			if( isOpen == true )
			{
				timeSinceOpened += Time.unscaledDeltaTime;

				if( timeSinceOpened > 0.3f && Input.anyKeyDown == true )
				{
				}
			}

			if( isOpen == true )
			{
				// Moves a third of the remaining distance, scaled by frame time; e.g. starting at
				// 0 with a factor of 1, the alpha goes 0.33, 0.56, 0.70 and so on.
				masterAlpha += ( 1f - masterAlpha ) / 3f * frameTimeScaleUnscaled;
			}
			else
			{
				masterAlpha += ( 0 - masterAlpha ) / 3f * frameTimeScaleUnscaled;
			}

			ApplyMasterAlpha();

			if( isOpen == false )
			{
				// The fade never quite reaches zero, so below 0.01 the overlay is hidden outright.
				if( masterAlpha < 0.01f )
				{
					CloseImmediately();
				}
			}
		}
	}


	void ApplyMasterAlpha()
	{
		// The scrim gets the master alpha directly, while every other Graphic keeps its original
		// alpha as an upper limit.
		GameUtils.SetUIGraphicAlpha( scrim, masterAlpha );
		for( int i = 0; i < allGraphics.Count; i++ )
		{
			allGraphics[i].color = new Color( allGraphicsDefaultColor[i].r, allGraphicsDefaultColor[i].g, allGraphicsDefaultColor[i].b, allGraphicsDefaultColor[i].a * masterAlpha );
		}
	}
}
