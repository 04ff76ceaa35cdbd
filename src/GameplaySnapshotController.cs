/*
 * Keeps a per-world cache of level and player snapshots, stored in PlayerPrefs as JSON and read
 * lazily the first time a world is requested. Gameplay first calls
 * SetQueuedSnapshotOfPlayerAndChangedLevels to capture the player and the changed levels, then
 * SaveQueuedWorldSnapshot to commit that capture into the cache and PlayerPrefs. While
 * CanSaveToPlayerPrefs is false, writes are parked in pending fields and flushed when it becomes
 * true again. Reads fall back to the world's original level data, or to a player built from a
 * level's start data, when no stored snapshot matches, and challenge mode bypasses stored
 * snapshots. Static helpers write or delete player snapshots without an instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameplaySnapshotController : MonoBehaviour
{
    /// <summary>
    /// Filled by SetQueuedSnapshotOfPlayerAndChangedLevels and consumed, then cleared, by
    /// SaveQueuedWorldSnapshot, which dereferences it and so must run only after a capture.
    /// </summary>
    private WorldSnapshotData queuedSnapshotData;

    /// <summary>
    /// We should load this in piecemeal as each world is loaded so we don't have to deserialize a large amount at the start.
    /// </summary>
    private WorldSnapshotData[] snapshotDatas;
    /// <summary>
    /// Level writes deferred while saving is blocked, keyed by level key only, so a later write for
    /// the same key replaces the earlier one before the flush.
    /// </summary>
    private Dictionary<string, LevelData> levelDatasWaitingToSaveToPlayerPrefs;
    /// <summary>
    /// Only one deferred player snapshot is held, so a newer one replaces an older one even from
    /// another world; GetSnapshotPlayerData also prefers it over PlayerPrefs.
    /// </summary>
    private PlayerData playerDataWaitingToSaveToPlayerPrefs;

    private bool canSaveToPlayerPrefs = true;
    public bool CanSaveToPlayerPrefs {
        get {
            return this.canSaveToPlayerPrefs;
        }
        set {
            // Only a change from false to true flushes pending writes; assigning the current value
            // does nothing.
            if ( this.canSaveToPlayerPrefs != value ) {
                this.canSaveToPlayerPrefs = value;
                if ( this.canSaveToPlayerPrefs ) {
                    this.SaveAllDatasWaitingToBeSavedToPlayerPrefs();
                }
            }
        }
    }
    /// <summary>
    /// Seconds before the next scheduled PlayerPrefs.Save; Update counts it down with unscaled
    /// time, so Time.timeScale does not slow it.
    /// </summary>
    private float timeUntilCanNextSave = 0f;

    /// <summary>
    /// Loads a world on first request; Initialize must have run and worldIndex must fit the array.
    /// </summary>
    public WorldSnapshotData GetSnapshotData( int worldIndex ) {
        if ( this.snapshotDatas[worldIndex] == null ) {
            this.LoadWorldSnapshotData( worldIndex );
        }
        return this.snapshotDatas[worldIndex];
    }

    public void Initialize() {
        // The 12 slots start null, so each world loads on its first GetSnapshotData; an index
        // outside 0 to 11 throws IndexOutOfRangeException.
        this.snapshotDatas = new WorldSnapshotData[ 12 ];
        this.levelDatasWaitingToSaveToPlayerPrefs = new Dictionary<string, LevelData>();
        this.playerDataWaitingToSaveToPlayerPrefs = null;

        // The pending collections were just reset, so if the flag was false this flush writes
        // nothing beyond its log line.
        this.CanSaveToPlayerPrefs = true;
    }

    private void Update() {
        if ( this.timeUntilCanNextSave > 0 ) {
            this.timeUntilCanNextSave -= Time.unscaledDeltaTime;
            if ( this.timeUntilCanNextSave <= 0 ) {
                // Clamped so the next delay in PlayerPrefsSaveWithSafeDelay starts from zero
                // rather than a negative value.
                this.timeUntilCanNextSave = 0;
            }
        }
    }

    private void PlayerPrefsSave() {
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Schedules a Save after the remaining delay and then adds 2 seconds, spacing rapid requests:
    /// three calls in one frame from 0 schedule saves at 0, 2 and 4 seconds. Invoke looks the
    /// method up by name, so renaming PlayerPrefsSave breaks this without a compile error.
    /// </summary>
    private void PlayerPrefsSaveWithSafeDelay() {
        this.Invoke( "PlayerPrefsSave", timeUntilCanNextSave );
        this.timeUntilCanNextSave += 2;
    }

    private void LoadWorldSnapshotData( int worldIndex ) {
        // Levels go first because that call creates the WorldSnapshotData the player call writes
        // into; the empty level key accepts a stored player from any level of the world.
        this.LoadAndSetSnapshotLevelDatas( worldIndex );
        this.LoadAndSetSnapshotPlayerData( worldIndex, string.Empty );
    }
    private void LoadAndSetSnapshotLevelDatas( int worldIndex ) {
        this.snapshotDatas[worldIndex] = new WorldSnapshotData();

        WorldData worldData = GameManagers.Instance.DataManager.GetWorldData( worldIndex, false );

        Dictionary<string, LevelData>.KeyCollection levelKeys = worldData.LevelDatas.Keys;
        int numLevels = levelKeys.Count;
        // One entry per level key in the world data, each resolved by GetSnapshotLevelData.
        this.snapshotDatas[worldIndex].levelDatas = new Dictionary<string, LevelData>( numLevels );

        foreach ( string levelKey in levelKeys ) {
            this.snapshotDatas[worldIndex].levelDatas[levelKey] = GetSnapshotLevelData( worldIndex, levelKey );
        }
    }
    /// <summary>
    /// Assumes snapshotDatas[worldIndex] already exists, as after LoadAndSetSnapshotLevelDatas.
    /// </summary>
    public void LoadAndSetSnapshotPlayerData( int worldIndex, string levelKey ) {
        this.snapshotDatas[worldIndex].playerData = GetSnapshotPlayerData( worldIndex, levelKey );
    }

    /// <summary>
    /// Returns the stored level only outside challenge mode and only when its AbsolutePos equals
    /// the original's; otherwise the world's original level data.
    /// </summary>
    private LevelData GetSnapshotLevelData( int worldIndex, string levelKey ) {
        string serializedLevelDataSnapshotKey = SaveKeys.SerializedLevelDataSnapshot( worldIndex, levelKey );
        LevelData originalLevelData = GameManagers.Instance.DataManager.GetWorldData( worldIndex, false ).GetLevelData( levelKey, true );
        if ( ChallengeModeController.IsChallengeMode ) {
            return originalLevelData;
        }

        LevelData icedLevelData = null;
        if ( PlayerPrefs.HasKey( serializedLevelDataSnapshotKey ) ) {
            string json = PlayerPrefs.GetString( serializedLevelDataSnapshotKey );
            icedLevelData = JsonUtility.FromJson<LevelData>( json );
        }

        // A missing snapshot or one whose position differs from the world data is discarded in
        // favour of the original.
        if ( icedLevelData == null || icedLevelData.AbsolutePos != originalLevelData.AbsolutePos ) {
            return originalLevelData;
        } else {
            return icedLevelData;
        }
    }

    public PlayerData GetSnapshotPlayerData( int worldIndex, string levelKey = "" ) {
        // Pending, not yet written player data wins when it is in this world and either no level
        // is asked for or it is in that level.
        if ( this.playerDataWaitingToSaveToPlayerPrefs != null && playerDataWaitingToSaveToPlayerPrefs.currentWorldIndex == worldIndex ) {
            if ( levelKey == string.Empty || playerDataWaitingToSaveToPlayerPrefs.currentLevelKey == levelKey ) {
                return this.playerDataWaitingToSaveToPlayerPrefs;
            }
        }

        return GetSnapshotPlayerDataStatic( worldIndex, levelKey );
    }

    public static PlayerData GetSnapshotPlayerDataStatic( int worldIndex, string levelKey = "" ) {
        // In the challenge's own world the level is forced to the challenge start level; stored
        // snapshots are skipped anyway in challenge mode by the next check.
        if ( ChallengeModeController.IsChallengeMode && ChallengeModeController.CurrentChallenge.WorldIndex == worldIndex ) {
            levelKey = ChallengeModeController.CurrentChallenge.LevelKey_Start;
        }

        string serializedPlayerDataSnapshotKey = SaveKeys.SnapshotPlayerData( worldIndex );
        // One stored player snapshot per world; it is used only if it reports this world and, when
        // a level key is given, that level.
        if ( PlayerPrefs.HasKey( serializedPlayerDataSnapshotKey ) && !ChallengeModeController.IsChallengeMode ) {
            string json = PlayerPrefs.GetString( serializedPlayerDataSnapshotKey );
            PlayerData playerData = JsonUtility.FromJson<PlayerData>( json );
            if ( playerData.currentWorldIndex == worldIndex ) {
                if ( levelKey == string.Empty || playerData.currentLevelKey == levelKey ) {
                    return playerData;
                }
            }
        }

        // An empty key means any level, so the fallback starts at the world's first level.
        if ( levelKey == string.Empty ) {
            levelKey = GameProperties.GetFirstLevelName( worldIndex );
        }
        PlayerStartData playerStartData;
        WorldData worldData = GameManagers.Instance.DataManager.GetWorldData( worldIndex, false );
        // An unknown level key yields a start at the origin with length 0 instead of failing.
        if ( worldData.levelDatas.ContainsKey( levelKey ) ) {
            playerStartData = worldData.levelDatas[levelKey].playerStartData;
        } else {
            playerStartData = new PlayerStartData();
            playerStartData.pos = new Vector2( 0, 0 );
            playerStartData.playerLength = 0;
        }

        PlayerData snapshotPlayerData = new PlayerData();
        snapshotPlayerData.currentWorldIndex = worldIndex;
        snapshotPlayerData.currentLevelKey = levelKey;
        snapshotPlayerData.pos = playerStartData.pos;
        snapshotPlayerData.length = playerStartData.playerLength;

        // In challenge mode the position always comes from the current challenge, even when
        // worldIndex is not the challenge's world.
        if ( ChallengeModeController.IsChallengeMode ) {
            snapshotPlayerData.pos = ChallengeModeController.CurrentChallenge.PosStart;
        }
        return snapshotPlayerData;
    }

    /// <summary>
    /// Captures the player, world time and only levels flagged with unsaved changes, without
    /// touching PlayerPrefs.
    /// </summary>
    public void SetQueuedSnapshotOfPlayerAndChangedLevels( Player playerRef, World currentWorldRef ) {
        this.queuedSnapshotData = new WorldSnapshotData();
        this.queuedSnapshotData.levelDatas = new Dictionary<string, LevelData>();

        this.queuedSnapshotData.playerData = playerRef.SerializeAsData() as PlayerData;

        this.queuedSnapshotData.worldTime = currentWorldRef.WorldTime;

        foreach ( Level level in currentWorldRef.Levels.Values ) {
            if ( level.HasUnsavedSnapshotChanges ) {
                this.queuedSnapshotData.levelDatas.Add( level.LevelKey, level.SerializeAsData() );
            }
        }
    }
    /// <summary>
    /// Writes the player, then each captured level into the cache and PlayerPrefs or the pending
    /// fields, and calls OnSavedAsSnapshot on each saved level with the captured world time.
    /// </summary>
    public void SaveQueuedWorldSnapshot( World currentWorldRef ) {
        Debug.Log( Time.frameCount + "  Saving queued world snapshot: " + queuedSnapshotData.playerData.currentLevelKey );

        this.SavePlayerDataSnapshot( queuedSnapshotData.playerData, currentWorldRef.WorldIndex );
        foreach ( string key in queuedSnapshotData.levelDatas.Keys ) {
            this.SaveLevelDataSnapshot( queuedSnapshotData.levelDatas[key], queuedSnapshotData.worldTime );
            currentWorldRef.GetLevel( key ).OnSavedAsSnapshot( queuedSnapshotData.worldTime );
        }

        // Clear it so it doesn't save again!
        ClearQueuedWorldSnapshot();
    }
    public void ClearQueuedWorldSnapshot() {
        this.queuedSnapshotData = null;
    }
    /// <summary>
    /// Unlike SaveLevelDataSnapshot, this leaves the in-memory cache and world time untouched.
    /// </summary>
    public void OverwriteSnapshotOfLevelData( LevelData data ) {
        if ( this.canSaveToPlayerPrefs ) {
            this.SaveLevelDataSnapshot_ToPlayerPrefs( data );
        } else {
            this.levelDatasWaitingToSaveToPlayerPrefs[data.LevelKey] = data;
        }
    }

    /// <summary>
    /// Loads the world's cache first if needed, so the cached entry and world time stay in step
    /// with what is persisted.
    /// </summary>
    private void SaveLevelDataSnapshot( LevelData data, float worldTime ) {
        int worldIndex = data.WorldIndex;

        WorldSnapshotData snapshotData = GetSnapshotData( worldIndex );
        snapshotData.levelDatas[ data.levelKey ] = data;
        snapshotData.worldTime = worldTime;

        if ( this.canSaveToPlayerPrefs ) {
            this.SaveLevelDataSnapshot_ToPlayerPrefs( data );
        } else {
            this.levelDatasWaitingToSaveToPlayerPrefs[ data.LevelKey ] = data;
        }
    }
    private void SaveLevelDataSnapshot_ToPlayerPrefs( LevelData data) {
        // PlayerPrefs.SetString changes only the in-memory store; here only the player path
        // schedules PlayerPrefs.Save, which also writes these level entries.
        string json = JsonUtility.ToJson( data );
        PlayerPrefs.SetString( SaveKeys.SerializedLevelDataSnapshot( data.worldIndex, data.levelKey ), json );
    }

    private void SavePlayerDataSnapshot( PlayerData data, int worldIndex ) {
        GetSnapshotData( worldIndex ).playerData = data;

        if ( this.canSaveToPlayerPrefs ) {
            this.SavePlayerDataSnapshot_ToPlayerPrefs( data );
        } else {
            this.playerDataWaitingToSaveToPlayerPrefs = data;
        }
    }
    /// <summary>
    /// Unlike level writes, this also schedules a delayed PlayerPrefs.Save.
    /// </summary>
    private void SavePlayerDataSnapshot_ToPlayerPrefs( PlayerData data ) {
        GameplaySnapshotController.SavePlayerDataSnapshot_ToPlayerPrefs_Static( data );
        this.PlayerPrefsSaveWithSafeDelay();
    }
    private static void SavePlayerDataSnapshot_ToPlayerPrefs_Static( PlayerData data ) {
        string json = JsonUtility.ToJson( data );
        PlayerPrefs.SetString( SaveKeys.SnapshotPlayerData( data.currentWorldIndex ), json );
    }

    /// <summary>
    /// Levels are written before the player so the Save scheduled by the player write covers them
    /// too; both pending stores are emptied afterwards.
    /// </summary>
    private void SaveAllDatasWaitingToBeSavedToPlayerPrefs() {
        foreach ( LevelData levelData in this.levelDatasWaitingToSaveToPlayerPrefs.Values ) {
            this.SaveLevelDataSnapshot_ToPlayerPrefs( levelData );
        }
        this.levelDatasWaitingToSaveToPlayerPrefs = new Dictionary<string, LevelData>();
        if ( this.playerDataWaitingToSaveToPlayerPrefs != null ) {
            this.SavePlayerDataSnapshot_ToPlayerPrefs( playerDataWaitingToSaveToPlayerPrefs );
        }
        this.playerDataWaitingToSaveToPlayerPrefs = null;
        Debug.Log( Time.frameCount + "  Saved all datas waiting to be saved to PlayerPrefs to PlayerPrefs!" );
    }

    public static void SetPlayerDataSnapshotInStartingLevelOfCompletedWorld( int worldIndex ) {
        string levelKey = GameProperties.GetFinaleEntranceLevelKey( worldIndex );
        SetWorldAndLevelToLoad( worldIndex, levelKey );
    }

    /// <summary>
    /// Records the world to load and rewrites its stored player snapshot via
    /// GetSnapshotPlayerDataStatic, keeping a stored player already in that level or else building
    /// one at the level start; no Save is scheduled here.
    /// </summary>
    public static void SetWorldAndLevelToLoad( int worldIndex, string levelKey ) {
        GameManagers.Instance.DataManager.SetWorldIndexOnLoadGameScene( worldIndex );
        GameplaySnapshotController.OverwritePlayerDataSnapshot( worldIndex, levelKey );
    }
    private static void OverwritePlayerDataSnapshot( int worldIndex, string levelKey ) {
        PlayerData playerData = GameplaySnapshotController.GetSnapshotPlayerDataStatic( worldIndex, levelKey );
        SavePlayerDataSnapshot_ToPlayerPrefs_Static( playerData );
    }

    /// <summary>
    /// Deletes the stored snapshot, resets the cache to the original level data and drops any
    /// pending write so a later flush cannot restore it.
    /// </summary>
    public void DeleteLevelSnapshot( int worldIndex, string levelKey ) {
         DeleteLevelSnapshotFromPlayerPrefs( worldIndex, levelKey );
         this.GetSnapshotData( worldIndex ).levelDatas[levelKey] = GameManagers.Instance.DataManager.GetWorldData( worldIndex, false ).GetLevelData( levelKey, true );
        if ( this.levelDatasWaitingToSaveToPlayerPrefs.ContainsKey( levelKey ) ) {
            this.levelDatasWaitingToSaveToPlayerPrefs.Remove( levelKey );
        }
    }
    public static void DeleteLevelSnapshotFromPlayerPrefs( int worldIndex, string levelKey ) {
        PlayerPrefs.DeleteKey( SaveKeys.SerializedLevelDataSnapshot( worldIndex, levelKey ) );
    }

    /// <summary>
    /// Resolves through GetSnapshotPlayerData, so pending data counts, and clears both the stored
    /// and the pending player snapshot when they report this world and level.
    /// </summary>
    public void DeletePlayerDataSnapshotFromPlayerPrefsIfInLevel( int worldIndex, string levelKey ) {
        PlayerData playerData = GetSnapshotPlayerData( worldIndex, levelKey );
        if ( playerData.currentWorldIndex == worldIndex && playerData.currentLevelKey == levelKey ) {
            PlayerPrefs.DeleteKey( SaveKeys.SnapshotPlayerData( worldIndex ) );
            this.playerDataWaitingToSaveToPlayerPrefs = null;
        }
    }
    /// <summary>
    /// Static form reads only PlayerPrefs and leaves any pending player data untouched.
    /// </summary>
    public static void DeletePlayerDataSnapshotFromPlayerPrefsIfInLevelStatic( int worldIndex, string levelKey ) {
        PlayerData playerData = GameplaySnapshotController.GetSnapshotPlayerDataStatic( worldIndex, levelKey );
        if ( playerData.currentWorldIndex == worldIndex && playerData.currentLevelKey == levelKey ) {
            GameplaySnapshotController.DeletePlayerDataSnapshotStatic( worldIndex );
        }
    }
    public static void DeletePlayerDataSnapshotStatic( int worldIndex ) {
        PlayerPrefs.DeleteKey( SaveKeys.SnapshotPlayerData( worldIndex ) );
    }

    /// <summary>
    /// For each finale level the snapshot is deleted first, so GetSnapshotLevelData then finds no
    /// stored key and returns the original data; reloading waits until the loop over world.Levels
    /// has finished.
    /// </summary>
    public void DeleteSaveDataOfAllFinaleLevelsInWorldAndReloadLevels( World world ) {
        List<LevelData> levelDatas = new List<LevelData>();
        foreach ( Level level in world.Levels.Values ) {
            if ( level.IsFinaleLevel ) {
                this.DeleteLevelSnapshot( world.WorldIndex, level.LevelKey );

                levelDatas.Add( this.GetSnapshotLevelData( world.WorldIndex, level.LevelKey ) );
            }
        }
        for ( int i = 0; i < levelDatas.Count; i++ ) {
            world.ReloadLevelWithLevelData( levelDatas[i] );
        }
    }
}
