/*
 * Runs the level editor. Tab switches edit mode on or off when GameProperties.AllowEditMode
 * permits it and a level is loaded. While edit mode is on, each frame's keys drive whole-level
 * transforms, saving, prop deletion, the select/delete click mode and grid visibility. Every
 * switch of mode goes through EnableOrDisableEditMode, which updates the game controller, the
 * level and the event manager, shows or hides EditModeUI, and creates or destroys the
 * EditModeGrid. Prop selection is held here and passed on to the UI through EditModeUI, and the
 * key handlers rely on the grid having been created when edit mode turned on.
 */
using UnityEngine;

public class EditModeController : MonoBehaviour
{
	//=================================================================================================================
	// CONSTANTS
	//=================================================================================================================
	public const int CLICK_MODE_SELECT				= 0;
	public const int CLICK_MODE_DELETE				= 1;


    //=================================================================================================================
	// PRIVATE VARIABLES
	//=================================================================================================================
	private EditModeGrid	editModeGrid;
	[SerializeField] private EditModeUI	editModeUI;
    [SerializeField] private StreetEndSelectionRect streetEndSelectionRect;
	private bool			isEditMode				= false;
	private int				clickMode				= CLICK_MODE_SELECT;
	public bool				IsEditMode				{ get { return this.isEditMode; } }
	[SerializeField] private	GameController	gameControllerRef;

	/// <summary>
	/// Cleared by DeselectPropSelected, while mostRecentStreetSelected is only written in
	/// SelectProp, so it survives deselection and becomes null once a non-street prop is picked.
	/// </summary>
	private Prop			propSelected;
	public Prop				PropSelected			{ get { return this.propSelected; } }
	private Street			mostRecentStreetSelected;
	public Street			MostRecentStreetSelected{get{return mostRecentStreetSelected;}}

	public int				ClickMode				{ get { return this.clickMode; } }

    //=================================================================================================================
    // METHODS
    //=================================================================================================================
    //
    public bool IsMouseOverUI()
    {
        // Delegates through EditModeUI to its PropertiesUI.
        return editModeUI.IsMouseOverUI();
    }

    //-----------------------------------------------------------------------------------------------------------------
    // START
    private void Start ()
	{
		// Defaults.
		clickMode = CLICK_MODE_SELECT;
	}

    //-----------------------------------------------------------------------------------------------------------------
    // ON DESTROY
    private void OnDestroy ()
	{
        //Destroy our edit mode grid.
        if (editModeGrid != null)
        {
            // The grid is created as its own GameObject and later parented to the level, so
            // destroying this controller does not remove it by itself.
            Destroy(editModeGrid.gameObject);
            editModeGrid = null;
        }
        gameControllerRef = null;
    }

	//-----------------------------------------------------------------------------------------------------------------
	// ON START NEW LEVEL
	// Re-enable the edit mode if it was on before the new level started.
	public void OnStartedNewLevel (bool wasEditMode)
	{
		// Only turns edit mode on; when wasEditMode is false the current state is left as it is.
		if (wasEditMode)
		{
			EnableOrDisableEditMode(true);
		}
	}


	//=================================================================================================================
	// KEY INPUTS
	//-----------------------------------------------------------------------------------------------------------------
	// UPDATE
	private void Update ()
	{
		RegisterKeyInputs();
	}


