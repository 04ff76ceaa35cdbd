/*
 * The game's fixed design facts: its worlds (names, which are playable, hidden or bonus worlds,
 * where each lies), each world's first, last, finale and victory levels, the challenge files, the
 * star totals, when snapshots are saved and what the reset button does, and the version. The
 * level facts name exactly the levels that ship in Resources/Levels. AllowDebugCommands and
 * AllowEditMode are the switches that DebugControlsUnlocker turns on.
 */
using System;
using UnityEngine;

public static class GameProperties
{
	#region Switches
	public static bool AllowDebugCommands = false;
	public static bool AllowEditMode = false;

	// The bonus worlds (8 and 9) can be unveiled: once the friends' victories are done, world 8 is
	// unveiled on entering any world but world 0 (DataManager.IsBonusWorldAWaitingToBeUnveiled).
	public static bool areBonusWorldsEverAvailable = true;
	#endregion


	#region Constants
	private const string VERSION_NAME = "1.0.0";

	// The stars in the levels connected to each playable world's start, counted as DataManager's
	// Developer_CountTotalStarsToManuallyUpdateGamePropertiesValue counts them: world 1 has 5
	// regular stars and world 2 has 3, plus one for the Giant Star (world 6's playerVictory); the other
	// worlds have none; no secret stars.
	public const int NUM_TOTAL_STARS_REGULAR = 9;
	public const int NUM_TOTAL_STARS_SECRET = 0;

	// 0 (low), 1 (medium) or 2 (high).
	public const int DEFAULT_VIRTUAL_JOYSTICK_SENSITIVITY = 1;

	// How fast light spreads along streets, in units a second.
	public const float LevelLightUpSpeed = 1800f;

	private const string CHALLENGE_FILES_FOLDER = "Challenges/World";

	// Worlds lie in a column, one world every WORLD_SPACING_Y units downwards from world 1.
	private const float WORLD_SPACING_Y = 4000f;
	private const float WORLD_CENTER_X = 2100f;
	#endregion


	#region Worlds
	// World 0 holds the credits level; 1 to 6 are the main worlds; 7 is the friends' world;
	// 8 and 9 the bonus worlds; 10 and 11 are hidden worlds.
	private static readonly string[] WORLD_NAMES = {
		"WorldCredits", "World1", "World2", "World3", "World4", "World5",
		"World6", "WorldFriends", "WorldBonusA", "WorldBonusB", "World10", "World11"
	};

	private static readonly string[] WORLD_NAMES_PLAYER_FACING = {
		"0", "1", "2", "3", "4", "5", "6", "7", "A", "B", "10", "11"
	};

	private static readonly int[] HIDDEN_WORLD_INDEXES = { 7, 8, 9, 10, 11 };
	private static readonly int[] BONUS_WORLD_INDEXES = { 8, 9 };
	private const int CREDITS_WORLD_INDEX = 0;
	private const int FRIENDS_VICTORIES_WORLD_INDEX = 7;
	#endregion


	#region Levels
	// Per world index: the level the world starts at, and the level at its end (by its WorldWarp;
	// in world 6 the finale's entrance, where the warp leads on to the friends' world).
	private static readonly string[] FIRST_LEVEL_NAMES = {
		"creditsLevel", "introGame", "secondArrival", "thirdArrival", "fourthArrival", "fifthArrival",
		"sixthArrival", "friendsArrival", "bonusAArrival", "friendsHelp", "tenthArrival", "eleventhArrival"
	};

	private static readonly string[] LAST_LEVEL_NAMES = {
		"creditsLevel", "firstWarp", "secondWarp", "thirdArrival", "fourthArrival", "fifthArrival",
		"sixthArrival", "friendVictoryUnlockFriends", "bonusAArrival", "friendsReturn", "tenthArrival", "eleventhArrival"
	};

	// Per world index: the finale's levels in the order they're played (world 6's, entered from its
	// last level; the whole finale starts over at its first level), and the level after the finale
	// where the player frees themself (PlayerVictoryController).
	private static readonly string[][] FINALE_LEVEL_NAMES = {
		new string[0], new string[0], new string[0], new string[0], new string[0], new string[0],
		new string[] { "finaleMultiplicity", "finaleFourSyncUp1", "finaleFriendsObedient1" },
		new string[0], new string[0], new string[0], new string[0], new string[0]
	};

	private static readonly string[] PLAYER_VICTORY_LEVEL_NAMES = {
		"", "", "", "", "", "", "playerVictory", "", "", "", "", ""
	};
	#endregion


	#region Platform and version
	public static bool UseMobileLevels()
	{
		return PlatformManager.IsPlatformMobile();
	}

	public static string GetVersionName()
	{
		return VERSION_NAME;
	}
	#endregion


	#region World facts
	public static string GetWorldName(int _worldIndex)
	{
		return WORLD_NAMES[_worldIndex];
	}

	public static string GetWorldNamePlayerFacing(int _worldIndex)
	{
		return WORLD_NAMES_PLAYER_FACING[_worldIndex];
	}

	// Every world is playable but the credits world.
	public static bool GetIsWorldPlayable(int _worldIndex)
	{
		if (_worldIndex < 0 || _worldIndex >= FIRST_LEVEL_NAMES.Length)
		{
			return false;
		}
		return _worldIndex != CREDITS_WORLD_INDEX;
	}

	public static bool GetIsWorldHidden(int _worldIndex)
	{
		return Array.IndexOf(HIDDEN_WORLD_INDEXES, _worldIndex) >= 0;
	}

	public static bool IsBonusWorldIndex(int _worldIndex)
	{
		return Array.IndexOf(BONUS_WORLD_INDEXES, _worldIndex) >= 0;
	}

