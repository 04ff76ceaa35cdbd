/*
 * Quality-level picker whose selectables map by index to Unity quality levels. A marker image sits
 * 100 units left of the button for the current level; it is placed in Start and again after
 * SetQualityLevel. Open focuses that button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_QualityLevelMenu : BaseMenu_MainMenu
{
	[SerializeField]							Image selectedQualityLevelImage;



    GameObject GetCurrentQualityButtonGO ()
    {
    	int currentLevel = QualitySettings.GetQualityLevel();
    	// Clamps the level into button range; for example, level 5 with four buttons selects index
    	// 3.
    	currentLevel = Mathf.Clamp ( currentLevel, 0, selectables.Length-1 );
    	return selectables[currentLevel].gameObject;
    }



	void Start ()
	{
		UpdateSelectedQualityLevelImage();
	}
	
	
    public override void Open()
    {
        base.Open();

        GameObject buttonForCurrentQualityLevel = GetCurrentQualityButtonGO();
        if ( buttonForCurrentQualityLevel != null )
        	SetSelectedGameObject ( buttonForCurrentQualityLevel );
    }
	
	
	void UpdateSelectedQualityLevelImage ()
	{
		var currentQualityLevelGO = GetCurrentQualityButtonGO();
		// Adds the button's localPosition to the marker's offset, so the marker lines up only when
		// it shares the buttons' parent space.
		selectedQualityLevelImage.transform.localPosition = currentQualityLevelGO.transform.localPosition + new Vector3 ( -100, 0 );
	}

    public void SetQualityLevel ( int _qualityLevel )
    {
    	// The marker is refreshed from QualitySettings after the manager call, so it shows
    	// whatever level actually took effect.
    	GameManagers.Instance.QualityManager.SetQualityLevel ( _qualityLevel );

    	UpdateSelectedQualityLevelImage();
    }
}