	//-----------------------------------------------------------------------------------------------------------------
	// REGISTER KEY INPUTS
	private void RegisterKeyInputs ()
	{
		// With edit mode not allowed, neither Tab nor any edit key is read, though an edit mode
		// that is already on stays on.
		if (!GameProperties.AllowEditMode)
			return;

		// Toggle Edit Mode.
		if (Input.GetKeyDown(KeyCode.Tab))
			ToggleEditMode();

		// Keys only accessible when we're in Edit Mode...
		if (isEditMode)
		{
			Level currentLevel = gameControllerRef.CurrentLevel;

			bool isAltKeyDown = Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt);
			bool isCmdKeyDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			bool isShiftKeyDown = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
			// Ctrl with Shift or Alt applies transforms to every prop of the level, Ctrl alone
			// saves on S or D, and without Ctrl, Delete/Backspace and G are handled.
			if (isCmdKeyDown)
			{
				if (isShiftKeyDown || isAltKeyDown)
				{
					// Each arrow moves all props by one small grid cell, e.g. 20 units at the
					// default grid size of 20; the grid was created when edit mode turned on, so
					// GridSize is available here.
					if (Input.GetKeyDown(KeyCode.LeftArrow))
						currentLevel.MoveAllProps(-editModeGrid.GridSize, 0f);
					if (Input.GetKeyDown(KeyCode.RightArrow))
						currentLevel.MoveAllProps(+editModeGrid.GridSize, 0f);
					if (Input.GetKeyDown(KeyCode.UpArrow))
						currentLevel.MoveAllProps(0f, +editModeGrid.GridSize);
					// The else below chains onto this Down Arrow test, so X, Y, E, R and F are
					// read only in frames where Down Arrow was not pressed.
					if (Input.GetKeyDown(KeyCode.DownArrow))
						currentLevel.MoveAllProps(0f, -editModeGrid.GridSize);

					else if (Input.GetKeyDown(KeyCode.X))
						currentLevel.FlipAllPropsXAxis();
					
					else if (Input.GetKeyDown(KeyCode.Y))
						currentLevel.FlipAllPropsYAxis();

					else if (Input.GetKeyDown(KeyCode.E))
						currentLevel.RotateAllPropsAroundOrigin(-15f);
					
					else if (Input.GetKeyDown(KeyCode.R))
						currentLevel.RotateAllPropsAroundOrigin(-90f);

					else if(Input.GetKeyDown(KeyCode.F))
						SwapStartAndEndPosOfStreetSelected();
				}
				else
				{
					// S and D both save under the current key; renaming goes through
					// SaveCurrentLevelAs instead.
					if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.D))
					{
						SaveCurrentLevel();
					}
				}
			}
			else
			{
				if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
				{
					// A selected prop is deleted; with no selection the same key flips clickMode,
					// e.g. SELECT (0) becomes DELETE (1) and back.
					if (propSelected != null)
						DeletePropSelected();
					else
					{
						if (clickMode == CLICK_MODE_DELETE)
							clickMode = CLICK_MODE_SELECT;
						else
							clickMode = CLICK_MODE_DELETE;
					}
				}
				else if (Input.GetKeyDown(KeyCode.G) && !Input.GetKey(KeyCode.LeftShift))
				{
					// G toggles the grid, but only while Left Shift is not held.
					editModeGrid.ToggleGridVisibility();
				}
			}
		}
    }
    
    //-----------------------------------------------------------------------------------------------------------------
    // SAVE CURRENT LEVEL
    private void SaveCurrentLevel()
    {
        // Bounds for every level in the world are recomputed before the file is written, then this
        // level's snapshot is deleted and the snapshot controller is pointed at this world and
        // level.
        gameControllerRef.CurrentWorldData.SetAllLevelDatasBounds();
        LevelSaverLoader.SaveLevelFile(gameControllerRef.CurrentLevel);

        gameControllerRef.DeleteLevelSnapshot(gameControllerRef.CurrentWorldIndex, gameControllerRef.CurrentLevel.LevelKey);

        GameplaySnapshotController.SetWorldAndLevelToLoad(gameControllerRef.CurrentWorldIndex, gameControllerRef.CurrentLevel.LevelKey);
    }

    //=================================================================================================================
    // CHANGE EDIT MODE SETTINGS
    //-----------------------------------------------------------------------------------------------------------------
    // DISABLE EDIT MODE
    public void DisableEditMode ()
	{
		EnableOrDisableEditMode(false);
	}
	
	
	//-----------------------------------------------------------------------------------------------------------------
	// TOGGLE EDIT MODE
	private void ToggleEditMode ()
	{
		// Without a loaded level Tab does nothing, so this path never enters edit mode with no
		// level to edit.
		if (gameControllerRef.CurrentLevel == null)
			return;

		if (isEditMode)
			EnableOrDisableEditMode(false);
		else
			EnableOrDisableEditMode(true);
	}
	
	
	//-----------------------------------------------------------------------------------------------------------------
	// ENABLE OR DISABLE EDIT MODE
	private void EnableOrDisableEditMode (bool _isEditMode)
	{
		// The flag is set first so the calls below can read the new state through IsEditMode.
		isEditMode = _isEditMode;

		gameControllerRef.UpdateTimeScale();
		
		// The level hook is skipped when no level is loaded, but the event and the UI and grid
		// updates still happen.
		if(gameControllerRef.CurrentLevel != null)
			gameControllerRef.CurrentLevel.OnEditModeEnabledOrDisabled();
		GameManagers.Instance.EventManager.OnEditModeEnabledOrDisabled(isEditMode);

		editModeUI.gameObject.SetActive(isEditMode);
		
		// Create or destroy the edit mode stuff.
		if (isEditMode)
			CreateEditModeGrid();
		else
			DestroyEditModeGrid();
	}


	//=================================================================================================================
	// PROP STUFF
	//-----------------------------------------------------------------------------------------------------------------
	// SELECT PROP
	// When the user clicks on a prop, select it.
	public void SelectProp (Prop thisProp)
	{
		// Deselecting first means the UI gets OnPropDeselected before every OnPropSelected.
		DeselectPropSelected();

		propSelected = thisProp;
        // The as cast yields null for a non-Street prop, so picking any other prop clears the most
        // recent street.
        this.mostRecentStreetSelected = thisProp as Street;
		editModeUI.OnPropSelected();
    }


    //-----------------------------------------------------------------------------------------------------------------
    // DESELECT PROP
    // Deselect the current prop (if there is one).
    public void DeselectPropSelected ()
	{
		if (propSelected != null)
		{
				propSelected		= null;
		}

		// The UI is told even when nothing was selected.
		editModeUI.OnPropDeselected();
	}
	
	
	//-----------------------------------------------------------------------------------------------------------------
	// DELETE PROP SELECTED
	private void DeletePropSelected ()
	{
		if (propSelected == null)
			return;

		// DeleteProp may leave a prop that cannot be removed in place; it is deselected either
		// way.
		DeleteProp(propSelected);
		DeselectPropSelected();
	}
	
	
	//-----------------------------------------------------------------------------------------------------------------
	// DELETE PROP
	// Destroy this dude if he CAN BE... (The local boundaries can't be destroyed!)
	public void DeleteProp (Prop prop)
	{
		// Props flagged as not destroyable are left in place with no message.
		if (!prop.CanBeDestroyedFromLevel)
			return;
		
		Destroy(prop.gameObject);
	}


	//=================================================================================================================
	// MANAGE THE CURRENT LEVEL (E.G. SAVE, NEW, REMOVE, ADD, etc.)
	//-----------------------------------------------------------------------------------------------------------------
	// SAVE CURRENT LEVEL AS
	public void SaveCurrentLevelAs (string newLevelKey)
	{
		// Only the empty string is rejected here; EditableLevelName also filters out names already
		// used by another level before calling this.
		if (newLevelKey == string.Empty)
		{
			Debug.LogWarning("We're trying to save the current level under an EMPTY STRING name. (Can't do that, obviously.)");
			return;
		}

		WorldData worldDataRef = gameControllerRef.CurrentLevel.WorldDataRef;
		// The level is saved under the new key before its LevelData is fetched and given a
		// position from GetBrandNewLevelPos.
		LevelSaverLoader.SaveLevelFileAs(gameControllerRef.CurrentLevel, worldDataRef.WorldIndex, newLevelKey);

        // Update the new level's data with its correct pos.
        LevelData newLevelData = worldDataRef.GetLevelData(newLevelKey, false);
        newLevelData.SetAbsolutePos(worldDataRef.GetBrandNewLevelPos(), true);

        // The game restarts at the new level, then edit mode is switched on again, which rebuilds
        // the grid around the newly current level.
        gameControllerRef.StartGameAtLevel(worldDataRef.WorldIndex, newLevelKey);
		EnableOrDisableEditMode(true);
	}

    private void SwapStartAndEndPosOfStreetSelected()
    {
        // Reached by F with Ctrl plus Shift or Alt; it does nothing unless the selection is a
        // Street.
        if (propSelected is Street)
        {
            ((Street)propSelected).SwapStartAndEndPos();
        }
    }

	//=================================================================================================================
	// EDIT MODE INTERFACE
	//---------------------------------------------------------------------------------------------------------------------
	// RECREATE EDIT MODE GRID
	private void CreateEditModeGrid ()
	{
		// Destroy the old grid if it exists.
		DestroyEditModeGrid();

		// Make the grid, put the current level inside of it.
		editModeGrid						= new GameObject().AddComponent<EditModeGrid>();
		editModeGrid.gameObject.name		= "EditModeGrid";

		// ShowGrid parents the grid to the level, builds its lines and positions it around the
		// camera.
		editModeGrid.ShowGrid(gameControllerRef.CurrentLevel);
    }


	//---------------------------------------------------------------------------------------------------------------------
	// DESTROY EDIT MODE GRID
	private void DestroyEditModeGrid ()
	{
		// Returns at once when no grid exists, which lets CreateEditModeGrid call this
		// unconditionally.
		if (editModeGrid == null)
			return;

		Destroy(editModeGrid.gameObject);
		editModeGrid = null;
	}
}
