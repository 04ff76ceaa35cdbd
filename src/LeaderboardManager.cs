/*
 * Submits challenge scores through a leaderboard handler, which it ticks every frame (GameManagers
 * calls Update). Each challenge has its own leaderboard, named after its world, track and type. The
 * handler is LeaderboardHandler_None, which sends nothing.
 */
using UnityEngine;

public class LeaderboardManager
{
	#region Private variables

	private BaseLeaderboardHandler leaderboardHandler;

	#endregion


	#region Public methods

	public LeaderboardManager()
	{
		leaderboardHandler = new LeaderboardHandler_None(this);
	}

	public void Update()
	{
		leaderboardHandler.Update();
	}

	public void SubmitLeaderboardScore(Challenge _challenge, float _score)
	{
		leaderboardHandler.SubmitLeaderboardScore(GetLeaderboard(_challenge), _score);
	}

	#endregion


	#region Private methods

	private static Leaderboard GetLeaderboard(Challenge _challenge)
	{
		return new Leaderboard(GetLeaderboardName(_challenge));
	}

	private static string GetLeaderboardName(Challenge _challenge)
	{
		return "w" + _challenge.WorldIndex + "_" + _challenge.TrackName + "_" + _challenge.Type;
	}

	#endregion
}
