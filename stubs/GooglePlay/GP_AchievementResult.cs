// Stand-in for the Google Play plug-in's GP_AchievementResult: the answer to an achievement request.
public class GP_AchievementResult
{
	public string achievementId;
	public GP_GamesStatusCodes Response;

	public GP_AchievementResult(string _achievementId, GP_GamesStatusCodes _response)
	{
		achievementId = _achievementId;
		Response = _response;
	}
}
