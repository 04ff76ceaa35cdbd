/*
 * Sends gameplay, challenge and achievement events to Google Analytics through the SA client, but
 * only outside the Unity editor: the constructor starts tracking and a session, and every send
 * checks the same IsEnabled guard. Most gameplay events use a category chosen at send time from
 * challenge mode and platform, while challenge start and finish always use the ChallengeMode
 * category. Labels identify a level as w, world, underscore, level key. Numeric values carry
 * counts, flags, ranks or seconds truncated to whole numbers.
 */
using UnityEngine;

public class AnalyticsManager
{
	// --- CATEGORIES ---------------------------------------------------------------------------------------------

	// NOTE: Gameplay category is dynamically based on some context (such as challenge mode and platform)

	private const string CATEGORY_CHALLENGE_MODE = "ChallengeMode";
	private const string CATEGORY_DEBUG = "Debug";

	// --- ACTIONS ------------------------------------------------------------------------------------------------

	private const string COLLECT_EVERY_STAR_IN_WORLD_REGULAR = "collectEveryStarInWorld_Regular";
	private const string COLLECT_EVERY_STAR_IN_WORLD_SECRET = "collectEveryStarInWorld_Secret";
	private const string COLLECT_EVERY_STAR_IN_WORLD_NOT_YOURS = "collectEveryStarInWorld_NotYours";
	private const string COLLECTED_LAST_STAR_IN_LEVEL = "collectedLastStarInLevel";
	private const string FIRST_ENTERED_LEVEL = "firstEnteredLevel";
	private const string FIRST_ENTERED_WORLD = "firstEnteredWorld";
	private const string GET_ACHIEVEMENT_REACH_WORLD_END = "getAchievement_reachWorldEnd";
	private const string GET_ACHIEVEMENT_ALL_STARS_REGULAR = "getAchievement_allStarsRegular";
	private const string GET_ACHIEVEMENT_ALL_STARS_SECRET = "getAchievement_allStarsSecret";
	private const string PLAYER_DIED = "playerDied";
	private const string RESET_LEVEL = "resetLevel";
	private const string SOFT_CRASH = "softCrash";
	private const string SPENT_TIME_IN_LEVEL = "spentTimeInLevel";
	private const string TIME_SPENT_IN_LEVEL_BEFORE_COLLECTED_STAR = "timeSpentInLevelBeforeCollectedStar";

	private const string START_CHALLENGE = "startChallenge";
	private const string FINISH_CHALLENGE_RANK = "finishChallenge_Rank";
	private const string FINISH_CHALLENGE_VALUE = "finishChallenge_Value";

	// --- Public methods ---

	public AnalyticsManager()
	{
		if (!IsEnabled)
		{
			return;
		}

		SA.Analytics.Google.Manager.StartTracking();
		SA.Analytics.Google.Manager.Client.StartSession();
	}

	// --- Private properties ---

	private static string CATEGORY_GAMEPLAY
	{
		get
		{
			// Evaluated on each read, so mobile builds report under Gameplay_Mobile and all others
			// under Gameplay.
			return (PlatformManager.IsPlatformMobile() ? "Gameplay_Mobile" : "Gameplay");
		}
	}

	private string CurrentCategory
	{
		get
		{
			// Challenge mode overrides platform: a death during a challenge goes to ChallengeMode
			// whether or not the build is mobile.
			return ChallengeModeController.IsChallengeMode ? CATEGORY_CHALLENGE_MODE : CATEGORY_GAMEPLAY;
		}
	}

	private string GetWorldFullString(int worldIndex)
	{
		return "world" + worldIndex;
	}

	private string GetLevelFullString(int worldIndex, string levelKey)
	{
		// For world 2 and level key a3 this gives w2_a3, the label shared by the level events and
		// the soft-crash exception.
		return "w" + worldIndex + "_" + levelKey;
	}

	private bool IsEnabled
	{
		get
		{
			// Editor sessions send nothing, so play-testing in the editor never reaches analytics.
			return !Application.isEditor;
		}
	}

	private void SendEventHit(string category, string action, string label, int val)
	{
		if (!IsEnabled)
		{
			return;
		}

		SA.Analytics.Google.Manager.Client.SendEventHit(category, action, label, val, false);
	}

	private void SendExceptionHit(string description, bool isFatal)
	{
		if (!IsEnabled)
		{
			return;
		}

		SA.Analytics.Google.Manager.Client.SendExceptionHit(description, isFatal);
	}

	// --- Event methods ---

	public void OnFirstEnteredLevel(int worldIndex, string levelKey)
	{
		string actionLabel = GetLevelFullString(worldIndex, levelKey);
		SendEventHit(CurrentCategory, FIRST_ENTERED_LEVEL, actionLabel, 1);
	}

	public void OnFirstEnteredWorld(int worldIndex)
	{
		// The label is the fixed text worldIndex, and the world number travels as the event value.
		SendEventHit(CurrentCategory, FIRST_ENTERED_WORLD, "worldIndex", worldIndex);
	}

	public void OnPlayerDied(Level level, Vector2 playerLocalPos)
	{
		OnPlayerDied(level.WorldIndex, level.LevelKey, playerLocalPos);
	}

	public void OnPlayerDied(int worldIndex, string levelKey, Vector2 playerLocalPos)
	{
		string actionLabel = GetLevelFullString(worldIndex, levelKey);
		SendEventHit(CurrentCategory, PLAYER_DIED, actionLabel, 1);
	}

