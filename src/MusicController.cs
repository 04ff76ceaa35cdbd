/*
 * Chooses, switches and shapes the background music. A level maps to a song name, and the matching
 * Song object is found among this object's children or instantiated from a Resources prefab.
 * SetCurrentSong cross-fades between songs with fade times and start offsets chosen by song ID,
 * then refreshes the song's layered loops from the state of the current level. EventManager events
 * subscribed in Start and removed in OnDestroy drive level changes, game start, world warps,
 * cart-count changes and camera view changes. A static field carries one song across a scene load,
 * and Awake of the next scene's controller adopts it.
 */
using UnityEngine;

public class MusicController : MonoBehaviour {

	public static float timeBetweenQuarterNotes = 1.0f;

	public static float quarterNoteCount;
	
	const string A_LIGHT_IN_THE_DARK = "ALightInTheDark";
	const string A_NEW_MORNING = "ANewMorning";
	const string ADVENTURE = "Adventure";
	const string ADVENTURE_PREAMBLE_PAD_LOOP = "AdventurePreamblePadLoop";
	const string ADVENTURE_CURTAIN_CALL = "AdventureCurtainCall";
	const string AFTER_THE_STORM = "AfterTheStorm";
	const string ALTRUISM = "Altruism";
	const string CURIOSITY_MACHINE = "CuriosityMachine";
	const string FORGIVENESS_BALLAD = "ForgivenessBallad";
	const string FRIENDS_PRE_VICTORY_PLACID_LOOP = "FriendsPreVictoryPlacidLoop";
	const string LOCKSTEP_LUNGE = "LockstepLunge";
	const string ONCE_IN_A_DAYDREAM = "OnceInADaydream";
	const string SILENCE = "Silence";
	const string SPRING = "Spring";
	const string GENERATIONS = "Generations";

	bool doUpdateSongWhenChangeCurrentLevel = true;
	public bool DoUpdateSongWhenChangeCurrentLevel { get { return doUpdateSongWhenChangeCurrentLevel; } set { doUpdateSongWhenChangeCurrentLevel = value; } }

	public bool IsWorldUnveilingSequenceActive { get; set; }

	float gameplaySongVolume = 1f;
	public float GameplaySongVolume { get { return gameplaySongVolume; } }

	float worldViewAmbientLoopVolume;
	public float WorldViewAmbientLoopVolume { get { return worldViewAmbientLoopVolume; } }

	/// <summary>
	/// Set by PreserveCurrentSongToNextScene, then consumed and cleared by the next instance's
	/// Awake.
	/// </summary>
	static Song currentSongBetweenScenes;

	Song currentSong;
	public Song CurrentSong { get { return currentSong; } }

	/// <summary>
	/// Static, so a debug override chosen in Update persists across scene loads until cleared with
	/// M+0.
	/// </summary>
	static string worldSongOverride = string.Empty;

	/// <summary>
	/// Set in Awake when a Song_MainMenu object is present; while true, every level maps to
	/// silence.
	/// </summary>
	bool isMainMenuSongInThisScene;

	[SerializeField] AudioLowPassFilter lowPassFilter;
	[SerializeField] AudioReverbFilter reverbFilter;
	[SerializeField] FriendVictoriesController friendVictoriesController;
	[SerializeField] GameCameraController cameraControllerRef;
	[SerializeField] WorldViewAmbientLoop worldViewAmbientLoop;

	EventManager eventManager;
	Level currentLevelRef;


