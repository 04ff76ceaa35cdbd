/*
 * Handler chosen on Xbox: awarding logs a warning and returns false, so achievements are never
 * marked achieved and no analytics hit follows.
 */
using UnityEngine;

public class AchievementHandler_Xbox : BaseAchievementHandler
{
	public AchievementHandler_Xbox(AchievementManager _achievementManager)
		: base(_achievementManager)
	{
	}

	public override bool AwardAchievement(Achievement achievement)
	{
		Debug.LogWarning("Doop! We haven't implemented the Xbox achievement code yet! Plz do that. Doop!");
		return false;
	}

	public override void Update()
	{
	}
}
