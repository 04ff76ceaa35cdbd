// Stand-in for the KTGameCenter plug-in (Game Center on iOS): a player who is not signed in.
// Authentication never succeeds, achievements are not submitted and no Game Center screen opens.
public class KTGameCenter
{
	private static KTGameCenter sharedCenter;

	public static KTGameCenter SharedCenter()
	{
		if (sharedCenter == null)
		{
			sharedCenter = new KTGameCenter();
		}
		return sharedCenter;
	}

	public void Authenticate()
	{
		// No Game Center here: the player stays signed out.
	}

	public void SubmitAchievement(float percentComplete, string achievementId, bool showCompletionBanner)
	{
		// Signed out: the achievement is not submitted.
	}

	public void ShowAchievements()
	{
		// Signed out: there is no achievements screen to open.
	}
}