	#region Song Helper Methods
	/// <summary>
	/// Reuses a child whose name equals songName, otherwise instantiates
	/// Prefabs/Songs/Song_&lt;songName&gt; and initializes it with this controller. An empty string
	/// or a missing prefab makes Instantiate fail.
	/// </summary>
	Song GetSong(string songName) {
		GameObject songGO = GetChildByName(songName);
		if (songGO == null) {
			GameObject songLoaded = (GameObject) Resources.Load("Prefabs/Songs/Song_" + songName);
			songGO = Instantiate(songLoaded);
			songGO.GetComponent<Song>().Initialize(this);
		}
		return songGO.GetComponent<Song>();
	}
	/// <summary>
	/// Precedence: main-menu silence, then the level's own SongName, then the world override, then
	/// a fixed song per world index 1 to 9. Any other index, for example 0 or 10, falls back to
	/// Adventure.
	/// </summary>
	string GetSongNameForLevel(Level level) {
		if (isMainMenuSongInThisScene) {
			return SILENCE;
		}
		if (level.LevelDataRef.SongName != null && level.LevelDataRef.SongName != string.Empty) {
			return level.LevelDataRef.SongName;
		}
		if (worldSongOverride !=  string.Empty) {
			return worldSongOverride;
		}
		if (level.WorldIndex == 1) {
			return ADVENTURE;
		}
		else if (level.WorldIndex == 2) {
			return LOCKSTEP_LUNGE;
		}
		else if (level.WorldIndex == 3) {
			return FORGIVENESS_BALLAD;
		}
		else if (level.WorldIndex == 4) {
			return SPRING;
		}
		else if (level.WorldIndex == 5) {
			return CURIOSITY_MACHINE;
		}
		else if (level.WorldIndex == 6) {
			return GENERATIONS;
		}
		else if (level.WorldIndex == 7) {
			return ADVENTURE_CURTAIN_CALL;
		}
		else if (level.WorldIndex == 8) {
			return ONCE_IN_A_DAYDREAM;
		}
		else if (level.WorldIndex == 9) {
			return A_NEW_MORNING;
		}
		return ADVENTURE;
	}

	Song GetSongForLevel(Level level) {
		return GetSong(GetSongNameForLevel(level));
	}

    GameObject GetChildByName(string name) {
	    foreach (Transform child in transform) {
	        if (child.gameObject.name == name) {
	        	return child.gameObject;
	        }
	    }
	    return null;
	}
	#endregion

	#region Main Methods
	void Awake() {
		eventManager = GameManagers.Instance.EventManager;
		currentSong = null;
		if (currentSongBetweenScenes != null) {
			currentSong = currentSongBetweenScenes;
			currentSong.transform.SetParent(transform);
			currentSongBetweenScenes = null;
		}
		// Uses a global scene search, so an object with that name anywhere in the loaded scenes
		// switches this controller to silence.
		isMainMenuSongInThisScene = GameObject.Find("Song_MainMenu") != null;
	}

	void Start() {
		// Handlers are removed in OnDestroy with matching delegates; any new subscription here
		// needs a matching removal there.
		eventManager.CameraViewStateLocChangedEvent += new EventManager.CameraViewStateLocChangedAction(OnCameraViewStateLocChanged);
		eventManager.GameControllerSetCurrentLevelEvent += new EventManager.CurrentLevelAction(OnSetCurrentLevel);
		eventManager.GameControllerStartedGameAtLevelEvent += new EventManager.CurrentLevelAction(OnStartedGameAtLevel);
		eventManager.PlayerTouchWorldWarpEvent += new EventManager.NoParamAction(OnPlayerTouchWorldWarp);
		eventManager.WorldUpdateNumCartTypesActiveEvent += new EventManager.WorldAction(OnWorldUpdateNumCartTypes);
	}

	void OnDestroy() {
		eventManager.CameraViewStateLocChangedEvent -= new EventManager.CameraViewStateLocChangedAction(OnCameraViewStateLocChanged);
		eventManager.GameControllerSetCurrentLevelEvent -= new EventManager.CurrentLevelAction(OnSetCurrentLevel);
		eventManager.GameControllerStartedGameAtLevelEvent -= new EventManager.CurrentLevelAction(OnStartedGameAtLevel);
		eventManager.PlayerTouchWorldWarpEvent -= new EventManager.NoParamAction(OnPlayerTouchWorldWarp);
		eventManager.WorldUpdateNumCartTypesActiveEvent -= new EventManager.WorldAction(OnWorldUpdateNumCartTypes);
	}
	#endregion
	#region Public Methods

	/// <summary>
	/// Call before loading the next scene. DontDestroyOnLoad only applies to root objects, hence
	/// the unparenting first.
	/// </summary>
	public void PreserveCurrentSongToNextScene() {
		currentSongBetweenScenes = currentSong;
		currentSongBetweenScenes.transform.SetParent(null);
		DontDestroyOnLoad(currentSongBetweenScenes.gameObject);
	}

	public void PlayCurrentSong(bool _doPlayIntro) {
		if (currentSong != null) {
			currentSong.Play(_doPlayIntro);
		}
	}
	public void PauseCurrentSong() {
		if (currentSong != null) {
			currentSong.Pause();
		}
	}

