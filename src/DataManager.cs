/*
 * Keeps game progress, settings and debug display flags in PlayerPrefs, and owns the current save
 * slot's list of WorldData plus a separate WorldData for a challenge. The constructor runs
 * Initialize, which reads the debug flags and global values, creates StarsStatuses and then
 * selects the stored save slot. Selecting a slot loads that slot's cached flags, rebuilds every
 * WorldData for it and points StarsStatuses at it. Most per-slot keys come from SaveKeys given a
 * slot index, and EraseSaveSlot deletes one slot's keys and then forces the current slot to
 * reload.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataManager
{
	bool debug_doShowStreetNames;
	bool debug_doShowLevelTileDesignerFlags;
	bool debug_doShowLevelTileNames;
	bool debug_doShowLevelTilePropIcons;
	bool debug_doShowLevelTileStars;
	bool debug_doShowLevelTileStreets;
	bool debug_doShowMapEditorInstructions;
	
	public bool isFreePlayerLevel;
	
	/// <summary>
	/// Starting at -1 means the first SetCurrentSaveSlotIndex call from Initialize always differs
	/// from the stored index, so loading runs even when the stored slot is 0.
	/// </summary>
	int currentSaveSlotIndex = -1;
	/// <summary>
	/// Initialize replaces this initial value with the value stored under
	/// HIGHEST_WORLD_END_EVER_REACHED.
	/// </summary>
	int highestWorldEndEverReached = -1;
	
	bool hasCompletedFriendsVictorySequence;
	bool hasCompletedPlayerVictorySequence;
	public bool DoOpenCreditsLevel { get; set; }
	
	public float currentSongPitchScaleFromE;
	public float gameSceneFadeFromBlackDuration;
	
	BGTheme currentBGTheme;
	public int mostRecentlySavedLevel_worldIndex;
	int worldIndexOnLoadGameScene;
	public StarsStatuses starStatuses;
	public string mostRecentlySavedLevel_levelKey;
	
	List<WorldData> worldDatas;
	
	WorldData challengeWorldData;
	
	public EditModeController editModeControllerRef;

	public Vector2 playerGlobalPos;
	public Vector2 playerVelocity;


	public DataManager()
	{
		Initialize();
	}


	/// <summary>
	/// Only the highest world end is tracked, so any lower index counts as reached: with highest 5,
	/// asking for 3 gives true and asking for 6 gives false.
	/// </summary>
	public bool HasEverReachedWorldEnd(int _worldIndex)
	{
		return (highestWorldEndEverReached >= _worldIndex);
	}

	public int CurrentSaveSlotIndex
	{
		get
		{
			return currentSaveSlotIndex;
		}
	}

	public int NumWorldDatas
	{
		get
		{
			return worldDatas.Count;
		}
	}


	#region Public properties

	/// <summary>
	/// Each debug flag setter writes 1 or 0 to PlayerPrefs only when the value actually changes, so
	/// assigning the same value again does not write; Initialize reads the flags back on start.
	/// </summary>
	public bool Debug_doShowStreetNames
	{
		get
		{
			return debug_doShowStreetNames;
		}

		set
		{
			if (debug_doShowStreetNames != value)
			{
				debug_doShowStreetNames = value;
				PlayerPrefs.SetInt(SaveKeys.DEBUG_DO_SHOW_STREET_NAMES, debug_doShowStreetNames ? 1 : 0);
			}
		}
	}

	public bool Debug_doShowLevelTileDesignerFlags
	{
		get
		{
			return debug_doShowLevelTileDesignerFlags;
		}

		set
		{
			if (debug_doShowLevelTileDesignerFlags != value)
			{
				debug_doShowLevelTileDesignerFlags = value;
				PlayerPrefs.SetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_DESIGNER_FLAGS, debug_doShowLevelTileDesignerFlags ? 1 : 0);
			}
		}
	}

	public bool Debug_doShowLevelTileNames
	{
		get
		{
			return debug_doShowLevelTileNames;
		}

		set
		{
			if (debug_doShowLevelTileNames != value)
			{
				debug_doShowLevelTileNames = value;
				PlayerPrefs.SetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_NAMES, debug_doShowLevelTileNames ? 1 : 0);
			}
		}
	}

	public bool Debug_doShowLevelTilePropIcons
	{
		get
		{
			return debug_doShowLevelTilePropIcons;
		}

		set
		{
			if (debug_doShowLevelTilePropIcons != value)
			{
				debug_doShowLevelTilePropIcons = value;
				PlayerPrefs.SetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_PROP_ICONS, debug_doShowLevelTilePropIcons ? 1 : 0);
			}
		}
	}

	public bool Debug_doShowLevelTileStars
	{
		get
		{
			return debug_doShowLevelTileStars;
		}

		set
		{
			if (debug_doShowLevelTileStars != value)
			{
				debug_doShowLevelTileStars = value;
				PlayerPrefs.SetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_STARS, debug_doShowLevelTileStars ? 1 : 0);
			}
		}
	}

	public bool Debug_doShowLevelTileStreets
	{
		get
		{
			return debug_doShowLevelTileStreets;
		}

		set
		{
			if (debug_doShowLevelTileStreets != value)
			{
				debug_doShowLevelTileStreets = value;
				PlayerPrefs.SetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_STREETS, debug_doShowLevelTileStreets ? 1 : 0);
			}
		}
	}

	public bool Debug_doShowMapEditorInstructions
	{
		get
		{
			return debug_doShowMapEditorInstructions;
		}

		set
		{
			if (debug_doShowMapEditorInstructions != value)
			{
				debug_doShowMapEditorInstructions = value;
				PlayerPrefs.SetInt(SaveKeys.DEBUG_DO_SHOW_MAP_EDITOR_INSTRUCTIONS, debug_doShowMapEditorInstructions ? 1 : 0);
			}
		}
	}
	
	public bool HasCompletedFriendsVictorySequence
	{
		get
		{
			return hasCompletedFriendsVictorySequence;
		}
	}

	public bool HasCompletedPlayerVictorySequence
	{
		get
		{
			return hasCompletedPlayerVictorySequence;
		}
	}

	public BGTheme CurrentBGTheme
	{
		get
		{
			return currentBGTheme;
		}
	}
	public void SetCurrentBGTheme(BGTheme _bgTheme)
	{
		currentBGTheme = _bgTheme;
	}

	public int WorldIndexOnLoadGameScene
	{
		get
		{
			return worldIndexOnLoadGameScene;
		}
	}
	#endregion


	#region Public methods
	/// <summary>
	/// Reads the flag written by OnReleasedOneOffOtherPlayerNPC for _ssi; a missing key reads as 0,
	/// so the result is false until that call has been made.
	/// </summary>
	public bool HasReleasedOneOffOtherPlayerNPC(int _ssi)
	{
		return (PlayerPrefs.GetInt(SaveKeys.HasFreedOneOffOtherPlayerNPC(_ssi)) == 1);
	}

	/// <summary>
	/// Reads PlayerPrefs directly instead of the cached fields, so it works for any slot and not
	/// just the current one. The result is true only when bonus worlds are available, the friends
	/// victory is stored for the slot and world 8 is not yet marked unveiled.
	/// </summary>
	public bool IsBonusWorldAWaitingToBeUnveiled(int ssi)
	{
		if (!GameProperties.areBonusWorldsEverAvailable)
		{
			return false;
		}

		bool world8HasBeenUnveiled = (PlayerPrefs.GetInt(SaveKeys.HasUnveiledWorld(ssi, 8)) == 1);
		bool hasCompletedFriendsVictorySequence = (PlayerPrefs.GetInt(SaveKeys.HasCompletedFriendsVictorySequence(ssi)) == 1);
		
		return (!world8HasBeenUnveiled && hasCompletedFriendsVictorySequence);
	}


	/// <summary>
	/// In challenge mode, asking for the challenge's world index returns the world data built by
	/// MakeChallengeWorldData. Passing doIgnoreChallengeMode true returns the slot's regular world
	/// data instead. Other indices go to the list, which holds worlds 0 to 11 after
	/// ReloadWorldDatas.
	/// </summary>
	public WorldData GetWorldData(int worldIndex, bool doIgnoreChallengeMode = false)
	{
		if (!doIgnoreChallengeMode && ChallengeModeController.IsChallengeMode && ChallengeModeController.CurrentChallenge.WorldIndex == worldIndex)
		{
			return challengeWorldData;
		}
		else
		{
			return worldDatas[worldIndex];
		}
	}
	
	/// <summary>
	/// Sets the cached flag and also stores it for the current slot, so LoadSaveSlotValues restores
	/// it when this slot is selected again.
	/// </summary>
	public void OnCompleteFriendsVictorySequence()
	{
		hasCompletedFriendsVictorySequence = true;
		PlayerPrefs.SetInt(SaveKeys.HasCompletedFriendsVictorySequence(CurrentSaveSlotIndex), 1);
	}

	public void OnCompletePlayerVictorySequence()
	{
		hasCompletedPlayerVictorySequence = true;
		PlayerPrefs.SetInt(SaveKeys.HasCompletedPlayerVictorySequence(CurrentSaveSlotIndex), 1);
	}

	public void OnReleasedOneOffOtherPlayerNPC(int _ssi)
	{
		PlayerPrefs.SetInt(SaveKeys.HasFreedOneOffOtherPlayerNPC(_ssi), 1);
	}

	/// <summary>
	/// The per-world flag is stored for the given slot, but the highest world end is one global key
	/// that EraseSaveSlot does not delete. It only grows: with highest 4, reaching world 2 keeps 4.
	/// </summary>
	public void OnPlayerReachWorldEnd(int _ssi, int _worldIndex)
	{
		PlayerPrefs.SetInt(SaveKeys.DidPlayerReachWorldEnd(_ssi, _worldIndex), 1);
		
		highestWorldEndEverReached = Mathf.Max(highestWorldEndEverReached, _worldIndex);
		PlayerPrefs.SetInt(SaveKeys.HIGHEST_WORLD_END_EVER_REACHED, highestWorldEndEverReached);
	}

	/// <summary>
	/// Does nothing when the index is unchanged. Otherwise it loads the slot's cached values,
	/// rebuilds all world data for the slot and then retargets starStatuses, which must already
	/// exist.
	/// </summary>
	public void SetCurrentSaveSlotIndex(int _index)
	{
		if (currentSaveSlotIndex != _index)
		{
			currentSaveSlotIndex = _index;
			PlayerPrefs.SetInt(SaveKeys.CURRENT_SAVE_SLOT_INDEX, currentSaveSlotIndex);

			LoadSaveSlotValues();
			ReloadWorldDatas();
			starStatuses.SetSaveSlotIndex(currentSaveSlotIndex);
		}
	}

	/// <summary>
	/// In challenge mode this only logs an error and still stores the value. The last world played
	/// is stored for the current slot, and the last non-bonus world is updated only for indices
	/// that are not bonus worlds.
	/// </summary>
	public void SetWorldIndexOnLoadGameScene(int worldIndex)
	{
		if (ChallengeModeController.IsChallengeMode)
		{
			Debug.LogError("Hey! We're not allowed to call SetWorldIndexOnLoadGameScene if we're in ChallengeMode!!");
		}
		
		worldIndexOnLoadGameScene = worldIndex;
		PlayerPrefs.SetInt(SaveKeys.GetLastWorldPlayedIndex(currentSaveSlotIndex), worldIndexOnLoadGameScene);
		if (!GameProperties.IsBonusWorldIndex(worldIndex))
			PlayerPrefs.SetInt(SaveKeys.GetLastNonBonusWorldPlayedIndex(currentSaveSlotIndex), worldIndex);
	}


	/// <summary>
	/// Steps through 0, 1, 2 and back to 0; for example 2 becomes (2+1)%3 = 0. With no stored value
	/// it steps from the default.
	/// </summary>
	public void CycleVJSensitivity()
	{
		int sensitivity = PlayerPrefs.GetInt(SaveKeys.VIRTUAL_JOYSTICK_SENSITIVITY, GameProperties.DEFAULT_VIRTUAL_JOYSTICK_SENSITIVITY);
		PlayerPrefs.SetInt(SaveKeys.VIRTUAL_JOYSTICK_SENSITIVITY, (sensitivity + 1) % 3);
	}
	#endregion

	
	#region Private methods
	/// <summary>
	/// Order matters here: starStatuses must be created before SetCurrentSaveSlotIndex, which calls
	/// starStatuses.SetSaveSlotIndex.
	/// </summary>
	void Initialize()
	{
		#region DEBUG VALUES
		debug_doShowStreetNames = (PlayerPrefs.GetInt(SaveKeys.DEBUG_DO_SHOW_STREET_NAMES, 0) == 1);
		debug_doShowLevelTileDesignerFlags = (PlayerPrefs.GetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_DESIGNER_FLAGS, 0) == 1);
		debug_doShowLevelTileNames = (PlayerPrefs.GetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_NAMES, 0) == 1);
		debug_doShowLevelTilePropIcons = (PlayerPrefs.GetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_PROP_ICONS, 0) == 1);
		debug_doShowLevelTileStars = (PlayerPrefs.GetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_STARS, 0) == 1);
		// Street and map editor instruction flags default to on when no value is stored; the other
		// debug flags default to off.
		debug_doShowLevelTileStreets = (PlayerPrefs.GetInt(SaveKeys.DEBUG_DO_SHOW_LEVEL_TILE_STREETS, 1) == 1);
		debug_doShowMapEditorInstructions = (PlayerPrefs.GetInt(SaveKeys.DEBUG_DO_SHOW_MAP_EDITOR_INSTRUCTIONS, 1) == 1);
		#endregion
		
		// Applies the stored street opacity, or the default brightness if none is stored, before
		// any slot is loaded.
		Colors.SetStreetOpacity(PlayerPrefs.GetFloat(SaveKeys.STREET_OPACITY, GameVisualProperties.DefaultStreetBrightness), false);

		highestWorldEndEverReached = PlayerPrefs.GetInt(SaveKeys.HIGHEST_WORLD_END_EVER_REACHED);

		starStatuses = new StarsStatuses(this);
		
		// With no stored slot this selects slot 0, and it still loads because currentSaveSlotIndex
		// starts at -1.
		SetCurrentSaveSlotIndex(PlayerPrefs.GetInt(SaveKeys.CURRENT_SAVE_SLOT_INDEX, 0));
	}

	void LoadSaveSlotValues()
	{
		// A slot with no stored last world starts at world 1, and the background theme is taken
		// from that world.
		worldIndexOnLoadGameScene = PlayerPrefs.GetInt(SaveKeys.GetLastWorldPlayedIndex(currentSaveSlotIndex), 1);
		SetCurrentBGTheme(Colors.GetBGTheme(worldIndexOnLoadGameScene));
		
		hasCompletedFriendsVictorySequence = (PlayerPrefs.GetInt(SaveKeys.HasCompletedFriendsVictorySequence(CurrentSaveSlotIndex)) == 1);
		hasCompletedPlayerVictorySequence = (PlayerPrefs.GetInt(SaveKeys.HasCompletedPlayerVictorySequence(CurrentSaveSlotIndex)) == 1);
	}

	public void ReloadWorldDatas()
	{
		worldDatas = new List<WorldData>();
		
		// Always builds 12 worlds, indices 0 to 11, each initialised against the current slot;
		// EraseSaveSlot walks this list to find world and level keys.
		for (int i = 0; i < 12; i++)
		{
			WorldData newWorldData = new WorldData(i);
			newWorldData.Initialize(currentSaveSlotIndex);
			worldDatas.Add(newWorldData);
		}	
	}

	/// <summary>
	/// Replaces any earlier challenge world data; GetWorldData returns it only while challenge mode
	/// is on and the indices match.
	/// </summary>
	public void MakeChallengeWorldData(Challenge _challenge)
	{
		challengeWorldData = new WorldData(_challenge.WorldIndex);
		challengeWorldData.InitializeFromChallenge(_challenge);
	}


	/// <summary>
	/// Key names for worlds and levels come from the world data currently loaded, which was built
	/// for the slot selected at the time of the call.
	/// </summary>
	public void EraseSaveSlot(int slotIndex)
	{
		int previousCurrentSlotIndex = currentSaveSlotIndex;
		currentSaveSlotIndex = slotIndex;
		
		PlayerPrefs.DeleteKey(SaveKeys.GetLastWorldPlayedIndex(slotIndex));
		PlayerPrefs.DeleteKey(SaveKeys.GetLastNonBonusWorldPlayedIndex(slotIndex));
		PlayerPrefs.DeleteKey(SaveKeys.HasCompletedFriendsVictorySequence(slotIndex));
		PlayerPrefs.DeleteKey(SaveKeys.HasCompletedPlayerVictorySequence(slotIndex));
		PlayerPrefs.DeleteKey(SaveKeys.HasFreedOneOffOtherPlayerNPC(slotIndex));
		
		// Four friends star keys, indices 0 to 3, are cleared for the slot.
		PlayerPrefs.DeleteKey(SaveKeys.IsFriendsStarCollected(slotIndex, 0));
		PlayerPrefs.DeleteKey(SaveKeys.IsFriendsStarCollected(slotIndex, 1));
		PlayerPrefs.DeleteKey(SaveKeys.IsFriendsStarCollected(slotIndex, 2));
		PlayerPrefs.DeleteKey(SaveKeys.IsFriendsStarCollected(slotIndex, 3));
		
		PlayerPrefs.DeleteKey(SaveKeys.IsGiantStarCollected(slotIndex));
		PlayerPrefs.DeleteKey(SaveKeys.NumTimesShowedReloadFromAnyButtonText(slotIndex));
		
		PlayerPrefs.DeleteKey(SaveKeys.TotalStarsCollectedRegular(slotIndex));
		PlayerPrefs.DeleteKey(SaveKeys.TotalStarsCollectedSecret(slotIndex));
		PlayerPrefs.DeleteKey(SaveKeys.TotalStarsCollectedNotYours(slotIndex));
		
		foreach (WorldData worldData in worldDatas)
		{
			int worldIndex = worldData.WorldIndex;
			
			PlayerPrefs.DeleteKey(SaveKeys.DidPlayerReachWorldEnd(slotIndex, worldIndex));
			PlayerPrefs.DeleteKey(SaveKeys.HasUnveiledWorld(slotIndex, worldIndex));
			PlayerPrefs.DeleteKey(SaveKeys.IsWorldUnlocked(slotIndex, worldIndex));
			// Snapshot keys take only a world index and no slot index, so they are cleared
			// whichever slot is erased.
			PlayerPrefs.DeleteKey(SaveKeys.SnapshotGameplayData(worldIndex));
			PlayerPrefs.DeleteKey(SaveKeys.SnapshotPlayerData(worldIndex));
			
			foreach (LevelData levelData in worldData.LevelDatas.Values)
			{
				string levelKey = levelData.LevelKey;
				
				PlayerPrefs.DeleteKey(SaveKeys.SerializedLevelDataSnapshot(worldIndex, levelKey));
				// One collected-star key per star index in the level.
				for (int i = 0; i < levelData.starDatas.Count; i++)
				{
					PlayerPrefs.DeleteKey(SaveKeys.IsStarCollected(slotIndex, worldIndex, levelKey, i));
				}
			}
		}
		
		currentSaveSlotIndex = -1;		// This is so when we call the next line, the function will actually run.
		// Reloading refreshes the cached flags, world data and star statuses, so erasing the
		// current slot leaves it reading default values.
		SetCurrentSaveSlotIndex(previousCurrentSlotIndex);
	}


	#region Counting stars etc
	void Developer_CountTotalStarsToManuallyUpdateGamePropertiesValue()
	{
		// THIS IS JUST A LITTLE FUNCTION FOR COUNTING STARS THAT I USE ONCE A WHILE TO GET THE
		// STAR TOTAL I NEED, SO I CAN MANUALLY UPDATE THE "GameProperties.TOTAL_STARS_COLLECTIBLE_AND_NOTYOURS".
		int totalStarsRegular = 0;
		// Counts only stars in playable worlds and in levels connected to the start, skipping
		// stars flagged isNotYours.
		int totalStarsSecret = 0;
		
		foreach (WorldData worldData in worldDatas)
		{
			if (!worldData.IsPlayableWorld)
			{
				continue;
			}

			foreach (LevelData levelData in worldData.levelDatas.Values)
			{
				if (!levelData.isConnectedToStart)
				{
					continue;
				}

				foreach (StarData starData in levelData.starDatas)
				{
					if (starData.isNotYours)
					{
						continue;
					}

					if (starData.isSecretStar)
					{
						totalStarsSecret++;
					}
					else
					{
						totalStarsRegular++;
					}
				}
			}
		}

		totalStarsRegular += 1;			// One for the Giant Star.

		Debug.Log("TOTAL STARS REGULAR: " + totalStarsRegular);
		Debug.Log("TOTAL STARS SECRET: " + totalStarsSecret);
	}

	void Developer_CountTotalStreets()
	{
		// Unlike the star count, this sums over every world and level, playable or not, and logs
		// only the combined total of the three street kinds.
		int totalStreetsRegular = 0;
		int totalStreetsMoving = 0;
		int totalStreetsOneWay = 0;
		
		foreach (WorldData worldData in worldDatas)
		{
			foreach (LevelData levelData in worldData.levelDatas.Values)
			{
				totalStreetsRegular += levelData.streetDatas.Count;
				totalStreetsMoving += levelData.movingStreetDatas.Count;
				totalStreetsOneWay += levelData.oneWayStreetDatas.Count;
			}
		}

		int totalStreets = totalStreetsRegular + totalStreetsMoving + totalStreetsOneWay;
		Debug.Log("Total streets: " + totalStreets);
	}
	#endregion
	#endregion
}
