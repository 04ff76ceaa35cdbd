/*
 * Runs the world-selection screen. When the camera is fully zoomed out to the all-worlds view, or
 * the menu opens, it rebuilds two lists: unlocked worlds that can be entered, and the wider set
 * that can be highlighted. While the world-select view is more than 0.3 shown, Submit confirms the
 * highlighted world and horizontal input steps through world indices with a repeat delay.
 * Confirming only teleports if the world is unlocked and the camera is in view state 2; finale
 * levels restart from their entrance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;
using MapMagic;

public class WorldSelectController : MonoBehaviour
{
    //===========================================================
    // FIELDS
    //===========================================================
    [SerializeField] private GameCameraController cameraControllerRef;
    [SerializeField] private GameController gameControllerRef;
    [SerializeField] private PauseScreen_WorldSelectMenu worldSelectMenuRef;

    /// <summary>
    /// Cached from the camera event; it gates input through IsSelectingWorld.
    /// </summary>
    private float viewAmountWorldSelect = 0.0f; // ~[0,1]

    private int cameraViewState = 0;
    private int selectedWorldIndex = 0;
    private float timeUntilAcceptScrollInput = 0;

    /// <summary>
    /// Null until RepopulateWorldsLists first runs, so choosing a world needs the menu opened or
    /// the zoom-out event to have fired before.
    /// </summary>
    private List<World> availableWorlds;
    private List<World> selectableWorlds;

    //===========================================================
    // PROPERTIES
    //===========================================================

    public World CurrentWorldRef { get { return gameControllerRef.CurrentWorld; } }
    public List<World> SelectableWorlds { get { return selectableWorlds; } }
    private bool IsSelectingWorld { get { return viewAmountWorldSelect > 0.3f; } }

    private bool CanCloseWorldSelect
    {
        get
        {
            if (cameraViewState != GameCameraController.VIEW_WORLD_SELECT)
            { return false; }

            return true;
        }
    }

    //===========================================================
    // FUNCTIONS

    public static bool IsWorldSelectable(int worldIndex)
    {
        // A world is selectable when it is playable and either unlocked or not hidden; a locked
        // but visible world can be highlighted but not entered.
        bool isWorldPlayable = GameProperties.GetIsWorldPlayable(worldIndex);
        if (!isWorldPlayable) { return false; }

        // The world is only not selectable if it is hidden & not unlocked
        bool isWorldUnselectable = !GameManagers.Instance.DataManager.GetWorldData(worldIndex, false).IsWorldUnlocked &&
          GameProperties.GetIsWorldHidden(worldIndex);

        return !isWorldUnselectable;
    }

    private void Start()
    {
        // Subscribe
        GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent += OnCameraViewStateLocChanged;
    }
    private void OnDestroy()
    {
        GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent -= OnCameraViewStateLocChanged;
    }


    //===========================================================
    // UPDATE

    private void Update()
    {
        if (IsSelectingWorld)
        {
            AcceptButtonInput();
        }
    }

    private void AcceptButtonInput()
    {
        // Accept [Z] to select the highlighted world
        if (GameManagers.Instance.InputManager.GetButtonDown_Submit())
        {
            ChooseSelectedWorld();
        }


        // Scroll to select available worlds
        float horz = GameManagers.Instance.InputManager.MovementAxis.x;
        // Releasing the stick sets the timer below zero, so the next push scrolls at once instead
        // of waiting out the old delay.
        if (horz == 0)
        {
            timeUntilAcceptScrollInput = -1;
        }
        // Holding past the 0.2 dead zone scrolls one world, then repeats every 0.3 seconds;
        // unscaled time keeps the delay running while the game is paused.
        if (Mathf.Abs(horz) > 0.2f)
        {
            if (timeUntilAcceptScrollInput <= 0)
            {
                SelectWorldInDir(GameMathUtils.Sign(horz, true));
                timeUntilAcceptScrollInput = 0.3f;
            }
            else
            {
                timeUntilAcceptScrollInput -= Time.unscaledDeltaTime;
            }
        }
    }

    //===========================================================
    // EVENTS

    private void OnCameraViewStateLocChanged(int _pviewState, int _viewState, float _viewStateLoc,
      float _viewAmountGameplay, float _viewAmountWorldAndBeyond, float _viewAmountWorldSelect)
    {
        cameraViewState = _viewState;
        viewAmountWorldSelect = _viewAmountWorldSelect;

        // Rebuilds the lists only when view state 2 is fully reached, not at every step of the
        // camera transition.
        if (_viewState == GameCameraController.VIEW_WORLD_SELECT &&
          _viewStateLoc == 1)
        {
            OnAllWorldsViewFullyZoomedOut();
        }
    }
    private void OnAllWorldsViewFullyZoomedOut()
    {
        RepopulateWorldsLists();
    }

    //===========================================================
    // METHODS

    public void OpenWorldSelect()
    {
        RepopulateWorldsLists();
        GameManagers.Instance.EventManager.OnWorldSelectOpened();

        // Set a default selected world
        SetSelectedWorldIndex(gameControllerRef.CurrentWorld.WorldIndex);
    }
    public void ChooseSelectedWorld()
    {
        // Matches by world index rather than list position, because the lists skip worlds that are
        // unplayable or hidden and locked.
        foreach (World world in selectableWorlds)
        {
            if (world.WorldIndex == selectedWorldIndex)
            {
                ChooseWorld(world);
                break;
            }
        }
    }
    private void ChooseWorld(World world)
    {
        // Highlighting only needs a selectable world, but entering needs an unlocked one, so a
        // locked visible world does nothing when confirmed.
        if (availableWorlds.Contains(world))
        {
            if (CanCloseWorldSelect && world != null)
            {
                TeleportToWorld(world);
                gameControllerRef.ClosePauseScreen();
            }
        }
    }
    private void TeleportToWorld(World world)
    {
        // Resumes at the level saved in the world's snapshot.
        string levelKey = GameplaySnapshotController.GetSnapshotPlayerDataStatic(world.WorldIndex, string.Empty).currentLevelKey;

        // A finale level is restarted from its entrance
        if (gameControllerRef.IsFinaleLevel(world.WorldIndex, levelKey))
        {
            // Wipes the save data of all the world's finale levels before switching to the
            // entrance key, so the finale starts from its first level.
            gameControllerRef.DeleteSaveDataOfAllFinaleLevelsInWorldAndReloadLevels(world);
            levelKey = GameProperties.GetFinaleEntranceLevelKey(world.WorldIndex);
        }

        gameControllerRef.SetCurrentWorld(world.WorldIndex, levelKey);
    }
    public void CloseWorldSelect()
    {
        GameManagers.Instance.EventManager.OnWorldSelectClosed();
    }


    private void SetSelectedWorldIndex(int _selectedWorldIndex)
    {
        // Rejecting an unselectable index stops scrolling instead of skipping: with world 3
        // highlighted and world 4 hidden and locked, a step of +1 leaves 3 selected.
        if (!IsWorldSelectable(_selectedWorldIndex)) { return; }

        selectedWorldIndex = _selectedWorldIndex;
        GameManagers.Instance.EventManager.OnWorldSelectControllerSelectWorld(selectedWorldIndex);
    }
    /// <summary>
    /// @param dir - Target dir to select (filter) by dir sign.
    /// </summary>
    public void SelectWorldInDir(int dir)
    {
        SetSelectedWorldIndex(selectedWorldIndex + dir);
    }

    private void RepopulateWorldsLists()
    {
        availableWorlds = new List<World>();
        selectableWorlds = new List<World>();

        // Check all worlds
        for (int i = 0; i < 12; i++)
        {
            World world = gameControllerRef.GetWorld(i);
            if (world == null || !world.WorldDataRef.IsPlayableWorld) { continue; }

            if (world.WorldDataRef.IsWorldUnlocked)
            {
                availableWorlds.Add(world);
                selectableWorlds.Add(world);
            }
            else if (!world.WorldDataRef.IsHiddenWorld)
            {
                selectableWorlds.Add(world);
            }
        }
    }
}
