// Stand-in for the Google Play plug-in's GooglePlayManager: the games service of a player who is not
// connected. Unlocking reports failure through ActionAchievementUpdated; no UI is shown.
using System;

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	public static event Action<GP_AchievementResult> ActionAchievementUpdated;

	public void UnlockAchievementById(string achievementId)
	{
		if (ActionAchievementUpdated != null)
		{
			ActionAchievementUpdated(new GP_AchievementResult(achievementId, GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED));
		}
	}

	public void ShowAchievementsUI()
	{
		// Not connected: there is no achievements screen to open.
	}
}
