/*
 * Runs one play session in the game scene. At Start it builds twelve World instances and chooses
 * where to begin: the credits level, the current challenge, or the level stored in the saved
 * player snapshot. It then starts StartGameAtLevelCoroutine, which rebuilds that world, respawns
 * the player and resets the HUD, camera, reset and save state. During play, street and level
 * changes and EventManager events (deaths, stars, padkeys, coverup channels) decide when to queue
 * a snapshot, and an Update countdown later commits or discards it depending on
 * cannotSaveSnapshotsUntilReload. Update also drives time scale, cursor, keyboard and mouse input,
 * and the hold-to-reset timer whose outcome is chosen by ResetButtonActions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;
using SmartLocalization;
using TMPro;

/// <summary>
/// Depends on GameManagers.Instance for data, events, vibration, achievements and analytics. Only
/// InputManager is cached, in Start. Every other manager, DataManager included, is fetched through
/// the singleton at each use.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Scene references assigned in the inspector. Most of the methods below call into them without
    /// null checks, so they need to be wired in the scene before Start runs.
    /// </summary>
    [SerializeField] ChallengeModeController challengeModeController;
    [SerializeField] EditModeController editModeController;
    [SerializeField] PlayerVictoryController playerVictoryControllerRef;
    [SerializeField] FriendVictoriesController friendVictoriesControllerRef;
    [SerializeField] FullScrim fullScrimRef;
    [SerializeField] GameCameraController cameraController;
    [SerializeField] GameHUD gameHUDRef;
    [SerializeField] GameplaySnapshotController snapshotController;
    [SerializeField] MusicController musicControllerRef;
    [SerializeField] PauseScreen pauseScreenRef;
    [SerializeField] PropAdder propAdderRef;
    [SerializeField] SequenceController sequenceController;
    [SerializeField] SfxController sfxControllerRef;
    [SerializeField] ObedientController obedientController;
    [SerializeField] Transform gameWorldTransform; // Each World gets added to this and offset from other worlds' positions.
    [SerializeField] Transform worldsAurasParentTransform;
    [SerializeField] WorldSelectController worldSelectController;
    [SerializeField] WorldUnveilController worldUnveilController;

    /// <summary>
    /// Seconds of unscaled time the reset button must stay down before OnButtonHeld_ResetLevel
    /// applies the reset action. The comparison is strict, so a hold of exactly 0.9 seconds is not
    /// enough.
    /// </summary>
    public const float RESET_LEVEL_BUTTON_HOLD_DURATION = .9f;

    /// <summary>
    /// Loaded once in Start from Resources. InitializeWorlds and ResetWorld both instantiate it, so
    /// it must be loaded before either runs.
    /// </summary>
    GameObject worldPrefab;

    /// <summary>
    /// Level the player's head is in, changed only through SetCurrentLevel.
    /// StartGameAtLevelCoroutine sets it to null while it rebuilds a world.
    /// </summary>
    Level currentLevel;
    /// <summary>
    /// Indexed by world index. InitializeWorlds creates all twelve, and ResetWorld replaces single
    /// entries in place.
    /// </summary>
    World[] worlds;
    /// <summary>
    /// Destination level of the segue street the player's head is on, or null when the head is on
    /// any other kind of street.
    /// </summary>
    Level nextLevel;
    /// <summary>
    /// player is respawned with index 0 by ResetPlayer. playerB exists only while the current level
    /// has a playerBStart, and it uses index 1.
    /// </summary>
    Player player, playerB;
    InputManager inputManager;

    /// <summary>
    /// Toggled with the P debug key. While true, UpdateTimeScale pins Time.timeScale to 0.
    /// </summary>
    bool debug_forceTimeScale0;

    /// <summary>
    /// Written by both OnApplicationFocus and OnApplicationPause, so whichever callback fired last
    /// decides. False forces a time scale of 0.
    /// </summary>
    bool applicationHasFocus                        = true;
    /// <summary>
    /// Set on player death and on a counted finale-friend death. While true, queued snapshots are
    /// discarded instead of saved, and the reset button acts without needing a hold. In this class
    /// only StartGameAtLevelCoroutine clears it.
    /// </summary>
    bool cannotSaveSnapshotsUntilReload;
    /// <summary>
    /// True from a reset-button press that found an action until release, pause, death or
    /// completion. Update keeps advancing the hold timer while it is set.
    /// </summary>
    bool isButtonHeld_ResetLevel;
    /// <summary>
    /// Set by FinaleFriendDied and cleared on each level start. It blocks pausing, feeds the
    /// reset-action choice, and makes the player leaving the camera view trigger the reset action.
    /// </summary>
    bool isFinaleFriendDead;
    bool isPlayerInputLocked;

    /// <summary>
    /// Indexes worlds, so it must stay within 0 to 11 for CurrentWorld to work.
    /// </summary>
    int currentWorldIndex;

    /// <summary>
    /// Seconds the reset button has been held. A value of -1 means no hold is in progress, which is
    /// why OnPlayerDied tests for &gt;= 0.
    /// </summary>
    float timeHeldResetButton;
    float timeUntilTryToSaveQueuedSnapshot          = -1f; // >= 0 when pending a snapshot save.
    float timeWhenCanReloadFromAnyButton; // Unscaled time after which any button reloads, when that reset action is available.

    /// <summary>
    /// Recomputed by UpdateResetButtonActionAvailable at each press, hold frame, release, death and
    /// snapshot commit. ApplyResetButtonAction branches on it.
    /// </summary>
    ResetButtonActions resetButtonActionAvailable;

    /// <summary>
    /// Mouse position from the previous frame, compared by UpdateCursor to detect movement.
    /// </summary>
    Vector3 pmousePosition;

    /// <summary>
    /// Every condition must hold to allow pausing. Because IsPlayerAlive also counts a non-null
    /// FreePlayer, the game can still be paused when the player is dead but a free player exists.
    /// </summary>
    bool CanPauseGame() { return IsPlayerAlive() && !isFinaleFriendDead && !challengeModeController.IsPausingProhibited && GameProperties.CanPauseGameInLevel(currentLevel) && !worldUnveilController.IsSequenceActive && !sequenceController.IsPausingProhibited; }
    /// <summary>
    /// Returns true for the explicit lock flag, or when the head is on a MovingStreet with no
    /// connections whose length is under the head's diameter plus 4. For example, with a radius of
    /// 3, a street shorter than 10 locks input.
    /// </summary>
    public bool IsPlayerInputLocked()
    {
        if (isPlayerInputLocked)
            return true;

        // You can't control the Player if they're in the process of being launched by travelling along a super Short street.
        if (Player != null && Player.Head != null && Player.Head.Street is MovingStreet
            && Player.Head.Street.NumConnections < 1 && Player.Head.Street.Length < Player.Head.Radius * 2f + 4f)
            return true;
            
        return false;
    }
    /// <summary>
    /// The mobile pause button needs pausing to be allowed, no sequence running, the pause screen
    /// closed and edit mode off.
    /// </summary>
    public bool IsPauseButtonMobileVisible() { return CanPauseGame() && !sequenceController.IsSequenceActive() && !pauseScreenRef.IsOpen && !IsEditMode; }
    /// <summary>
    /// Matches the same world index and key that StartGameAtCreditsLevel loads.
    /// </summary>
    bool IsCreditsLevel() { return currentLevel != null && currentLevel.WorldIndex == 0 && currentLevel.LevelKey == "creditsLevel"; }

    public bool IsEditMode { get { return editModeController.IsEditMode; } }
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true either when a non-dead player exists or
    /// when FreePlayer is non-null, whatever the state of player.
    /// </summary>
    bool IsPlayerAlive() { return Player != null && !Player.IsDead || playerVictoryControllerRef.FreePlayer != null; }
    /// <summary>
    /// Indexes worlds directly and dereferences the looked-up level, so the index must be in range
    /// and the key must name a level in that world.
    /// </summary>
    public bool IsFinaleLevel(int worldIndex, string levelKey) { return GetWorld(worldIndex).GetLevel(levelKey).IsFinaleLevel; }
    public bool IsFreeEchoFriendUsingPlayerInputSnapshots() { return friendVictoriesControllerRef.IsFreeEchoFriendUsingPlayerInputSnapshots(); }
    public bool IsFreeLockstepFriend() { return friendVictoriesControllerRef.IsFreeLockstepFriend(); }
    public bool IsFreeObedientFriendAcceptingObedientPulling() { return friendVictoriesControllerRef.IsFreeObedientFriendAcceptingObedientPulling(); }
    public bool IsSequenceControllerSequenceActive { get { return sequenceController.IsSequenceActive(); } }

    /// <summary>
    /// Resolved through the GameManagers singleton on every access, not cached.
    /// </summary>
    DataManager dataManager                         { get { return GameManagers.Instance.DataManager; } }
    public int CurrentWorldIndex                    { get { return currentWorldIndex; } }
    public ResetButtonActions ResetButtonActionAvailable { get { return resetButtonActionAvailable; } }
    public Level CurrentLevel                       { get { return currentLevel; } }
    /// <summary>
    /// Null until InitializeWorlds has filled worlds in Start.
    /// </summary>
    public World CurrentWorld                       { get { return worlds == null ? null : worlds[currentWorldIndex]; } }
    public Level NextLevel                          { get { return nextLevel; } }
    public Player Player                            { get { return player; } }
    public Player PlayerB                           { get { return playerB; } }
    public WorldSelectController WorldSelectController { get { return worldSelectController; } }
    public WorldSnapshotData GetSnapshotData(int worldIndex) { return snapshotController.GetSnapshotData(worldIndex); }
    public WorldData CurrentWorldData               { get { return CurrentWorld == null ? null : CurrentWorld.WorldDataRef; } }
    public GameCameraController CameraController    { get { return cameraController; } }
    public MusicController MusicControllerRef       { get { return musicControllerRef; } }
    public PropAdder PropAdderRef                   { get { return propAdderRef; } }
    public SfxController SfxControllerRef           { get { return sfxControllerRef; } }
    public ObedientController ObedientController    { get { return obedientController; } }
    public WorldUnveilController WorldUnveilController{ get { return worldUnveilController; } }

    /// <summary>
    /// Camera position in its parent's space. FlexibleUpdateInputManager subtracts the level's
    /// local position from it to get the mouse position relative to the level.
    /// </summary>
    public Vector3 GameCameraPos() { return cameraController.transform.localPosition; }

    /// <summary>
    /// Neither lookup checks the index range, so a bad world index throws.
    /// </summary>
    Level GetLevel(int worldIndex, string levelKey) { return worlds[worldIndex].GetLevel(levelKey); }
    public World GetWorld(int worldIndex) { return worlds[worldIndex]; }

    public bool CannotSaveSnapshotsUntilReload { get { return cannotSaveSnapshotsUntilReload; } }
    public void SetIsPlayerInputLocked(bool value) { isPlayerInputLocked = value; }

    /// <summary>
    /// Only the true case raises the EventManager notification and forwards _doNeedToReload.
    /// Passing false clears the flag without any event.
    /// </summary>
    public void SetCannotSaveSnapshotsUntilReload(bool _cannotSaveSnapshots, bool _doNeedToReload = true)
    {
        cannotSaveSnapshotsUntilReload = _cannotSaveSnapshots;
        if (cannotSaveSnapshotsUntilReload)
            GameManagers.Instance.EventManager.OnDisabledSavingSnapshotsUntilReload(resetButtonActionAvailable, _doNeedToReload);
    }

    /// <summary>
    /// Seconds to wait before a queued snapshot is committed. It returns 0 with no current level,
    /// 1.5 in a finale level or while any echo is active, and 0.2 otherwise. For example, an
    /// ordinary level with two active echoes waits 1.5 seconds.
    /// </summary>
    float GetSafeToSaveDelay()
    {
        if (currentLevel == null)
            return 0f;

        if (currentLevel.IsFinaleLevel || CurrentWorld.NumEchoesActive > 0)
            return 1.5f;

        return 0.2f;
    }

    /// <summary>
    /// The order matters: the prefab and snapshot data must be ready before InitializeWorlds reads
    /// each world's saved time, and the worlds must exist before the finale check and the level
    /// start can look up levels.
    /// </summary>
    void Start()
    {
        worldPrefab = (GameObject)Resources.Load("Prefabs/World");
        inputManager = GameManagers.Instance.InputManager;

        // Time.timeScale is global and survives scene loads, so it is set back to 1 in case a
        // previous scene left it paused.
        Time.timeScale = 1;

        cameraController.Initialize(this);
        snapshotController.Initialize();

        GameManagers.Instance.DataManager.editModeControllerRef = editModeController;

        InitializeWorlds();
        challengeModeController.Initialize();

        // The credits flag is one-shot. It is cleared before use so the next load of this scene
        // starts normally.
        if (dataManager.DoOpenCreditsLevel)
        {
            dataManager.DoOpenCreditsLevel = false;
            StartGameAtCreditsLevel();
        }
        else
        {
            int worldIndexToLoad;
            string levelKeyToLoad;

            if (ChallengeModeController.IsChallengeMode)
            {
                worldIndexToLoad = ChallengeModeController.CurrentChallenge.WorldIndex;
                levelKeyToLoad = ChallengeModeController.CurrentChallenge.LevelKey_Start;
            }
            else
            {
                // Outside challenge mode, the world comes from DataManager and the level key from
                // that world's saved player data.
                worldIndexToLoad = dataManager.WorldIndexOnLoadGameScene;
                levelKeyToLoad = snapshotController.GetSnapshotPlayerData(worldIndexToLoad, string.Empty).currentLevelKey;

                // Disallow loading from just before the entire finale starts.
                if (IsFinaleLevel(worldIndexToLoad, levelKeyToLoad))
                {
                    // Wipes the finale levels' save data in that world and starts instead from the
                    // finale entrance key that GameProperties provides.
                    snapshotController.DeleteSaveDataOfAllFinaleLevelsInWorldAndReloadLevels(GetWorld(worldIndexToLoad));
                    levelKeyToLoad = GameProperties.GetFinaleEntranceLevelKey(worldIndexToLoad);
                }
            }
            
            StartGameAtLevel(worldIndexToLoad, levelKeyToLoad);
        }

        // The coroutine started above has already yielded after showing the loading overlay, so
        // these handlers are registered before its level-building part runs on the next frame.
        // Each handler added here has a matching removal in OnDestroy.
        GameManagers.Instance.EventManager.CartDiedEvent += OnCartDied;
        GameManagers.Instance.EventManager.CartTakePadkeyEvent += OnCartTakePadkey;
        GameManagers.Instance.EventManager.CoverupChannelUnlockedEvent += OnCoverupChannelUnlocked;
        GameManagers.Instance.EventManager.GameSoftCrashEvent += OnGameSoftCrash;
        GameManagers.Instance.EventManager.PlayerDiedEvent += OnPlayerDied;
        GameManagers.Instance.EventManager.StarCollectedEvent += OnStarCollected;
    }
    /// <summary>
    /// Removes exactly the six handlers added in Start, so the EventManager stops holding delegates
    /// to this destroyed controller. The cursor is made visible again because UpdateCursor may have
    /// hidden it.
    /// </summary>
    void OnDestroy()
    {
        GameManagers.Instance.EventManager.CartDiedEvent -= OnCartDied;
        GameManagers.Instance.EventManager.CartTakePadkeyEvent -= OnCartTakePadkey;
        GameManagers.Instance.EventManager.CoverupChannelUnlockedEvent -= OnCoverupChannelUnlocked;
        GameManagers.Instance.EventManager.GameSoftCrashEvent -= OnGameSoftCrash;
        GameManagers.Instance.EventManager.PlayerDiedEvent -= OnPlayerDied;
        GameManagers.Instance.EventManager.StarCollectedEvent -= OnStarCollected;

        Cursor.visible = true;
    }

    /// <summary>
    /// Creates twelve worlds, each parented under gameWorldTransform and initialized with its index
    /// and its snapshot's world time.
    /// </summary>
    void InitializeWorlds()
    {
        worlds = new World[12];
        for (var i = 0; i < worlds.Length; i++)
        {
            worlds[i] = Instantiate(worldPrefab).GetComponent<World>();
            worlds[i].transform.SetParent(gameWorldTransform);
            worlds[i].Initialize(this, i, snapshotController.GetSnapshotData(i).worldTime, worldsAurasParentTransform);
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, but the reference is cleared at once so later
    /// null checks already treat the player as gone.
    /// </summary>
    public void DestroyPlayer()
    {
        if (player != null)
            Destroy(player.gameObject);
        player = null;
    }

    public void DestroyPlayerB()
    {
        if (playerB != null)
            Destroy(playerB.gameObject);
        playerB = null;
    }

    /// <summary>
    /// Does nothing when the current level is already in the requested world.
    /// StartGameAtLevelCoroutine nulls currentLevel first so that this guard and the restore step
    /// are both skipped during a full reload.
    /// </summary>
    public void SetCurrentWorld(int worldIndex, string levelKey)
    {
        if (currentLevel != null && currentLevel.WorldIndex == worldIndex)
            return;
        
        // Restoring runs before currentWorldIndex changes because
        // RestoreChangedLevelsToLastSnapshot works on the world that is current at the time of the
        // call.
        RestoreChangedLevelsToLastSnapshot(true);

        currentWorldIndex = worldIndex;

        // The player data is fetched for the requested level key and stored back into the world's
        // snapshot, so later reloads read the same data.
        PlayerData playerData = snapshotController.GetSnapshotPlayerData(worldIndex, levelKey);
        snapshotController.GetSnapshotData(worldIndex).playerData = playerData;

        CurrentWorld.OnSetAsCurrentWorld(playerData.currentLevelKey);
        ResetPlayer(playerData);

        UpdateCanSaveToPlayerPrefs();
        cameraController.OnSetCurrentWorld(worldIndex);
        
        // Dereferences currentLevel, which must be non-null by this point. A delay of 0 commits
        // the snapshot right after the end of the frame.
        if (GameProperties.DoSaveSnapshotWhenSetCurrentWorld(currentLevel.LevelKey))
            SaveCurrentSnapshotInAMomentIfAllowed(0f);
    }

    /// <summary>
    /// Reads the target world and level from the player data saved in the current world's snapshot,
    /// which may name a different world index, and then performs a full restart there.
    /// </summary>
    public void ReloadGameFromPreviousSnapshot()
    {
        var worldIndex = snapshotController.GetSnapshotData(currentWorldIndex).playerData.currentWorldIndex;
        var levelKey = snapshotController.GetSnapshotData(currentWorldIndex).playerData.currentLevelKey;
        StartGameAtLevel(worldIndex, levelKey);
    }

    /// <summary>
    /// Throws away the live world, with all of its unsaved changes, and builds a fresh instance
    /// from the prefab and the snapshot's saved world time.
    /// </summary>
    void ResetWorld(int worldIndex)
    {
        worlds[worldIndex].Destroy();
        World world = Instantiate(worldPrefab).GetComponent<World>();
        worlds[worldIndex] = world;
        world.transform.SetParent(gameWorldTransform);
        world.Initialize(this, worldIndex, snapshotController.GetSnapshotData(worldIndex).worldTime, worldsAurasParentTransform);
    }

    // If levelKey is empty, that prompts the world to resume the player at their last level in that world.
    public void StartGameAtLevel(int worldIndex, string levelKey)
    {
        StartCoroutine(StartGameAtLevelCoroutine(worldIndex, levelKey));
    }

    /// <summary>
    /// Restarts play in the given world and level.
    /// </summary>
    IEnumerator StartGameAtLevelCoroutine(int worldIndex, string levelKey)
    {
        gameHUDRef.ShowLoadingOverlay();
        cameraController.BlurScreenForLoading();
        yield return null; // Let loading UI actually appear.

        // Leaving first resaves the old level's time stats before its world can be destroyed.
        if (currentLevel != null)
            OnPlayerLeaveCurrentLevel();

        cameraController.ResetPosAndZoom();
        ResetWorld(worldIndex);

        // Nulling currentLevel makes SetCurrentWorld skip its same-world guard and its restore
        // step.
        currentLevel = null;
        DestroyPlayer();
        // Edit mode is read before it is disabled so OnStartedNewLevel can learn whether it was
        // on.
        bool wasEditMode = IsEditMode;
        editModeController.DisableEditMode();

        // This is the one place in this class where the save block is lifted, so a reload is what
        // makes saving possible again after a death.
        SetCannotSaveSnapshotsUntilReload(false);
        isButtonHeld_ResetLevel = false;
        isFinaleFriendDead = false;

        UpdateStarsCollectedTotals();
        SetNextLevel(null);
        // These are reset before SetCurrentWorld, so a snapshot save queued during SetCurrentWorld
        // is not cancelled here.
        timeHeldResetButton = -1f;
        timeUntilTryToSaveQueuedSnapshot = -1f;

        // An empty key is resolved to the level stored in the world's saved player data.
        if (levelKey == string.Empty)
            levelKey = snapshotController.GetSnapshotPlayerData(worldIndex, string.Empty).currentLevelKey;

        SetCurrentWorld(worldIndex, levelKey);

        cameraController.Reset();
        gameHUDRef.Reset();

        // Update echo world animations if a player start in a simulation snapshot.
        ResetEchoFinaleFriendFromSimulatedSnapshot();

        if (!ChallengeModeController.IsChallengeMode)
        {
            // Forcefully update lighting here just for consistency.
            currentLevel.LightOffLevel();
            // Uses player.Head, so ResetPlayer inside SetCurrentWorld must already have spawned
            // the player.
            currentLevel.LightUpLevel(player.Head.Street, player.Head.LocCenter);
        }

        editModeController.OnStartedNewLevel(wasEditMode);

        // Flushes any PlayerPrefs writes made during the reload to disk.
        PlayerPrefs.Save();

        pauseScreenRef.CloseCompletely();
        // Recomputes the time scale once the pause screen has closed, without waiting for Update.
        UpdateTimeScale();

        GameManagers.Instance.EventManager.OnGameControllerStartedGameAtLevel(currentLevel);

        yield return null; // Let Level modifications finalize.
    }

    public void StartGameAtCreditsLevel()
    {
        StartGameAtLevel(0, "creditsLevel");
    }

    /// <summary>
    /// The IsCurrentLevel flags change before the old level's leave handling runs, and the previous
    /// level is kept so the world's OnPlayerEnterLevel receives both levels. A null argument only
    /// leaves the old level and returns early, which skips UpdateCanSaveToPlayerPrefs.
    /// </summary>
    void SetCurrentLevel(Level _currentLevel)
    {
        Level previousLevel = currentLevel;

        if (currentLevel != null)
            currentLevel.IsCurrentLevel = false;
        if (_currentLevel != null)
            _currentLevel.IsCurrentLevel = true;

        if (currentLevel != null)
            OnPlayerLeaveCurrentLevel();

        currentLevel = _currentLevel;

        if (currentLevel == null)
            return;

        if (player != null)
            currentLevel.LightUpLevel(player.Head.Street, player.Head.LocCenter);
        currentLevel.WorldRef.OnPlayerEnterLevel(currentLevel, previousLevel);
        UpdateResetButtonActionAvailable();

        // Outside challenge mode, a level that GameProperties marks records this world as the one
        // to open when the game scene next loads.
        if (GameProperties.DoSaveSnapshotWhenSetCurrentWorld(currentLevel.LevelKey)
            && !ChallengeModeController.IsChallengeMode)
            GameManagers.Instance.DataManager.SetWorldIndexOnLoadGameScene(CurrentWorldIndex);

        UpdateCanSaveToPlayerPrefs();
        GameManagers.Instance.EventManager.OnGameControllerSetCurrentLevel(currentLevel);
    }

    /// <summary>
    /// OnPlayerLeaveMe is called on currentLevel directly, so callers must make sure a current
    /// level exists.
    /// </summary>
    public void OnPlayerLeaveCurrentLevel()
    {
        ResaveLevelDataSnapshotWithUpdatedStats(currentLevel);
        currentLevel.OnPlayerLeaveMe();
    }

    /// <summary>
    /// Only acts when the value changes. A new non-null next level is made fully visible so it is
    /// drawn before the player arrives.
    /// </summary>
    void SetNextLevel(Level _nextLevel)
    {
        if (nextLevel != _nextLevel)
        {
            nextLevel = _nextLevel;
            if (nextLevel != null)
                nextLevel.SetVisibilityState(VisibilityState.Complete);
        }
    }

    /// <summary>
    /// Called whenever the player's head moves to a new street. It updates nextLevel, queues a save
    /// when the head leaves a segue street, checks for a trapped state after leaving a one-way
    /// street, and then runs the credits-level exit check.
    /// </summary>
    public void OnPlayerSetHeadStreet(Street previousStreet, Street street)
    {
        // Set what level the player will be entering next, if applicable. Null if none.
        if (street is SegueStreet)
        {
            SegueStreet sStreet = street as SegueStreet;
            SetNextLevel(GetLevel(sStreet.OtherWorldIndex, sStreet.OtherLevelKey));
        }
        else
            SetNextLevel(null);

        bool wasOnSegueStreet = previousStreet is SegueStreet;
        bool leftSegueStreetIntoNonSegueStreet = wasOnSegueStreet && !(street is SegueStreet);

        if (leftSegueStreetIntoNonSegueStreet)
        {
            // The local nextLevel here is the destination of the segue street just left, not the
            // field set above, which is already null for a non-segue street.
            SegueStreet previousSegueStreet = previousStreet as SegueStreet;
            Level nextLevel = GetLevel(previousSegueStreet.OtherWorldIndex, previousSegueStreet.OtherLevelKey);

            if (GameProperties.DoSaveSnapshotWhenCartEntersLevel(player, currentLevel, nextLevel))
                SaveCurrentSnapshotInAMomentIfAllowed();

            GameManagers.Instance.EventManager.OnPlayerHeadExitSegueStreetToNonSegueStreet(previousSegueStreet);
        }

        // Check null progression where the player enters a OneWay Street without any valid exits.
        if (previousStreet is OneWayStreet && !(street is OneWayStreet))
            OnPlayerLeaveOneWayStreetToNonOneWayStreet();

        PlayerSetHeadStreetSpecialEvents(previousStreet, street);
    }

    /// <summary>
    /// The level is made fully visible before its fast-travel spots are read. Only the first spot
    /// is used, and a level with none only logs an error.
    /// </summary>
    public void TeleportPlayerToFTSpotInLevel(Level level)
    {
        level.SetVisibilityState(VisibilityState.Complete);

        if (level.fastTravelSpots.Count == 0)
        {
            Debug.LogError("Whoops! Trying to teleport Player to " + level.LevelKey + ", but there's no FastTravelSpot for reference to go to!");
            return;
        }

        FastTravelSpot ftSpot = level.fastTravelSpots[0];
        TeleportPlayerTo(ftSpot.MyLocer.Street, ftSpot.MyLocer.Loc);
    }

    // Resets any changes made within this GameController instance back to the snapshot.
    void RestoreChangedLevelsToLastSnapshot(bool doAlsoRestoreCurrentLevel)
    {
        // Returns early with no current level, as happens during a full reload.
        if (CurrentLevel == null)
            return;

        Dictionary<string, LevelData> levelDatasInSnapshot = GetSnapshotData(currentWorldIndex).levelDatas;
        List<LevelData> levelDatasToReset = new List<LevelData>();

        // Marking the current level as changed makes the loop below include it even if it has no
        // other unsaved edits.
        if (doAlsoRestoreCurrentLevel)
            CurrentLevel.OnSomethingSaveworthyChanged();

        // Reset all Levels that want to be snapshot.
        foreach (Level level in CurrentWorld.Levels.Values)
        {
            // Each level with unsaved changes must have an entry in the snapshot's levelDatas, or
            // the indexer throws KeyNotFoundException.
            if (level.HasUnsavedSnapshotChanges)
                levelDatasToReset.Add(levelDatasInSnapshot[level.LevelKey]);
        }

        // The reloads run outside the foreach over Levels.Values, after the list is complete.
        for (int i = 0; i < levelDatasToReset.Count; i++)
            CurrentWorld.ReloadLevelWithLevelData(levelDatasToReset[i]);
    }

    /// <summary>
    /// Uses the current level's playerStart locer for street and position.
    /// </summary>
    public void TeleportPlayerToPlayerStart()
    {
        TeleportPlayerTo(currentLevel.playerStart.MyLocer.Street, currentLevel.playerStart.MyLocer.Loc);
    }

    /// <summary>
    /// Moves the player, marks the current level as saved at the current world time, and then
    /// reloads every other changed level from the snapshot. The current level is not forced into
    /// that reload.
    /// </summary>
    void TeleportPlayerTo(Street street, float loc)
    {
        player.TeleportToStreet(street, loc, 0);
        currentLevel.OnSavedAsSnapshot(CurrentWorld.WorldTime);
        // The player is serialized before the restore so the player can be rebuilt from this state
        // if the restore destroys the player object.
        PlayerData playerSnapshot = player.SerializeAsData() as PlayerData;

        // Then reload the changed levels' LevelData back to the snapshot.
        RestoreChangedLevelsToLastSnapshot(false);

        // This still might happen on Edit Mode level reset.
        if (player == null || player.gameObject == null)
            ResetPlayer(playerSnapshot);

        ClosePauseScreen();
    }

    /// <summary>
    /// Length is set to 0 so the player fits at any point. The target street is the one closest to
    /// the given local point, and the position along it comes from that same point.
    /// </summary>
    void Debug_TeleportPlayerToPosInCurrentLevel(Vector2 pos)
    {
        player.SetLength(0f);

        Street street = StreetUtils.GetStreetClosestToLocalPoint(currentLevel, pos);
        float loc = street.GetLocFromPos(pos);

        TeleportPlayerTo(street, loc);
    }

    /// <summary>
    /// The player's length is saved, set to 0 for the teleport, and restored afterwards. The static
    /// world and level to load are also updated, so a later scene load opens this level.
    /// </summary>
    void Debug_TeleportPlayerToLevel(string levelKey)
    {
        Level level = CurrentWorld.GetLevel(levelKey);
        level.SetVisibilityState(VisibilityState.Complete);

        float tempPlayerLength = player.Length;
        player.SetLength(0f);
        TeleportPlayerTo(level.playerStart.MyLocer.Street, level.playerStart.MyLocer.Loc);
        cameraController.ResetPosAndZoom();

        level.OnEditModeEnabledOrDisabled();

        GameplaySnapshotController.SetWorldAndLevelToLoad(level.WorldIndex, level.LevelKey);
        player.SetLength(tempPlayerLength);
    }

    public void DeleteLevelSnapshot(int worldIndex, string levelKey) { snapshotController.DeleteLevelSnapshot(worldIndex, levelKey); }
    /// <summary>
    /// Deletes every level snapshot in the world, then its saved player data, and then reloads
    /// player data for the world with an empty level key.
    /// </summary>
    public void DeleteAllWorldSnapshotData(int worldIndexToDelete)
    {
        World world = GetWorld(worldIndexToDelete);
        foreach (string levelKey in world.Levels.Keys)
            DeleteLevelSnapshot(worldIndexToDelete, levelKey);

        GameplaySnapshotController.DeletePlayerDataSnapshotStatic(worldIndexToDelete);
        snapshotController.LoadAndSetSnapshotPlayerData(worldIndexToDelete, string.Empty);
    }

    /// <summary>
    /// Copies only the two time-spent stats from the live level into its snapshot entry and
    /// overwrites that entry. Other live changes are not saved by this. Levels with no snapshot
    /// entry are skipped.
    /// </summary>
    void ResaveLevelDataSnapshotWithUpdatedStats(Level level)
    {
        if (level == null)
            return;

        int worldIndex = level.WorldIndex;
        string levelKey = level.LevelKey;

        WorldSnapshotData worldSnapshotData = snapshotController.GetSnapshotData(worldIndex);
        if (worldSnapshotData.levelDatas.ContainsKey(levelKey))
        {
            LevelData levelData = worldSnapshotData.levelDatas[levelKey];
            levelData.timeSpentInLevel = level.LevelDataRef.timeSpentInLevel;
            levelData.timeSpentInLevelBeforeCollectedStar = level.LevelDataRef.timeSpentInLevelBeforeCollectedStar;

            snapshotController.OverwriteSnapshotOfLevelData(levelData);
        }
    }

    /// <summary>
    /// The prefab is loaded on each call. playerB gets fresh data built from the level's
    /// playerBStart, with the same world and level as player and the start's length and position.
    /// This needs currentLevel to be non-null.
    /// </summary>
    void ResetPlayer(PlayerData playerData)
    {
        var prefab = (GameObject)Resources.Load("Prefabs/Props/Player");
        DestroyPlayer();

        player = Instantiate(prefab).GetComponent<Player>();
        player.Initialize(this, playerData, 0);

        // Clear playerB and possibly re-instantiate it.
        DestroyPlayerB();
        if (currentLevel.playerBStart != null)
        {
            playerB = Instantiate(prefab).GetComponent<Player>();
            PlayerData playerBData = new PlayerData();
            playerBData.currentLevelKey = playerData.currentLevelKey;
            playerBData.currentWorldIndex = playerData.currentWorldIndex;
            playerBData.length = currentLevel.playerBStart.PlayerLength;
            playerBData.pos = currentLevel.playerBStart.Pos;
            playerB.Initialize(this, playerBData, 1);
        }
    }

    /// <summary>
    /// The default of -1 means no override, so the delay comes from GetSafeToSaveDelay.
    /// </summary>
    void SaveCurrentSnapshotInAMomentIfAllowed(float delayOverride = -1f) { StartCoroutine(SaveCurrentSnapshotInAMomentIfAllowedCoroutine(delayOverride)); }
    IEnumerator SaveCurrentSnapshotInAMomentIfAllowedCoroutine(float delayOverride)
    {
        // The save-block flag is checked after this wait, so a death during the same frame still
        // prevents queuing.
        yield return new WaitForEndOfFrame(); // Let the level's drawn, etc., before making the snapshot.

        if (!CannotSaveSnapshotsUntilReload)
        {
            currentLevel.OnSomethingSaveworthyChanged();
            // Each call queues a new snapshot and restarts the countdown, so when calls overlap
            // the last one wins. For example, a padkey take queues with 1.1, and the Update
            // countdown commits it about 1.1 scaled seconds later.
            snapshotController.SetQueuedSnapshotOfPlayerAndChangedLevels(player, CurrentWorld);
            timeUntilTryToSaveQueuedSnapshot = GetSafeToSaveDelay();
            
            if (delayOverride >= 0f)
                timeUntilTryToSaveQueuedSnapshot = delayOverride;
            
            if (timeUntilTryToSaveQueuedSnapshot == 0f)
                TryToSaveQueuedSnapshot();
        }
    }

    /// <summary>
    /// The save block is checked again at commit time. If the player died during the countdown, the
    /// queued snapshot is cleared instead of written.
    /// </summary>
    void TryToSaveQueuedSnapshot()
    {
        bool _canSaveSnapshot = true;
        if (CannotSaveSnapshotsUntilReload)
            _canSaveSnapshot = false;

        if (_canSaveSnapshot)
            snapshotController.SaveQueuedWorldSnapshot(CurrentWorld);

        else
            snapshotController.ClearQueuedWorldSnapshot();

        timeUntilTryToSaveQueuedSnapshot = -1f;
        UpdateResetButtonActionAvailable();
    }

    public void CycleControllerType() { inputManager.CycleControllerType(); }

    /// <summary>
    /// Sums the three star counts over all twelve worlds and adds one regular star for the giant
    /// star. For example, 40 regular stars across the worlds plus the giant star gives 41. The
    /// totals are stored per save slot only outside challenge mode, but the event fires in every
    /// mode.
    /// </summary>
    void UpdateStarsCollectedTotals()
    {
        int numStarsRegular = 0;
        int numStarsSecret = 0;
        int numStarsNotYours = 0;

        for (int i = 0; i < worlds.Length; i++)
        {
            numStarsRegular += worlds[i].NumStarsCollectedRegular;
            numStarsSecret += worlds[i].NumStarsCollectedSecret;
            numStarsNotYours += worlds[i].NumStarsCollectedNotYours;
        }

        // Special One.
        numStarsRegular += (dataManager.starStatuses.IsGiantStarCollected) ? 1 : 0;

        if (!ChallengeModeController.IsChallengeMode)
        {
            int saveSlotIndex = dataManager.CurrentSaveSlotIndex;
            StarsStatuses.SetTotalStarsCollectedRegular(saveSlotIndex, numStarsRegular);
            StarsStatuses.SetTotalStarsCollectedSecret(saveSlotIndex, numStarsSecret);
            StarsStatuses.SetTotalStarsCollectedNotYours(saveSlotIndex, numStarsNotYours);
        }

        GameManagers.Instance.EventManager.OnStarsCollectedTotalsChanged(numStarsRegular, numStarsSecret, numStarsNotYours);
    }

    public void ClosePauseScreen()
    {
        pauseScreenRef.CloseCompletely();
    }

    // Not valid for use with carts that use LENGTH currently.
    public void TeleportCart(Cart cart, int worldIndexTo, string levelKeyTo)
    {
        Level levelFrom = cart.Head.Street.GetLevelRef();
        Level levelTo = GetWorld(worldIndexTo).GetLevel(levelKeyTo);

        if (cart.joints.Count > 1)
        {
            Debug.LogError("Yo! A cart with LENGTH is trying to use a CartTeleporter. This is not currently supported.");
            return;
        }

        if (levelTo == null)
        {
            Debug.LogError("Whoops; we're trying to teleport a cart to a level that doesn't exist (World " + worldIndexTo + ", " + levelKeyTo + ").");
            return;
        }

        // Force CartTeleporter loc update...
        if (!levelTo.HasAddedNonStreetContents)
            levelTo.SetVisibilityState(VisibilityState.Complete);

        // Only the destination level's first CartTeleporter is used.
        CartTeleporter ct = levelTo.cartTeleporters.Count > 0 ? levelTo.cartTeleporters[0] : null;
        if (ct == null)
        {
            Debug.LogWarning("Oops, we're trying to teleport a cart " + cart.GetType() + " from " + levelFrom.LevelKey + " to " + levelTo.LevelKey + ", but there's no cartTeleporters in the latter level!");
            return;
        }

        // Having multiple Carts occupy the same Loc will make them all attempt to spawn in at the same dir and position, so offset them.
        float loc = ct.MyLocer.Loc;
        // The exit direction falls back to the cart's speed sign when the teleporter's ExitDir is
        // 0. For example, loc 5 with ExitDir 0 and SpeedSign -1 places the cart at 4.9999 heading
        // -1.
        int dir = ct.ExitDir != 0 ? ct.ExitDir : cart.SpeedSign;
        loc += dir * .0001f;

        cart.TeleportToStreet(ct.MyLocer.Street, loc, dir);

        // Both levels are marked as changed so the next snapshot captures the cart leaving one
        // level and arriving in the other.
        levelFrom.OnSomethingSaveworthyChanged();
        levelTo.OnSomethingSaveworthyChanged();
    }

    /// <summary>
    /// EnemyData is tested first, so data matching both types goes into enemyDatas. Any other
    /// CartData type is only logged.
    /// </summary>
    void AddCartDataToLevelData(LevelData levelData, CartData cartData)
    {
        if (cartData is EnemyData)
            levelData.enemyDatas.Add(cartData as EnemyData);

        else if (cartData is CartEchoData)
            levelData.cartEchoDatas.Add(cartData as CartEchoData);

        else
            Debug.LogError("Unable to add cartData " + cartData.GetType() + " to LevelData " + levelData.LevelKey + ".");
    }

    public void DeleteSaveDataOfAllFinaleLevelsInWorldAndReloadLevels(World world) { snapshotController.DeleteSaveDataOfAllFinaleLevelsInWorldAndReloadLevels(world); }
    /// <summary>
    /// Both callbacks write the same flag and recompute the time scale at once, so losing focus or
    /// pausing freezes the game immediately.
    /// </summary>
    void OnApplicationFocus(bool _hasFocus) { applicationHasFocus = _hasFocus; UpdateTimeScale(); }
    void OnApplicationPause(bool _pauseStatus) { applicationHasFocus = !_pauseStatus; UpdateTimeScale(); }

    /// <summary>
    /// For the player, this updates the current level on every entry. The save check after that
    /// skips cases with no real level change and skips echo carts, and GameProperties decides per
    /// cart and level pair whether to queue a snapshot.
    /// </summary>
    public void OnCartEnteredLevel(Cart cart, Level levelEntered, Level levelExited)
    {
        if (cart == player)
            OnPlayerEnterLevel(levelEntered);

        if (levelExited == null || levelExited == levelEntered)
            return;

        // We don't care about enter events for copies.
        if (cart is CartEcho)
            return;

        if (!CannotSaveSnapshotsUntilReload && GameProperties.DoSaveSnapshotWhenCartEntersLevel(cart, levelEntered, levelExited))
            SaveCurrentSnapshotInAMomentIfAllowed();
    }

    public void OnCartExitedLevel(Level level, Cart cart) { }

    void OnPlayerEnterLevel(Level level) { SetCurrentLevel(level); }

    /// <summary>
    /// The key-specific adjustment runs first. A snapshot is queued only for unlocks in the
    /// player's current level that GameProperties marks as save points.
    /// </summary>
    void OnCoverupChannelUnlocked(Level level, int channel)
    {
        FudgeEvent_CoverupChannelUnlocked(level, channel);

        if (level == currentLevel && GameProperties.DoSaveSnapshotWhenCoverupChannelUnlocked(currentLevel))
            SaveCurrentSnapshotInAMomentIfAllowed();
    }

    /// <summary>
    /// Every cart death also checks whether the player is now in a known trapped state.
    /// </summary>
    void OnCartDied(Level level, Cart cart)
    {
        if (cart.IsFinaleFriend)
            FinaleFriendDied(cart);

        // Better to instantaneously reload if a player just died via Carts anyway.
        LevelUtils.DispatchEventIfPlayerInKnownTrappedScenario(currentLevel, player);
    }
    /// <summary>
    /// The death counts only when a killer prop is recorded and that prop is not an invisible
    /// EnemyGate. Otherwise no state changes, but the mobile pause button visibility is still
    /// refreshed.
    /// </summary>
    void FinaleFriendDied(Cart finaleFriend)
    {
        bool doAssumeDeath = true;

        if (finaleFriend.PropThatKilledMe == null)
            doAssumeDeath = false;
        if (finaleFriend.PropThatKilledMe is EnemyGate && (finaleFriend.PropThatKilledMe as EnemyGate).IsInvisible)
            doAssumeDeath = false;

        if (doAssumeDeath)
        {
            // The flag is set before the reset action is recomputed because
            // GetResetButtonActionAvailable takes isFinaleFriendDead as an input.
            isFinaleFriendDead = true;
            UpdateResetButtonActionAvailable();
            SetCannotSaveSnapshotsUntilReload(true);
            cameraController.OnFinaleFriendDied();
            GameManagers.Instance.VibrationManager.Vibrate(0.09f);
        }
        GameManagers.Instance.EventManager.UpdatePauseButtonMobileVisibility();
    }

    /// <summary>
    /// A reset hold that is in progress is released first so it cannot complete after the death.
    /// The reset action is then recomputed and saving is blocked until the next reload.
    /// </summary>
    void OnPlayerDied(Level _currentLevel)
    {
        if (timeHeldResetButton >= 0)
            OnButtonUp_ResetLevel();

        UpdateResetButtonActionAvailable();
        SetCannotSaveSnapshotsUntilReload(true);

        GameManagers.Instance.VibrationManager.Vibrate(0.13f);
    }

    void OnPlayerLeaveOneWayStreetToNonOneWayStreet()
    {
        LevelUtils.DispatchEventIfPlayerInKnownTrappedScenario(currentLevel, player);
    }

    void OnStarCollected(Star starCollected)
    {
        UpdateStarsCollectedTotals();

        // Special case: 0.2f because using new UpdateCanSaveToPlayerPrefs() approach, OnPlayerLeaveLevel is no longer allowed to make a snapshot; so by the time the next level was loaded we would not have made the "level reward snapshot" savestate.
        if (starCollected.DoSaveSnapshotWhenCollected)
            SaveCurrentSnapshotInAMomentIfAllowed(.2f);
    }

    /// <summary>
    /// Reads the padkey the cart now holds, so it must be non-null when this event fires.
    /// </summary>
    void OnCartTakePadkey(Level level, Cart cart)
    {
        Padkey padkey = cart.PadkeyHolding;

        // Save a snapshot
        if (padkey.DoSaveSnapshotWhenTaken)
            SaveCurrentSnapshotInAMomentIfAllowed(1.1f);
    }

    /// <summary>
    /// Marks the world's data as ended and moves its saved player data to the world's starting
    /// level.
    /// </summary>
    public void OnReachWorldEnd(int worldIndex)
    {
        GetWorld(worldIndex).WorldDataRef.OnReachWorldEnd();
        GameplaySnapshotController.SetPlayerDataSnapshotInStartingLevelOfCompletedWorld(worldIndex);
    }

    /// <summary>
    /// Saving to PlayerPrefs is allowed only when no cart is recording input snapshots, saving is
    /// not blocked, the level is not a finale level, no friend-victory sequence is running and the
    /// game is not in challenge mode.
    /// </summary>
    public void UpdateCanSaveToPlayerPrefs()
    {
        bool _areAnyCartsRecordingTheirInputSnapshot    = CurrentWorld.AreAnyCartsRecordingInputSnapshots();
        bool _isFinaleLevel                             = currentLevel != null && currentLevel.IsFinaleLevel;

        snapshotController.CanSaveToPlayerPrefs         = !_areAnyCartsRecordingTheirInputSnapshot && !cannotSaveSnapshotsUntilReload && !_isFinaleLevel && !friendVictoriesControllerRef.IsSequenceActive() && !ChallengeModeController.IsChallengeMode;
    }

    /// <summary>
    /// Key input is read before the reset countdown, so a release in this frame clears
    /// isButtonHeld_ResetLevel before UpdateResetLevelCountdown could add more hold time.
    /// </summary>
    void Update()
    {
        // FlexibleUpdateInputManager is called in FixedUpdate when timeScale == 1.
        // Otherwise FixedUpdate may no longer be called - so to keep inputs responsive, we call it in Update instead.
        if(Time.timeScale != 1)
            FlexibleUpdateInputManager();

        UpdateQueuedSnapshotCountdown();
        UpdateTimeScale();
        UpdateCursor();

        RegisterKeyInputs();
        RegisterMouseInputs();

        MaybeReloadIfPlayerOutOfCameraViewRect();
        UpdateResetLevelCountdown();
    }

    void FixedUpdate()
    {
        if (Time.timeScale == 1)
            FlexibleUpdateInputManager();
    }

    /// <summary>
    /// Only acts while the finale friend is dead. It reads player.GlobalPos, so a player must exist
    /// then.
    /// </summary>
    void MaybeReloadIfPlayerOutOfCameraViewRect()
    {
        if (isFinaleFriendDead && !cameraController.ViewRect_Actual.Contains(player.GlobalPos))
            ApplyResetButtonAction();
    }

    void UpdateResetLevelCountdown()
    {
        if (isButtonHeld_ResetLevel)
            OnButtonHeld_ResetLevel();
    }

    /// <summary>
    /// Counts down with scaled delta time, so the countdown stops while the time scale is 0, for
    /// example when paused. At 60 fps and full speed, a 0.2 second delay takes about 12 frames.
    /// </summary>
    void UpdateQueuedSnapshotCountdown()
    {
        if (timeUntilTryToSaveQueuedSnapshot >= 0)
        {
            timeUntilTryToSaveQueuedSnapshot -= Time.deltaTime;
            if (timeUntilTryToSaveQueuedSnapshot <= 0)
                TryToSaveQueuedSnapshot();
        }
    }

    /// <summary>
    /// While the pause screen is open, each call halves the time scale and snaps it to 0 below
    /// 0.05. Starting from 1, five calls go 0.5, 0.25, 0.125, 0.0625, 0.03125 and then reach 0.
    /// Otherwise the scale follows the camera's gameplay view amount: 0.995 gives 0.5, 0.99 or less
    /// gives 0, and 1 gives full speed.
    /// </summary>
    public void UpdateTimeScale()
    {
        // Update forced pauses (like when the pause view is open).
        if (pauseScreenRef.IsOpen)
        {
            Time.timeScale += (0 - Time.timeScale) / 2f;
            if (Time.timeScale < .05f)
                Time.timeScale = 0;
        }
        // Gameplay update
        else
        {
            float viewAmount = cameraController.GetViewAmountGameplay_ViaViewRect();
            Time.timeScale = Mathf.InverseLerp(0.99f, 1f, viewAmount);
        }

        // Edit mode, lost focus, the debug freeze, or a world in its first frame all override the
        // result with 0.
        if (IsEditMode || !applicationHasFocus || debug_forceTimeScale0 || (CurrentWorld != null && CurrentWorld.FramesSinceCreated == 0))
            Time.timeScale = 0;
    }

    /// <summary>
    /// Skipped when there is no current level, because the mouse position is expressed relative to
    /// that level's local position and scaled by the camera zoom.
    /// </summary>
    void FlexibleUpdateInputManager()
    {
        if (currentLevel == null)
            return;

        inputManager.DependentFlexibleUpdate();
        inputManager.UpdateMousePosRelative(GameCameraPos() - CurrentLevel.transform.localPosition, cameraController.ZoomAmount);
    }

    /// <summary>
    /// Hidden by default and shown in edit mode. In a window it also shows in any frame where the
    /// mouse has moved since the last frame. In fullscreen outside edit mode it stays hidden.
    /// </summary>
    void UpdateCursor()
    {
        Cursor.visible = false;
        if (IsEditMode) Cursor.visible = true;
        if (!Screen.fullScreen && Input.mousePosition != pmousePosition)
            Cursor.visible = true;
        pmousePosition = Input.mousePosition;
    }

    void RegisterKeyInputs()
    {
        bool ctrl   = Input.GetKey(KeyCode.RightControl)    || Input.GetKey(KeyCode.LeftControl);
        bool shift  = Input.GetKey(KeyCode.RightShift)      || Input.GetKey(KeyCode.LeftShift);
        bool alt    = Input.GetKey(KeyCode.RightAlt)        || Input.GetKey(KeyCode.LeftAlt);

        // When any-button reload is the current action and its 0.36 second grace period has
        // passed, any key reloads and no other input is handled this frame. For example, if the
        // action was set at unscaled time 10.0, keys count from 10.36.
        if (Input.anyKeyDown && resetButtonActionAvailable == ResetButtonActions.ReloadImmediatelyFromAnyButton && Time.unscaledTime > timeWhenCanReloadFromAnyButton)
        {
            ReloadGameFromPreviousSnapshot();
            return;
        }

        // Special instance: When you press Cancel while in a ChallengeMode timer countdown, the Challenge Mode menu pops up instead of the regular pause screen.
        if (inputManager.GetButtonDown_Cancel() && ChallengeModeController.IsChallengeMode && ChallengeModeController.CurrentState == ChallengeModeController.ChallengeModeState.PreCountdown)
        {
            OpenChallengeModeMenu();
            return;
        }

        // Regular Pause Button press.
        if (inputManager.GetButtonDown_Pause())
            OnButtonDown_Pause();

        else if (!ctrl && !shift & !alt)
        {
            if (inputManager.GetButtonDown_Cancel())
                OnButtonDown_Cancel();
            if (inputManager.GetButtonDown_ResetLevel() && Time.timeScale > .1f)
                OnButtonDown_ResetLevel();
            else if (inputManager.GetButtonUp_ResetLevel())
                OnButtonUp_ResetLevel();
        }

        // Debug Input Controls.
        if (GameProperties.AllowDebugCommands)
        {
            // The debug keys below are read in the same frame as the regular pause and reset
            // handling above. Keys read with GetKey repeat every frame while held, and with Alt
            // the digits and Minus select worlds 0 to 10.
            if (ctrl)
            {
                if (alt) { }
                else if (shift)
                {
                    if (Input.GetKeyDown(KeyCode.E)) AddCharacterEyesToEverything();
                    else if (Input.GetKeyDown(KeyCode.V)) Debug_VisitAllLevelsConnectedToStart();
                }
                else
                {
                    if (Input.GetKeyDown(KeyCode.J)) OpenLevelJump();
                    else if (Input.GetKeyDown(KeyCode.M)) OpenMapEditor();
                    else if (Input.GetKeyDown(KeyCode.O)) { GameObject[] foo = FindObjectsOfType(typeof(GameObject)) as GameObject[]; Debug.Log(foo.Length); }
                    else if (Input.GetKeyDown(KeyCode.R)) ResetCurrentLevelSnapshotDataAndReloadWorld();
                    else if (Input.GetKey(KeyCode.X)) cameraController.Debug_MultiplyZoomAmount(0.96f);
                    else if (Input.GetKey(KeyCode.Z)) cameraController.Debug_MultiplyZoomAmount(1.04f);
                    else if (Input.GetKey(KeyCode.C)) cameraController.ResetPosAndZoom();
                }
            }
            else if (shift) { }
            else if (alt)
            {
                if (Input.GetKeyDown(KeyCode.L)) Debug_JumpToLastLevelInWorld();
                else if (Input.GetKeyDown(KeyCode.N)) challengeModeController.PlayNextChallenge();
                else if (Input.GetKeyDown(KeyCode.LeftArrow)) Debug_JumpToConnectingLevel_Left();
                else if (Input.GetKeyDown(KeyCode.RightArrow)) Debug_JumpToConnectingLevel_Right();
                else if (Input.GetKeyDown(KeyCode.DownArrow)) Debug_JumpToConnectingLevel_Down();
                else if (Input.GetKeyDown(KeyCode.UpArrow)) Debug_JumpToConnectingLevel_Up();
                else if (Input.GetKeyDown(KeyCode.Alpha0)) Debug_JumpToWorld(0);
                else if (Input.GetKeyDown(KeyCode.Alpha1)) Debug_JumpToWorld(1);
                else if (Input.GetKeyDown(KeyCode.Alpha2)) Debug_JumpToWorld(2);
                else if (Input.GetKeyDown(KeyCode.Alpha3)) Debug_JumpToWorld(3);
                else if (Input.GetKeyDown(KeyCode.Alpha4)) Debug_JumpToWorld(4);
                else if (Input.GetKeyDown(KeyCode.Alpha5)) Debug_JumpToWorld(5);
                else if (Input.GetKeyDown(KeyCode.Alpha6)) Debug_JumpToWorld(6);
                else if (Input.GetKeyDown(KeyCode.Alpha7)) Debug_JumpToWorld(7);
                else if (Input.GetKeyDown(KeyCode.Alpha8)) Debug_JumpToWorld(8);
                else if (Input.GetKeyDown(KeyCode.Alpha9)) Debug_JumpToWorld(9);
                else if (Input.GetKeyDown(KeyCode.Minus)) Debug_JumpToWorld(10);
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.F)) cameraController.ToggleIsManualCameraControl();
                else if (Input.GetKeyDown(KeyCode.T)) LevelUtils.DispatchEventIfPlayerInKnownTrappedScenario(currentLevel, player);
                else if (Input.GetKeyDown(KeyCode.N)) Debug_ToggleStreetNamesVisibility();
                else if (Input.GetKeyDown(KeyCode.K)) SaveCurrentSnapshotInAMomentIfAllowed(0f);
                else if (Input.GetKeyDown(KeyCode.L)) ReloadGameFromPreviousSnapshot();
                else if (Input.GetKeyDown(KeyCode.P)) debug_forceTimeScale0 = !debug_forceTimeScale0;
            }
        }
    }

    /// <summary>
    /// A right click logs the level-relative mouse position. With debug commands on, holding the
    /// middle button teleports the living player there on every frame.
    /// </summary>
    void RegisterMouseInputs()
    {
        if (Input.GetMouseButtonDown(1))
            Debug.Log("MousePosLocal: " + inputManager.MousePosRelative);

        if (GameProperties.AllowDebugCommands && Input.GetMouseButton(2) && IsPlayerAlive())
            Debug_TeleportPlayerToPosInCurrentLevel(inputManager.MousePosRelative);
    }

    void OnButtonDown_Cancel()
    {
        pauseScreenRef.OnButtonDown_Cancel();
    }

    /// <summary>
    /// In the credits level, pause exits to the main menu instead of pausing. Otherwise it opens
    /// the pause screen only when pausing is allowed, and also ends any reset hold in progress.
    /// </summary>
    public void OnButtonDown_Pause()
    {
        if (IsCreditsLevel())
            ExitCreditsLevelToMainMenu();

        else if (CanPauseGame())
        {
            pauseScreenRef.OnButtonDown_Pause();

            // If you're holding down the Reset Level button, then also hit "Pause," release Reset Level.
            if (isButtonHeld_ResetLevel)
                OnButtonUp_ResetLevel();
        }
    }

    /// <summary>
    /// Recomputes the action first and ignores the press when it is None. Otherwise a hold starts
    /// at 0. While saving is blocked, as after a death, the action is applied at once without the
    /// hold.
    /// </summary>
    public void OnButtonDown_ResetLevel()
    {
        UpdateResetButtonActionAvailable();
        if (resetButtonActionAvailable == ResetButtonActions.None)
            return;

        timeHeldResetButton = 0;
        isButtonHeld_ResetLevel = true;

        GameManagers.Instance.EventManager.OnResetButtonDown(resetButtonActionAvailable);

        if (CannotSaveSnapshotsUntilReload)
            ApplyResetButtonAction();
    }

    /// <summary>
    /// Release only cancels the hold and notifies listeners. It never applies the reset action.
    /// </summary>
    public void OnButtonUp_ResetLevel()
    {
        UpdateResetButtonActionAvailable();

        timeHeldResetButton = -1f;
        isButtonHeld_ResetLevel = false;

        GameManagers.Instance.EventManager.OnResetButtonUp();
    }

    /// <summary>
    /// Counts unscaled time so the hold still advances when the time scale is 0. At 60 fps it
    /// passes 0.9 seconds after about 55 frames. The hold state is cleared before the action is
    /// applied so it cannot fire twice.
    /// </summary>
    void OnButtonHeld_ResetLevel()
    {
        UpdateResetButtonActionAvailable();
        if (resetButtonActionAvailable == ResetButtonActions.None)
            return;

        timeHeldResetButton += Time.unscaledDeltaTime;
        GameManagers.Instance.EventManager.OnResetButtonHeld(timeHeldResetButton);
        if (timeHeldResetButton > RESET_LEVEL_BUTTON_HOLD_DURATION)
        {
            isButtonHeld_ResetLevel = false;
            timeHeldResetButton = -1f;
            ApplyResetButtonAction();
        }
    }

    /// <summary>
    /// Maps each action to its operation. ReloadImmediatelyFromAnyButton and ReloadPreviousSnapshot
    /// both reload the saved snapshot.
    /// </summary>
    void ApplyResetButtonAction()
    {
        if (resetButtonActionAvailable == ResetButtonActions.None)
            return;

        if (resetButtonActionAvailable == ResetButtonActions.ResetCurrentLevel)
            ResetCurrentLevelSnapshotDataAndReloadWorld();

        else if (resetButtonActionAvailable == ResetButtonActions.ReloadPreviousSnapshot || resetButtonActionAvailable == ResetButtonActions.ReloadImmediatelyFromAnyButton)
            ReloadGameFromPreviousSnapshot();

        else if (resetButtonActionAvailable == ResetButtonActions.ResetEntireFinale)
            ResetEntireFinaleAndStartAtFinaleStart();

        else
            Debug.LogWarning("Unrecognized resetButtonActionAvailable: " + resetButtonActionAvailable);
    }

    /// <summary>
    /// Works on the level named in the saved player data, which may not be currentLevel. It deletes
    /// that level's snapshot and the player data saved there, then reloads. The reload finishes on
    /// a later frame, so analytics sees the player's state from before the reload.
    /// </summary>
    public void ResetCurrentLevelSnapshotDataAndReloadWorld()
    {
        PlayerData playerData = snapshotController.GetSnapshotPlayerData(currentWorldIndex, string.Empty);
        int playerWorldIndex = playerData.currentWorldIndex;
        string playerLevelKey = playerData.currentLevelKey;

        DeleteLevelSnapshot(playerWorldIndex, playerLevelKey);
        snapshotController.DeletePlayerDataSnapshotFromPlayerPrefsIfInLevel(playerWorldIndex, playerLevelKey);

        ReloadGameFromPreviousSnapshot();

        GameManagers.Instance.AnalyticsManager.OnResetLevel(playerWorldIndex, playerLevelKey, (player != null ? player.IsInKnownTrappedScenario : false));
    }

    /// <summary>
    /// Saving to prefs is turned off before the level is left and the slot erased.
    /// SetCurrentLevel(null) returns before it would recompute that setting, so saving stays off
    /// until the game scene reopens.
    /// </summary>
    public void EraseSaveSlotAndRestartGame()
    {
        snapshotController.CanSaveToPlayerPrefs = false;
        SetCurrentLevel(null);
        dataManager.EraseSaveSlot(dataManager.CurrentSaveSlotIndex);
        dataManager.ReloadWorldDatas();
        OpenGameplayScene();
    }

    /// <summary>
    /// freshLevel is the level named in the saved player data, while currentLevel is the live one.
    /// When the result is any-button reload, a 0.36 second grace period starts before keys count.
    /// </summary>
    void UpdateResetButtonActionAvailable()
    {
        PlayerData playerData = snapshotController.GetSnapshotPlayerData(currentWorldIndex, string.Empty);
        Level freshLevel = GetWorld(playerData.currentWorldIndex).GetLevel(playerData.currentLevelKey);

        // Use currentLevel's LevelData, not what was loaded from the snapshot.
        resetButtonActionAvailable = GameProperties.GetResetButtonActionAvailable( currentWorldIndex
                                    , currentLevel, freshLevel
                                    , player
                                    , sequenceController.IsPausingProhibited, isFinaleFriendDead);

        if (resetButtonActionAvailable == ResetButtonActions.ReloadImmediatelyFromAnyButton)
            timeWhenCanReloadFromAnyButton = Time.unscaledTime + 0.36f;
    }

    /// <summary>
    /// Deletes all finale save data in the current world and restarts at that world's finale start
    /// key from GameProperties.
    /// </summary>
    void ResetEntireFinaleAndStartAtFinaleStart()
    {
        snapshotController.DeleteSaveDataOfAllFinaleLevelsInWorldAndReloadLevels(CurrentWorld);
        StartGameAtLevel(currentWorldIndex, GameProperties.GetFinaleStartLevelKey(currentWorldIndex));
    }

    void OpenScene(string sceneName) { StartCoroutine(OpenSceneWithLoadingFeedbackCoroutine(sceneName)); }

    /// <summary>
    /// Shows a black scrim and blur, waits one frame so they appear, and writes PlayerPrefs to disk
    /// before the scene changes.
    /// </summary>
    IEnumerator OpenSceneWithLoadingFeedbackCoroutine(string sceneName)
    {
        fullScrimRef.Show(Color.black, 0.5f, true);
        cameraController.BlurScreenForLoading();
        yield return null;

        PlayerPrefs.Save();
        SceneManager.LoadScene(sceneName);
    }

    public void OpenChallengeModeMenu()
    {
        OpenScene("ChallengeModeMenuScene");
    }

    /// <summary>
    /// The current song is kept before reloading the game scene.
    /// </summary>
    public void OpenGameplayScene()
    {
        musicControllerRef.PreserveCurrentSongToNextScene();
        OpenScene("GameScene");
    }

    void OpenLevelJump()
    {
        OpenScene("LevelJumpScene");
    }

    void OpenMapEditor()
    {
        OpenScene("MapEditorScene");
    }

    public void OpenMainMenu()
    {
        OpenScene("MainMenuScene");
    }

    /// <summary>
    /// A fade already running is left alone. The scene change still waits the full duration,
    /// measured in unscaled time so it works while paused.
    /// </summary>
    void OpenMainMenuWithFadeOut(float fadeToBlackDuration)
    {
        if (!fullScrimRef.IsFading)
            fullScrimRef.FadeFromAtoB(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), fadeToBlackDuration, true);

        StartCoroutine(DelayedOpenSceneCoroutine(fadeToBlackDuration, "MainMenuScene"));
    }

    IEnumerator DelayedOpenSceneCoroutine(float delay, string sceneName)
    {
        float unscaledTimeWhenOpenScene = Time.unscaledTime + delay;
        while (Time.unscaledTime <= unscaledTimeWhenOpenScene)
            yield return null;
        OpenScene(sceneName);
    }

    /// <summary>
    /// Starts at the level key "untitled" in the current world.
    /// </summary>
    public void CreateAndEnterNewEmptyLevel()
    {
        StartGameAtLevel(currentWorldIndex, "untitled");
    }

    void AddCharacterEyesToEverything()
    {
        CurrentWorld.AddCharacterEyesToEverything();
    }

    /// <summary>
    /// In the credits level, any move of the head from one street to a different one exits to the
    /// main menu. The first street assignment, which has a null previous street, does not.
    /// </summary>
    void PlayerSetHeadStreetSpecialEvents(Street previousStreet, Street street)
    {
        if (IsCreditsLevel() && previousStreet != null && previousStreet != street)
            ExitCreditsLevelToMainMenu();
    }

    void ExitCreditsLevelToMainMenu()
    {
        if (IsCreditsLevel())
            OpenMainMenuWithFadeOut(2f);
    }

    void FudgeEvent_CoverupChannelUnlocked(Level level, int channel)
    {
        // Arbitrary, but might be related to floating point limitations.
        if (level.LevelKey == "finaleMultiplicity" || level.LevelKey == "finaleFourSyncUp1")
            LevelUtils.FudgeLogic_MakeAllEnemySpeedsNegative(level);
    }

    /// <summary>
    /// Applies only to finale levels in world index 6. If a connection at either end of the
    /// player's head street leads to a segue street, with the start end checked first, the echo
    /// finale friend is moved as if it had followed the player. This happens only when
    /// GameProperties says the current finale level directly precedes that destination.
    /// </summary>
    void ResetEchoFinaleFriendFromSimulatedSnapshot()
    {
        if (currentWorldIndex != 6 || !currentLevel.IsFinaleLevel)
            return;

        StreetConnection connectionStart = player.Head.Street.GetBestFitConnectionStart(player);
        StreetConnection connectionEnd = player.Head.Street.GetBestFitConnectionEnd(player);

        Street streetStart = connectionStart == null ? null : connectionStart.OtherStreet;
        Street streetEnd = connectionEnd == null ? null : connectionEnd.OtherStreet;

        SegueStreet simulatedSegueStreet = null;
        if (streetStart is SegueStreet)
            simulatedSegueStreet = streetStart as SegueStreet;
        else if (streetEnd is SegueStreet)
            simulatedSegueStreet = streetEnd as SegueStreet;

        if (simulatedSegueStreet != null)
        {
            CartEcho cart = CurrentWorld.GetEchoFinaleFriend();
            if (cart != null)
            {
                Level levelTo = GetLevel(simulatedSegueStreet.OtherWorldIndex, simulatedSegueStreet.OtherLevelKey);
                if (GameProperties.DoesEchoFinaleLevelDirectlyPrecedeLevel(currentLevel.LevelKey, levelTo.LevelKey))
                    CartUtils.SimulateCartEchoMovementToPlayerBetweenEchoFinaleLevels(currentLevel, levelTo, player, cart);
            }
        }
    }

    /// <summary>
    /// Logs the crash and reports it to analytics when a level is current.
    /// </summary>
    void OnGameSoftCrash()
    {
        Debug.LogError("Soft crash!");

        if (currentLevel != null)
            GameManagers.Instance.AnalyticsManager.OnSoftCrash(currentLevel);
    }

    #region DEBUG SHORTCUTS
    /// <summary>
    /// Previous and next rely on the range check in Debug_JumpToWorld. The empty level key resumes
    /// the player's last level in that world.
    /// </summary>
    public void Debug_JumpToPreviousWorld()             { Debug_JumpToWorld(currentWorldIndex - 1); } // Shortcut used by unity UI.
    public void Debug_JumpToNextWorld()                 { Debug_JumpToWorld(currentWorldIndex + 1); } // Shortcut used by unity UI.
    void Debug_JumpToWorld(int _worldIndex)             { if (_worldIndex < 0 || _worldIndex >= worlds.Length) return; StartGameAtLevel(_worldIndex, string.Empty); }
    void Debug_JumpToLastLevelInWorld()                 { StartGameAtLevel(CurrentWorldIndex, GameProperties.GetLastLevelName(CurrentWorldIndex)); }
    public void Debug_JumpToConnectingLevel_Left()      { Debug_JumpToConnectingLevelInDirection(-1, 0); }
    public void Debug_JumpToConnectingLevel_Right()     { Debug_JumpToConnectingLevelInDirection( 1, 0); }
    public void Debug_JumpToConnectingLevel_Down()      { Debug_JumpToConnectingLevelInDirection( 0, -1); }
    public void Debug_JumpToConnectingLevel_Up()        { Debug_JumpToConnectingLevelInDirection( 0, 1); }

    /// <summary>
    /// Teleports within the world to the first linked level whose position lies in the given
    /// direction. Only the nonzero direction axis can pass. For example, with direction (1,0), a
    /// position difference of (12,-3) passes because 12 times 1 is greater than 0.
    /// </summary>
    void Debug_JumpToConnectingLevelInDirection(int dirX, int dirY)
    {
        string levelKey = currentLevel.LevelKey;
        for (int i = 0; i < CurrentWorldData.LevelLinkDatas.Count; i++)
        {
            LevelLinkData levelLink = CurrentWorldData.LevelLinkDatas[i];
            if (levelLink.DoesLinkLevel(levelKey))
            {
                string otherLevelKey = levelLink.OtherKey(levelKey);
                Vector2 srcLevelPos = CurrentWorldData.LevelDatas[levelKey].AbsolutePos;
                Vector2 otherLevelPos = CurrentWorldData.LevelDatas[otherLevelKey].AbsolutePos;
                Vector2 dif = otherLevelPos - srcLevelPos;

                if (dif.x * dirX > 0 || dif.y * dirY > 0)
                {
                    Debug_TeleportPlayerToLevel(otherLevelKey);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Flips the shared flag and applies it to every object tagged STREET, each of which must have
    /// a StreetBody component.
    /// </summary>
    public void Debug_ToggleStreetNamesVisibility()
    {
        dataManager.Debug_doShowStreetNames = !dataManager.Debug_doShowStreetNames;
        GameObject[] streetBodies = GameObject.FindGameObjectsWithTag(Tags.STREET);
        for (int i = 0; i < streetBodies.Length; i++)
            streetBodies[i].GetComponent<StreetBody>().SetDebugDrawerVisibility(dataManager.Debug_doShowStreetNames);
    }

    void Debug_VisitAllLevelsConnectedToStart()
    {
        StartCoroutine(Debug_VisitAllLevelsConnectedToStartCoroutine());
    }

    /// <summary>
    /// Reloads, marks every unvisited level connected to the start as visited and fully visible,
    /// saves a snapshot with no delay once the levels have drawn, and after 0.3 real seconds
    /// reloads from that new snapshot.
    /// </summary>
    IEnumerator Debug_VisitAllLevelsConnectedToStartCoroutine()
    {
        ReloadGameFromPreviousSnapshot();
        yield return new WaitForSecondsRealtime(.05f);

        foreach (Level level in CurrentWorld.Levels.Values)
        {
            if (level.LevelDataRef.isConnectedToStart && !level.HasPlayerBeenHere)
            {
                level.SetHasPlayerBeenHereToTrue();
                level.OnSomethingSaveworthyChanged();
                level.SetVisibilityState(VisibilityState.Complete);
            }
        }
        yield return new WaitForEndOfFrame(); // Let LEVELs finish updating/drawing.

        yield return new WaitForSecondsRealtime(.05f);
        SaveCurrentSnapshotInAMomentIfAllowed(0f);
        yield return new WaitForSecondsRealtime(.3f);
        ReloadGameFromPreviousSnapshot();
    }

    /// <summary>
    /// Only notifies the achievement manager; world and snapshot state are left unchanged.
    /// </summary>
    public void Debug_FakePlayerReachWorldEnd(int index)
    {
        GameManagers.Instance.AchievementManager.OnPlayerReachWorldEnd(index);
    }

    #endregion
}
