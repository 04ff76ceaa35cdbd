/*
 * Holds one world's levels, keyed by level key, and keeps their visibility, star counts and
 * active-cart counts in step with the camera and the game controller. Initialize must run first:
 * it loads the world data, counts stars, builds a Level for every entry in the game controller's
 * snapshot, and subscribes to event-manager events that Destroy and OnDestroy later remove. Camera
 * events flow from whole-world visibility down to per-level visibility states, then to a recount
 * of active echo, lockstep and obedient carts, which is broadcast as an event. Star pickups update
 * per-category counters and report completed categories. Unveiling a hidden world staggers
 * placemat reveals by distance and uses a coroutine to clear the unveiling flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class World : MonoBehaviour
{
    [SerializeField]
    private AudioClip unveilSfx = null;
    [SerializeField]
    private GameObject cartLinesParentGO = null;
    [SerializeField]
    private WorldBacking worldBacking = null;

    /// <summary>
    /// One Level per level key; stays null until InitializeContent builds it, which is why several
    /// event handlers check it for null first.
    /// </summary>
    private Dictionary<string, Level> levels;
    /// <summary>
    /// Created empty in InitializeContent; in this class it is only exposed through a property and
    /// read when drawing gizmos.
    /// </summary>
    private List<StreetIntersection> streetIntersections;

    private GameController gameControllerRef;
    private GameObject levelPrefab;
    private WorldData worldDataRef;
    /// <summary>
    /// Set by both Destroy and OnDestroy so other code can tell a world that is being torn down.
    /// </summary>
    private bool amIBeingDestroyed;

    /// <summary>
    /// Last alpha pushed to the levels; UpdateLevelFacadesAlphas compares against these so levels
    /// are only updated when a value actually changes.
    /// </summary>
    private float placematsAlpha;
    private float facadeStreetsAlpha;
    /// <summary>
    /// Starts from the time passed to Initialize and grows by Time.deltaTime in each Update.
    /// </summary>
    private float worldTime;
    private int framesSinceCreated;

    /// <summary>
    /// Last viewAmountGameplay received from the camera. Starts at 1, so until the first camera
    /// event, gameplay-only levels are not hidden for that reason, and other worlds are not shown
    /// just for overlapping the view.
    /// </summary>
    private float cachedViewAmountGameplay = 1f;

    /// <summary>
    /// Rebuilt from zero on every UpdateNumCartTypesActive call.
    /// </summary>
    private int numEchoesActive;
    private int numLockstepsActive;
    private int numObedientsActive;
    /// <summary>
    /// The -1 values hold until UpdateStarsTotals runs in Initialize. A total of zero keeps
    /// OnStarCollected from reporting a completed category.
    /// </summary>
    private int numStarsCollectedRegular = -1;
    private int numStarsCollectedSecret = -1;
    private int numStarsCollectedNotYours = -1;
    private int numStarsRegular = -1;
    private int numStarsSecret = -1;
    private int numStarsNotYours = -1;

    public bool AmIBeingDestroyed { get { return amIBeingDestroyed; } }
    /// <summary>
    /// Update recounts active cart types on the next frame while this is true, and
    /// UpdateNumCartTypesActive clears it.
    /// </summary>
    public bool DoUpdateNumCartTypesActiveNextFrame { get; set; }
    /// <summary>
    /// While true, UpdateLevelFacadesAlphas treats this world as the current one. It is cleared in
    /// Initialize and when the unveil coroutine finishes.
    /// </summary>
    public bool IsInUnveilingSequence { get; set; }

    //------------------------------
    //     PROPERTIES
    //------------------------------
    public float FacadeStreetsAlpha { get { return facadeStreetsAlpha; } }
    public float PlacematsMasterAlpha { get { return placematsAlpha; } }
    public float WorldTime { get { return worldTime; } }
    public int FramesSinceCreated { get { return framesSinceCreated; } }
    public int WorldIndex { get { return worldDataRef.WorldIndex; } }
    public int NumEchoesActive { get { return numEchoesActive; } }
    public int NumLockstepsActive { get { return numLockstepsActive; } }
    public int NumStarsCollectedRegular { get { return numStarsCollectedRegular; } }
    public int NumStarsCollectedSecret { get { return numStarsCollectedSecret; } }
    public int NumStarsCollectedNotYours { get { return numStarsCollectedNotYours; } }
    public WorldData WorldDataRef { get { return worldDataRef; } }
    public Dictionary<string, Level> Levels { get { return levels; } }
    public Player PlayerRef { get { return gameControllerRef.Player; } }
    /// <summary>
    /// Returns the cached Level for the key. If none exists yet, it fetches that level's data from
    /// the world data and builds it through AddLevel, which also caches it.
    /// </summary>
    public Level GetLevel( string key )
    {
        if ( levels.ContainsKey( key ) )
        {
            return levels[ key ];
        }

        LevelData levelData = worldDataRef.GetLevelData( key, true );
        return AddLevel( levelData );
    }
    public List<StreetIntersection> StreetIntersections { get { return streetIntersections; } }
    public Transform CartLinesParentTF { get { return cartLinesParentGO.transform; } }
    /// <summary>
    /// Rebuilds all six star counters from the snapshot's level data, skipping levels the world
    /// data does not mark as connected to the start. Each star falls into exactly one category:
    /// not-yours is checked before secret, so a star flagged both isNotYours and isSecretStar
    /// counts only as not-yours. Collection is looked up by world index, level key and star index.
    /// </summary>
    private void UpdateStarsTotals()
    {
        StarsStatuses starsStatuses = GameManagers.Instance.DataManager.starStatuses;
        numStarsRegular = 0;
        numStarsSecret = 0;
        numStarsNotYours = 0;
        numStarsCollectedRegular = 0;
        numStarsCollectedSecret = 0;
        numStarsCollectedNotYours = 0;
        var levelDatas = gameControllerRef.GetSnapshotData( WorldIndex ).levelDatas;
        foreach ( var levelDataEntry in levelDatas )
        {
            var levelData = levelDataEntry.Value;
            // Playability comes from the DataManager's world data, not from the snapshot copy
            // being iterated.
            bool isLevelPlayable = GameManagers.Instance.DataManager.GetWorldData( WorldIndex, false ).GetLevelData( levelData.levelKey, false ).isConnectedToStart;
            if ( !isLevelPlayable )
            {
                continue;
            }
            for ( int i = 0; i < levelData.starDatas.Count; i++ )
            {
                if ( levelData.starDatas[ i ].isNotYours )
                {
                    numStarsNotYours += 1;
                }
                else if ( levelData.starDatas[ i ].isSecretStar )
                {
                    numStarsSecret += 1;
                }
                else
                {
                    numStarsRegular += 1;
                }
                // The star's position i in starDatas is its identity when checking whether it has
                // been collected.
                if ( starsStatuses.GetIsCollected( WorldIndex, levelData.levelKey, i ) )
                {
                    if ( levelData.starDatas[ i ].isNotYours )
                    {
                        numStarsCollectedNotYours += 1;
                    }
                    else if ( levelData.starDatas[ i ].isSecretStar )
                    {
                        numStarsCollectedSecret += 1;
                    }
                    else
                    {
                        numStarsCollectedRegular += 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first echo friend any level reports, in dictionary enumeration order, or null if
    /// no level has one.
    /// </summary>
    public CartEcho GetEchoFinaleFriend()
    {
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;

            CartEcho echoFriend = level.GetEchoFinaleFriendInMe();
            if ( echoFriend != null )
            {
                return echoFriend;
            }
        }
        return null;
    }

    /// <summary>
    /// True if any CartEcho in any loaded level has sourceCart as its source, or if any echo
    /// spawner claims it as its source cart. Otherwise, for world index 7 only, it defers to the
    /// game controller's free-echo-friend check.
    /// </summary>
    public bool ShouldCartRecordInputSnapshots( Cart sourceCart )
    {
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;

            foreach ( Cart cart in level.allCarts )
            {
                if ( cart is CartEcho &&
                     ( cart as CartEcho ).TEMP_GetSourceCartRef() == sourceCart )
                {
                    return true;
                }
            }
            foreach ( CartEchoSpawner cartEchoSpawner in level.cartEchoSpawners )
            {
                if ( cartEchoSpawner.IsCartSourceCartRef( sourceCart ) )
                {
                    return true;
                }
            }
        }

        if ( WorldIndex == 7 && gameControllerRef.IsFreeEchoFriendUsingPlayerInputSnapshots() )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only if some spawner that does not spawn finale friends is currently preparing an echo;
    /// finale-friend spawners are ignored.
    /// </summary>
    private bool AreAnyEchoSpawnersPreparingNonFinaleFriendEcho()
    {
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;

            foreach ( CartEchoSpawner cartEchoSpawner in level.cartEchoSpawners )
            {
                if ( !cartEchoSpawner.DoesSpawnFinaleFriends &&
                     cartEchoSpawner.IsPreparingCartEcho() )
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Adds up the recorded time of every instantiated level and logs each level's share. The
    /// completion handlers pass the total to analytics.
    /// </summary>
    private float GetTimeSpentInWorld()
    {
        float totalTimeSpentInWorld = 0f;
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;

            totalTimeSpentInWorld += level.LevelDataRef.timeSpentInLevel;
            Debug.Log( "time spent in lvl: " + level.LevelKey + "  " + level.LevelDataRef.timeSpentInLevel );
        }
        return totalTimeSpentInWorld;
    }

    //------------------------------
    //      PUBLIC METHODS
    //------------------------------
    //
    // called right after instantiation, but BEFORE we create our content
    //
    public void Initialize( GameController _gameControllerRef, int _worldIndex, float _worldTime, Transform _worldAuraParentTransform )
    {
        // worldDataRef must be assigned before anything reads WorldIndex, because that property
        // goes through it. The name, the star totals and the content all depend on it.
        gameControllerRef = _gameControllerRef;
        worldDataRef = GameManagers.Instance.DataManager.GetWorldData( _worldIndex, false );
        worldTime = _worldTime;
        gameObject.name = GameProperties.GetWorldName( WorldIndex );

        // Star totals are computed from snapshot data before any Level objects exist.
        UpdateStarsTotals();
        InitializeContent( null );
        worldBacking.Initialize( _worldIndex, _worldAuraParentTransform );

        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        // Positions the cart-lines parent at the world data's center.
        cartLinesParentGO.transform.localPosition = worldDataRef.CenterPos;
        IsInUnveilingSequence = false;

        // Each subscription here has a matching removal in RemoveEventListeners; keep the two
        // lists in step when adding handlers.
        GameManagers.Instance.EventManager.CartDiedEvent += OnCartDied;
        GameManagers.Instance.EventManager.CartStartRecordingInputSnapshotsEvent += OnCartStartRecordingInputSnapshots;
        GameManagers.Instance.EventManager.CartStopRecordingInputSnapshotsEvent += OnCartStopRecordingInputSnapshots;

        GameManagers.Instance.EventManager.CameraViewSectorChangedEvent += OnCameraViewSectorChanged;
        GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent += OnCameraViewStateLocChanged;
        GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
        GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent += OnSetCurrentLevel;
        GameManagers.Instance.EventManager.StreetOpacityChangedEvent += OnStreetOpacityChanged;
        GameManagers.Instance.EventManager.WorldSelectControllerSelectWorldEvent += OnWorldSelectControllerSelectWorld;
    }

    private void RemoveEventListeners()
    {
        //
        // this is necessary because sometimes script execution order would cause our delegate functions to be
        // called while we are getting destroyed.
        //
        GameManagers.Instance.EventManager.CartDiedEvent -= OnCartDied;
        GameManagers.Instance.EventManager.CartStartRecordingInputSnapshotsEvent -= OnCartStartRecordingInputSnapshots;
        GameManagers.Instance.EventManager.CartStopRecordingInputSnapshotsEvent -= OnCartStopRecordingInputSnapshots;

        GameManagers.Instance.EventManager.CameraViewSectorChangedEvent -= OnCameraViewSectorChanged;
        GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent -= OnCameraViewStateLocChanged;
        GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
        GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent -= OnSetCurrentLevel;
        GameManagers.Instance.EventManager.StreetOpacityChangedEvent -= OnStreetOpacityChanged;
        GameManagers.Instance.EventManager.WorldSelectControllerSelectWorldEvent -= OnWorldSelectControllerSelectWorld;
    }

    /// <summary>
    /// Flags the world and unsubscribes right away, rather than waiting for OnDestroy, so no
    /// handlers run while the object is pending destruction.
    /// </summary>
    public void Destroy()
    {
        amIBeingDestroyed = true;
        RemoveEventListeners();
        // Resolves to Unity's Object.Destroy(Object) overload, not this parameterless method.
        // Removal happens later in the frame, and OnDestroy then unsubscribes again; removing a
        // handler that is no longer attached has no effect.
        Destroy( gameObject );
    }

    void OnDestroy()
    {
        amIBeingDestroyed = true;
        RemoveEventListeners();
    }

    /// <summary>
    /// Builds every level from the game controller's snapshot data. Returns early with an error if
    /// levels already exist. The GameObject is switched on while levels are created, and its
    /// previous active state is restored afterwards.
    /// </summary>
    private void InitializeContent( string startingLevelKey )
    {
        if ( levels != null )
        {
            Debug.LogError( "Whoops! Trying to InitializeContent for World " + this.WorldIndex + ", but it's already been initialized!" );
            return;
        }

        bool isActive = gameObject.activeSelf;
        gameObject.SetActive( true );

        // The prefab is loaded once here and reused by AddLevel and ReloadLevelWithLevelData.
        levelPrefab = ( GameObject ) Resources.Load( "Prefabs/Level" );
        streetIntersections = new List<StreetIntersection>();

        Dictionary<string, LevelData> levelDatas = gameControllerRef.GetSnapshotData( worldDataRef.WorldIndex ).levelDatas;

        levels = new Dictionary<string, Level>();
        foreach ( var levelDataEntry in levelDatas )
        {
            var levelData = levelDataEntry.Value;
            AddLevel( levelData );
        }

        gameObject.SetActive( isActive );
    }

    /// <summary>
    /// Refreshes world and level visibility from the camera, then forces the starting level visible
    /// even if it lies outside the view. GetLevel builds that level if it is missing.
    /// </summary>
    public void OnSetAsCurrentWorld( string startingLevelKey )
    {
        UpdateWorldVisibility();
        GetLevel( startingLevelKey ).SetVisibilityState( VisibilityState.ON__VISIBLE );
    }

    /// <summary>
    /// A duplicate key logs a warning and returns the existing instance. The new level is put in
    /// the dictionary before Initialize, so any GetLevel call for this key made during its
    /// initialization finds this instance instead of creating another.
    /// </summary>
    private Level AddLevel( LevelData levelData )
    {
        if ( levels.ContainsKey( levelData.LevelKey ) )
        {
            Debug.LogWarning( "We're trying to add a level that's already in a world's levels list. Whoops!  " + levelData.LevelKey );
            return levels[ levelData.LevelKey ];
        }

        Level level = ( Instantiate( levelPrefab ) as GameObject ).GetComponent<Level>();
        levels.Add( levelData.LevelKey, level );
        level.Initialize( gameControllerRef, this, levelData );
        return level;
    }

    /// <summary>
    /// Swaps a level for a fresh instance built from the given data. DestroyImmediate removes the
    /// old object at once, before the replacement is created. The new instance is parented to this
    /// world, replaces the dictionary entry, and gets its visibility state from the current camera
    /// rects.
    /// </summary>
    public void ReloadLevelWithLevelData( LevelData levelData )
    {
        string levelKey = levelData.LevelKey;
        Level oldInstance = GetLevel( levelKey );
        DestroyImmediate( oldInstance.gameObject );

        Level newInstance = ( Instantiate( levelPrefab ) as GameObject ).GetComponent<Level>();
        newInstance.transform.SetParent( transform );
        newInstance.Initialize( gameControllerRef, this, levelData );
        levels[ levelKey ] = newInstance;

        Rect viewRectActual = gameControllerRef.CameraController.ViewRect_Actual;
        Rect viewRectGameplay = gameControllerRef.CameraController.ViewRect_Gameplay;
        UpdateLevelVisibilityState( newInstance, viewRectActual, viewRectGameplay );
    }

    /// <summary>
    /// Editor gizmos: each street intersection is drawn at 0.05 scale, yellow if blocked and cyan
    /// otherwise, plus a wire box around the bounds of all levels.
    /// </summary>
    void OnDrawGizmos()
    {
        if ( transform != null && streetIntersections != null )
        {
            for ( int i = 0; i < streetIntersections.Count; i++ )
            {
                Vector3 pos = transform.position + new Vector3( streetIntersections[ i ].PosGlobal.x, streetIntersections[ i ].PosGlobal.y, 0 ) * 0.05f;
                if ( streetIntersections[ i ].IsBlocked( null ) )
                {
                    Gizmos.color = Color.yellow;
                }
                else
                {
                    Gizmos.color = Color.cyan;
                }
                Gizmos.DrawSphere( pos, 0.3f );
            }
        }
        if ( worldDataRef != null )
        { 
            Gizmos.color = new Color( 0.1f, 0.1f, 0.1f );
            Rect rectAll = worldDataRef.BoundsRectAllLevels;
            Gizmos.DrawWireCube( new Vector3(rectAll.center.x, rectAll.center.y, 0) * 0.05f,  new Vector3(rectAll.size.x, rectAll.size.y, 10) * 0.05f );
        }
    }


    /// <summary>
    /// Runs only while the GameObject is active, so worldTime and framesSinceCreated pause while
    /// UpdateWorldVisibility keeps the world hidden.
    /// </summary>
    void Update()
    {
        framesSinceCreated++;
        worldTime += Time.deltaTime;

        if ( DoUpdateNumCartTypesActiveNextFrame )
        {
            UpdateNumCartTypesActive();
        }
    }

    /// <summary>
    /// Picks one visibility state, checking cases in order. A gameplay-only level is invisible
    /// whenever the view is not fully gameplay (cachedViewAmountGameplay != 1), even if it is the
    /// current level. Otherwise the level is visible if it is current, if it overlaps the gameplay
    /// rect in the current world, or if it has a live finale friend. Failing that, overlapping only
    /// the actual rect gives a brief state. Example: with the view at 0.5 gameplay, a gameplay-only
    /// current level is still hidden.
    /// </summary>
    private void UpdateLevelVisibilityState(
        Level level,
        Rect viewRectActual,
        Rect viewRectGameplay )
    {
        Rect levelBoundsRect = level.LevelDataRef.BoundsGlobal;
        // Default when no case matches: the level is outside both view rects.
        int newVisibilityState = VisibilityState.OFF__INVISIBLE;

        if ( level.LevelDataRef.isOnlyVisibleInGameplay && cachedViewAmountGameplay != 1f )
        {
            newVisibilityState = VisibilityState.OFF__INVISIBLE;
        }
        // if the level is our current level, or in the same world + overlaps the gameplay ViewRect...
        else if ( level == gameControllerRef.CurrentLevel ||
                  ( gameControllerRef.CurrentWorld == this && viewRectGameplay.Overlaps( levelBoundsRect ) ) ||
                  level.NumFinaleFriendsAlive > 0 )
            // ... show the level
        {
            newVisibilityState = VisibilityState.ON__VISIBLE;
        }
        //
        // The gameplay ViewRect can be smaller than the actual ViewRect, because some of the
        // visible pixels may be covered by UI.  A level that only overlaps the actual rect is
        // shown briefly: partially if the player has been there, otherwise while lazy loading.
        //
        else if ( viewRectActual.Overlaps( levelBoundsRect ) )
        {
            if ( level.HasPlayerBeenHere )
            {
                newVisibilityState = VisibilityState.ON__BRIEFLY_PARTIALLY_VISIBLE;
            }
            else
            {
                newVisibilityState = VisibilityState.ON__BRIEFLY_VISIBLE_AND_LAZY_LOADING;
            }
        }

        // save the state
        level.SetVisibilityState( newVisibilityState );
    }

    /// <summary>
    /// In challenge mode with the camera at a full gameplay view, levels are shown only if flagged
    /// as directly connected to the current level, ignoring the view rects. Otherwise each level
    /// goes through the geometric rules. Cart counts are refreshed afterwards either way, since
    /// they depend on which levels are ON__VISIBLE.
    /// </summary>
    private void UpdateLevelsVisibilityStates( Rect viewRectActual, Rect viewRectGameplay )
    {
        if ( ChallengeModeController.IsChallengeMode && gameControllerRef.CameraController.GetViewAmountGameplay_ViaViewStateLoc() == 1f )
        {
            foreach ( var levelEntry in levels )
            {
                Level level = levelEntry.Value;

                if ( level.IsDirectlyConnectedToCurrentLevel )
                {
                    level.SetVisibilityState( VisibilityState.ON__VISIBLE );
                }
                else
                {
                    level.SetVisibilityState( VisibilityState.OFF__INVISIBLE );
                }
            }
        }
        else
        {
            foreach ( var levelEntry in levels )
            {
                Level level = levelEntry.Value;

                UpdateLevelVisibilityState( level, viewRectActual, viewRectGameplay );
            }
        }

        // always
        UpdateNumCartTypesActive();
    }

    /// <summary>
    /// For the current or unveiling world, placemats are fully opaque. Facade streets use
    /// InverseLerp(1, 0.6, v) in world-select view: v=0.8 gives 0.5, v≥1 gives 0, v≤0.6 gives 1. In
    /// other views they use max(0, 1−2.5v): v=0.2 gives 0.5, v≥0.4 gives 0. For other worlds,
    /// placemats fade in with InverseLerp(0, 0.3, v) (v=0.15 gives 0.5) and facades stay at 0.
    /// </summary>
    private void UpdateLevelFacadesAlphas( int pviewState, float viewAmountWorldSelect )
    {
        float cachedPlacematsAlpha = placematsAlpha;
        float cachedFacadeStreetsAlpha = facadeStreetsAlpha;

        if ( this == gameControllerRef.CurrentWorld || IsInUnveilingSequence )
        {
            placematsAlpha = 1;

            if ( pviewState == GameCameraController.VIEW_WORLD_SELECT )
            {
                facadeStreetsAlpha = Mathf.InverseLerp( 1f, 0.6f, viewAmountWorldSelect );
            }
            else
            {
                facadeStreetsAlpha = Mathf.Max( 0, 1 - viewAmountWorldSelect * 2.5f );
            }
        }
        else
        {
            placematsAlpha = Mathf.InverseLerp( 0f, 0.3f, viewAmountWorldSelect );
            facadeStreetsAlpha = 0f;
        }

        // Levels are only touched when either alpha differs from the value before this call.
        if ( placematsAlpha != cachedPlacematsAlpha || facadeStreetsAlpha != cachedFacadeStreetsAlpha )
        {
            foreach ( var levelPair in levels )
            {
                Level level = levelPair.Value;
                level.SetPlacematAndFacadeAlphas( placematsAlpha, facadeStreetsAlpha );
            }
        }
    }

    /// <summary>
    /// Convenience overload that reads both view rects from the camera controller.
    /// </summary>
    private void UpdateWorldVisibility()
    {
        Rect viewRectActual = gameControllerRef.CameraController.ViewRect_Actual;
        Rect viewRectGameplay = gameControllerRef.CameraController.ViewRect_Gameplay;
        UpdateWorldVisibility( viewRectActual, viewRectGameplay );
    }
    /// <summary>
    /// The world is active if it is the current world, or if the view is not fully gameplay and the
    /// actual rect overlaps its playable-level bounds. A hidden, not-yet-unveiled world that is the
    /// one being unveiled is forced off. Level states and cart counts are recomputed only when the
    /// world ends up visible; a hidden world keeps its last values.
    /// </summary>
    private void UpdateWorldVisibility( Rect viewRectActual, Rect viewRectGameplay )
    {
        bool visible = false;
        if ( gameControllerRef.CurrentWorldIndex == WorldIndex  )
        {
            visible = true;
        }
        else if ( cachedViewAmountGameplay < 1f &&
                  viewRectActual.Overlaps( worldDataRef.BoundsRectPlayableLevels ) )
        {
            visible = true;
        }

        // This check comes after the checks above, so it overrides them, including the
        // current-world case.
        if ( worldDataRef.IsHiddenWorld &&
             !worldDataRef.HasUnveiledWorld &&
             gameControllerRef.WorldUnveilController.WorldUnveilingIndex == WorldIndex )
        { 
            visible = false;
        }

        gameObject.SetActive( visible );

        if ( visible )
        {
            UpdateLevelsVisibilityStates( viewRectActual, viewRectGameplay );
        }
    }

    /// <summary>
    /// Order matters: HasUnveiledWorld is set before UpdateWorldVisibility so the hidden-world rule
    /// no longer hides this world. Playable, non-secret levels reveal their placemats with a delay
    /// of 0.08 per original screen width of distance from the first level; a level two widths away
    /// waits 0.16. The returned time is the longest delay plus 2.5, and the coroutine clears
    /// IsInUnveilingSequence at that point.
    /// </summary>
    public float UnveilAsNewWorld()
    {
        GameManagers.Instance.EventManager.OnWorldBeginUnveil(WorldIndex);

        gameControllerRef.SfxControllerRef.PlaySound( unveilSfx, 0.6f, 0f, 1, 0, true );

        worldDataRef.SetIsWorldUnlockedToTrue();
        worldDataRef.HasUnveiledWorld = true;

        UpdateWorldVisibility();

        worldBacking.Unveil();

        // Reveal delays are measured from the world's first level, which GetLevel builds if
        // needed.
        Level currLevel = GetLevel( GameProperties.GetFirstLevelName( WorldIndex ) );
        float maxPlacematVisibilityTime = 0f;
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;

            if ( !level.LevelDataRef.isConnectedToStart ||
                  level.LevelDataRef.isSecretLevel )
            {
                continue;
            }

            float dist = Vector2.Distance( currLevel.AbsolutePos, level.AbsolutePos );
            float time = ( dist / GameVisualProperties.OriginalScreenSize.x ) * 0.08f;
            level.UnveilPlacemat( time );

            if ( maxPlacematVisibilityTime < time )
                maxPlacematVisibilityTime = time;
        }
        // The extra 2.5 is added on top of the last placemat's delay to give the total unveil
        // time.
        float allFinishedTime = maxPlacematVisibilityTime + 2.5f;

        StartCoroutine( DeclareFinishedUnveilingCoroutine( allFinishedTime ) );

        return allFinishedTime;
    }

    /// <summary>
    /// Polls once per frame until the unscaled deadline passes, then ends the unveiling state and
    /// raises the finish event.
    /// </summary>
    IEnumerator DeclareFinishedUnveilingCoroutine( float unveilDuration )
    {
        // unscaled time, in case timeScale gets changed during the unveil
        float timeWhenUnveilFinished = Time.unscaledTime + unveilDuration;
        while ( Time.unscaledTime < timeWhenUnveilFinished )
        {
            yield return null;
        }

        IsInUnveilingSequence = false;
        GameManagers.Instance.EventManager.OnWorldFinishUnveil();
    }

    /// <summary>
    /// Recounts active cart types from scratch: visible levels first, then free finale friends from
    /// the game controller. The player is told about nearby obedients only when this is the current
    /// world. Clears the next-frame flag and broadcasts the new counts.
    /// </summary>
    private void UpdateNumCartTypesActive()
    {
        numEchoesActive = 0;
        numLockstepsActive = 0;
        numObedientsActive = 0;

        AddCartsInWorldToNumCartTypesActive();
        AddFreeFinaleFriendsInWorldToNumCartTypesActive();

        if ( gameControllerRef.Player != null &&
             gameControllerRef.CurrentWorld == this )
        {
            gameControllerRef.Player.SetAreAnyObedientsAround( numObedientsActive > 0 );
        }

        DoUpdateNumCartTypesActiveNextFrame = false;
        GameManagers.Instance.EventManager.OnWorldUpdateNumCartTypesActive( this );
    }

    private void AddCartsInWorldToNumCartTypesActive()
    {
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;

            // Only fully visible levels count; briefly or partially visible levels add nothing.
            if ( level.VisibilityState == VisibilityState.ON__VISIBLE )
            {
                level.UpdateNumCartTypesActive();
                numEchoesActive += level.NumEchoesAlive;
                numLockstepsActive += level.NumLockstepsAlive;
                numObedientsActive += level.NumObedientsAlive;
            }
        }
    }

    /// <summary>
    /// Each kind of free finale friend adds at most one to its counter.
    /// </summary>
    private void AddFreeFinaleFriendsInWorldToNumCartTypesActive()
    {
        numEchoesActive += gameControllerRef.IsFreeEchoFriendUsingPlayerInputSnapshots() ? 1 : 0;
        numLockstepsActive += gameControllerRef.IsFreeLockstepFriend() ? 1 : 0;
        numObedientsActive += gameControllerRef.IsFreeObedientFriendAcceptingObedientPulling() ? 1 : 0;
    }

    /// <summary>
    /// Returns false if the levels have not been built yet, and true as soon as any cart in any
    /// level is recording.
    /// </summary>
    public bool AreAnyCartsRecordingInputSnapshots()
    {
        if ( levels != null )
        {
            foreach ( var levelEntry in levels )
            {
                Level level = levelEntry.Value;

                foreach ( Cart cart in level.allCarts )
                {
                    if ( cart.IsRecordingInputSnapshots )
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Asks every level to refresh its echo-spawner switches. Spawners starting or clearing an echo
    /// and echo deaths in this world all route here.
    /// </summary>
    private void NotifyAllCartEchoSpawnerSwitchesOfSpawnersStatus()
    {
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;

            level.UpdateCartEchoSpawnerSwitchesActivity();
        }
    }

    public void OnCartEchoSpawnerStartPreparingCartEcho()
    {
        NotifyAllCartEchoSpawnerSwitchesOfSpawnersStatus();
    }

    public void OnCartEchoSpawnerClearCartEchoPreparing()
    {
        NotifyAllCartEchoSpawnerSwitchesOfSpawnersStatus();
    }

    private void OnCameraViewSectorChanged( Rect viewRectActual, Rect viewRectGameplay )
    {
        UpdateWorldVisibility( viewRectActual, viewRectGameplay );
    }

    /// <summary>
    /// Acts only when the view is fully gameplay; in other views, the view-sector and view-state
    /// events already refresh visibility.
    /// </summary>
    private void OnCameraZoomChanged( float zoomAmount )
    {
        if ( cachedViewAmountGameplay == 1 )
        {
            UpdateWorldVisibility();
        }
    }

    /// <summary>
    /// The gameplay amount is cached first, because UpdateWorldVisibility and the per-level rules
    /// read the cached value. The same camera values then go to the backing, the facade alphas, and
    /// every level's placemat.
    /// </summary>
    private void OnCameraViewStateLocChanged(
        int pviewState,
        int viewState,
        float viewStateLoc,
        float viewAmountGameplay,
        float viewAmountWholeWorldAndBeyond,
        float viewAmountWorldSelect )
    {
        cachedViewAmountGameplay = viewAmountGameplay;

        UpdateWorldVisibility();

        // WorldBacking
        worldBacking.OnCameraViewStateLocChanged( viewAmountWholeWorldAndBeyond, viewAmountWorldSelect );
        UpdateLevelFacadesAlphas( pviewState, viewAmountWorldSelect );

        if ( levels != null )
        {
            foreach ( var levelEntry in levels )
            {
                Level level = levelEntry.Value;
                level.Placemat.OnCameraViewStateLocChanged( pviewState, viewState, viewStateLoc, viewAmountGameplay, viewAmountWholeWorldAndBeyond, viewAmountWorldSelect );
            }
        }
    }

    private void OnSetCurrentLevel( Level _currentLevel )
    {
        if ( levels != null )
        {
            foreach ( var levelEntry in levels )
            {
                Level level = levelEntry.Value;
                level.Placemat.OnSetCurrentLevel( _currentLevel );
            }
        }
    }

    private void OnWorldSelectControllerSelectWorld( int _selectedWorldIndex )
    {
        if ( levels != null )
        {
            foreach ( var levelEntry in levels )
            {
                Level level = levelEntry.Value;
                level.Placemat.OnWorldSelectControllerSelectWorld( _selectedWorldIndex );
            }
        }
    }

    /// <summary>
    /// Sets the shared giant-star flag only if it is not already set.
    /// </summary>
    public void OnGiantStarCollected()
    {
        bool hasUnlockedGiantStar = GameManagers.Instance.DataManager.starStatuses.IsGiantStarCollected;
        if ( !hasUnlockedGiantStar )
        {
            GameManagers.Instance.DataManager.starStatuses.IsGiantStarCollected = true;
        }
    }


    // increment stars collected total
    // check if we own them all
    public void OnStarCollected( Level level, Star starCollected )
    {
        // The category test order matches UpdateStarsTotals: not-yours, then secret, then regular.
        // A completion handler fires when the count reaches the category's nonzero total; with 3
        // secret stars, the third pickup makes 3 ≥ 3 and calls OnCollectedEverySecretStarInWorld.
        // The event is raised for every star regardless.
        if ( starCollected.IsNotYours )
        {
            numStarsCollectedNotYours += 1;
            if ( numStarsNotYours > 0 && numStarsCollectedNotYours >= numStarsNotYours )
            {
                OnCollectedEveryNotYoursStarInWorld();
            }
        }
        else if ( starCollected.IsSecretStar )
        {
            numStarsCollectedSecret += 1;
            if ( numStarsSecret > 0 && numStarsCollectedSecret >= numStarsSecret )
            {
                OnCollectedEverySecretStarInWorld();
            }
        }
        else
        {
            numStarsCollectedRegular += 1;
            if ( numStarsRegular > 0 && numStarsCollectedRegular >= numStarsRegular )
            {
                OnCollectedEveryRegularStarInWorld();
            }
        }

        GameManagers.Instance.EventManager.OnStarCollected( starCollected );
    }

    /// <summary>
    /// The event is raised for carts in any world, so carts from other worlds are ignored. Only
    /// echo deaths refresh the spawner switches.
    /// </summary>
    private void OnCartDied( Level level, Cart cart )
    {
        if ( level.WorldIndex != WorldIndex )
        {
            return;
        }
        if ( cart is CartEcho )
        {
            NotifyAllCartEchoSpawnerSwitchesOfSpawnersStatus();
        }
    }

    /// <summary>
    /// Recording state affects whether the game may save, so any change in this world makes the
    /// game controller re-check.
    /// </summary>
    private void OnCartStartRecordingInputSnapshots( int _worldIndex )
    {
        if ( _worldIndex == WorldIndex )
        {
            gameControllerRef.UpdateCanSaveToPlayerPrefs();
        }
    }

    private void OnCartStopRecordingInputSnapshots( int _worldIndex )
    {
        if ( _worldIndex == WorldIndex )
        {
            gameControllerRef.UpdateCanSaveToPlayerPrefs();
        }
    }

    /// <summary>
    /// The completion handlers do nothing in challenge mode. Regular and secret completion go to
    /// achievements and analytics; not-yours completion goes only to analytics. All of them pass
    /// the summed time from GetTimeSpentInWorld.
    /// </summary>
    private void OnCollectedEveryRegularStarInWorld()
    {
        if ( ChallengeModeController.IsChallengeMode )
        {
            return;
        }

        GameManagers.Instance.AchievementManager.OnCollectedEveryRegularStarInWorld( WorldIndex );
        GameManagers.Instance.AnalyticsManager.OnCollectedEveryStarInWorld_Regular( WorldIndex, GetTimeSpentInWorld() );
        Debug.Log( "Collected every REGULAR star in World " + WorldIndex + "!!!! :D" );
    }

    private void OnCollectedEverySecretStarInWorld()
    {
        if ( ChallengeModeController.IsChallengeMode )
        {
            return;
        }

        GameManagers.Instance.AchievementManager.OnCollectedEverySecretStarInWorld( WorldIndex );
        GameManagers.Instance.AnalyticsManager.OnCollectedEveryStarInWorld_Secret( WorldIndex, GetTimeSpentInWorld() );
        Debug.Log( "Collected every SECRET star in World " + WorldIndex + "!!!! =9" );
    }

    private void OnCollectedEveryNotYoursStarInWorld()
    {
        if ( ChallengeModeController.IsChallengeMode )
        {
            return;
        }

        GameManagers.Instance.AnalyticsManager.OnCollectedEveryStarInWorld_NotYours( WorldIndex, GetTimeSpentInWorld() );
        Debug.Log( "Collected every NOT YOURS star in World " + WorldIndex + "!!!! ^O^" );
    }

    public void OnPlayerEnterLevel( Level levelEntered, Level levelExited )
    {
        // Entering any level marks the world as unlocked.
        worldDataRef.SetIsWorldUnlockedToTrue();

        // mark the Level you are leaving as HasPlayerPassedThroughMe.
        if ( levelExited != null &&
             levelExited.WorldIndex == WorldIndex &&
             !levelEntered.HasPlayerBeenHere )
        {
            levelExited.SetHasPlayerPassedThroughMeToTrue();
        }
        levelEntered.SetHasPlayerBeenHereToTrue();

        // The old neighborhood is cleared before the new one is set. Levels adjacent to both the
        // exited and entered levels therefore end up flagged as connected.
        if ( levelExited != null )
        {
            SetLevelsIsDirectlyConnectedToCurrentLevel( levelExited, false );
        }
        if ( levelEntered != null )
        {
            SetLevelsIsDirectlyConnectedToCurrentLevel( levelEntered, true );
        }
    }

    /// <summary>
    /// Sets the flag on the level and on every level at the far end of its segue streets. Neighbors
    /// not loaded yet are built through GetLevel.
    /// </summary>
    private void SetLevelsIsDirectlyConnectedToCurrentLevel( Level _level, bool _isConnected )
    {
        _level.IsDirectlyConnectedToCurrentLevel = _isConnected;

        for ( int j = 0; j < _level.SegueStreets.Count; j++ )
        {
            GetLevel( _level.SegueStreets[ j ].OtherLevelKey ).IsDirectlyConnectedToCurrentLevel = _isConnected;
        }
    }

    /// <summary>
    /// Forwards the opacity change to every level, once levels exist.
    /// </summary>
    private void OnStreetOpacityChanged()
    {
        if ( levels != null )
        {
            foreach ( var levelEntry in levels )
            {
                Level level = levelEntry.Value;
                level.OnStreetOpacityChanged();
            }
        }
    }

    /// <summary>
    /// Forwards to every level; unlike the event handlers, this assumes levels has already been
    /// built.
    /// </summary>
    public void AddCharacterEyesToEverything()
    {
        foreach ( var levelEntry in levels )
        {
            Level level = levelEntry.Value;
            level.AddCharacterEyesToEverything();
        }
    }
}
