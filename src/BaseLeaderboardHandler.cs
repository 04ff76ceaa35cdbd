/// <summary>
/// Base for platform leaderboard handlers: holds the LeaderboardManager, is ticked through Update,
/// submits and reads float scores, and supplies the player's gamertag.
/// </summary>
public abstract class BaseLeaderboardHandler
{
	protected LeaderboardManager leaderboardManagerRef;

	// Constructor

	public BaseLeaderboardHandler(LeaderboardManager _leaderboardManager)
	{
		leaderboardManagerRef = _leaderboardManager;
	}

	// Interface

	public abstract void Update();
	public abstract string GetGamertag();
	public abstract void SubmitLeaderboardScore(Leaderboard leaderboard, float score);
	public abstract float GetScore(string leaderboardName);
}