	public void OnResetLevel(int worldIndex, string levelKey, bool isPlayerInKnownTrappedScenario)
	{
		string actionLabel = GetLevelFullString(worldIndex, levelKey);
		// Value 1 marks a reset while the player was known to be trapped; 0 marks any other reset.
		SendEventHit(CurrentCategory, RESET_LEVEL, actionLabel, (isPlayerInKnownTrappedScenario ? 1 : 0));
	}

	public void OnSoftCrash(Level level)
	{
		OnSoftCrash(level.WorldIndex, level.LevelKey);
	}

	public void OnSoftCrash(int worldIndex, string levelKey)
	{
		string actionLabel = GetLevelFullString(worldIndex, levelKey);
		SendEventHit(CurrentCategory, SOFT_CRASH, actionLabel, 1);
		// Reported twice: once as an event under the current category and once as a fatal
		// exception hit, such as softCrash_w2_a3.
		SendExceptionHit("softCrash_" + actionLabel, true);
	}

	public void OnCollectedLastStarInLevel(Level level)
	{
		int worldIndex = level.WorldIndex;
		string levelKey = level.LevelKey;
		string actionLabel = GetLevelFullString(worldIndex, levelKey);

		// Seconds spent completing level before collected last star
		float timeSpentInLevelBeforeCollectedStar = level.LevelDataRef.timeSpentInLevelBeforeCollectedStar;

		SendEventHit(CurrentCategory, COLLECTED_LAST_STAR_IN_LEVEL, actionLabel, 1);

		// The int cast truncates seconds, so 12.9 s is sent as 12.
		SendEventHit(CurrentCategory, TIME_SPENT_IN_LEVEL_BEFORE_COLLECTED_STAR, actionLabel, (int)timeSpentInLevelBeforeCollectedStar);
	}

	public void OnPlayerLeaveLevel(Level level, float timeSpentInLevel)
	{
		int worldIndex = level.WorldIndex;
		string levelKey = level.LevelKey;
		string actionLabel = GetLevelFullString(worldIndex, levelKey);

		// Seconds spent in level before leaving Play state
		float totalTimeSpentInLevel = timeSpentInLevel;

		// Same truncation as above, so a visit shorter than one second is sent as 0.
		SendEventHit(CurrentCategory, SPENT_TIME_IN_LEVEL, actionLabel, (int)totalTimeSpentInLevel);
	}

	public void OnCollectedEveryStarInWorld_Regular(int worldIndex, float timeSpentInWorld)
	{
		// The first hit records which world was completed; the second uses a per-world label such
		// as world_4 to carry the seconds spent there.
		SendEventHit(CurrentCategory, COLLECT_EVERY_STAR_IN_WORLD_REGULAR, "worldIndex", worldIndex);
		SendEventHit(CurrentCategory, COLLECT_EVERY_STAR_IN_WORLD_REGULAR, "world_" + worldIndex, (int)timeSpentInWorld);
	}

	public void OnCollectedEveryStarInWorld_Secret(int worldIndex, float timeSpentInWorld)
	{
		SendEventHit(CurrentCategory, COLLECT_EVERY_STAR_IN_WORLD_SECRET, "worldIndex", worldIndex);
		SendEventHit(CurrentCategory, COLLECT_EVERY_STAR_IN_WORLD_SECRET, "world_" + worldIndex, (int)timeSpentInWorld);
	}

	public void OnCollectedEveryStarInWorld_NotYours(int worldIndex, float timeSpentInWorld)
	{
		SendEventHit(CurrentCategory, COLLECT_EVERY_STAR_IN_WORLD_NOT_YOURS, "worldIndex", worldIndex);
		SendEventHit(CurrentCategory, COLLECT_EVERY_STAR_IN_WORLD_NOT_YOURS, "world_" + worldIndex, (int)timeSpentInWorld);
	}

	public void OnStartChallenge(int worldIndex, string trackName, ChallengeTypes challengeType)
	{
		// Two hits per start: one sends the challenge type's numeric value under the track label,
		// the other counts starts under a label that also holds the type's name, for example w3_
		// then the track name then _Vanilla_Time.
		SendEventHit(CATEGORY_CHALLENGE_MODE, START_CHALLENGE, "w" + worldIndex + "_" + trackName, (int)challengeType);
		SendEventHit(CATEGORY_CHALLENGE_MODE, START_CHALLENGE, "w" + worldIndex + "_" + trackName + "_" + challengeType, 1);
	}

	public void OnFinishChallenge(int worldIndex, string trackName, ChallengeTypes challengeType, float value, int rank)
	{
		// Rank and finishing value go out as two actions under one label; the float value is
		// truncated, so 45.7 becomes 45.
		SendEventHit(CATEGORY_CHALLENGE_MODE, FINISH_CHALLENGE_RANK, "w" + worldIndex + "_" + trackName + "_" + challengeType, rank);
		SendEventHit(CATEGORY_CHALLENGE_MODE, FINISH_CHALLENGE_VALUE, "w" + worldIndex + "_" + trackName + "_" + challengeType, (int)value);
	}

	public void OnGetAchievement_ReachWorldEnd(int worldIndex)
	{
		// AchievementManager calls this only after a platform award succeeds.
		SendEventHit(CurrentCategory, GET_ACHIEVEMENT_REACH_WORLD_END, "worldIndex", worldIndex);
	}

	public void OnGetAchievement_AllStarsRegular(int worldIndex)
	{
		SendEventHit(CurrentCategory, GET_ACHIEVEMENT_ALL_STARS_REGULAR, "worldIndex", worldIndex);
	}

	public void OnGetAchievement_AllStarsSecret(int worldIndex)
	{
		SendEventHit(CurrentCategory, GET_ACHIEVEMENT_ALL_STARS_SECRET, "worldIndex", worldIndex);
	}
}
