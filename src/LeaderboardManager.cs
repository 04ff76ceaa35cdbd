/*
 * Submits and reads challenge scores through the platform's leaderboard handler, which it ticks
 * every frame (GameManagers calls Update). Each challenge has its own leaderboard, named after its
 * world, track and type. No platform has a leaderboard service here, so the handler is always
 * LeaderboardHandler_None.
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

	public float GetScore(Challenge _challenge)
	{
		return leaderboardHandler.GetScore(GetLeaderboardName(_challenge));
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
