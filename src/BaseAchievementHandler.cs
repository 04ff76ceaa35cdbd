/*
 * Base for platform achievement handlers: it keeps the owning AchievementManager and exposes that
 * manager's achievement array, so every handler changes the same Achievement objects.
 */
using UnityEngine;

public abstract class BaseAchievementHandler
{
	protected AchievementManager achievementManagerRef;

	protected Achievement[] m_Achievements { get { return achievementManagerRef.m_Achievements; } }

	public BaseAchievementHandler(AchievementManager _achievementManager)
	{
		achievementManagerRef = _achievementManager;
	}

	public abstract bool AwardAchievement(Achievement achievement);
	public abstract void Update();
}
