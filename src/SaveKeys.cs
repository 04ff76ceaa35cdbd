/** @file SaveKeys.cs */


using UnityEngine;


/// <summary>
/// Static class containing properties representing keys for data saved to permanent storage.
/// Using keys this way fixes lots of typos caused by manually entering the same key name many times.
/// </summary>
public class SaveKeys : MonoBehaviour  {

	/// <summary>
	/// Debug display toggles; like the settings keys below, these carry no slot prefix, unlike the
	/// per-slot builders further down.
	/// </summary>
	public static string DEBUG_DO_SHOW_LEVEL_TILE_DESIGNER_FLAGS = "debug_doShowLevelTileDesignerFlags";
	public static string DEBUG_DO_SHOW_LEVEL_TILE_NAMES = "debug_doShowLevelTileNames";
	public static string DEBUG_DO_SHOW_LEVEL_TILE_PROP_ICONS = "debug_doShowLevelTilePropIcons";
	public static string DEBUG_DO_SHOW_LEVEL_TILE_STARS = "debug_doShowLevelTileStars";
	public static string DEBUG_DO_SHOW_LEVEL_TILE_STREETS = "debug_doShowLevelTileStreets";
	public static string DEBUG_DO_SHOW_STREET_NAMES = "debug_doShowStreetNames";
	public static string DEBUG_DO_SHOW_MAP_EDITOR_INSTRUCTIONS = "debug_doShowMapEditorInstructions";

	/// <summary>
	/// General settings and progress keys, stored under one fixed name each regardless of which
	/// save slot is current.
	/// </summary>
	public static string CONTROLLER_TYPE = "controllerType";
	public static string CURRENT_SAVE_SLOT_INDEX = "currentSaveSlotIndex";
	public static string GRID_PIXELS_PER_SMALL_UNIT = "gridPixelsPerSmallUnit";
	public static string GRID_SMALL_UNITS_PER_LARGE_UNIT = "gridSmallUnitsPerLargeUnit";
	public static string IS_VIBRATION_ENABLED = "isVibrationEnabled";
	public static string LANGUAGE = "language";
	public static string LEVEL_JUMP_SCROLL_LAYER_X = "levelJumpScrollLayerX";
	public static string MOBILE_CONSERVE_BATTERY = "isMobileConserveBattery";
	public static string HIGHEST_WORLD_END_EVER_REACHED = "highestWorldEndEverReached";
	public static string MAP_EDITOR_CAMERA_POS_X = "mapEditorCameraPosX";
	public static string MAP_EDITOR_CAMERA_POS_Y = "mapEditorCameraPosY";
	public static string MAP_EDITOR_MAP_SCALE = "mapEditorMapScale";
	public static string QUALITY_LEVEL = "qualityLevel";
	public static string SCREEN_BRIGHTNESS = "screenBrightness";
	public static string STREET_OPACITY = "streetOpacity";
	public static string VIRTUAL_JOYSTICK_SENSITIVITY = "virtualJoystickSensitivity";
	public static string VOLUME_MUSIC = "volumeMusic";
	public static string VOLUME_SFX = "volumeSfx";


	/// <summary>
	/// Builds the challenge best-value key from the track's WorldIndex and Name. The key has no
	/// slot prefix, so one value is kept per world, track and type across slots.
	/// </summary>
	public static string ChallengeModeBestValue(ChallengeTrackSet track, ChallengeTypes type) {
		return SaveKeys.ChallengeModeBestValue(track.WorldIndex, track.Name, type);
	}


	private static string ChallengeModeBestValue(int worldIndex, string trackName, ChallengeTypes type) {
		// The type is joined through the enum's ToString, so it contributes its member name: world
		// 2, track "A", type X gives "challengeModeBestValue_w2_A_typeX".
		return "challengeModeBestValue_w" + worldIndex + "_" + trackName + "_type" + type;
	}


	/// <summary>
	/// Uses the world's name from GameProperties rather than its index, so keys built from it
	/// change if that name changes.
	/// </summary>
	private static string LevelReferenceString(int worldIndex, string levelKey) {
		return GameProperties.GetWorldName(worldIndex) + "_" + levelKey;
	}


	/// <summary>
	/// Slot 0 gives "slot0_". The index is not range-checked, so -1 would give "slot-1_".
	/// </summary>
	private static string GetSlotPrefix(int saveSlotIndex) {
		return "slot" + saveSlotIndex + "_";
	}


