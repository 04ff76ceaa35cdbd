/*
 * Builds and drives one level of a world as a Unity component. Initialize binds it to the game
 * controller, world and saved LevelData and creates its channel objects. SetVisibilityState then
 * builds content lazily, once each, as more detail is shown: placemat content first, then streets
 * and their connections, then every other prop. The Add methods turn data records into
 * instantiated prefabs held in per-type lists, OnPropDestroyed drops them again by exact runtime
 * type, and SerializeAsData writes the live state back into a new LevelData. Carts entering or
 * leaving keep allCarts and carried padkeys in step and mark the level unsaved until
 * OnSavedAsSnapshot clears that.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Level : MonoBehaviour, ISerializableData<LevelData> {

	/// <summary>
	/// Visibility levels passed to SetVisibilityState, ordered from nothing shown to full contents;
	/// the code only tests them for equality, so the ordering carries no logic by itself.
	/// NOT_VISIBLE deactivates the whole GameObject, VISIBLE_FACADE swaps contents for the facade,
	/// VISIBLE_CONTENTS shows and builds contents, and VISIBLE_PLACEMAT_ONLY only activates the
	/// object and its placemat content.
	/// </summary>
	public const int NOT_VISIBLE				= 0;
	public const int VISIBLE_PLACEMAT_ONLY		= 1;
	public const int VISIBLE_FACADE				= 2;
	public const int VISIBLE_CONTENTS			= 3;

	/// <summary>
	/// Cached references filled by Initialize; almost every other member dereferences one of them,
	/// so Initialize must run before the level is used.
	/// </summary>
	private GameController gameControllerRef;
	private LevelData levelDataRef;
	private PropAdder propAdderRef;
	private SfxController sfxControllerRef;
	private World worldRef;
	private WorldData worldDataRef;

	/// <summary>
	/// One-time build guards: each is set to true only at the very end of its builder, and both
	/// builders log an error and return if called again, so content is never instantiated twice.
	/// </summary>
	private bool hasAddedAndConnectedStreets = false;
	private bool hasAddedNonStreetContents = false;
	/// <summary>
	/// Dirty flag for snapshot saving, paired with worldTimeOnLastUnsavedChange:
	/// OnSomethingSaveworthyChanged sets both, and OnSavedAsSnapshot clears them only if the
	/// snapshot is not older than the last change.
	/// </summary>
	private bool hasUnsavedSnapshotChanges = false;
	private bool hasPlayerBeenHere = false;
	/// <summary>
	/// Restored from LevelData in Initialize and written back by SerializeAsData; within this class
	/// it is only ever set to true.
	/// </summary>
	private bool hasPlayerPassedThroughMe = false;

	/// <summary>
	/// Set from outside through IsCurrentLevel; Update uses it to decide whether this level
	/// accumulates play time.
	/// </summary>
	private bool isCurrentLevel = false;
	private bool isDirectlyConnectedToCurrentLevel = false;
	private bool isFinaleLevel = false;
	private bool isLevelBeingDestroyed = false;
	/// <summary>
	/// Cached answer to whether at least one star is still uncollected, recomputed by
	/// UpdateIsAnyUncollectedStar. It decides whether frame time also goes to
	/// timeSpentInLevelBeforeCollectedStar, and lets OnStarCollected detect the moment the last
	/// star goes.
	/// </summary>
	private bool isAnyUncollectedStar = false;

	private bool doesCameraIgnoreFocusProps = false;
	/// <summary>
	/// Target for the one-way push direction: false aims oneWayStreetsPushDir at 1, true at -1.
	/// After Initialize only SetIsOneWayStreetsDirReversed changes it.
	/// </summary>
	private bool isOneWayStreetsDirReversed = false;

	/// <summary>
	/// Seconds accumulated during the current visit only; OnPlayerLeaveMe reports it and resets it
	/// to zero, whereas levelDataRef.timeSpentInLevel keeps growing across visits.
	/// </summary>
	private float timeSpentAsCurrentLevel = 0f;
	private float worldTimeOnLastUnsavedChange = 0f;

	/// <summary>
	/// Tallies of living carts by kind, rebuilt from scratch by UpdateNumCartTypesActive
	/// (numEchoesAlive alone also by UpdateJustNumEchoesAlive). Cart entry and exit do not touch
	/// them directly; those paths only set the world's DoUpdateNumCartTypesActiveNextFrame flag.
	/// </summary>
	private int numEchoesAlive = 0;
	private int numEnemiesAlive = 0;
	private int numFinaleFriendsAlive = 0;
	private int numLockstepsAlive = 0;
	private int numObedientsAlive = 0;
	private int numPlayersAlive = 0;

	/// <summary>
	/// Every MovingStreet is also in streets; AddMovingStreet and OnPropDestroyed keep the two
	/// lists in step, and the straddle checks scan only this list.
	/// </summary>
	public List<MovingStreet> movingStreets;
	[SerializeField] private AudioClip lightUpLevelSfx;

	[SerializeField] private GameObject contentsGO;
	[SerializeField] private GameObject editModeHandlesLayerGO;
	[SerializeField] private GameObject streetsLayerGO;

	[SerializeField] private LevelFacade facade;
	[SerializeField] private LevelPlacemat placemat;

	public PlayerStart playerStart;
	public PlayerStart playerBStart;
	public List<Bomb> bombs;
	public List<CameraEffectZone> cameraEffectZones;
	public List<Cart> allCarts;
	public List<CartEchoSpawner> cartEchoSpawners;
	public List<CartEchoSpawnerSwitch> cartEchoSpawnerSwitches;
	public List<CartTeleporter> cartTeleporters;
	public List<ChallengeModeCheckpoint> challengeModeCheckpoints;
	public List<Coverup> coverups;
	public List<CoverupLock> coverupLocks;
	public List<EnemyGate> enemyGates;
	public List<FastTravelSpot> fastTravelSpots;
	public List<IntersectionLock> intersectionLocks;
	public List<IntersectionSwitch> intersectionSwitches;
	public List<Lengther> lengthers;
	public List<OneWayStreetReverser> oneWayStreetReversers;
	public List<Padkey> padkeys;
	public List<Padlock> padlocks;
	public List<ProgressGate> progressGates;
	public List<RateGameLocer> rateGameLocers;
	public List<Star> stars;
	public List<StreetFlipper> streetFlippers;

	/// <summary>
	/// coverupChannels takes its length from the saved channel data, while intersectionLockChannels
	/// always has nine entries, so an intersection switch's Channel must be 0 to 8 when
	/// OnIntersectionSwitchActivatedOrDeactivated indexes it.
	/// </summary>
	public CoverupChannel[] coverupChannels;
	public IntersectionLockChannel[] intersectionLockChannels;
	private MovingStreetChannel[] movingStreetChannels;

	/// <summary>
	/// Eased push direction for one-way streets, moving between -1 and 1; Update moves it toward
	/// the target chosen by isOneWayStreetsDirReversed and snaps it once close enough.
	/// </summary>
	private float oneWayStreetsPushDir = 1f;

	public List<Street> streets;
	/// <summary>
	/// SegueStreet subset of streets, rebuilt by AddSegueStreets from the world's level links;
	/// SerializeAsData skips these, so they come back from link data rather than from saved street
	/// data.
	/// </summary>
	private List<SegueStreet> segueStreets;
	public List<WorldWarp> worldWarps;

	public FriendsStar friendsStar;

	/// <summary>
	/// Set by AddOtherPlayerNPC and cleared in OnPropDestroyed; while it is non-null no second NPC
	/// is added.
	/// </summary>
	private OtherPlayerNPC otherPlayerNPC;

	/// <summary>
	/// Starts at -1 so it matches none of the visibility constants until SetVisibilityState is
	/// first called.
	/// </summary>
	private int visibilityState = -1;

	/// <summary>
	/// Fifty names handed out in turn by GetNextStreetName; once every name has been used, later
	/// streets reuse them with a numeric suffix.
	/// </summary>
	private string[] babyNames = new string[]{	"Liam", "Noah", "Oliver", "Ethan", "Asher",
												"Benjamin", "Henry", "Owen", "Caleb", "Jackson",
												"Grayson", "Declan", "Landon", "Alexander", "Levi",
												"Aden", "Finn", "Elijah", "Lucas", "Gavin",
												"Gabriel", "Elliot", "Emmett", "William", "James",
												"Sebastian", "Jack", "Theodore", "Wyatt", "Hudson",
												"Jasper", "Silas", "Issac", "Logan", "Jacob",
												"Everett", "Andrew", "Luke", "Nathan", "Jace",
												"Samuel", "Cole", "Holden", "Chase", "Archer",
												"Matthew", "Aaron", "Leo", "Nathaniel", "Mason"
	};


	/////////-----PROPERTIES-----/////////

	public bool HasAddedAndConnectedStreets { get { return hasAddedAndConnectedStreets; } }
	public bool HasAddedNonStreetContents { get { return hasAddedNonStreetContents; } }
	public bool HasPlayerBeenHere { get { return hasPlayerBeenHere; } }
	public bool HasUnsavedSnapshotChanges { get { return hasUnsavedSnapshotChanges; } }
	public bool IsCurrentLevel { get { return isCurrentLevel; } set { isCurrentLevel = value; } }
	public bool IsDirectlyConnectedToCurrentLevel { get { return isDirectlyConnectedToCurrentLevel; } set { isDirectlyConnectedToCurrentLevel = value; } }
	/// <summary>
	/// Read through the game controller on every access rather than cached, so it always reflects
	/// the current edit-mode state.
	/// </summary>
	public bool IsEditMode { get { return gameControllerRef.IsEditMode; } }
	public bool IsEntireWorldBeingDestroyed { get { return worldRef.AmIBeingDestroyed; } }
	public bool DoesCameraIgnoreFocusProps { get { return doesCameraIgnoreFocusProps; } }
	public bool IsLevelBeingDestroyed { get { return isLevelBeingDestroyed; } }
	public bool IsFinaleLevel { get { return isFinaleLevel; } }

	/// <summary>
	/// Placemat alpha is one world-wide value read from the world on each access.
	/// </summary>
	public float PlacematMasterAlpha { get { return worldRef.PlacematsMasterAlpha; } }
	public float OneWayStreetsPushDir { get { return oneWayStreetsPushDir; } }

	public FriendsStar FriendsStar { get { return friendsStar; } }

	public GameObject ContentsGO { get { return contentsGO; } }
	public LevelData LevelDataRef { get { return levelDataRef; } }
	public int NumEchoesAlive { get { return numEchoesAlive; } }
	public int NumEnemiesAlive { get { return numEnemiesAlive; } }
	public int NumFinaleFriendsAlive { get { return numFinaleFriendsAlive; } }
	public int NumLockstepsAlive { get { return numLockstepsAlive; } }
	public int NumObedientsAlive { get { return numObedientsAlive; } }
	public int NumPlayersAlive { get { return numPlayersAlive; } }
	public int VisibilityState { get { return visibilityState; } }
	public int WorldIndex { get { return worldDataRef.WorldIndex; } }

	public MovingStreetChannel[] MovingStreetChannels { get { return movingStreetChannels; } }

	public LevelPlacemat Placemat { get { return placemat; } }
	public Player PlayerRef { get { return gameControllerRef.Player; } }

	public string LevelKey { get { return levelDataRef.LevelKey; } }
	public Vector2 AbsolutePos { get { return levelDataRef.AbsolutePos; } }
	public Vector2 PosWorld { get { return levelDataRef.PosWorld; } }
	public World WorldRef { get { return worldRef; } }
	public WorldData WorldDataRef { get { return worldDataRef; } }

	public Transform CartLinesParentTF { get { return worldRef.CartLinesParentTF; } }
	public Transform StreetsLayerTF { get { return streetsLayerGO.transform; } }
	public Transform EditModeHandlesParentTF { get { return editModeHandlesLayerGO.transform; } }

	public List<SegueStreet> SegueStreets { get { return segueStreets; } }
	/// <summary>
	/// Walks segueStreets from the end, so if several segue streets lead to the same level the most
	/// recently added one is returned; null when none links to toLevelKey.
	/// </summary>
	public SegueStreet GetSegueStreetTo (string toLevelKey) {
		for (int i = segueStreets.Count - 1; i >= 0; i--) {
			if (segueStreets[i].OtherLevelKey == toLevelKey) {
				return segueStreets[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Counts over the full streets list instead of segueStreets; entries that are not SegueStreets
	/// cast to null and are skipped. Two links to the same level give 2.
	/// </summary>
	public int GetNumSegueStreetsTo (string toLevelKey) {
		int count = 0;
		for (int i = streets.Count - 1; i >= 0; i--) {
			SegueStreet ss = (streets[i] as SegueStreet);
			if (ss != null && ss.OtherLevelKey == toLevelKey) {
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Returns the first cart in allCarts order that is both a finale friend and a CartEcho, or
	/// null; ShouldAddEchoFinaleFriendInFriendVictoryUnlockLevel uses a non-null result to avoid
	/// adding a second echo friend.
	/// </summary>
	public CartEcho GetEchoFinaleFriendInMe () {
		for (int i = 0; i < allCarts.Count; i++) {
			if (allCarts[i].IsFinaleFriend && allCarts[i] is CartEcho) {
				return (allCarts[i] as CartEcho);
			}
		}
		return null;
	}

	/// <summary>
	/// Same scan as GetEchoFinaleFriendInMe but for a finale-friend Enemy with IsLockstep set; the
	/// is-check runs before the cast, so the cast never yields null here.
	/// </summary>
	public Enemy GetLockstepFinaleFriendInMe () {
		for (int i = 0; i < allCarts.Count; i++) {
			if (allCarts[i].IsFinaleFriend && allCarts[i] is Enemy && (allCarts[i] as Enemy).IsLockstep) {
				return (allCarts[i] as Enemy);
			}
		}
		return null;
	}

	/// <summary>
	/// The is-check matches OneWayStreet and any subclass of it, whereas SerializeAsData sorts
	/// streets by exact type.
	/// </summary>
	public int GetNumOneWayStreets () {
		int count = 0;
		for (int i = 0; i < streets.Count; i++) {
			if (streets[i] is OneWayStreet) {
				count++;
			}
		}
		return count;
	}

	public int GetNumSegueStreets () {
		int count = 0;
		for (int i = 0; i < streets.Count; i++) {
			if (streets[i] is SegueStreet) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Reads the live Star props, so it reflects collections only once AddAllNonStreetLevelContents
	/// has created them; UpdateIsAnyUncollectedStar instead falls back to saved statuses before
	/// that.
	/// </summary>
	public int GetNumStarsCollected () {
		int numCollected = 0;
		for (int i = 0; i < stars.Count; i++) {
			if (stars[i].IsCollected) {
				numCollected++;
			}
		}
		return numCollected;
	}

	/// <summary>
	/// A channel counts only if it is locked and holds at least one coverup. Example: channels
	/// (locked, 2 coverups), (locked, 0 coverups) and (unlocked, 3 coverups) give 1.
	/// </summary>
	public int GetNumLockedCoverupChannels () {
		int numLockedChannels = 0;
		for (int i = 0; i < coverupChannels.Length; i++) {
			if (coverupChannels[i].IsLocked && coverupChannels[i].NumCoverupsInChannel > 0) {
				numLockedChannels++;
			}
		}
		return numLockedChannels;
	}

	/// <summary>
	/// Picks a name by street count modulo the fifty names and appends the wrap count once the list
	/// has been used up. Example: 49 streets give index 49 with no suffix; 52 streets give index 2
	/// plus floor(52 / 50) = 1 as suffix. It must run before the new street is added, so the count
	/// equals the new street's position in streets.
	/// </summary>
	private string GetNextStreetName () {
		string streetName = babyNames[streets.Count % babyNames.Length];
		if (streets.Count >= babyNames.Length) {
			streetName += (int) Mathf.Floor((float) streets.Count / (float) babyNames.Length);
		}
		return streetName;
	}

	/// <summary>
	/// Flattens every registered prop into one new list for edit-mode passes: both player starts
	/// when present, each per-type list, allCarts, and streets, which already holds moving and
	/// segue streets so they appear once. The list fields must already hold lists, which
	/// AddAllNonStreetLevelContents creates.
	/// </summary>
	private List<Prop> GetAllPropsList () {
		List<Prop> allProps = new List<Prop>();
		if (playerStart != null) {
			allProps.Add(playerStart);
		}
		if (playerBStart != null) {
			allProps.Add(playerBStart);
		}
		foreach (Prop prop in bombs) { allProps.Add(prop); }
		foreach (Prop prop in cameraEffectZones) { allProps.Add(prop); }
		foreach (Prop prop in cartEchoSpawners) { allProps.Add(prop); }
		foreach (Prop prop in cartEchoSpawnerSwitches) { allProps.Add(prop); }
		foreach (Prop prop in cartTeleporters) { allProps.Add(prop); }
		foreach (Prop prop in challengeModeCheckpoints) { allProps.Add(prop); }
		foreach (Prop prop in coverups) { allProps.Add(prop); }
		foreach (Prop prop in coverupLocks) { allProps.Add(prop); }
		foreach (Prop prop in allCarts) { allProps.Add(prop); }
		foreach (Prop prop in enemyGates) { allProps.Add(prop); }
		foreach (Prop prop in fastTravelSpots) { allProps.Add(prop); }
		foreach (Prop prop in intersectionLocks) { allProps.Add(prop); }
		foreach (Prop prop in intersectionSwitches) { allProps.Add(prop); }
		foreach (Prop prop in lengthers) { allProps.Add(prop); }
		foreach (Prop prop in oneWayStreetReversers) { allProps.Add(prop); }
		foreach (Prop prop in padkeys) { allProps.Add(prop); }
		foreach (Prop prop in padlocks) { allProps.Add(prop); }
		foreach (Prop prop in progressGates) { allProps.Add(prop); }
		foreach (Prop prop in rateGameLocers) { allProps.Add(prop); }
		foreach (Prop prop in stars) { allProps.Add(prop); }
		foreach (Prop prop in streetFlippers) { allProps.Add(prop); }
		foreach (Prop prop in streets) { allProps.Add(prop); }
		foreach (Prop prop in worldWarps) { allProps.Add(prop); }
		return allProps;
	}


	/////////-----INITIALIZE-----/////////

	public void Initialize (GameController _gameControllerRef, World _worldRef, LevelData _levelDataRef) {
		// Order matters: worldRef must be set before worldDataRef is read from it, and
		// gameControllerRef before the prop adder and sound controller are taken from it.
		gameControllerRef = _gameControllerRef;
		worldRef = _worldRef;
		worldDataRef = worldRef.WorldDataRef;
		levelDataRef = _levelDataRef;
		propAdderRef = gameControllerRef.PropAdderRef;
		sfxControllerRef = gameControllerRef.SfxControllerRef;

		gameObject.name = levelDataRef.LevelKey;

		// DoesCameraIgnoreFocusProps receives this level, so it runs after levelDataRef is set;
		// both flags are assigned nowhere else, so they hold for the level's lifetime.
		doesCameraIgnoreFocusProps = GameProperties.DoesCameraIgnoreFocusProps(this);
		isFinaleLevel = GameProperties.GetIsFinaleLevelFromLevelKey(LevelKey);

		// A zero PosWorld is treated as unset and derived from the absolute position relative to
		// the world's centre. Example: absolutePos (1200, 800) with CenterPos (1000, 1000) gives
		// (200, -200).
		if (levelDataRef.PosWorld == Vector2.zero) {
			levelDataRef.SetPosWorld(levelDataRef.absolutePos - worldDataRef.CenterPos);
		}
		
		// Parents the level to the world at unit scale, then places it at its absolute position in
		// the world's local space.
		transform.SetParent(worldRef.transform);
		transform.localScale = Vector3.one;
		transform.localPosition = AbsolutePos;

		// Placemat and facade get only their basic setup here; placemat content waits until
		// SetVisibilityState first shows the level.
		placemat.InitializeBasics(this);
		facade.InitializeBasics(this);

		// Runtime state restored from the save. oneWayStreetsPushDir is restored as the eased
		// value itself, so a level saved mid-transition resumes easing from where it was.
		hasPlayerBeenHere = levelDataRef.hasPlayerBeenHere;
		hasPlayerPassedThroughMe = levelDataRef.hasPlayerPassedThroughMe;
		oneWayStreetsPushDir = levelDataRef.oneWayStreetsPushDir;
		isOneWayStreetsDirReversed = levelDataRef.isOneWayStreetsDirReversed;

		// One CoverupChannel per saved channel record, keeping each record's lock state;
		// SerializeAsData later writes them back by the same index.
		coverupChannels = new CoverupChannel[levelDataRef.coverupChannelDatas.Length];
		for (int i = 0; i < coverupChannels.Length; i++) {
			coverupChannels[i] = new CoverupChannel(this, i, levelDataRef.coverupChannelDatas[i].isLocked);
		}

		// Always nine intersection lock channels, built without saved data; their values are reset
		// once locks and switches exist in AddAllNonStreetLevelContents.
		intersectionLockChannels = new IntersectionLockChannel[9];
		for (int i = 0; i < intersectionLockChannels.Length; i++) {
			intersectionLockChannels[i] = new IntersectionLockChannel(this, i);
		}

		// Moving street channels restore their motion state from data here, before any street is
		// built, because Update ticks them every frame.
		movingStreetChannels = new MovingStreetChannel[levelDataRef.movingStreetChannelDatas.Length];
		for (int i = 0; i < movingStreetChannels.Length; i++) {
			movingStreetChannels[i] = new MovingStreetChannel(
				this,
				i,
				levelDataRef.movingStreetChannelDatas[i].isMoving,
				levelDataRef.movingStreetChannelDatas[i].locLinear,
				levelDataRef.movingStreetChannelDatas[i].locTarget
			);
		}

		// hasAddedNonStreetContents is still false at this point, so the check reads saved star
		// statuses rather than Star props.
		UpdateIsAnyUncollectedStar();
	}

	private void InitializePlacematContent () {
		placemat.InitializeContent();
	}

	public void SetVisibilityState (int _visibilityState) {
		// The state is stored first, so VisibilityState reflects the request even when nothing
		// else changes.
		visibilityState = _visibilityState;

		// Deactivating the whole level also stops its Update, so easing, channel movement and time
		// tracking pause while it is hidden.
		if (visibilityState == NOT_VISIBLE) {
			gameObject.SetActive(false);
		
		} else {
			gameObject.SetActive(true);
			
			// Placemat content is built on the first visible state of any kind and never again.
			if (!placemat.HasInitializedContent) {
				InitializePlacematContent();
			}

			// The facade view hides contents, except for levels flagged isOnlyVisibleInGameplay,
			// which fall through and leave contents and facade exactly as they were;
			// VISIBLE_PLACEMAT_ONLY likewise changes neither.
			if (visibilityState == VISIBLE_FACADE && !levelDataRef.isOnlyVisibleInGameplay) {
				contentsGO.SetActive(false);
				facade.ShowAll();
			} else if (visibilityState == VISIBLE_CONTENTS) {
				contentsGO.SetActive(true);
				facade.HideAll();

				// Streets are built before the other contents because that second build calls
				// LightOffLevel and, in challenge mode, removes secret streets, and both walk the
				// streets list.
				if (!hasAddedAndConnectedStreets) {
					AddAndConnectStreets();
				}
				if (!hasAddedNonStreetContents) {
					AddAllNonStreetLevelContents();
				}
			}
		}
	}

	/// <summary>
	/// Chooses its source by build state: before props exist it asks the saved StarsStatuses by
	/// world, level key and star index; afterwards it asks each live Star. The indices line up
	/// because AddStar gives each star its position in stars, matching starDatas order. Either loop
	/// stops at the first uncollected star; a level with no stars yields false.
	/// </summary>
	private void UpdateIsAnyUncollectedStar () {
		StarsStatuses starStatuses = GameManagers.Instance.DataManager.starStatuses;
		isAnyUncollectedStar = false;
		if (!hasAddedNonStreetContents) {
			for (int i = 0; i < levelDataRef.starDatas.Count; i++) {
				if (!starStatuses.GetIsCollected(WorldIndex, levelDataRef.levelKey, i)) {
					isAnyUncollectedStar = true;
					break;
				}
			}
		} else {
			for (int i = 0; i < stars.Count; i++) {
				if (!stars[i].IsCollected) {
					isAnyUncollectedStar = true;
					break;
				}
			}
		}
	}


	/////////-----EVERY-FRAME-----/////////

	private void Update () {
		// Runs only while the GameObject is active. Push direction and moving channels advance on
		// every active level, while time tracking is limited to the current level.
		UpdateOneWayStreetsPushDir();
		UpdateMovingStreetChannels();

		if (isCurrentLevel) {
			OnSpentOneFrameAsCurrentLevel();
		}
	}

	private void UpdateOneWayStreetsPushDir () {
		// Eases toward ±1 by one twelfth of the remaining gap each frame. Example: reversing from
		// 1 gives 1 + (-2 / 12) ≈ 0.833 on the first frame, then about 0.681. The gap shrinks by
		// 11/12 per frame and never lands exactly, so Mathf.Approximately decides when to snap.
		float targetDir = isOneWayStreetsDirReversed ? -1 : 1;
		if (oneWayStreetsPushDir != targetDir) {
			oneWayStreetsPushDir += (targetDir - oneWayStreetsPushDir) / 12;
			if (Mathf.Approximately(oneWayStreetsPushDir, targetDir)) {
				// Reversers are told the direction settled before the final snap, so during their
				// callback oneWayStreetsPushDir is within tolerance of the target but may not
				// equal it yet.
				for (int i = 0; i < oneWayStreetReversers.Count; i++) {
					oneWayStreetReversers[i].OnOneWayStreetsPushDirSettled();
				}
				oneWayStreetsPushDir = targetDir;
			}
		}
	}

	private void UpdateMovingStreetChannels () {
		for (int i = 0; i < movingStreetChannels.Length; i++) {
			movingStreetChannels[i].Update();
		}
	}

	private void OnSpentOneFrameAsCurrentLevel () {
		// No time accrues without a living player.
		if (gameControllerRef.Player == null || gameControllerRef.Player.IsDead) {
			return;
		}
		// Frames with timeScale at or below 0.1 add nothing. Unscaled time is capped at one second
		// per frame, so a 3-second hitch counts as 1 second. The same amount feeds the per-visit
		// counter, the saved total and, while a star remains uncollected, the pre-star total.
		if (Time.timeScale > 0.1f) {
			float frameTime = Mathf.Min(1f, Time.unscaledDeltaTime);
			timeSpentAsCurrentLevel += frameTime;
			levelDataRef.timeSpentInLevel += frameTime;
			if (isAnyUncollectedStar) {
				levelDataRef.timeSpentInLevelBeforeCollectedStar += frameTime;
			}
		}
	}


	/////////-----ADDING AND CONNECTING STREETS & OTHER CONTENT-----/////////

	public void AddAndConnectStreets () {
		// Logs and returns instead of rebuilding, so streets are never duplicated;
		// SetVisibilityState checks the flag before calling.
		if (hasAddedAndConnectedStreets) {
			Debug.LogError("Oops! We're trying to add/connect a level's streets, but we've already added them: " + levelDataRef.LevelKey);
			return;
		}

		// Both lists start fresh and segue streets go in first, so they occupy the lowest indices
		// of streets and take the first generated names, followed by regular, one-way and moving
		// streets in that order.
		movingStreets = new List<MovingStreet>();
		streets = new List<Street>();
		AddSegueStreets();

		LevelData data = levelDataRef; // for typing speed
		for (int i = 0; i < data.streetDatas.Count; i++) {
			AddStreet(data.streetDatas[i]);
		}
		for (int i = 0; i < data.oneWayStreetDatas.Count; i++) {
			AddOneWayStreet(data.oneWayStreetDatas[i]);
		}
		for (int i = 0; i < data.movingStreetDatas.Count; i++) {
			AddMovingStreet(data.movingStreetDatas[i]);
		}
		
		// Connections are made only after all streets exist: first among touching streets inside
		// this level, then with streets of other levels.
		LevelUtils.ConnectAllTouchingStreetsWithinLevel(this, worldRef);
		LevelUtils.ConnectStreetsInLevelWithOtherLevels(this, worldRef);

		hasAddedAndConnectedStreets = true;
	}

	public void AddAllNonStreetLevelContents () {
		if (hasAddedNonStreetContents) {
			Debug.LogError("Oops! We're trying to add a level's contents, but we've already added them: " + levelDataRef.LevelKey);
			return;
		}

		// The level is forced active during the build and its previous activeSelf restored at the
		// end, so props are created under an active hierarchy even when this runs while the level
		// is hidden.
		bool _isLevelActive = gameObject.activeSelf;
		gameObject.SetActive(true);

		// Every per-type list is replaced with an empty one, so the Add calls below register each
		// prop from scratch and anything listed before is discarded.
		allCarts = new List<Cart>();
		bombs = new List<Bomb>();
		cameraEffectZones = new List<CameraEffectZone>();
		cartEchoSpawners = new List<CartEchoSpawner>();
		cartEchoSpawnerSwitches = new List<CartEchoSpawnerSwitch>();
		cartTeleporters = new List<CartTeleporter>();
		challengeModeCheckpoints = new List<ChallengeModeCheckpoint>();
		coverups = new List<Coverup>();
		coverupLocks = new List<CoverupLock>();
		enemyGates = new List<EnemyGate>();
		fastTravelSpots = new List<FastTravelSpot>();
		lengthers = new List<Lengther>();
		intersectionLocks = new List<IntersectionLock>();
		intersectionSwitches = new List<IntersectionSwitch>();
		oneWayStreetReversers = new List<OneWayStreetReverser>();
		padkeys = new List<Padkey>();
		padlocks = new List<Padlock>();
		progressGates = new List<ProgressGate>();
		rateGameLocers = new List<RateGameLocer>();
		stars = new List<Star>();
		streetFlippers = new List<StreetFlipper>();
		worldWarps = new List<WorldWarp>();

		// Order is kept: fast travel spots, stars, enemy gates, intersection locks and switches,
		// and lengthers first, then the player start and the remaining props, with enemies and
		// cart echoes added last.
		LevelData data = levelDataRef; // for typing speed		
		for (int i = 0; i < data.fastTravelSpotDatas.Count; i++) {
			AddFastTravelSpot(data.fastTravelSpotDatas[i]);
		}
		for (int i = 0; i < data.starDatas.Count; i++) {
			AddStar(data.starDatas[i]);
		}
		for (int i = 0; i < data.enemyGateDatas.Count; i++) {
			AddEnemyGate(data.enemyGateDatas[i]);
		}
		for (int i = 0; i < data.intersectionLockDatas.Count; i++) {
			AddIntersectionLock(data.intersectionLockDatas[i]);
		}
		for (int i = 0; i < data.intersectionSwitchDatas.Count; i++) {
			AddIntersectionSwitch(data.intersectionSwitchDatas[i]);
		}
		for (int i = 0; i < data.lengtherDatas.Count; i++) {
			AddLengther(data.lengtherDatas[i]);
		}
		
		// Replaces any existing player start; only player 0's start is made from saved data here.
		MakePlayerStart(data.playerStartData);
		
		for (int i = 0; i < data.bombDatas.Count; i++) {
			AddBomb(data.bombDatas[i]);
		}
		for (int i = 0; i < data.cameraEffectZoneDatas.Count; i++) {
			AddCameraEffectZone(data.cameraEffectZoneDatas[i]);
		}
		for (int i = 0; i < data.cartEchoSpawnerDatas.Count; i++) {
			AddCartEchoSpawner(data.cartEchoSpawnerDatas[i]);
		}
		for (int i = 0; i < data.cartEchoSpawnerSwitchDatas.Count; i++) {
			AddCartEchoSpawnerSwitch(data.cartEchoSpawnerSwitchDatas[i]);
		}
		for (int i = 0; i < data.cartTeleporterDatas.Count; i++) {
			AddCartTeleporter(data.cartTeleporterDatas[i]);
		}
		for (int i = 0; i < data.challengeModeCheckpointDatas.Count; i++) {
			AddChallengeModeCheckpoint(data.challengeModeCheckpointDatas[i]);	
		}
		for (int i = 0; i < data.coverupDatas.Count; i++) {
			AddCoverup(data.coverupDatas[i]);
		}
		for (int i = 0; i < data.coverupLockDatas.Count; i++) {
			AddCoverupLock(data.coverupLockDatas[i]);
		}

		// Runs once coverups and coverup locks are all registered; placed above those loops it
		// would reset channels before their members exist.
		ResetCoverupChannelsValues();

		for (int i = 0; i < data.oneWayStreetReverserDatas.Count; i++) {
			AddOneWayStreetReverser(data.oneWayStreetReverserDatas[i]);
		}
		for (int i = 0; i < data.padkeyDatas.Count; i++) {
			AddPadkey(data.padkeyDatas[i]);
		}
		for (int i = 0; i < data.padlockDatas.Count; i++) {
			AddPadlock(data.padlockDatas[i]);
		}
		for (int i = 0; i < data.progressGateDatas.Count; i++) {
			AddProgressGate(data.progressGateDatas[i]);
		}
		for (int i = 0; i < data.rateGameLocerDatas.Count; i++) {
			AddRateGameLocer(data.rateGameLocerDatas[i]);
		}
		for (int i = 0; i < data.streetFlipperDatas.Count; i++) {
			AddStreetFlipper(data.streetFlipperDatas[i]);
		}
		for (int i = 0; i < data.worldWarpDatas.Count; i++) {
			AddWorldWarp(data.worldWarpDatas[i]);
		}
		
		// AddEnemy and AddCartEcho skip records marked dead and add nothing to allCarts
		// themselves; in this class allCarts only gains entries in OnCartEnterThisLevel.
		for (int i = 0; i < data.enemyDatas.Count; i++) {
			AddEnemy(data.enemyDatas[i]);
		}
		for (int i = 0; i < data.cartEchoDatas.Count; i++) {
			AddCartEcho(data.cartEchoDatas[i]);
		}

		// Level-specific extras come after the saved props, so checks that scan allCarts or stars
		// run after the saved carts and stars were created.
		AddSpecialLevelElements();
		
		// In challenge mode secret streets and whatever sits on them are removed before cart
		// joints are reset, so the reset works on the final street set.
		if (ChallengeModeController.IsChallengeMode) {
			DestroyAllSecretStreetsAndPropsOnThem();
		}

		// Intersection lock channels reset after all locks and switches exist, and each
		// moving-street channel re-announces its straddle state so street flippers start in
		// agreement with the streets.
		LevelUtils.ResetAllCartsJointsLocerSegmentIndex(this);
		for (int i = 0; i < intersectionLockChannels.Length; i++) {
			intersectionLockChannels[i].ResetValues();
		}
		for (int i = 0; i < movingStreetChannels.Length; i++) {
			OnMovingStreetStraddledByCartChanged(i);
		}

		// A level the player has never reached starts with every street lit off.
		if (!hasPlayerBeenHere) {
			LightOffLevel();
		}
		
		// Restores the activeSelf captured above; the done flag is set last, so an exception
		// mid-build leaves it false.
		gameObject.SetActive(_isLevelActive);
		hasAddedNonStreetContents = true;
	}

	/// <summary>
	/// Shared by the content build and by edit-mode toggling.
	/// </summary>
	private void ResetCoverupChannelsValues () {
		for (int i = 0; i < coverupChannels.Length; i++) {
			coverupChannels[i].ResetValues();
		}
	}

	/// <summary>
	/// True only in world 7's friendVictoryUnlockFriends level, when no echo finale friend is
	/// present yet but at least one other finale-friend cart is; the first check prevents a second
	/// echo.
	/// </summary>
	private bool ShouldAddEchoFinaleFriendInFriendVictoryUnlockLevel () {
		if (GetEchoFinaleFriendInMe() != null) {
			return false;
		}
		if (WorldIndex == 7 && LevelKey == "friendVictoryUnlockFriends") {
			for (int i = 0; i < allCarts.Count; i++) {
				if (allCarts[i].IsFinaleFriend) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Two levels with complementary conditions on the per-save-slot release flag: the release
	/// level gets the NPC until it has been released, and the star level gets it only after
	/// release, when it has a star and its first star is uncollected. Any other level, or an
	/// existing NPC, gives false.
	/// </summary>
	private bool ShouldAddOtherPlayerNPC () {
		if (otherPlayerNPC != null) {
			return false;
		}
		DataManager dataManager = GameManagers.Instance.DataManager;
		if (LevelKey == "oneOffOtherPlayerNPCRelease") {
			if (!dataManager.HasReleasedOneOffOtherPlayerNPC(dataManager.CurrentSaveSlotIndex)) {
				return true;
			}
		} else if (LevelKey == "oneOffOtherPlayerNPCStar") {
			if (stars.Count == 0 || stars[0].IsCollected) {
				return false;
			}
			if (dataManager.HasReleasedOneOffOtherPlayerNPC(dataManager.CurrentSaveSlotIndex)) {
				return true;
			}
		}
		return false;
	}

	private void AddSpecialLevelElements () {
		// Besides the finish line and the world-specific echo and friends-star checks, two
		// independent if-chains follow: the first adds at most one of the credits display,
		// other-player NPC, landscape notice and two rating prompts; the second adds at most one
		// demo or trailer text.
		int worldIndex = worldDataRef.WorldIndex;

		// The finish line goes only into the challenge's end level, at the challenge's end
		// position.
		if (ChallengeModeController.IsChallengeMode && LevelKey == ChallengeModeController.CurrentChallenge.LevelKey_End) {
			AddChallengeModeFinishLine(ChallengeModeController.CurrentChallenge.PosEnd);
		}
		if (worldIndex == 7) {
			// When the echo is not needed, each of the four friendVictory levels of world 7 gets a
			// FriendsStar of the matching finale-friend type instead.
			if (ShouldAddEchoFinaleFriendInFriendVictoryUnlockLevel()) {
				Vector2 echoPos;
				// The echo position depends on whether mobile level layouts are in use.
				if (GameProperties.UseMobileLevels()) {
					echoPos = new Vector2(-920f, -320f);
				} else {
					echoPos = new Vector2(-340f, 1200f);
				}
				AddEchoFinaleFriend(echoPos);
			} else {
				if (LevelKey == "friendVictoryRegular") {
					AddFriendsStar(FinaleFriendTypes.REGULAR);
				} else if (LevelKey == "friendVictoryLockstep") {
					AddFriendsStar(FinaleFriendTypes.LOCKSTEP);
				} else if (LevelKey == "friendVictoryObedient") {
					AddFriendsStar(FinaleFriendTypes.OBEDIENT);
				} else if (LevelKey == "friendVictoryEcho") {
					AddFriendsStar(FinaleFriendTypes.ECHO);
				}
			}

		} else if (worldIndex == 9 && LevelKey == "friendsReturn") {
			// This might be the Credits World, or just the last secret level,
			// so it's important to only add these extra echoes if the player's been here
			// enough to have all 4 NPCs. Or else they'll see echoes of friends NOT on the screen!
			if (allCarts.Count > 2) {
				Vector2 echoPos;
				// The desktop position is the mobile one turned a quarter turn, (x, y) becoming
				// (y, -x): (480, 1520) becomes (1520, -480).
				if (GameProperties.UseMobileLevels()) {
					echoPos = new Vector2(480f, 1520f);
				} else {
					echoPos = new Vector2(1520f, -480f);
				}
				AddEchoFinaleFriend(echoPos);
			}
		}

		if (LevelKey == "creditsLevel") {
			// Loaded from Resources by path and parented under contentsGO, so it shows and hides
			// with the level's contents.
			GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/UI/CreditsDisplay"));
			CreditsDisplay creditsDisplay = go.GetComponent<CreditsDisplay>();
			creditsDisplay.transform.SetParent(contentsGO.transform);
			creditsDisplay.Initialize();
		
		} else if (ShouldAddOtherPlayerNPC()) {
			// Reached only when the level is not creditsLevel, since this check sits in the
			// else-if chain.
			AddOtherPlayerNPC();

		} else if (worldIndex == 1 && LevelKey == "elbow2") {
			// These prefabs get explicit local position and scale after parenting, because
			// SetParent keeps the world transform by default and would otherwise alter their local
			// values.
			GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/UI/MobileLandscapeNotice"));
			go.transform.SetParent(contentsGO.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

		} else if (LevelKey == "rateTheGame1") {
			GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/UI/Mobile_RateGame_Exclamation"));
			go.transform.SetParent(contentsGO.transform);
			go.transform.localPosition = new Vector3(-100f, 400f, 0f);
			go.transform.localScale = Vector3.one;

		} else if (LevelKey == "rateTheGame2") {
			GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/UI/Mobile_RateGame_Question"));
			go.transform.SetParent(contentsGO.transform);
			go.transform.localPosition = new Vector3(-96f, 390f, 0f);
			go.transform.localScale = Vector3.one * 0.9f;
		}

		if (LevelKey == "welcomeToDemo") {
			// SetParent keeps the world transform by default, which changes localScale under a
			// scaled parent; saving the prefab's scale first and reapplying it keeps the prefab's
			// own local scale.
			GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Demo/WelcomeToDemo"));
			Vector3 s = go.transform.localScale;
			go.transform.SetParent(contentsGO.transform);
			go.transform.localScale = s;
			go.transform.localPosition = new Vector3(0f, -10f, 0f);
			
		} else if (LevelKey == "introGame_forTrailer") {
			GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/Demo/IntroTrailerText"));
			go.transform.SetParent(contentsGO.transform);
			go.transform.localScale = Vector3.one * 60f;
			go.transform.localPosition = new Vector3(0f, 140f, 0f);
		}
	}
	/// <summary>
	/// Instantiates a text prefab under contentsGO, centred on pos. Scale is 1 / 0.05 / 2 = 10 on
	/// each axis and the font size is doubled, so fontSize 20 becomes 40.
	/// </summary>
	private void AddDeveloperTextMesh (Vector3 pos, int fontSize, string textString) {
		GameObject go = (GameObject) Resources.Load("Prefabs/Demo/DeveloperText");
		TextMesh tm = Instantiate(go).GetComponent<TextMesh>();
		tm.transform.SetParent(contentsGO.transform);
		tm.transform.localPosition = pos;
		tm.transform.localScale = Vector3.one / 0.05f / 2f;
		tm.fontSize = fontSize * 2;
		tm.alignment = TextAlignment.Center;
		tm.anchor = TextAnchor.MiddleCenter;
		tm.text = textString;
	}


	/////////-----PROPS ADD & REMOVE-----/////////

	public Bomb AddBomb (Vector2 pos, bool isLive = true) {
		// Public overloads like this one build a data record from plain arguments and hand it to
		// the private overload, which instantiates the prefab held by PropAdder, initializes it
		// with this level and registers it in its list; the same pattern repeats for the prop
		// types below.
		BombData data = new BombData();
		data.pos = pos;
		data.isLive = isLive;
		return AddBomb(data);
	}
	private Bomb AddBomb (BombData data) {
		Bomb bomb = Instantiate(propAdderRef.bombPrefab).GetComponent<Bomb>();
		bomb.Initialize(this, data);
		bombs.Add(bomb);
		return bomb;
	}

	public CameraEffectZone AddCameraEffectZone (Vector2 pos) {
		// Inner and outer rectangles are squares centred on pos, 300 and 400 wide. Example: pos
		// (100, 50) gives inner x -50, y -100, 300 by 300, and outer x -100, y -150, 400 by 400.
		CameraEffectZoneData data = new CameraEffectZoneData();
		data.rectInner = new Rect(pos.x - 150f, pos.y - 150f, 300f, 300f);
		data.rectOuter = new Rect(pos.x - 200f, pos.y - 200f, 400f, 400f);
		return AddCameraEffectZone(data);
	}
	private CameraEffectZone AddCameraEffectZone (CameraEffectZoneData data) {
		CameraEffectZone cameraEffectZone = Instantiate(propAdderRef.cameraEffectZonePrefab).GetComponent<CameraEffectZone>();
		cameraEffectZone.Initialize(this, data);
		cameraEffectZones.Add(cameraEffectZone);
		return cameraEffectZone;
	}

	public CartEcho AddCartEcho (CartEchoData data) {
		// Dead echoes are not recreated and null is returned, so callers must allow for it; the
		// new echo is put into no list here.
		if (data.isDead) {
			return null;
		}
		CartEcho cartEcho = Instantiate(propAdderRef.cartEchoPrefab).GetComponent<CartEcho>();
		cartEcho.Initialize(this, data);
		return cartEcho;
	}

	public CartEchoSpawner AddCartEchoSpawner (Vector2 pos) {
		CartEchoSpawnerData data = new CartEchoSpawnerData();
		data.pos = pos;
		return AddCartEchoSpawner(data);
	}
	private CartEchoSpawner AddCartEchoSpawner (CartEchoSpawnerData data) {
		CartEchoSpawner spawner = Instantiate(propAdderRef.cartEchoSpawnerPrefab).GetComponent<CartEchoSpawner>();
		spawner.Initialize(this, data);
		cartEchoSpawners.Add(spawner);
		return spawner;
	}

	public CartEchoSpawnerSwitch AddCartEchoSpawnerSwitch (Vector2 pos) {
		CartEchoSpawnerSwitchData data = new CartEchoSpawnerSwitchData();
		data.pos = pos;
		return AddCartEchoSpawnerSwitch(data);
	}
	private CartEchoSpawnerSwitch AddCartEchoSpawnerSwitch (CartEchoSpawnerSwitchData data) {
		CartEchoSpawnerSwitch spawnerSwitch = Instantiate(propAdderRef.cartEchoSpawnerSwitchPrefab).GetComponent<CartEchoSpawnerSwitch>();
		spawnerSwitch.Initialize(this, data);
		cartEchoSpawnerSwitches.Add(spawnerSwitch);
		return spawnerSwitch;
	}

	public CartTeleporter AddCartTeleporter (Vector2 pos) {
		CartTeleporterData data = new CartTeleporterData();
		data.pos = pos;
		return AddCartTeleporter(data);
	}
	private CartTeleporter AddCartTeleporter (CartTeleporterData data) {
		CartTeleporter teleporter = Instantiate(propAdderRef.cartTeleporterPrefab).GetComponent<CartTeleporter>();
		teleporter.Initialize(this, data);
		cartTeleporters.Add(teleporter);
		return teleporter;
	}

	private void AddChallengeModeFinishLine (Vector2 pos) {
		// The finish line is registered in no list and not written by SerializeAsData.
		ChallengeModeFinishLine finishLine = Instantiate(propAdderRef.challengeModeFinishLinePrefab).GetComponent<ChallengeModeFinishLine>();
		finishLine.Initialize(this, pos);
	}
	public ChallengeModeCheckpoint AddChallengeModeCheckpoint (Vector2 pos) {
		ChallengeModeCheckpointData data = new ChallengeModeCheckpointData();
		data.pos = pos;
		return AddChallengeModeCheckpoint(data);
	}
	private ChallengeModeCheckpoint AddChallengeModeCheckpoint (ChallengeModeCheckpointData data) {
		ChallengeModeCheckpoint checkpoint = Instantiate(propAdderRef.challengeModeCheckpointPrefab).GetComponent<ChallengeModeCheckpoint>();
		checkpoint.Initialize(this, data);
		challengeModeCheckpoints.Add(checkpoint);
		return checkpoint;
	}

	public Coverup AddCoverup (Vector2 pos, int channel = 0, int dirFacing = 0) {
		// Defaults to channel 0 and facing 0 when the caller gives neither.
		CoverupData data = new CoverupData();
		data.pos = pos;
		data.channel = channel;
		data.dirFacing = dirFacing;
		return AddCoverup(data);
	}
	private Coverup AddCoverup (CoverupData data) {
		Coverup coverup = Instantiate(propAdderRef.coverupPrefab).GetComponent<Coverup>();
		coverup.Initialize(this, data);
		coverups.Add(coverup);
		return coverup;
	}

	public CoverupLock AddCoverupLock (Vector2 pos, int channel = 0) {
		CoverupLockData data = new CoverupLockData();
		data.pos = pos;
		data.channel = channel;
		return AddCoverupLock(data);
	}
	private CoverupLock AddCoverupLock (CoverupLockData data) {
		CoverupLock coverupLock = Instantiate(propAdderRef.coverupLockPrefab).GetComponent<CoverupLock>();
		coverupLock.Initialize(this, data);
		coverupLocks.Add(coverupLock);
		return coverupLock;
	}

	public Enemy AddEnemy (Vector2 headLocalPos, float speed, float length = 100f, bool doChasePlayer = false, bool isLockstep = false) {
		// Puts a new enemy's single joint on the street nearest headLocalPos: loc is the position
		// along that street, streetIndex its index in streets, the direction comes from the sign
		// of speed, and the position is made absolute by adding AbsolutePos. Example: head (50, 0)
		// in a level at (1000, 2000) stores (1050, 2000).
		Street streetAddingTo = StreetUtils.GetStreetClosestToLocalPoint(this, headLocalPos);
		float loc = streetAddingTo.GetLocFromPos(headLocalPos);
		int streetIndex = streets.IndexOf(streetAddingTo);
		JointData[] theseJointDatas = new JointData[1];
		theseJointDatas[0] = new JointData(streetIndex, loc, GameMathUtils.Sign(speed), headLocalPos + AbsolutePos);
		return AddEnemy(theseJointDatas, speed, length, doChasePlayer, isLockstep);
	}
	public Enemy AddEnemy (JointData[] jointDatas, float speed, float length, bool doChasePlayer, bool isLockstep) {
		EnemyData data = new EnemyData();
		data.jointDatas = jointDatas;
		data.baseSpeed = speed;
		data.length = length;
		data.doChasePlayer = doChasePlayer;
		data.isLockstep = isLockstep;
		return AddEnemy(data);
	}
	public Enemy AddEnemy (EnemyData data) {
		// Records marked dead are skipped and null returned; the enemy is initialized with the
		// obedient controller and is not added to allCarts here.
		if (data.isDead) {
			return null;
		}
		Enemy enemy = Instantiate(propAdderRef.enemyPrefab).GetComponent<Enemy>();
		enemy.Initialize(gameControllerRef.ObedientController, this, data);
		return enemy;
	}

	public EnemyGate AddEnemyGate (Vector2 pos) {
		EnemyGateData data = new EnemyGateData();
		data.pos = pos;
		return AddEnemyGate(data);
	}
	private EnemyGate AddEnemyGate (EnemyGateData data) {
		EnemyGate enemyGate = Instantiate(propAdderRef.enemyGatePrefab).GetComponent<EnemyGate>();
		enemyGate.Initialize(this, data);
		enemyGates.Add(enemyGate);
		return enemyGate;
	}

	public FastTravelSpot AddFastTravelSpot (Vector2 pos) {
		FastTravelSpotData data = new FastTravelSpotData();
		data.pos = pos;
		return AddFastTravelSpot(data);
	}
	private FastTravelSpot AddFastTravelSpot (FastTravelSpotData data) {
		FastTravelSpot spot = Instantiate(propAdderRef.fastTravelSpotPrefab).GetComponent<FastTravelSpot>();
		spot.Initialize(this, data);
		fastTravelSpots.Add(spot);
		return spot;
	}

	public IntersectionLock AddIntersectionLock (Vector2 pos, int channel = 0) {
		IntersectionLockData data = new IntersectionLockData();
		data.pos = pos;
		data.channel = channel;
		return AddIntersectionLock(data);
	}
	private IntersectionLock AddIntersectionLock (IntersectionLockData data) {
		IntersectionLock intersectionLock = Instantiate(propAdderRef.intersectionLockPrefab).GetComponent<IntersectionLock>();
		intersectionLock.Initialize(this, data);
		intersectionLocks.Add(intersectionLock);
		return intersectionLock;
	}

	public IntersectionSwitch AddIntersectionSwitch (Vector2 pos, int channel = 0) {
		IntersectionSwitchData data = new IntersectionSwitchData();
		data.pos = pos;
		data.channel = channel;
		return AddIntersectionSwitch(data);
	}
	private IntersectionSwitch AddIntersectionSwitch (IntersectionSwitchData data) {
		IntersectionSwitch intersectionSwitch = Instantiate(propAdderRef.intersectionSwitchPrefab).GetComponent<IntersectionSwitch>();
		intersectionSwitch.Initialize(this, data);
		intersectionSwitches.Add(intersectionSwitch);
		return intersectionSwitch;
	}

	public Lengther AddLengther (Vector2 pos, float lengthCapacity = 100f, float lengthLeft = 100f) {
		LengtherData data = new LengtherData();
		data.pos = pos;
		data.lengthCapacity = lengthCapacity;
		data.lengthLeft = lengthLeft;
		return AddLengther(data);
	}
	private Lengther AddLengther (LengtherData data) {
		Lengther lengther = Instantiate(propAdderRef.lengtherPrefab).GetComponent<Lengther>();
		lengther.Initialize(this, data);
		lengthers.Add(lengther);
		return lengther;
	}

	public OneWayStreetReverser AddOneWayStreetReverser (Vector2 pos) {
		OneWayStreetReverserData data = new OneWayStreetReverserData();
		data.pos = pos;
		return AddOneWayStreetReverser(data);
	}
	private OneWayStreetReverser AddOneWayStreetReverser (OneWayStreetReverserData data) {
		OneWayStreetReverser oneWayStreetReverser = Instantiate(propAdderRef.oneWayStreetReverserPrefab).GetComponent<OneWayStreetReverser>();
		oneWayStreetReverser.Initialize(this, data);
		oneWayStreetReversers.Add(oneWayStreetReverser);
		return oneWayStreetReverser;
	}

	public Padkey AddPadkey (Vector2 pos, int channel = 0) {
		PadkeyData data = new PadkeyData();
		data.pos = pos;
		data.channel = channel;
		return AddPadkey(data);
	}
	private Padkey AddPadkey (PadkeyData data) {
		Padkey padkey = Instantiate(propAdderRef.padkeyPrefab).GetComponent<Padkey>();
		padkey.Initialize(this, data);
		padkeys.Add(padkey);
		return padkey;
	}

	public Padlock AddPadlock (Vector2 pos, int channel = 0) {
		PadlockData data = new PadlockData();
		data.pos = pos;
		data.channel = channel;
		return AddPadlock(data);
	}
	private Padlock AddPadlock (PadlockData data) {
		Padlock padlock = Instantiate(propAdderRef.padlockPrefab).GetComponent<Padlock>();
		padlock.Initialize(this, data);
		padlocks.Add(padlock);
		return padlock;
	}

	public ProgressGate AddProgressGate (Vector2 pos, int numStarsRequired) {
		ProgressGateData data = new ProgressGateData();
		data.pos = pos;
		data.numStarsRequired = numStarsRequired;
		return AddProgressGate(data);
	}
	private ProgressGate AddProgressGate (ProgressGateData data) {
		ProgressGate progressGate = Instantiate(propAdderRef.progressGatePrefab).GetComponent<ProgressGate>();
		progressGate.Initialize(this, data);
		progressGates.Add(progressGate);
		return progressGate;
	}

	public RateGameLocer AddRateGameLocer (Vector2 pos) {
		RateGameLocerData data = new RateGameLocerData();
		data.pos = pos;
		// New rate-game locers always start with a rating of 0.
		data.starRating = 0;
		return AddRateGameLocer(data);
	}
	private RateGameLocer AddRateGameLocer (RateGameLocerData data) {
		RateGameLocer rateGameLocer = Instantiate(propAdderRef.rateGameLocerPrefab).GetComponent<RateGameLocer>();
		rateGameLocer.Initialize(this, data);
		rateGameLocers.Add(rateGameLocer);
		return rateGameLocer;
	}

	public Star AddStar (Vector2 pos) {
		StarData data = new StarData();
		data.pos = pos;
		return AddStar(data);
	}
	private Star AddStar (StarData data) {
		Star star = Instantiate(propAdderRef.starPrefab).GetComponent<Star>();
		// The star's index is its position in stars before adding, which matches the saved-status
		// index read by UpdateIsAnyUncollectedStar.
		star.Initialize(this, data, stars.Count);
		stars.Add(star);
		return star;
	}

	public StreetFlipper AddStreetFlipper (Vector2 pos, int channel = 0) {
		StreetFlipperData data = new StreetFlipperData();
		data.pos = pos;
		data.channel = channel;
		return AddStreetFlipper(data);
	}
	private StreetFlipper AddStreetFlipper (StreetFlipperData data) {
		StreetFlipper streetFlipper = Instantiate(propAdderRef.streetFlipperPrefab).GetComponent<StreetFlipper>();
		streetFlipper.Initialize(this, data);
		streetFlippers.Add(streetFlipper);
		return streetFlipper;
	}

	public Street AddStreet (StreetData data, bool doCopyPropertiesOfMostRecentStreetSelected = false) {
		// When asked, copies five settings from the street last selected in edit mode into data
		// before the street is built; nothing is copied if no street was selected.
		if (doCopyPropertiesOfMostRecentStreetSelected) {
			Street mostRecentStreet = GameManagers.Instance.DataManager.editModeControllerRef.MostRecentStreetSelected;
			if (mostRecentStreet != null) {
				data.cartSpeedScale = mostRecentStreet.CartSpeedScale;
				data.doAllowEnemy = mostRecentStreet.DoAllowEnemy;
				data.doAllowPlayer = mostRecentStreet.DoAllowPlayer;
				data.isFlourishStreet = mostRecentStreet.IsFlourishStreet;
				data.isSecretStreet = mostRecentStreet.IsSecretStreet;
			}
		}

		Street street = Instantiate(propAdderRef.streetPrefab).GetComponent<Street>();
		// The name comes from the count before this street is added, so it names the street by its
		// future index.
		street.Initialize(this, streetsLayerGO.transform, GetNextStreetName(), data);
		streets.Add(street);
		
		return street;
	}

	public FadeOutStreet AddFadeOutStreet () {
		// Parented directly to the level and kept out of streets, so it is not connected,
		// serialized or counted with the other streets.
		FadeOutStreet fadeOutStreet = ((GameObject) Instantiate(Resources.Load("Prefabs/Props/FadeOutStreet"))).GetComponent<FadeOutStreet>();
		fadeOutStreet.transform.SetParent(transform);
		fadeOutStreet.Initialize(this);
		return fadeOutStreet;
	}

	public OneWayStreet AddOneWayStreet (OneWayStreetData data) {
		OneWayStreet oneWayStreet = Instantiate(propAdderRef.oneWayStreetPrefab).GetComponent<OneWayStreet>();
		oneWayStreet.Initialize(this, streetsLayerGO.transform, GetNextStreetName(), data);
		streets.Add (oneWayStreet);
		return oneWayStreet;
	}

	public MovingStreet AddMovingStreet (MovingStreetData data) {
		MovingStreet movingStreet = Instantiate(propAdderRef.movingStreetPrefab).GetComponent<MovingStreet>();
		// Moving streets initialize without the streets layer transform, unlike the other street
		// kinds, and are tracked in both streets and movingStreets.
		movingStreet.Initialize(this, GetNextStreetName(), data);
		streets.Add(movingStreet);
		movingStreets.Add(movingStreet);
		return movingStreet;
	}

	private void AddSegueStreets () {
		// Rebuilds segue streets from every world level link that involves this level; a level
		// with no links gets none.
		segueStreets = new List<SegueStreet>();
		for (int i = 0; i < worldRef.WorldDataRef.LevelLinkDatas.Count; i++) {
			LevelLinkData levelLinkData = worldRef.WorldDataRef.LevelLinkDatas[i];
			if (levelLinkData.DoesLinkLevel(LevelKey)) {
				AddSegueStreet(levelLinkData);
			}
		}
	}
	private void AddSegueStreet (LevelLinkData levelLinkData) {
		// Builds this level's half of a link: it needs the other level's Level object from the
		// world for its lit state, and the other level's data for its absolute position.
		string otherLevelKey = levelLinkData.OtherKey(this.LevelKey);
		Level otherLevel = WorldRef.GetLevel(otherLevelKey);
		LevelData otherLevelData = WorldDataRef.LevelDatas[otherLevelKey];
		// The far connection point is shifted by the difference between the levels' absolute
		// positions, and the street ends at the midpoint. Example: posA (0, 0), posB (100, 0) and
		// an offset of (500, 0) give posB (600, 0) and an end at (300, 0).
		Vector2 levelAbsDif = otherLevelData.AbsolutePos - this.AbsolutePos;
		Vector2 connectingPosA = levelLinkData.GetConnectingPosA(this.LevelKey);
		Vector2 connectingPosB = levelLinkData.GetConnectingPosB(this.LevelKey);
		connectingPosB += levelAbsDif; // streets are constantly being adjusted, so they can't store a static local position, so it has to be absolute

		StreetData data = new StreetData();
		data.startPos = connectingPosA;
		data.endPos = Vector2.Lerp(connectingPosA, connectingPosB, 0.5f);
		data.isSecretStreet = levelLinkData.IsSecretLink;
		// A link to an already visited level starts lit, and a secret link marks its street
		// secret, so challenge mode removes it with the other secret streets.
		data.hasEverBeenLit = otherLevel.HasPlayerBeenHere;

		SegueStreet segueStreet = Instantiate(propAdderRef.segueStreetPrefab).GetComponent<SegueStreet>();
		segueStreet.Initialize(this, data, otherLevelKey, levelLinkData.LevelLinkID);
		
		streets.Add(segueStreet);
		segueStreets.Add(segueStreet);
	}

	public WorldWarp AddWorldWarp (Vector2 pos) {
		WorldWarpData data = new WorldWarpData();
		data.pos = pos;
		return AddWorldWarp(data);
	}
	private WorldWarp AddWorldWarp (WorldWarpData data) {
		WorldWarp worldWarp = Instantiate(propAdderRef.worldWarpPrefab).GetComponent<WorldWarp>();
		worldWarp.Initialize(this, data);
		worldWarps.Add(worldWarp);

		return worldWarp;
	}

	// Important: playerStart doesn't get added to allCarts so that player moves through spawnPoint back in hierarchy.
	private void MakePlayerStart (PlayerStartData data) {
		// Destroys any previous start first, so only one player-0 start exists; the last argument
		// is the player index that OnPropDestroyed checks.
		if (playerStart != null) {
			Destroy(playerStart.gameObject);	
		}
		playerStart = Instantiate(propAdderRef.playerStartPrefab).GetComponent<PlayerStart>();
		playerStart.Initialize(this, data, 0);
	}
	private void MakePlayerBStart (PlayerStartData data) {
		if (playerBStart != null) {
			Destroy(playerBStart.gameObject);	
		}
		playerBStart = Instantiate(propAdderRef.playerStartPrefab).GetComponent<PlayerStart>();
		playerBStart.Initialize(this, data, 1);
	}

	private void AddFriendsStar (int friendsStarType) { 
		// Replaces any existing friends star rather than adding a second.
		if (friendsStar != null) {
			Destroy(friendsStar.gameObject);
		}
		GameObject go = (GameObject) Resources.Load("Prefabs/Props/FriendsStar");
		friendsStar = Instantiate(go).GetComponent<FriendsStar>();
		friendsStar.Initialize(this, gameControllerRef.MusicControllerRef, sfxControllerRef, friendsStarType);
	}

	private void AddOtherPlayerNPC () { 
		// A second call is a no-op while an NPC exists.
		if (otherPlayerNPC != null) {
			return;
		}
		GameObject go = (GameObject) Resources.Load("Prefabs/Props/OtherPlayerNPC");
		otherPlayerNPC = Instantiate(go).GetComponent<OtherPlayerNPC>();
		otherPlayerNPC.Initialize(this, null);
	}

	private void AddEchoFinaleFriend (Vector2 echoPos) {
		// Builds an echo whose source is the default player-A cart, timed 2.5 seconds behind it;
		// the snapshot index is -2.5 × WorldTimeScaleFixed × 0.5, truncated toward zero by the int
		// cast. It is flagged as a finale friend, so GetEchoFinaleFriendInMe and the finale-friend
		// tally can find it.
		Guid playerAGuid = Player.HackGetPlayerADefaultGuid(0);
		float timeBehindSourceCart = 2.5f;
		
		CartData echoData = new CartData();
		echoData.friction = 0.82f;
		echoData.myGuid = playerAGuid;
		echoData.pos = echoPos;

		CartEchoData cartEchoData = new CartEchoData();
		cartEchoData.pos = echoPos;
		cartEchoData.lifetimeDuration = -1f;
		cartEchoData.timeAlive = 99f;
		cartEchoData.timeBehindSourceCart = timeBehindSourceCart;
		cartEchoData.inputSnapshotIndex = (int) (-timeBehindSourceCart * GameVisualProperties.WorldTimeScaleFixed * 0.5f);
		cartEchoData.sourceCartInitialData = echoData;
		cartEchoData.sourceCartGuid = playerAGuid;
		cartEchoData.isFinaleFriend = true;
		AddCartEcho(cartEchoData);
	}


	/////////-----ALTER VISUAL PROPERTIES-----/////////

	public void SetPlacematAndFacadeAlphas (float _placematsAlpha, float _facadeStreetsMasterAlpha) {
		// Facade alphas come from the arguments, while the placemat re-applies alphas it works out
		// itself.
		facade.SetAlphas(_placematsAlpha, _facadeStreetsMasterAlpha);
		placemat.ApplyAlphas();
	}

	public void UpdateStreetFlippersOnOffVisuals () {
		foreach (StreetFlipper streetFlipper in streetFlippers) {
			streetFlipper.UpdateVisuals();
		}
	}

	public void UpdateNumCartTypesActive () {
		// Counters are zeroed and rebuilt from allCarts, skipping dead carts. Categories overlap:
		// a living lockstep enemy that is also a finale friend adds one each to enemies, locksteps
		// and finale friends.
		numEchoesAlive = 0;
		numEnemiesAlive = 0;
		numFinaleFriendsAlive = 0;
		numLockstepsAlive = 0;
		numObedientsAlive = 0;
		numPlayersAlive = 0;

		foreach (Cart cart in allCarts) {
			if (!cart.IsDead) {
				if (cart is CartEcho) {
					numEchoesAlive++;
				}
				if (cart is Enemy) {
					numEnemiesAlive++;
					if ((cart as Enemy).IsLockstep) {
						numLockstepsAlive++;
					}
					if ((cart as Enemy).IsObedient) {
						numObedientsAlive++;
					}
				}
				if (cart.IsFinaleFriend) {
					numFinaleFriendsAlive++;
				}
				if (cart is Player) {
					numPlayersAlive++;
				}
			}
		}
	}

	public void UpdateJustNumEchoesAlive () {
		// Cheaper recount of echoes only, used by UpdateCartEchoSpawnerSwitchesActivity; the other
		// tallies keep their previous values.
		numEchoesAlive = 0;
		foreach (Cart cart in allCarts) {
			if (!cart.IsDead && cart is CartEcho) {
				numEchoesAlive++;
			}
		}
	}


	/////////-----SOMETHING HAPPENED-----/////////

	public void OnSomethingSaveworthyChanged () {
		// Stores the world time of the change, so a snapshot taken earlier cannot clear the flag.
		hasUnsavedSnapshotChanges = true;
		worldTimeOnLastUnsavedChange = worldRef.WorldTime;
	}

	public void SetHasPlayerBeenHereToTrue () {
		// The first-entry analytics event fires only on the false-to-true transition, so repeated
		// calls report once.
		if (!hasPlayerBeenHere) {
			OnPlayerEnteredForFirstTime();
		}
		hasPlayerBeenHere = true;
	}

	public void SetHasPlayerPassedThroughMeToTrue () {
		hasPlayerPassedThroughMe = true;
	}

	public void CartUseCartTeleporter (Cart _cart, CartTeleporter _teleporter) {
		gameControllerRef.TeleportCart(_cart, _teleporter.WorldIndexTo, _teleporter.LevelKeyTo);
		GameManagers.Instance.EventManager.OnCartUseCartTeleporter(_cart, _teleporter, this);
	}

	private void OnPlayerEnteredForFirstTime () {
		GameManagers.Instance.AnalyticsManager.OnFirstEnteredLevel(WorldIndex, LevelKey);
	}


	/////////-----RELAYS-----/////////

	public void RelayToGCSetIsPlayerInputLocked (bool _isLocked) {
		gameControllerRef.SetIsPlayerInputLocked(_isLocked);
	}


	/////////-----FROM CARTS-----/////////

	public void OnCartTouchBomb (Cart cart, Bomb bomb) {
		// The cart blows up first, then the bomb.
		cart.BlowUp(bomb);
		bomb.BlowUp();
	}

	public void OnCartEnterThisLevel (Cart cart, Street streetEntered, Level levelExited) {
		// Entries count as save-worthy only once the level's props exist; exits always do.
		if (hasAddedNonStreetContents) {
			OnSomethingSaveworthyChanged();
		}

		// A carried padkey moves with its cart: it joins this level's padkeys on entry and leaves
		// them on exit, so SerializeAsData writes it from whichever level the cart is in. A
		// duplicate is logged and not added.
		if (cart.PadkeyHolding != null) {
			if (!padkeys.Contains(cart.PadkeyHolding)) {
				padkeys.Add(cart.PadkeyHolding);
			} else {
				Debug.LogError(LevelKey + " - A padkey's trying to get ADDED from a level's padkeys, but it's ALREADY in that list.");
			}
		}

		// The game controller is told only when the cart was actually added, so a duplicate entry
		// does not repeat the notification.
		if (!allCarts.Contains(cart)) {
			allCarts.Add(cart);
			gameControllerRef.OnCartEnteredLevel(cart, this, levelExited);
		} else {
			Debug.LogError(LevelKey + " - A cart's trying to get ADDED to a level's allCarts, but it's ALREADY in that list.");
		}

		// Echo-switch state is updated now, while the cart tallies are left to the world's
		// next-frame recount.
		UpdateCartEchoSpawnerSwitchesActivity();
		worldRef.DoUpdateNumCartTypesActiveNextFrame = true;
	}

	public void OnCartExitThisLevel (Cart cart) {
		// Unlike entry, an exit always marks the level as changed, even before its props exist.
		OnSomethingSaveworthyChanged();

		if (cart.PadkeyHolding != null) {
			if (padkeys.Contains(cart.PadkeyHolding)) {
				padkeys.Remove(cart.PadkeyHolding);
			} else {
				Debug.LogError(LevelKey + " - A padkey's trying to get REMOVED from a level's padkeys, but it's NOT already in that list.");
			}
		}

		if (allCarts.Contains(cart)) {
			allCarts.Remove(cart);
			gameControllerRef.OnCartExitedLevel(this, cart);
		} else {
			Debug.LogError(LevelKey + " - A cart's trying to get REMOVED from a level's allCarts, but it's NOT already in that list.");
		}

		UpdateCartEchoSpawnerSwitchesActivity();
		worldRef.DoUpdateNumCartTypesActiveNextFrame = true;
	}

	/// <summary>
	/// Creates an echo from a spawner's source cart; no list is updated here.
	/// </summary>
	public void SpawnCartEcho (CartEchoSpawner sourceSpawner, Cart sourceCartRef, CartData sourceCartInitialData, float echoLifetimeDuration, float timeBehindSourceCart) {
		CartEcho echo = Instantiate(propAdderRef.cartEchoPrefab).GetComponent<CartEcho>();
		echo.Initialize(this, sourceSpawner, sourceCartRef, sourceCartInitialData, echoLifetimeDuration, timeBehindSourceCart);
	}


	/////////-----FROM LEVEL PROPS-----/////////

	public void UpdateCartEchoSpawnerSwitchesActivity () {
		// Returns early when there are no switches. Otherwise the level counts as having echoes if
		// a living echo is in allCarts or any spawner is preparing one, and every switch receives
		// the same answer.
		if (cartEchoSpawnerSwitches == null || cartEchoSpawnerSwitches.Count == 0) {
			return;
		}
		bool areAnyEchoesInMyLevel = false;

		UpdateJustNumEchoesAlive();
		if (NumEchoesAlive > 0) {
			areAnyEchoesInMyLevel = true;
		}
		for (int i = 0; i < cartEchoSpawners.Count; i++) {
			if (cartEchoSpawners[i].IsPreparingCartEcho()) {
				areAnyEchoesInMyLevel = true;
				break;
			}
		}

		for (int i = 0; i < cartEchoSpawnerSwitches.Count; i++) {
			cartEchoSpawnerSwitches[i].SetAreAnyEchoesInMyLevel(areAnyEchoesInMyLevel);
		}
	}

	public void OnCoverupChannelUnlocked () {
		OnSomethingSaveworthyChanged();
	}

	public void OnIntersectionSwitchActivatedOrDeactivated (IntersectionSwitch intersectionSwitch) {
		// The switch's channel indexes the fixed nine-entry array, so it must be 0 to 8.
		intersectionLockChannels[intersectionSwitch.Channel].OnIntersectionSwitchActivatedOrDeactivated();
	}

	public void OnStreetFlipperFlipped (int channel) {
		// The world is passed along with this level and channel; the toggling itself happens in
		// LevelUtils.
		LevelUtils.ToggleMovingStreets(worldRef, this, channel);
	}

	public void MovingStreetChannelFinishedMoving (int channel) {
		LevelUtils.OnMovingStreetChannelFinishedMoving(worldRef, this, channel);
		// Level utilities react before the event is broadcast.
		GameManagers.Instance.EventManager.OnMovingStreetChannelFinishedMoving(this, channel);
	}

	public void OnMovingStreetStraddledByCartChanged (int channel) {
		// A channel counts as straddled if any moving street on it is straddled; every street
		// flipper then receives the channel and the result. The content build calls this once per
		// channel to seed the flippers.
		bool isStraddled = false;
		for (int i = 0; i < movingStreets.Count; i++) {
			if (movingStreets[i].channel == channel && movingStreets[i].IsStraddledByCart) {
				isStraddled = true;
				break;
			}
		}
		for (int i = 0; i < streetFlippers.Count; i++) {
			streetFlippers[i].OnMovingStreetStraddledByCartChanged(channel, isStraddled);
		}
	}

	public void OnCartHeadOrTailBounceOffStreetFlipper (int channel) {
		// Only moving streets on the given channel that a cart currently straddles show the
		// feedback.
		for (int i = 0; i < movingStreets.Count; i++) {
			if (movingStreets[i].channel == channel && movingStreets[i].IsStraddledByCart) {
				movingStreets[i].DoVisualFeedbackAsStraddledMovingStreet();
			}
		}
	}

	public void OnOneWayStreetReverserPassedAcross (bool wasDirForward) {
		// Passing a reverser forward reverses one-way streets, passing it backward restores them;
		// only the target changes here and Update does the easing.
		SetIsOneWayStreetsDirReversed(!wasDirForward);
	}
	private void SetIsOneWayStreetsDirReversed (bool _isOneWayStreetsDirReversed) {
		// Setting the value it already has changes nothing.
		if (isOneWayStreetsDirReversed != _isOneWayStreetsDirReversed) {
			isOneWayStreetsDirReversed = _isOneWayStreetsDirReversed;
		}
	}

	public void OnStarCollected (Star starCollected) {
		// The world is told first, then the cached flag is recomputed; OnCollectedLastStar fires
		// only on the true-to-false transition. Example with three stars: the first two
		// collections leave the flag true, the third turns it false and fires once, and any later
		// call finds it already false.
		worldRef.OnStarCollected(this, starCollected);

		bool previouslyUncollectedStarExisted = isAnyUncollectedStar;
		UpdateIsAnyUncollectedStar();

		if (previouslyUncollectedStarExisted && !isAnyUncollectedStar) {
			OnCollectedLastStar();
		}
	}

	private void OnCollectedLastStar () {
		GameManagers.Instance.AnalyticsManager.OnCollectedLastStarInLevel(this);
	}

	public void OnStreetOpacityChanged () {
		// Guards against calls made before streets has been created.
		if (streets != null) {
			for (int i = 0; i < streets.Count; i++) {
				streets[i].Body.OnStreetOpacityChanged();
			}
		}
	}


	/////////-----OTHER-----/////////

	public void OnSavedAsSnapshot (float snapshotWorldTime) {
		// Clears the dirty flag only when the last change is no later than the snapshot's world
		// time. Example: a change at 12.0 survives a snapshot taken at 10.0, while a snapshot at
		// 12.5 clears it. After clearing, the time becomes -1, so later snapshots also pass until
		// a new change arrives.
		if (worldTimeOnLastUnsavedChange <= snapshotWorldTime) {
			hasUnsavedSnapshotChanges = false;
			worldTimeOnLastUnsavedChange = -1f;
		}
	}

	public void LightOffLevel () {
		// Only streets are lit off here; props keep their own state.
		for (int i = 0; i < streets.Count; i++) {
			streets[i].LightOff();
		}
	}

	public void LightUpLevel (Street sourceStreet, float sourceLoc) {
		// Plays the sound only when something is being lit: the source street is off, or the other
		// street of its best-fit start connection is off.
		if (sourceStreet.Body.LightUpState == LightUpStates.OFF || (sourceStreet.GetBestFitConnectionStart(null) != null && sourceStreet.GetBestFitConnectionStart(null).OtherStreet.Body.LightUpState == LightUpStates.OFF)) {
			sfxControllerRef.PlaySound(lightUpLevelSfx, 0.08f, 0f, UnityEngine.Random.Range(0.75f, 1.3f), 0f, false);			
		}
		// The source street lights at once from sourceLoc. Every other unlit cluster lights from
		// its point nearest the source after a delay of distance × 0.02 / LevelLightUpSpeed, so a
		// cluster 500 units away waits 10 / LevelLightUpSpeed.
		sourceStreet.LightUpWithDelay(0f, this, sourceLoc, LightUpSourceTypes.CART_ENTRY_DIRECT, false);
		Vector2 sourcePos = sourceStreet.GetPosFromLoc(sourceLoc);
		List<StreetCluster> clusters = GetNonLitStreetClustersInThisLevel();
		for (int i = 0; i < clusters.Count; i++) {
			// The cluster holding the source street is skipped here.
			if (!clusters[i].Streets.Contains(sourceStreet)) {
				Street clusterStreetClosestToSource = clusters[i].GetStreetWithinLevelClosestToPoint(sourcePos);
				float closestLoc = clusterStreetClosestToSource.GetLocFromPos(sourcePos);
				Vector2 positionInCluster = clusterStreetClosestToSource.GetPosFromLoc(closestLoc);
				float delay = Vector2.Distance(sourcePos, positionInCluster) * 0.02f / GameProperties.LevelLightUpSpeed;
				clusterStreetClosestToSource.LightUpWithDelay(delay, this, closestLoc, LightUpSourceTypes.CART_ENTRY_INDIRECT, false);
			}
		}
	}

	private List<StreetCluster> GetNonLitStreetClustersInThisLevel () {
		// Each street that is still off seeds one cluster; the WasUsedInSearchAlgorithm check
		// keeps a street already taken into a cluster from seeding another in the same pass.
		List<StreetCluster> clusters = new List<StreetCluster>();
		for (int i = 0; i < streets.Count; i++) {
			if (streets[i].Body.LightUpState != LightUpStates.OFF) {
				continue;
			}
			if (!streets[i].WasUsedInSearchAlgorithm) {
				StreetCluster cluster = new StreetCluster(this, false);
				cluster.PopulateRecursivelyFromSourceStreet(streets[i]);
				clusters.Add(cluster);
			}
		}

		// Reset this every time; after a cluster's created, it doesn't reset it, because it takes-up time for some clusters.
		for (int i = 0; i < clusters.Count; i++) {
			for (int j = 0; j < clusters[i].Streets.Count; j++) {
				clusters[i].Streets[j].WasUsedInSearchAlgorithm = false;
			}
		}

		return clusters;
	}

	public void UnveilPlacemat (float delay) {
		placemat.Unveil(delay);
	}

	private void DisconnectReconnectCleanAllStreets () {
		// Each cart is captured as data before rewiring and its joints rebuilt from that data
		// afterwards, so carts are re-attached to the rebuilt streets. The four steps run in
		// order: cut links to other levels, disconnect and clean inside the level, reconnect
		// touching streets, then reconnect across levels.
		CartData[] cartInitialDatas = new CartData[allCarts.Count];
		for (int i = 0; i < allCarts.Count; i++) {
			cartInitialDatas[i] = allCarts[i].SerializeAsData();
		}
		
		LevelUtils.DisconnectLevelStreetsFromOtherLevels(this, worldRef);
		LevelUtils.DisconnectAndCleanStreetsWithinLevel(this, worldRef);
		LevelUtils.ConnectAllTouchingStreetsWithinLevel(this, worldRef);
		LevelUtils.ConnectStreetsInLevelWithOtherLevels(this, worldRef);

		for (int i = 0; i < allCarts.Count; i++) {
			allCarts[i].InitializeJoints(cartInitialDatas[i].jointDatas);
		}
	}

	public void OnEditModeEnabledOrDisabled () {
		// Handles show only in edit mode and every prop hears the new mode; leaving edit mode also
		// rebuilds street connections, and coverup channels are reset in both directions.
		editModeHandlesLayerGO.SetActive(IsEditMode);
		
		List<Prop> allProps = GetAllPropsList();
		foreach (Prop prop in allProps) {
			prop.OnEditModeEnabledOrDisabled(IsEditMode);
		}

		if (!IsEditMode) {
			DisconnectReconnectCleanAllStreets();	
		}

		ResetCoverupChannelsValues();
	}

	public void MoveAllProps (float moveX, float moveY) {
		// Streets and camera effect zones shift their own coordinates; carts then re-derive their
		// positions from the moved streets instead of moving themselves.
		Vector2 moveVector = new Vector2(moveX, moveY);
		foreach (Street street in streets) {
			street.MoveAllCoordinates(moveVector);
		}
		foreach (CameraEffectZone cameraEffectZone in cameraEffectZones) {
			cameraEffectZone.MoveAllCoordinates(moveVector);
		}
		foreach (Cart cart in allCarts) {
			cart.UpdatePositionFromEditModeStreetMovement();
		}
	}

	public void FlipAllPropsXAxis () {
		// Scaling x by -1 mirrors every street and camera zone across the level's vertical axis.
		MultiplyAllPropCoordinates(new Vector3(-1f, 1f, 1f));
	}

	public void FlipAllPropsYAxis () {
		MultiplyAllPropCoordinates(new Vector3(1f, -1f, 1f));
	}

	public void RotateAllPropsAroundOrigin (float degrees) {
		// Rotation is about the level's local origin, not the level's centre or bounds.
		foreach (Street street in streets) {
			street.RotateAllCoordinatesAroundOrigin(degrees);
		}
		foreach (CameraEffectZone cameraEffectZone in cameraEffectZones) {
			cameraEffectZone.RotateAllCoordinatesAroundOrigin(degrees);
		}
		foreach (Cart cart in allCarts) {
			cart.UpdatePositionFromEditModeStreetMovement();
		}
	}

	private void MultiplyAllPropCoordinates (Vector3 multVector) {
		foreach (Street street in streets) {
			street.MultiplyAllCoordinates(multVector);
		}
		foreach (CameraEffectZone cameraEffectZone in cameraEffectZones) {
			cameraEffectZone.MultiplyAllCoordinates(multVector);
		}
		foreach (Cart cart in allCarts) {
			cart.UpdatePositionFromEditModeStreetMovement();
		}
	}

	public void AddCharacterEyesToEverything () {
		// Uses the same flattened prop list as edit-mode toggling, so every registered prop gets
		// eyes.
		List<Prop> allProps = GetAllPropsList();
		foreach (Prop prop in allProps) {
			prop.AddCharacterEyes();
		}
	}


	/////////-----SERIALIZATION-----/////////

	public LevelData SerializeAsData () {
		// Builds a new LevelData instead of editing levelDataRef: PosWorld is recomputed from the
		// absolute position, fixed settings are copied from levelDataRef, and runtime state comes
		// from the live level.
		LevelData data = new LevelData(levelDataRef.WorldIndex, LevelKey);
		data.SetAbsolutePos(AbsolutePos, false);
		data.SetPosWorld(AbsolutePos - WorldDataRef.CenterPos);
		data.SetDesignerFlag(levelDataRef.designerFlag, false);

		data.bgDialsData = levelDataRef.bgDialsData;
		data.hasPlayerBeenHere = hasPlayerBeenHere;
		data.hasPlayerPassedThroughMe = hasPlayerPassedThroughMe;
		data.isConnectedToStart = levelDataRef.isConnectedToStart;
		data.isOneWayStreetsDirReversed = isOneWayStreetsDirReversed;
		data.isOnlyVisibleInGameplay = levelDataRef.isOnlyVisibleInGameplay;
		data.isSecretLevel = levelDataRef.isSecretLevel;
		data.oneWayStreetsPushDir = oneWayStreetsPushDir;
		data.songName = levelDataRef.SongName;
		// Play-time totals come from levelDataRef, which OnSpentOneFrameAsCurrentLevel updates
		// directly every frame.
		data.timeSpentInLevel = levelDataRef.timeSpentInLevel;
		data.timeSpentInLevelBeforeCollectedStar = levelDataRef.timeSpentInLevelBeforeCollectedStar;

		// Channel records are written by index into the new record's arrays, so those arrays need
		// at least as many slots as the live channel arrays.
		for (int i = 0; i < coverupChannels.Length; i++) {
			data.coverupChannelDatas[i] = coverupChannels[i].SerializeAsData();
		}
		for (int i = 0; i < movingStreetChannels.Length; i++) {
			data.movingStreetChannelDatas[i] = movingStreetChannels[i].SerializeAsData();
		}

		// Streets are sorted by exact runtime type. Segue streets are skipped because
		// AddSegueStreets rebuilds them from level links; any other type, including plain Street,
		// is saved as regular street data.
		for (int i = 0; i < streets.Count; i++) {
			Type type = streets[i].GetType();
			if (type == typeof(OneWayStreet)) {
				data.oneWayStreetDatas.Add((streets[i] as OneWayStreet).SerializeAsData());
			} else if (type == typeof(MovingStreet)) {
				data.movingStreetDatas.Add((streets[i] as MovingStreet).SerializeAsData());
			} else if (type == typeof(SegueStreet)) {
				continue;
			} else {
				data.streetDatas.Add(streets[i].SerializeAsData());
			}
		}
		// Only enemies and living echoes are saved from allCarts, so player carts are not written.
		// Enemies are saved whether alive or not, and AddEnemy skips records flagged dead on load.
		foreach (Cart cart in allCarts) {
			if (cart.GetType() == typeof(Enemy)) {
				data.enemyDatas.Add(((cart as Enemy).SerializeAsData() as EnemyData));
			} else if (cart.GetType() == typeof(CartEcho) && !cart.IsDead) {
				data.cartEchoDatas.Add(((cart as CartEcho).SerializeAsData() as CartEchoData));
			}
		}
		foreach (Bomb bomb in bombs) {
			data.bombDatas.Add(bomb.SerializeAsData());
		}
		foreach (CameraEffectZone cez in cameraEffectZones) {
			data.cameraEffectZoneDatas.Add(cez.SerializeAsData());
		}
		foreach (CartEchoSpawner echoSpawner in cartEchoSpawners) {
			data.cartEchoSpawnerDatas.Add(echoSpawner.SerializeAsData());
		}
		foreach (CartEchoSpawnerSwitch spawnerSwitch in cartEchoSpawnerSwitches) {
			data.cartEchoSpawnerSwitchDatas.Add(spawnerSwitch.SerializeAsData());
		}
		foreach (CartTeleporter teleporter in cartTeleporters) {
			data.cartTeleporterDatas.Add(teleporter.SerializeAsData());
		}
		foreach (ChallengeModeCheckpoint cmc in challengeModeCheckpoints) {
			data.challengeModeCheckpointDatas.Add(cmc.SerializeAsData());
		}
		foreach (Coverup coverup in coverups) {
			data.coverupDatas.Add(coverup.SerializeAsData());
		}
		foreach (CoverupLock coverupLock in coverupLocks) {
			data.coverupLockDatas.Add(coverupLock.SerializeAsData());
		}
		foreach (EnemyGate enemyGate in enemyGates) {
			data.enemyGateDatas.Add(enemyGate.SerializeAsData());
		}
		foreach (FastTravelSpot fastTravelSpot in fastTravelSpots) {
			data.fastTravelSpotDatas.Add(fastTravelSpot.SerializeAsData());
		}
		foreach (IntersectionLock intersectionLock in intersectionLocks) {
			data.intersectionLockDatas.Add(intersectionLock.SerializeAsData());
		}
		foreach (IntersectionSwitch intersectionSwitch in intersectionSwitches) {
			data.intersectionSwitchDatas.Add(intersectionSwitch.SerializeAsData());
		}
		foreach (Lengther lengther in lengthers) {
			data.lengtherDatas.Add(lengther.SerializeAsData());
		}
		foreach (OneWayStreetReverser oneWayStreetReverser in oneWayStreetReversers) {
			data.oneWayStreetReverserDatas.Add(oneWayStreetReverser.SerializeAsData());
		}
		foreach (Padkey padkey in padkeys) {
			data.padkeyDatas.Add(padkey.SerializeAsData());
		}
		foreach (Padlock padlock in padlocks) {
			data.padlockDatas.Add(padlock.SerializeAsData());
		}
		// playerStart must exist here; it is saved on its own, and playerBStart is not written.
		data.playerStartData = playerStart.SerializeAsData();
		foreach (ProgressGate progressGate in progressGates) {
			data.progressGateDatas.Add(progressGate.SerializeAsData());
		}
		foreach (RateGameLocer rateGameLocer in rateGameLocers) {
			data.rateGameLocerDatas.Add(rateGameLocer.SerializeAsData());
		}
		foreach (Star star in stars) {
			data.starDatas.Add(star.SerializeAsData());
		}
		foreach (StreetFlipper streetFlipper in streetFlippers) {
			data.streetFlipperDatas.Add(streetFlipper.SerializeAsData());
		}
		foreach (WorldWarp worldWarp in worldWarps) {
			data.worldWarpDatas.Add(worldWarp.SerializeAsData());
		}

		// Bounds and wall segments are not derived from the live props but carried over from
		// levelDataRef.
		data.boundsLocal = new Rect(levelDataRef.boundsLocal);
		data.boundsLocalFlush = new Rect(levelDataRef.boundsLocalFlush);
		data.boundsLocalMinSize = new Rect(levelDataRef.boundsLocalMinSize);
		data.boundsLocalWithoutSegueStreets = new Rect(levelDataRef.boundsLocalWithoutSegueStreets);

		data.wallSegmentsL = levelDataRef.wallSegmentsL;
		data.wallSegmentsR = levelDataRef.wallSegmentsR;
		data.wallSegmentsB = levelDataRef.wallSegmentsB;
		data.wallSegmentsT = levelDataRef.wallSegmentsT;

		return data;
	}


	/////////-----REMOVE-----/////////

	public void OnPropDestroyed (Prop prop) {
		// Any call arriving after OnDestroy has set isLevelBeingDestroyed returns at once, leaving
		// the lists untouched during teardown.
		if (isLevelBeingDestroyed) {
			return;
		}

		// Dispatch is on exact runtime type, so each concrete class needs its own branch, and an
		// unmatched type is logged. Moving streets leave both of their lists, and the other-player
		// NPC only clears its reference.
		Type type = prop.GetType();

		if (type == typeof(Player)) {
			allCarts.Remove((prop as Cart));
		} else if (type == typeof(Bomb)) {
			bombs.Remove(prop as Bomb);
		} else if (type == typeof(CartEcho)) {
			allCarts.Remove(prop as Cart);
		} else if (type == typeof(CameraEffectZone)) {
			cameraEffectZones.Remove(prop as CameraEffectZone);
		} else if (type == typeof(CartEchoSpawner)) {
			cartEchoSpawners.Remove(prop as CartEchoSpawner);
		} else if (type == typeof(CartEchoSpawnerSwitch)) {
			cartEchoSpawnerSwitches.Remove(prop as CartEchoSpawnerSwitch);
		} else if (type == typeof(CartTeleporter)) {
			cartTeleporters.Remove(prop as CartTeleporter);
		} else if (type == typeof(ChallengeModeCheckpoint)) {
			challengeModeCheckpoints.Remove(prop as ChallengeModeCheckpoint);
		} else if (type == typeof(Coverup)) {
			coverups.Remove(prop as Coverup);
		} else if (type == typeof(CoverupLock)) {
			coverupLocks.Remove(prop as CoverupLock);
		} else if (type == typeof(Enemy)) {
			allCarts.Remove(prop as Cart);
		} else if (type == typeof(EnemyGate)) {
			enemyGates.Remove(prop as EnemyGate);
		} else if (type == typeof(FastTravelSpot)) {
			fastTravelSpots.Remove(prop as FastTravelSpot);
		} else if (type == typeof(IntersectionLock)) {
			intersectionLocks.Remove(prop as IntersectionLock);
		} else if (type == typeof(IntersectionSwitch)) {
			intersectionSwitches.Remove(prop as IntersectionSwitch);
		} else if (type == typeof(Lengther)) {
			lengthers.Remove(prop as Lengther);
		} else if (type == typeof(OneWayStreetReverser)) {
			oneWayStreetReversers.Remove(prop as OneWayStreetReverser);
		} else if (type == typeof(OtherPlayerNPC)) {
			otherPlayerNPC = null;
		} else if (type == typeof(Padkey)) {
			padkeys.Remove(prop as Padkey);
		} else if (type == typeof(Padlock)) {
			padlocks.Remove(prop as Padlock);
		} else if (type == typeof(ProgressGate)) {
			progressGates.Remove(prop as ProgressGate);
		} else if (type == typeof(RateGameLocer)) {
			rateGameLocers.Remove(prop as RateGameLocer);
		} else if (type == typeof(Star)) {
			stars.Remove(prop as Star);
		} else if (type == typeof(StreetFlipper)) {
			streetFlippers.Remove(prop as StreetFlipper);
		} else if (type == typeof(Street)) {
			streets.Remove(prop as Street);
		} else if (type == typeof(OneWayStreet)) {
			streets.Remove(prop as OneWayStreet);
		} else if (type == typeof(MovingStreet)) {
			streets.Remove(prop as MovingStreet);
			movingStreets.Remove(prop as MovingStreet);
		} else if (type == typeof(WorldWarp)) {
			worldWarps.Remove(prop as WorldWarp);
		} else if (type == typeof(PlayerStart)) {
			// Player 0's start cannot be unregistered and stays referenced; player 1's start
			// clears playerBStart; any other index is logged.
			if ((prop as PlayerStart).PlayerIndex == 0) {
				Debug.LogError("You can't delete Player 0's PlayerStart from a level. How else is the player going to know where to start GOSH.");
			} else if ((prop as PlayerStart).PlayerIndex == 1) {
				playerBStart = null;
			} else {
				Debug.LogError("Huh! PlayerStart deleted, but its playerIndex is " + (prop as PlayerStart).PlayerIndex + ". Only 0 or 1 are allowed!");
			}
		} else {
			Debug.LogError("Unidentified prop type trying to be removed from level: " + type);
		}
	}

	private void DestroyAllSecretStreetsAndPropsOnThem () {
		// Walks streets from the end so that, if destroying a street removes it from the list, the
		// entries not yet visited keep their indices. Props on each secret street go first, then
		// connections are rebuilt over the streets that remain.
		for (int i = streets.Count - 1; i >= 0; i--) {
			if (streets[i].IsSecretStreet) {
				streets[i].DestroyImmediateLocerOwnersOnMe();
				DestroyImmediate(streets[i].gameObject);
			}
		}
		DisconnectReconnectCleanAllStreets();
	}

	public void OnPlayerLeaveMe () {
		// Reports the time of this visit and resets it, so the next visit counts from zero.
		GameManagers.Instance.AnalyticsManager.OnPlayerLeaveLevel(this, timeSpentAsCurrentLevel);
		timeSpentAsCurrentLevel = 0f;
	}

	private void OnDestroy () {
		// The flag is set first, so OnPropDestroyed calls arriving during teardown return early.
		// Cross-level links are cut only when the rest of the world survives, and the game
		// controller is told if this was the current level.
		isLevelBeingDestroyed = true;
		if (!worldRef.AmIBeingDestroyed) {
			LevelUtils.DisconnectLevelStreetsFromOtherLevels(this, worldRef);
		}
		if (gameControllerRef.CurrentLevel == this) {
			gameControllerRef.OnPlayerLeaveCurrentLevel();
		}
	}

}
