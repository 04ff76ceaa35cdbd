/*
 * Shows a level-select layer of overlays for visited levels in the current world that have
 * fast-travel spots, rebuilt whenever the game controller sets the current level. Opening and
 * selecting both depend on an accessibility state recomputed from the player's length, where a
 * positive length blocks teleporting and flashes the player instead. Choosing a level teleports
 * the player to it, or closes the pause screen when it is already the current level. It also picks
 * the overlay closest to the player as the default selection and converts world points to
 * camera-relative positions for the overlays.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelectController : MonoBehaviour
{
    [SerializeField]
    private GameObject selectableLevelOverlaysGO = null;

    private List<SelectableLevelOverlay> selectableLevelOverlays;
    public List<SelectableLevelOverlay> SelectableLevelOverlays {
        get {
            return this.selectableLevelOverlays;
        }
    }

    private bool isOpen = false;

    private GameObject selectableLevelOverlayPrefab;

    private World currentWorld = null;

    /// <summary>
    /// Accessibility states held in levelsAccessibility, which is -1 until
    /// UpdateLevelsAccessibility runs; RemakeSelectableLevelOverlays builds nothing only when it
    /// equals LEVELS_UNAVAILABLE.
    /// </summary>
    private const int LEVELS_TELEPORTABLE = 0;
    private const int LEVELS_UNAVAILABLE = 1;
    private const int LEVELS_NOT_TELEPORTABLE_FROM_PLAYER_LENGTH = 2;
    private int levelsAccessibility = -1;

    [SerializeField]
    private GameCameraController cameraControllerRef = null;

    [SerializeField]
    private GameController gameControllerRef = null;

    [SerializeField]
    private PlayerFacade playerFacadeRef = null;

    public int GetNumSelectableLevels() {
        return this.selectableLevelOverlays.Count;
    }

    public Level GetLevel( string levelKey ) {
        return this.currentWorld.GetLevel( levelKey );
    }

    /// <summary>
    /// Linear scan for the overlay whose level AbsolutePos is nearest the player's GlobalPos; the
    /// strict comparison keeps the first on ties, and an empty or missing list gives null. Needs a
    /// non-null Player.
    /// </summary>
    public GameObject GetDefaultSelectedLevelOverlayGO() {
        if ( this.selectableLevelOverlays != null ) {
            float closestOverlayToPlayerDist = 9999999f;
            SelectableLevelOverlay closestOverlay = null;
            for ( int i = 0; i < this.selectableLevelOverlays.Count; i++ ) {
                Vector2 overlayPos = this.GetLevel( this.selectableLevelOverlays[i].LevelKey ).AbsolutePos;
                float dist = Vector2.Distance( this.gameControllerRef.Player.GlobalPos, overlayPos );
                if ( closestOverlayToPlayerDist > dist ) {
                    closestOverlayToPlayerDist = dist;
                    closestOverlay = this.selectableLevelOverlays[i];
                }
            }
            return closestOverlay != null ? closestOverlay.gameObject : null;
        }
        return null;
    }

    /// <summary>
    /// Subtracts the camera's local position, then scales by zoom: world (10,5), camera (4,1), zoom
    /// 2 gives (12,8).
    /// </summary>
    public Vector2 WorldToScreenPoint( Vector2 worldPoint ) {
        Vector2 cameraPos = this.cameraControllerRef.transform.localPosition;
        float multiplier = this.cameraControllerRef.ZoomAmount;
        Vector2 screenPoint = worldPoint;
        screenPoint -= cameraPos;
        screenPoint *= multiplier;
        return screenPoint;
    }

    private void Start() {
        // Loaded before anything is built; overlays only appear once
        // GameControllerSetCurrentLevelEvent fires.
        this.selectableLevelOverlayPrefab = (GameObject)Resources.Load( "Prefabs/LevelSelect/SelectableLevelOverlay" );

        this.CloseLevelSelect();

        GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent += this.OnSetCurrentLevel;
    }
    private void OnDestroy() {
        GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent -= this.OnSetCurrentLevel;
    }

    /// <summary>
    /// Leaves the list null, so code reading SelectableLevelOverlays between destroy and rebuild
    /// sees null.
    /// </summary>
    private void DestroySelectableLevelOverlays() {
        if ( this.selectableLevelOverlays != null ) {
            for ( int i = 0; i < this.selectableLevelOverlays.Count; i++ ) {
                GameObject.Destroy( this.selectableLevelOverlays[i].gameObject );
                this.selectableLevelOverlays[i] = null;
            }
            this.selectableLevelOverlays = null;
        }
    }

    public void TryToOpenLevelSelect() {
        // Recomputed here so the decision reflects the player's length at the moment of the
        // request.
        this.UpdateLevelsAccessibility();
        if ( this.levelsAccessibility == LEVELS_TELEPORTABLE ) {
            this.OpenLevelSelect();
        } else if ( this.levelsAccessibility == LEVELS_NOT_TELEPORTABLE_FROM_PLAYER_LENGTH ) {
            this.playerFacadeRef.FlashPlayerBodyLineAsPreventingTeleporting();
        }
    }
    private void OpenLevelSelect() {
        this.isOpen = true;
        this.selectableLevelOverlaysGO.SetActive( this.isOpen );
        this.UpdateLevelsAccessibility();

        // Needs the overlay list built by OnSetCurrentLevel; on mobile every overlay is marked
        // selected.
        if ( PlatformManager.IsPlatformMobile() ) {
            for ( int i = 0; i < this.selectableLevelOverlays.Count; i++ ) {
                this.selectableLevelOverlays[i].IsSelected = true;
            }
        }

        GameManagers.Instance.EventManager.OnLevelSelectOpened();
    }
    public void CloseLevelSelect() {
        this.isOpen = false;
        this.selectableLevelOverlaysGO.SetActive( this.isOpen );

        GameManagers.Instance.EventManager.OnLevelSelectClosed();
    }

    private void UpdateLevelsAccessibility() {
        // A missing player counts as teleportable; any positive length blocks.
        if ( this.gameControllerRef.Player != null && this.gameControllerRef.Player.Length > 0f ) {
            this.levelsAccessibility = LEVELS_NOT_TELEPORTABLE_FROM_PLAYER_LENGTH;
        } else {
            this.levelsAccessibility = LEVELS_TELEPORTABLE;
        }
    }

    private void OnSetCurrentLevel( Level _currentLevel ) {
        this.currentWorld = _currentLevel.WorldRef;
        this.RemakeSelectableLevelOverlays();
    }

    private void RemakeSelectableLevelOverlays() {
        this.DestroySelectableLevelOverlays();
        this.selectableLevelOverlays = new List<SelectableLevelOverlay>();

        // On the first rebuild the state can still be -1, which also builds overlays.
        if ( this.levelsAccessibility != LEVELS_UNAVAILABLE ) {
            foreach ( Level level in this.currentWorld.Levels.Values ) {
                if ( level.HasPlayerBeenHere == false ) {
                    continue;
                }
                // Only levels the player has visited and that have at least one fast-travel spot
                // get an overlay.
                if ( level.LevelDataRef.fastTravelSpotDatas.Count > 0 ) {
                    this.AddSelectableLevelOverlay( level.LevelKey );
                }
            }
        }
    }
    private void AddSelectableLevelOverlay( string levelKey ) {
        SelectableLevelOverlay overlay = GameObject.Instantiate( this.selectableLevelOverlayPrefab ).GetComponent<SelectableLevelOverlay>();
        overlay.transform.SetParent( this.selectableLevelOverlaysGO.transform );
        // SetParent keeps world scale by default by changing local scale, so local scale is reset
        // to one.
        overlay.transform.localScale = Vector3.one;

        overlay.Initialize( this, levelKey );
        this.selectableLevelOverlays.Add( overlay );
    }

    /// <summary>
    /// Uses the last computed accessibility rather than recomputing it.
    /// </summary>
    public void SelectLevel( Level level ) {
        if ( this.levelsAccessibility == LEVELS_TELEPORTABLE ) {
            if ( this.gameControllerRef.CurrentLevel == level ) {
                this.gameControllerRef.ClosePauseScreen();
            } else {
                this.gameControllerRef.TeleportPlayerToFTSpotInLevel( level );
            }
        } else {
            this.playerFacadeRef.FlashPlayerBodyLineAsPreventingTeleporting();
        }
    }
}