	// Where a world lies; its levels' files place them around this point.
	public static Vector2 GetWorldDefaultCenterPos(int _worldIndex)
	{
		return new Vector2(WORLD_CENTER_X, -WORLD_SPACING_Y * (_worldIndex - 1));
	}

	public static string GetChallengeFilePath(int _worldIndex)
	{
		return CHALLENGE_FILES_FOLDER + _worldIndex;
	}
	#endregion


	#region Level facts
	public static string GetFirstLevelName(int _worldIndex)
	{
		return FIRST_LEVEL_NAMES[_worldIndex];
	}

	public static string GetLastLevelName(int _worldIndex)
	{
		return LAST_LEVEL_NAMES[_worldIndex];
	}

	public static bool GetIsFinaleLevelFromLevelKey(string _levelKey)
	{
		for (int i = 0; i < FINALE_LEVEL_NAMES.Length; i++)
		{
			if (Array.IndexOf(FINALE_LEVEL_NAMES[i], _levelKey) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	// The finale's first level, where the finale starts over.
	public static string GetFinaleStartLevelKey(int _worldIndex)
	{
		return FINALE_LEVEL_NAMES[_worldIndex][0];
	}

	// Where a world is resumed once it's finished, or when the player was saved inside its finale:
	// the level at the world's end, just before any finale.
	public static string GetFinaleEntranceLevelKey(int _worldIndex)
	{
		return LAST_LEVEL_NAMES[_worldIndex];
	}

	public static bool DoesEchoFinaleLevelDirectlyPrecedeLevel(string _levelKeyA, string _levelKeyB)
	{
		for (int i = 0; i < FINALE_LEVEL_NAMES.Length; i++)
		{
			int indexA = Array.IndexOf(FINALE_LEVEL_NAMES[i], _levelKeyA);
			if (indexA >= 0 && indexA + 1 < FINALE_LEVEL_NAMES[i].Length && FINALE_LEVEL_NAMES[i][indexA + 1] == _levelKeyB)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsPlayerVictoryLevel(Level _level)
	{
		string victoryLevelKey = PLAYER_VICTORY_LEVEL_NAMES[_level.WorldIndex];
		return victoryLevelKey != string.Empty && _level.LevelKey == victoryLevelKey;
	}

	// The friends' world places a FriendsStar in each level where a friend wins one.
	public static bool IsFriendVictoryLevelWithStar(Level _level)
	{
		return _level.WorldIndex == FRIENDS_VICTORIES_WORLD_INDEX && _level.FriendsStar != null;
	}

	// In the finale and the victory level the camera keeps to the players, not to props.
	public static bool DoesCameraIgnoreFocusProps(Level _level)
	{
		return GetIsFinaleLevelFromLevelKey(_level.LevelKey) || IsPlayerVictoryLevel(_level);
	}
	#endregion


	#region Pausing and menus
	public static bool CanPauseGameInLevel(Level _level)
	{
		return _level != null && !IsPlayerVictoryLevel(_level);
	}

	public static bool CanLevelSelectFromLevel(Level _level)
	{
		return _level != null
			&& GetIsWorldPlayable(_level.WorldIndex)
			&& !_level.IsFinaleLevel
			&& !IsPlayerVictoryLevel(_level);
	}

	public static bool CanWorldSelectFromLevel(Level _level)
	{
		return CanLevelSelectFromLevel(_level);
	}
	#endregion


	#region Snapshot rules
	// Not in the credits world, nor inside a finale (a finale is always replayed from its start).
	public static bool DoSaveSnapshotWhenSetCurrentWorld(string _levelKey)
	{
		return !GetIsFinaleLevelFromLevelKey(_levelKey) && _levelKey != FIRST_LEVEL_NAMES[CREDITS_WORLD_INDEX];
	}

	public static bool DoSaveSnapshotWhenCartEntersLevel(Cart _cart, Level _levelEntered, Level _levelExited)
	{
		if (ChallengeModeController.IsChallengeMode)
		{
			return false;
		}
		if (!(_cart is Player) || _levelEntered == null || _levelEntered == _levelExited)
		{
			return false;
		}
		return DoSaveSnapshotWhenSetCurrentWorld(_levelEntered.LevelKey) && !IsPlayerVictoryLevel(_levelEntered);
	}

	public static bool DoSaveSnapshotWhenCoverupChannelUnlocked(Level _level)
	{
		return !ChallengeModeController.IsChallengeMode && !_level.IsFinaleLevel;
	}
	#endregion


	#region Reset button
	public static ResetButtonActions GetResetButtonActionAvailable(int _worldIndex, Level _currentLevel, Level _freshLevel, Player _player, bool _isPausingProhibited, bool _isFinaleFriendDead)
	{
		if (_isPausingProhibited || _currentLevel == null || IsPlayerVictoryLevel(_currentLevel))
		{
			return ResetButtonActions.None;
		}

		// Inside a finale, or when a finale friend dies in a world that has one, the whole finale starts over.
		if ((_isFinaleFriendDead && FINALE_LEVEL_NAMES[_worldIndex].Length > 0) || _currentLevel.IsFinaleLevel)
		{
			return ResetButtonActions.ResetEntireFinale;
		}

		// After the player dies, any button takes them back to the last snapshot.
		if (_player == null || _player.IsDead)
		{
			return ResetButtonActions.ReloadImmediatelyFromAnyButton;
		}

		// In the level of the last snapshot: the level starts over. Past it: back to the snapshot.
		if (_currentLevel == _freshLevel)
		{
			return ResetButtonActions.ResetCurrentLevel;
		}
		return ResetButtonActions.ReloadPreviousSnapshot;
	}
	#endregion
}
