/*
 * Draws a text field at the top of the screen in edit mode that shows the current level's key and
 * lets the user save the level under a new key. A current-level event resets the text, and each
 * edit checks the text against the world's level keys. Leaving the field with a new, non-empty,
 * unused name calls SaveCurrentLevelAs. Escape while the field was focused restores the level's
 * key.
 */
using UnityEngine;

public class EditableLevelName : MonoBehaviour
{
    [SerializeField] private EditModeController     editModeControllerRef;

	/// <summary>
	/// A 300 by 30 field, centred horizontally at the top of the screen.
	/// </summary>
	private float			textFieldW = 300f;
	private float			textFieldH = 30f;
	
	private bool			isLevelNameTaken;
	/// <summary>
	/// Focus state from the previous OnGUI; a change from true to false marks a submit, and Update
	/// reads it for Escape.
	/// </summary>
	private bool			wasEditingTextField;
	private string			inputString;
	private GUIStyle		textStyle;

	private Level			currentLevelRef;


	// ================================================================================================================
	private void Start ()
	{
		wasEditingTextField = false;

		// Every change of current level resets the text to that level's key.
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent += OnSetCurrentLevel;
	}


	private void OnDestroy ()
	{
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent -= OnSetCurrentLevel;
	}


	// ================================================================================================================
	// Abort the changes we've made to the selected object's inputSTring.
	private void CancelInputStringChanges ()
	{
		if (currentLevelRef != null)
			inputString = currentLevelRef.LevelKey;

		isLevelNameTaken = false;
	}


	// ----------------------------------------------------------------------------------------------------------------
	// Change the selected object's label (if different).
	private void SubmitInputString ()
	{
        // Repeats the checks made in OnGUI, so it only saves a name that is new, non-empty and not
        // used by another level.
        if(inputString != currentLevelRef.LevelKey && inputString != string.Empty && !isLevelNameTaken)
        {
            // Change name of level (AND SAVE!).
            editModeControllerRef.SaveCurrentLevelAs(inputString);
        }
	}


	// ----------------------------------------------------------------------------------------------------------------
	// Called whenever the textField's label has changed, so we can check if the new name already exists or not.
	private void UpdateIsLevelNameTaken ()
	{
		isLevelNameTaken = false;

		// The level's own key is not counted, e.g. with keys A and B while on A, typing B is taken
		// and typing A is not.
		foreach (string checkLevelName in currentLevelRef.WorldDataRef.LevelDatas.Keys)
		{
			if (inputString == checkLevelName)
			{
				if (checkLevelName != currentLevelRef.LevelKey)
				{
					isLevelNameTaken = true;
					break;
				}
			}
		}
	}


	private void OnSetCurrentLevel (Level _levelRef)
	{
		currentLevelRef = _levelRef;
		CancelInputStringChanges();
	}


	// ================================================================================================================
	private void OnInputStringChanged ()
	{
		UpdateIsLevelNameTaken();
	}


	// ================================================================================================================
	// Draw the textfield whenever we're in EditMode.
	private void OnGUI ()
	{
		if (!editModeControllerRef.IsEditMode || currentLevelRef == null)
			return;
        
		// Compared with the previous frame's value, losing focus after typing triggers the submit.
		bool isEditingTextField = (GUI.GetNameOfFocusedControl() == "NameTextField");

		// Check if we just submitted a change to the text...
		if (wasEditingTextField && !isEditingTextField && inputString != currentLevelRef.LevelKey && inputString != string.Empty && !isLevelNameTaken)
		{
			SubmitInputString();
		}

		// Init text stuff.
		Rect textFieldRect	= new Rect((Screen.width - textFieldW) * 0.5f, 0f, textFieldW, textFieldH);

		// Intialize the skin, style, and alignment.
		textStyle						= GUI.skin.GetStyle("TextField");
		// The style comes from the active skin, so these settings change that skin's TextField
		// style as a whole.
		textStyle.alignment				= TextAnchor.UpperCenter;
		textStyle.fontSize				= 20;
		textStyle.fontStyle				= FontStyle.Bold;
		// Taken names are tinted red-orange.
		GUI.contentColor = isLevelNameTaken ? new Color(1f, 0.5f, 0.4f) : Color.white;

		GUI.SetNextControlName("NameTextField");
		inputString	= GUI.TextField(textFieldRect, inputString, textStyle);
		// GUI.changed becomes true when the field reports an edit, so the taken check runs on each
		// keystroke.
		if(GUI.changed)
        {
            OnInputStringChanged();
        }

        wasEditingTextField = isEditingTextField;
	}


	// ================================================================================================================
	private void Update ()
	{
		AcceptButtonInput();
	}
	
	private void AcceptButtonInput ()
	{
		// Escape only reverts when the field had focus in the last OnGUI, and it never saves.
		if (Input.GetKeyDown(KeyCode.Escape) && wasEditingTextField)
			CancelInputStringChanges();
	}
}
