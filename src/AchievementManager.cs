/*
 * Owns the game's achievement list and awards entries in response to world-end and all-stars
 * messages. Start registers the component with GameManagers and picks one platform handler, which
 * is ticked every frame and performs the actual platform award. Each award passes through one gate
 * that rejects unknown or already-earned achievements. Only a successful platform award triggers
 * the matching analytics event. Handlers read and update the same Achievement objects held here.
 */
using UnityEngine;


public class AchievementManager : MonoBehaviour
{
	private BaseAchievementHandler achievementHandler;

	private Achievement[] m_achievements = new Achievement[]
	{
		// These achievement id's match their platform-specific counterparts; please keep them that way!

		// --- Reached world end ---
		new Achievement(Achievement.ID.WORLD_END_1, "World 1 End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_2, "World 2 End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_3, "World 3 End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_4, "World 4 End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_5, "World 5 End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_6, "World 6 End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_EPILOGUE, "Epilogue End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_BONUS_A, "Bonus World A End", string.Empty),
		new Achievement(Achievement.ID.WORLD_END_BONUS_B, "Bonus World B End", string.Empty),

		// --- Collected every regular (yellow) star ---
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_1, "World 1 Yellow Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_2, "World 2 Yellow Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_3, "World 3 Yellow Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_4, "World 4 Yellow Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_5, "World 5 Yellow Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_6, "World 6 Yellow Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_BONUS_A, "Bonus World A Yellow Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_REGULAR_BONUS_B, "Bonus World B Yellow Stars", string.Empty),
		
		// --- Collected every secret (green) star ---
		new Achievement(Achievement.ID.ALL_STARS_SECRET_1, "World 1 Green Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_SECRET_2, "World 2 Green Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_SECRET_3, "World 3 Green Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_SECRET_4, "World 4 Green Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_SECRET_5, "World 5 Green Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_SECRET_6, "World 6 Green Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_SECRET_BONUS_A, "Bonus World A Green Stars", string.Empty),
		new Achievement(Achievement.ID.ALL_STARS_SECRET_BONUS_B, "Bonus World B Green Stars", string.Empty),
	};

	public Achievement[] m_Achievements { get { return m_achievements; } }

	/// <summary>
	/// Maps world index 1 to 6 to its world, 7 to the epilogue, and 8 and 9 to bonus worlds A and
	/// B; any other index returns null, which AwardAchievement logs as an error.
	/// </summary>
	private Achievement GetAchievement_ReachWorldEnd(int worldIndex)
	{
		switch (worldIndex)
		{
			case 1: { return GetAchievementByID(Achievement.ID.WORLD_END_1); }
			case 2: { return GetAchievementByID(Achievement.ID.WORLD_END_2); }
			case 3: { return GetAchievementByID(Achievement.ID.WORLD_END_3); }
			case 4: { return GetAchievementByID(Achievement.ID.WORLD_END_4); }
			case 5: { return GetAchievementByID(Achievement.ID.WORLD_END_5); }
			case 6: { return GetAchievementByID(Achievement.ID.WORLD_END_6); }
			case 7: { return GetAchievementByID(Achievement.ID.WORLD_END_EPILOGUE); }
			case 8: { return GetAchievementByID(Achievement.ID.WORLD_END_BONUS_A); }
			case 9: { return GetAchievementByID(Achievement.ID.WORLD_END_BONUS_B); }
			default: { return null; }
		}
	}

	/// <summary>
	/// Same numbering as world end, but 7 has no star achievement:
	/// OnCollectedEveryRegularStarInWorld(7) gets null, logs an error and sends no analytics.
	/// </summary>
	private Achievement GetAchievement_AllStarsRegular(int worldIndex)
	{
		switch (worldIndex)
		{
			case 1: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_1); }
			case 2: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_2); }
			case 3: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_3); }
			case 4: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_4); }
			case 5: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_5); }
			case 6: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_6); }
			case 8: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_BONUS_A); }
			case 9: { return GetAchievementByID(Achievement.ID.ALL_STARS_REGULAR_BONUS_B); }
			default: { return null; }
		}
	}

	/// <summary>
	/// Mirrors the regular-star mapping, including null for 7 and for out-of-range indexes.
	/// </summary>
	private Achievement GetAchievement_AllStarsSecret(int worldIndex)
	{
		switch (worldIndex)
		{
			case 1: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_1); }
			case 2: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_2); }
			case 3: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_3); }
			case 4: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_4); }
			case 5: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_5); }
			case 6: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_6); }
			case 8: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_BONUS_A); }
			case 9: { return GetAchievementByID(Achievement.ID.ALL_STARS_SECRET_BONUS_B); }
			default: { return null; }
		}
	}

	/// <summary>
	/// Out-of-range indexes return null instead of throwing, so a caller walking a longer external
	/// list can detect entries with no local achievement.
	/// </summary>
	public Achievement GetAchievementByIndex(int index)
	{
		if (index < 0 || index >= m_achievements.Length)
		{
			return null;
		}
		return m_achievements[index];
	}

	/// <summary>
	/// Linear scan that returns the first match, or null if the ID has no entry.
	/// </summary>
	public Achievement GetAchievementByID(Achievement.ID id)
	{
		foreach (Achievement a in m_Achievements)
		{
			if (a.m_eAchievementID == id)
			{
				return a;
			}
		}

		return null;
	}

	/// <summary>
	/// Exact, case-sensitive comparison against the display name; the first match wins, and null
	/// comes back when nothing matches.
	/// </summary>
	public Achievement GetAchievementByName(string name)
	{
		foreach (Achievement a in m_Achievements)
		{
			if (a.m_strName == name)
			{
				return a;
			}
		}

		return null;
	}

	private void Start()
	{
		GameManagers.Instance.SetAchievementManager(this);
		Initialize();
	}

	/// <summary>
	/// Checks run in this order, so the mobile checks decide before any runtime-platform check; any
	/// platform that matches none of them gets AchievementHandler_None.
	/// </summary>
	private void Initialize()
	{
		if (PlatformManager.IsPlatformMobile_iOS())
		{
			achievementHandler = new AchievementHandler_iOS(this);
		}
		else if (PlatformManager.IsPlatformMobile_Android())
		{
			achievementHandler = new AchievementHandler_Android(this);
		}
		else if (PlatformManager.IsRuntimePlatformPlayStation())
		{
			achievementHandler = new AchievementHandler_Sony(this);
		}
		else if (PlatformManager.IsRuntimePlatformXbox())
		{
			achievementHandler = new AchievementHandler_Xbox(this);
		}
		else if (PlatformManager.IsRuntimePlatformPC())
		{
			achievementHandler = new AchievementHandler_Steam(this);
		}
		else
		{
			achievementHandler = new AchievementHandler_None(this);
		}
	}

	/// <summary>
	/// Relies on Start having set the handler; Unity runs Start before this component's first
	/// Update.
	/// </summary>
	private void Update()
	{
		achievementHandler.Update();
	}

	// Messages

	public void OnPlayerReachWorldEnd(int worldIndex)
	{
		AwardAchievement_ReachWorldEnd(worldIndex);
	}

	public void OnCollectedEveryRegularStarInWorld(int worldIndex)
	{
		AwardAchievement_AllStarsRegular(worldIndex);
	}

	public void OnCollectedEverySecretStarInWorld(int worldIndex)
	{
		AwardAchievement_AllStarsSecret(worldIndex);
	}

	// Core

	private bool AwardAchievement(Achievement achievement)
	{
		// Gate for every award: missing and already-earned achievements stop here without calling
		// the platform, so a repeat message for the same world returns false and sends no
		// analytics.
		if (achievement == null)
		{
			Debug.LogError("Oops, we're trying to award an achievement, but we can't find it.");
			return false;
		}

		if (achievement.m_bAchieved)
		{
			Debug.Log("  Not awareded: Achievement already earned. " + achievement.m_strName);
			return false;
		}

		// The Sony handler sets m_bAchieved on success; a false result leaves the flag unchanged,
		// so a later message retries the award.
		if (achievementHandler.AwardAchievement(achievement))
		{
			Debug.Log("ACHIEVEMENT GET: " + achievement.m_strName);
			return true;
		}
		else
		{
			Debug.Log("Unable to award achievement: " + achievement.m_strName);
			return false;
		}
	}

	// Some helper functions for events that award achievements

	private void AwardAchievement_ReachWorldEnd(int worldIndex)
	{
		// Analytics fires only when the award newly succeeds; reaching world 3's end twice sends
		// one event.
		if (AwardAchievement(GetAchievement_ReachWorldEnd(worldIndex)))
		{
			GameManagers.Instance.AnalyticsManager.OnGetAchievement_ReachWorldEnd(worldIndex);
		}
	}

	private void AwardAchievement_AllStarsRegular(int worldIndex)
	{
		if (AwardAchievement(GetAchievement_AllStarsRegular(worldIndex)))
		{
			GameManagers.Instance.AnalyticsManager.OnGetAchievement_AllStarsRegular(worldIndex);
		}
	}

	private void AwardAchievement_AllStarsSecret(int worldIndex)
	{
		if (AwardAchievement(GetAchievement_AllStarsSecret(worldIndex)))
		{
			GameManagers.Instance.AnalyticsManager.OnGetAchievement_AllStarsSecret(worldIndex);
		}
	}
}
