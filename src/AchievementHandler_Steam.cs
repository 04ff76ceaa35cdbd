/*
 * Handler chosen on PC: AwardAchievement always returns false, so nothing is marked achieved and
 * no analytics hit follows.
 */
using UnityEngine;

public class AchievementHandler_Steam : BaseAchievementHandler
{
	public AchievementHandler_Steam(AchievementManager _achievementManager)
		: base(_achievementManager)
	{
	}

	public override bool AwardAchievement(Achievement achievement)
	{
		return false;
	}

	public override void Update()
	{
	}
}
