/*
 * Resolution picker that builds one button per Screen.resolutions entry by cloning sourceButton
 * before base.Awake, so the base class filters, links and lays out the clones. After base setup it
 * replaces the back button's navigation and places a marker 120 units left of the button matching
 * the closest-fit resolution. The marker moves again on every screen-size change until OnDestroy
 * unsubscribes. Open focuses the matching button when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_ScreenResolutionMenu : BaseMenu_MainMenu
{
	[SerializeField]							Image selectedResolutionImage;
	[SerializeField]							Button_SetScreenResolution sourceButton;
	
	
	
    /// <summary>
    /// Returns null when the closest-fit index has no button, for example -1 or an index past the
    /// last clone.
    /// </summary>
    GameObject GetCurrentResolutionButtonGO ()
    {
    	int currResIndex = GameUtils.GetClosestFitScreenResolutionIndex();
    	if ( currResIndex >= 0  &&  currResIndex < selectables.Length )
    		return selectables[currResIndex].gameObject;
    	return null;
    }
	
	
	protected override void Awake()
	{
		MakeButtons();

		base.Awake();
		
		UpdateSelectedResolutionImage();


		// Replacing main menu's nav with a special one:
		Navigation specialNav;
		{
			// A fresh Navigation struct clears the up and left links the base set; with no
			// resolutions the back button is explicit with no targets at all.
			specialNav = new Navigation();
			specialNav.mode = Navigation.Mode.Explicit;
			if ( selectables.Length > 0 )
			{
				specialNav.selectOnDown = selectables[0];
				specialNav.selectOnRight = selectables[0];
			}

			backButton.navigation = specialNav;
		}


		GameManagers.Instance.EventManager.ScreenSizeChangedEvent += OnScreenSizeChanged;
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameManagers.Instance.EventManager.ScreenSizeChangedEvent -= OnScreenSizeChanged;
	}


	/// <summary>
	/// Replaces the inspector-assigned selectables entirely. Each clone goes under the template's
	/// parent at zero position and unit scale and is given its resolution. The template is then
	/// destroyed immediately so it is not left among the laid-out children.
	/// </summary>
	void MakeButtons ()
    {
    	Resolution[] resolutions = Screen.resolutions;
    	
    	selectables = new Selectable[resolutions.Length];
    	
     	for ( int i = 0; i < resolutions.Length; ++i )
    	{
    		selectables[i] = (Instantiate ( sourceButton.gameObject ) as GameObject).GetComponent<Selectable>();
    		selectables[i].transform.SetParent ( sourceButton.transform.parent );
    		selectables[i].transform.localPosition = Vector3.zero;
    		selectables[i].transform.localScale = Vector3.one;
    		
    		selectables[i].GetComponent<Button_SetScreenResolution>().SetMyResolution ( resolutions[i] );
    	}
    	
    	DestroyImmediate ( sourceButton.gameObject );
    }
    
    public override void Open()
    {
        base.Open();

        GameObject resolutionButtonGO = GetCurrentResolutionButtonGO();
        if ( resolutionButtonGO != null )
        	SetSelectedGameObject ( resolutionButtonGO );
    }
	
	
	void UpdateSelectedResolutionImage ()
	{
		var currentResolutionButtonGO = GetCurrentResolutionButtonGO();
		
		// The marker is hidden when no button matches the current resolution.
		if ( currentResolutionButtonGO != null )
		{
			selectedResolutionImage.rectTransform.localPosition = currentResolutionButtonGO.transform.localPosition + new Vector3 ( -120, 0 );
		
			selectedResolutionImage.enabled = true;
		}
		else
		{
			selectedResolutionImage.enabled = false;
		}
	}

	
	void OnScreenSizeChanged ()
	{
		UpdateSelectedResolutionImage();
	}
}