	/// <summary>
	/// Does nothing when the same object is already current. Later checks override earlier ones.
	/// Example: going from AfterTheStorm to Silence first sets fadeOut 5, then the last-song rule
	/// sets fadeIn 5 and fadeOut 3, so 3 wins. Values of -1 are passed to Song unchanged.
	/// </summary>
	void SetCurrentSong(Song _newCurrentSong, float _keyDiffFromEOverride = float.NaN, float fadeIn = -1, float fadeOut = -1, bool _doPlayIntro = false) {
		if (currentSong == _newCurrentSong) {
			return;
		}

		string lastSongID = currentSong == null ? string.Empty : currentSong.SongID;
		string nextSongID = _newCurrentSong == null ? string.Empty : _newCurrentSong.SongID;

		// Starts the new song at its own current time unless the intro is requested.
		float destTime = _newCurrentSong.GetTime();
		if (_doPlayIntro) {
			destTime = 0;
		}
		// Reached only for different objects sharing a SongID. Time is scaled by the BPM ratio to
		// keep the beat position. Example: 10 s in at 120 BPM, new song at 60 BPM, ratio 2, so
		// destTime = 20.
		if (lastSongID == nextSongID) {
			// Copying the fractionalized time from the current song into this one.
			float timeInCurrentSong = currentSong.GetTime();
			float bpmRatio = currentSong.BPM / _newCurrentSong.BPM;
			destTime = timeInCurrentSong * bpmRatio;

			fadeIn = 0.1f;
			fadeOut = 0.2f;
		}

		if (nextSongID == SILENCE) {
			fadeOut = 5f;
		}
		if (lastSongID == SILENCE) {
			fadeIn = 5f;
			// Coming out of silence always restarts from the beginning.
			destTime = 0;
		}
		if (nextSongID == AFTER_THE_STORM || nextSongID == A_LIGHT_IN_THE_DARK) {
			fadeIn = 7f;
			fadeOut = 4f;
            // Without an explicit key, these songs inherit the key the outgoing song is currently
            // in, or 0 when nothing is playing.
            if (float.IsNaN(_keyDiffFromEOverride)) {
                _keyDiffFromEOverride = currentSong == null ? 0 : currentSong.CurrentKeyDifferenceFromE;
            }
		}
		if (lastSongID == AFTER_THE_STORM || lastSongID == A_LIGHT_IN_THE_DARK) {
			fadeIn = 5f;
			fadeOut = 3f;
		}

		// The old song is deactivated before reassignment; the new song is activated next, and its
		// cart loops are synced to the current level.
		DeactivateCurrentSong(fadeOut);
		currentSong = _newCurrentSong;
		currentSong.Activate(destTime, fadeIn, _keyDiffFromEOverride, _doPlayIntro);

		UpdateSongFromCartsInCurrentLevel();
	}
	void DeactivateCurrentSong(float fadeOut) {
		if (currentSong != null) {
			currentSong.Deactivate(fadeOut);
			currentSong = null;
		}
	}

	public void PlaySong_AdventurePreamblePadLoop() {
		SetCurrentSong(GetSong(ADVENTURE_PREAMBLE_PAD_LOOP), float.NaN, 1f, -1, false);
	}
	public void PlaySong_Adventure(bool _doPlayIntro) {
		SetCurrentSong(GetSong(ADVENTURE), float.NaN, 0, 3, _doPlayIntro);
	}
	public void PlaySong_AdventureCurtainCall(bool _doPlayIntro) {
		SetCurrentSong(GetSong(ADVENTURE_CURTAIN_CALL), float.NaN, -1, -1, _doPlayIntro);
	}
	public void PlaySong_Altruism() {
		SetCurrentSong(GetSong(ALTRUISM), float.NaN, 0, 1.3f, true);
	}
	public void PlaySong_FriendsPreVictoryPlacidLoop() {
		SetCurrentSong(GetSong(FRIENDS_PRE_VICTORY_PLACID_LOOP), float.NaN, -1, -1, false);
	}




