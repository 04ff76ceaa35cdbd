/*
 * Language picker whose selectables are the language buttons in a fixed order: en, fr, it, de, es,
 * ru, ja. Start parents the selectedLanguageImage marker onto the current language's button and,
 * on mobile, scales the button group for the orientation. Open focuses that button. SelectLanguage
 * changes the language through the localization manager and then moves the marker. The orientation
 * handler is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_LanguageMenu : BaseMenu_MainMenu
{
	[SerializeField]							GameObject go_languageButtons;
	[SerializeField]							Image selectedLanguageImage;

	
	
	/// <summary>
	/// An unrecognized key logs an error and falls back to index 0, the first button.
	/// </summary>
	int GetLanguageButtonIndexFromLanguageKey ( string languageKey )
	{
		if ( languageKey == "en" )
			return 0;
		else if ( languageKey == "fr" )
			return 1;
		else if ( languageKey == "it" )
			return 2;
		else if ( languageKey == "de" )
			return 3;
		else if ( languageKey == "es" )
			return 4;
		else if ( languageKey == "ru" )
			return 5;
		else if ( languageKey == "ja" )
			return 6;
		
		Debug.LogError ( "Whoops, no language of this key recognized: " + languageKey );
		return 0;
	}


	/// <summary>
	/// Returns null when the mapped index has no button, for example key "de" (index 3) when only
	/// three selectables remain after platform filtering.
	/// </summary>
	GameObject GetLanguageButtonFromLanguageKey ( string languageKey )
	{
		int index = GetLanguageButtonIndexFromLanguageKey ( languageKey );

		if ( index < 0 ||  index >= selectables.Length )
			return null;

		return selectables[index].gameObject;
	}

    GameObject GetCurrentLanguageButtonGO ()
    {
    	return GetLanguageButtonFromLanguageKey ( GameManagers.Instance.LocalizationManager.CurrentLanguageKey );
    }
    
    
    
    void Start ()
    {
    	UpdateComponentsFromCurrentLanguage();
		FitContentsToDeviceOrientation();

		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent += FitContentsToDeviceOrientation;
    }


	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent -= FitContentsToDeviceOrientation;
	}


	void FitContentsToDeviceOrientation ()
	{
		// Only mobile changes the group: 0.7 in landscape, 1 in portrait; on other platforms the
		// scale is left as authored.
		if ( PlatformManager.IsPlatformMobile() )
			go_languageButtons.transform.localScale = Vector3.one * ( ScreenController.IsDeviceOrientationLandscape() ? 0.7f : 1f );
	}

    /// <summary>
    /// Moves the marker under the current button, centres it there and copies the button's
    /// sizeDelta. It also sets the marker's scale to the inverse of the button's scale to cancel
    /// it; for example, a button at scale 1.8 gives the marker about 0.556.
    /// </summary>
    void UpdateComponentsFromCurrentLanguage ()
	{
		GameObject currentLanguageButtonGO = GetCurrentLanguageButtonGO();

	    RectTransform rt_selectedLanguageImage = selectedLanguageImage.GetComponent<RectTransform>();
	    RectTransform rt_currentLanguageButtonGO = currentLanguageButtonGO.GetComponent<RectTransform>();
		rt_selectedLanguageImage.SetParent ( currentLanguageButtonGO.transform );
		rt_selectedLanguageImage.localScale = new Vector3 ( 1f/currentLanguageButtonGO.transform.localScale.x, 1f/currentLanguageButtonGO.transform.localScale.y, 1f/currentLanguageButtonGO.transform.localScale.z );
		rt_selectedLanguageImage.localPosition = Vector2.zero;
		rt_selectedLanguageImage.sizeDelta = rt_currentLanguageButtonGO.sizeDelta;
	}
    
    public override void Open()
    {
        base.Open();

        GameObject buttonForCurrentLanguage = GetCurrentLanguageButtonGO();
        if ( buttonForCurrentLanguage != null )
        	SetSelectedGameObject ( buttonForCurrentLanguage );
    }

    public void SelectLanguage ( string languageName )
    {
        GameManagers.Instance.LocalizationManager.SetCurrentLanguageFromLanguageName ( languageName );
        
        UpdateComponentsFromCurrentLanguage();
    }
}
