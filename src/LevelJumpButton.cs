/*
 * Level-select button bound to one level's data by Initialize, which must run before any other
 * member. Clicking starts a coroutine that covers the screen with a scrim, waits a frame, records
 * the world and level to load, then loads the gameplay scene. The flag button cycles the level's
 * designer flag and refreshes its icon. Search text toggles the whole GameObject active.
 */
using System.Collections;
using System;
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;
 

using UnityEngine.SceneManagement;


public class LevelJumpButton : MonoBehaviour {

	int worldIndex;
	LevelData levelDataRef;
	public LevelData LevelDataRef{ get { return levelDataRef; } }

	string levelKey;
	
        

	bool isVisible = true;
	public bool IsVisible { get { return isVisible; } }

	public int WorldIndex {
		get {
			// Reads from the looked-up level data, so it fails before Initialize has run.
			return levelDataRef.WorldIndex;
		}
	}
	

	[SerializeField]
	Image designerFlagIcon;
	
	[SerializeField]
	Text levelNameText;
	
	public void Initialize( float _w, float _h, int _worldIndex, string _levelKey, bool _doesLevelLinkToAnotherLevel ) {
		
		worldIndex = _worldIndex;
		levelKey = _levelKey;
	
		levelDataRef = GameManagers.Instance.DataManager.GetWorldData( worldIndex, false ).LevelDatas[ levelKey ];
		
		name = levelKey;

		levelNameText.text = levelKey;
		
		if( _doesLevelLinkToAnotherLevel ) {
            levelNameText.fontStyle = FontStyle.Bold;
        }

       UpdateDesignerFlagButtonVisuals();
		
	}

	
	public void OnLevelButtonClicked() {
		GoToMyLevel();
	}

    public void OnDevTypeButtonClicked() {
		// Cycles through 0 to 4: flag 4 becomes 5, which wraps to 0.
		int newFlag = levelDataRef.DesignerFlag + 1;
		if( newFlag >= 5 ) {
			newFlag = 0;
		}
        levelDataRef.SetDesignerFlag( newFlag, true );
		UpdateDesignerFlagButtonVisuals();
    }

	void GoToMyLevel() {
		StartCoroutine( OpenGameplaySceneCoroutine( worldIndex, levelKey ) );
	}
	
	IEnumerator OpenGameplaySceneCoroutine( int worldIndex, string levelKey ) {
			
		GameObject fullScrimGO = GameObject.Find("FullScrim");
		if( fullScrimGO != null ) {
			fullScrimGO.transform.SetAsLastSibling();
			Image fullScrimImage = fullScrimGO.GetComponent<Image>();
			fullScrimImage.enabled = true;
			fullScrimImage.rectTransform.sizeDelta = new Vector2( Screen.width, Screen.height );
		}

		// Waiting one frame lets the scrim draw before the scene load starts.
		yield return null;
			
		  
		GameplaySnapshotController.SetWorldAndLevelToLoad( worldIndex, levelKey );
		SceneManager.LoadScene( "GameScene" );
		
		yield return null;
			
	}
	
	void UpdateDesignerFlagButtonVisuals() {
	    
	    // The flag is used directly as an index, so the array needs a sprite for each value 0 to
	    // 4.
	    designerFlagIcon.sprite = designerFlagIconSprites[ levelDataRef.DesignerFlag ];
	
	
	}
	
	
	[SerializeField]
	Sprite[] designerFlagIconSprites;
	
	
	
	
	
	
	
	
	
	
	public void UpdateVisibilityFromSearchCriteria( string searchString ) {
		
		bool isNowVisible = false;
		
		// Null or empty text shows every button; otherwise the match is a case-insensitive
		// substring, so "lev" matches "Level3".
		if( searchString == String.Empty || searchString == null ) {
			isNowVisible = true;
		}
		
		else if( levelKey.ToLower().Contains( searchString.ToLower() ) ) {
			isNowVisible = true;
		}
		
		isVisible = isNowVisible;
		
		UpdateComponentVisibilities();
		
	}
	
	void UpdateComponentVisibilities() {
		gameObject.SetActive( isVisible );
	}
	
}