	public void FadeCurrentSong(float targetVolume, float duration) {
		if (currentSong != null) {
			currentSong.SetVolumeTarget_Fade(targetVolume, duration);
		}
	}
	/// <summary>
	/// Drops the fade volume to at most 0.12, then fades back over 4 s to the prior value capped at
	/// 1. Example: 0.5 jumps to 0.12 and returns to 0.5; 0.05 stays at 0.05.
	/// </summary>
	public void BringSongVolumeDownAndFadeBackIn() {
		if (currentSong != null) {
			float currentVolume_Fade = currentSong.Volume_Fade;
			currentSong.SetVolume_Fade(Mathf.Min(0.12f, currentVolume_Fade));
			currentSong.SetVolumeTarget_Fade(Mathf.Min(1, currentVolume_Fade), 4f);
		}
	}
	#endregion
	#region Event Handling Methods

	/// <summary>
	/// The intro plays only on the first level of world 1 or 7, and only if the song is not already
	/// in its intro.
	/// </summary>
	void OnStartedGameAtLevel(Level level) {
		if (!currentSong.IsPlayingIntro()) {
			bool doPlayIntro = false;
			if (level.WorldIndex == 1 && GameProperties.GetFirstLevelName(level.WorldIndex) == level.LevelKey) {
				doPlayIntro = true;
			}
			if (level.WorldIndex == 7 && GameProperties.GetFirstLevelName(level.WorldIndex) == level.LevelKey) {
				doPlayIntro = true;
			}
			PlayCurrentSong(doPlayIntro);
		}
	}

	/// <summary>
	/// currentLevelRef is stored even when song changes are suppressed, so cart-loop updates still
	/// target the right level.
	/// </summary>
	void OnSetCurrentLevel(Level _currentLevel) {
		currentLevelRef = _currentLevel;
		if (!DoUpdateSongWhenChangeCurrentLevel) {
			return;
		}

		if (IsWorldUnveilingSequenceActive && currentLevelRef.WorldIndex == 7) {
			return;
		}

		Song destSong = GetSongForLevel(currentLevelRef);

		bool doPlayIntro = false;
		if (destSong.SongID == AFTER_THE_STORM || destSong.SongID == ALTRUISM) {
			doPlayIntro = true;
		}

		// Example: core pitch 2 on a finale level or in challenge mode gives 3. AfterTheStorm and
		// Silence then take the outgoing song's live key instead, and Altruism resets to its core
		// pitch, dropping the +1.
		float keyDiff = destSong.CorePitchDifferenceFromE;
		if (currentLevelRef.IsFinaleLevel || ChallengeModeController.IsChallengeMode) {
			keyDiff += 1;
		}

		// Custom key stuff for specific songs
		if (destSong.SongID == AFTER_THE_STORM || destSong.SongID == SILENCE) {
			keyDiff = currentSong == null ? 0 : currentSong.CurrentKeyDifferenceFromE;
		}
		if (destSong.SongID == ALTRUISM) {
			keyDiff = destSong.CorePitchDifferenceFromE;
		}

		if (currentSong != destSong) {
			SetCurrentSong(destSong, keyDiff, -1, -1, doPlayIntro);
		}

		// Also runs when the song is unchanged, so a new level with the same song still refreshes
		// its loops.
		UpdateSongFromCartsInCurrentLevel();
	}

	void OnPlayerTouchWorldWarp() {
		currentSong.Deactivate(0.5f);
	}

	void OnWorldUpdateNumCartTypes(World _world) {
		if (currentLevelRef != null && _world.WorldIndex == currentLevelRef.WorldIndex) {
			UpdateSongFromCartsInCurrentLevel();
		}
	}
	/// <summary>
	/// Reads player, enemy, echo and focus-prop state from the current level and camera, and passes
	/// each flag to the song's loop layers. It does nothing until both a song and a level are set.
	/// </summary>
	void UpdateSongFromCartsInCurrentLevel() {
        if (currentSong == null || currentLevelRef == null) {
            return;
        }

        // Free-player levels keep the player loop on even without a living player.
        bool doEngagePlayerInCartLoop = (currentLevelRef.PlayerRef != null && !currentLevelRef.PlayerRef.IsDead) || GameManagers.Instance.DataManager.isFreePlayerLevel;
		bool doEngageEnemyLoop = currentLevelRef.NumEnemiesAlive > 0 || friendVictoriesController.IsAnyFreeFinaleFriend();
		bool doEngageEchoEnemyLoop = currentLevelRef.cartEchoSpawners.Count > 0;

		bool doEngageFocusPropCartsLoop = cameraControllerRef.HasFocusPropCarts();

		bool doPlayRandomEchoStutter = currentLevelRef.WorldRef.NumEchoesActive > 0;

		currentSong.UpdateSongFromCartsInCurrentLevel(doEngagePlayerInCartLoop, doEngageEnemyLoop, doEngageFocusPropCartsLoop, doPlayRandomEchoStutter, doEngageEchoEnemyLoop);
	}