	/// <summary>
	/// Reads the slot index from DataManager on every call, so keys built through it follow
	/// whichever slot is current at that moment. GameManagers.Instance and its DataManager must
	/// already be set up.
	/// </summary>
	private static	string	CurrentSlotPrefix {
		get {
			return GetSlotPrefix(GameManagers.Instance.DataManager.CurrentSaveSlotIndex);
		}
	}


	/// <summary>
	/// The per-slot builders from here take the slot index explicitly, so they can address any
	/// slot, not just the current one.
	/// </summary>
	public static string GetLastWorldPlayedIndex(int ssi) {
		return GetSlotPrefix(ssi) + "lastWorldPlayedIndex";
	}


	public static string GetLastNonBonusWorldPlayedIndex(int ssi) {
		return GetSlotPrefix(ssi) + "lastNonBonusWorldPlayedIndex";
	}


	public static string HasCompletedFriendsVictorySequence(int ssi) {
		return GetSlotPrefix(ssi) + "hasCompletedFriendsVictorySequence";
	}


	public static string HasCompletedPlayerVictorySequence(int ssi) {
		return GetSlotPrefix(ssi) + "hasCompletedPlayerVictorySequence";
	}


	public static string HasFreedOneOffOtherPlayerNPC(int ssi) {
		return GetSlotPrefix(ssi) + "hasFreedOneOffOtherPlayerNPC";
	}


	/// <summary>
	/// Slot 1 with friend type 3 gives "slot1_isFriendsStarCollected_3".
	/// </summary>
	public static string IsFriendsStarCollected(int ssi, int finaleFriendType) {
		return GetSlotPrefix(ssi) + "isFriendsStarCollected_" + finaleFriendType;
	}


	public static string IsGiantStarCollected(int ssi) {
		return GetSlotPrefix(ssi) + "isGiantStarCollected";
	}


	public static string TotalStarsCollectedRegular(int ssi) {
		return GetSlotPrefix(ssi) + "totalStarsCollectedRegular";
	}


	public static string TotalStarsCollectedSecret(int ssi) {
		return GetSlotPrefix(ssi) + "totalStarsCollectedSecret";
	}


	public static string TotalStarsCollectedNotYours(int ssi) {
		return GetSlotPrefix(ssi) + "totalStarsCollectedNotYours";
	}


	/// <summary>
	/// Keyed by the numeric world index.
	/// </summary>
	public static string DidPlayerReachWorldEnd(int ssi, int worldIndex) {
		return GetSlotPrefix(ssi) + "didPlayerReachWorldEnd_" + worldIndex;
	}


	/// <summary>
	/// Keyed by the world's name, unlike the index-based world keys beside it.
	/// </summary>
	public static string HasUnveiledWorld(int ssi, int worldIndex) {
		return GetSlotPrefix(ssi) + "hasUnveiledWorld_" + GameProperties.GetWorldName(worldIndex);
	}


	public static string IsWorldUnlocked(int ssi, int worldIndex) {
		return GetSlotPrefix(ssi) + "isWorldUnlocked_" + worldIndex;
	}


	public static string NumTimesShowedReloadFromAnyButtonText(int ssi) {
		return GetSlotPrefix(ssi) + "numTimesShowedReloadFromAnyButtonText";
	}


	/// <summary>
	/// The snapshot keys use the slot that is current when they are called.
	/// </summary>
	public static string SnapshotGameplayData(int worldIndex) {
		return CurrentSlotPrefix + "snapshotGameplayData_" + GameProperties.GetWorldName(worldIndex);
	}


	public static string SnapshotPlayerData(int worldIndex) {
		return CurrentSlotPrefix + "snapshotPlayerData_" + GameProperties.GetWorldName(worldIndex);
	}


	public static string SerializedLevelDataSnapshot(int worldIndex, string levelKey) {
		return CurrentSlotPrefix + "serializedLevelDataSnapshot_" + LevelReferenceString(worldIndex, levelKey);
	}


	/// <summary>
	/// Produces the same format as the overload above, but for an explicit slot.
	/// </summary>
	public static string SerializedLevelDataSnapshot(int ssi, int worldIndex, string levelKey) {
		return GetSlotPrefix(ssi) + "serializedLevelDataSnapshot_" + LevelReferenceString(worldIndex, levelKey);
	}


	public static string IsStarCollected(int ssi, int worldIndex, string levelKey, int starIndex) {
		// Slot 0, world 1, level key "L" and star 2 give "slot0_isStarCollected_" + world 1's name
		// + "_L_2".
		return GetSlotPrefix(ssi) + "isStarCollected_" + LevelReferenceString(worldIndex, levelKey) + "_" + starIndex;
	}
}
