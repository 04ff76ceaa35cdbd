/*
 * The leaderboard handler for platforms without a leaderboard service: nothing is sent, no
 * player is signed in and no score is known.
 */
public class LeaderboardHandler_None : BaseLeaderboardHandler
{
	public LeaderboardHandler_None(LeaderboardManager _leaderboardManager) : base(_leaderboardManager)
	{

	}

	public override void Update()
	{

	}

	public override string GetGamertag()
	{
		return string.Empty;
	}

	public override void SubmitLeaderboardScore(Leaderboard leaderboard, float score)
	{

	}

	public override float GetScore(string leaderboardName)
	{
		return 0f;
	}
}