	/// <summary>
	/// Gameplay volume drops by half across the world-and-beyond view and fully in world select.
	/// Example: 0.4 and 0.2 give min(0.8, 0.8) = 0.8. During a world unveiling, the gameplay volume
	/// stays 1 and the ambient loop is muted.
	/// </summary>
	void OnCameraViewStateLocChanged(int pviewState, int viewState, float viewStateLoc, float viewAmountGameplay, float viewAmountWorldAndBeyond, float viewAmountWorldSelect) {
		gameplaySongVolume = 1f;
		if (IsWorldUnveilingSequenceActive) {
			worldViewAmbientLoopVolume = 0;
		} else {
			gameplaySongVolume = Mathf.Min(1f - viewAmountWorldAndBeyond * .5f, 1f - viewAmountWorldSelect);

			worldViewAmbientLoopVolume = viewAmountWorldSelect;
		}

		if (currentSong != null) {
			currentSong.ApplyVolume();
		}
		worldViewAmbientLoop.ApplyVolume();

		// Cutoff goes from 22000 Hz to 2000 Hz as t rises from 0.05 to 0.2, then to 350 Hz at t =
		// 1. Example: t = 0.1 gives blend 1/3, about 15333 Hz; t = 0.6 gives blend 0.5, 1175 Hz.
		float t = viewAmountWorldAndBeyond;
		float lowPassFrequency;
		if (t < .2f) {
			float blend = Mathf.InverseLerp(.05f, .2f, t);
			lowPassFrequency = Mathf.Lerp(22000f, 2000f, blend);
		} else {
			float blend = Mathf.InverseLerp(.2f, 1f, t);
			lowPassFrequency = Mathf.Lerp(2000f, 350f, blend);
		}
		// Both filters switch off entirely when the view is almost fully gameplay.
		lowPassFilter.enabled = t > 0.001f;
		reverbFilter.enabled = t > 0.001f;
		lowPassFilter.cutoffFrequency = lowPassFrequency;
		reverbFilter.decayHFRatio = Mathf.Lerp(0.1f, 0.8f, t);
		// Example: t = 0.5 gives a reverb level of -10000 + 10300 * 0.5 = -4850.
		reverbFilter.reverbLevel = Mathf.Lerp(-10000, 300, t);
	}

	/// <summary>
	/// While M is held, pressing a digit sets the world override: 0 clears it, and 1 to 9 select
	/// the matching world's song. It takes effect at the next level change and never outranks a
	/// level's own SongName.
	/// </summary>
	void Update()  {
		if (Input.GetKey(KeyCode.M)) {
			if (Input.GetKeyDown(KeyCode.Alpha0)) {
				SetWorldSongOverride(string.Empty);
			} else if (Input.GetKeyDown(KeyCode.Alpha1)) {
				SetWorldSongOverride(ADVENTURE);
			} else if (Input.GetKeyDown(KeyCode.Alpha2)) {
				SetWorldSongOverride(LOCKSTEP_LUNGE);
			} else if (Input.GetKeyDown(KeyCode.Alpha3)) {
				SetWorldSongOverride(FORGIVENESS_BALLAD);
			} else if (Input.GetKeyDown(KeyCode.Alpha4)) {
				SetWorldSongOverride(SPRING);
			} else if (Input.GetKeyDown(KeyCode.Alpha5)) {
				SetWorldSongOverride(CURIOSITY_MACHINE);
			} else if (Input.GetKeyDown(KeyCode.Alpha6)) {
				SetWorldSongOverride(GENERATIONS);
			} else if (Input.GetKeyDown(KeyCode.Alpha7)) {
				SetWorldSongOverride(ADVENTURE_CURTAIN_CALL);
			} else if (Input.GetKeyDown(KeyCode.Alpha8)) {
				SetWorldSongOverride(ONCE_IN_A_DAYDREAM);
			} else if (Input.GetKeyDown(KeyCode.Alpha9)) {
				SetWorldSongOverride(A_NEW_MORNING);
			}
		}
	}

	void SetWorldSongOverride(string _string) {
		worldSongOverride = _string;
	}

	#endregion
}
