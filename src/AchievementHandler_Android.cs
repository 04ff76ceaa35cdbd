/*
 * Sends the game's achievement awards to Google Play on Android. The constructor subscribes to the
 * plugin's achievement-update and connection-result events and only then starts the connection.
 * AwardAchievement turns the game's Achievement.ID into a Google Play identifier string through a
 * fixed chain of comparisons, and asks the Google Play manager to unlock it. Unlock results come
 * back later through the update event. Both event handlers only log what they receive.
 */
using SA.Common.Pattern;

public class AchievementHandler_Android : BaseAchievementHandler 
{
	public AchievementHandler_Android(AchievementManager _achievementManager) : base(_achievementManager)
	{
		// The handlers are attached before Connect is called, so a result raised during the
		// connection still reaches them.
		GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		GooglePlayConnection.Instance.Connect();
	}

	/// <summary>
	/// Compares the ID against each listed enum member in turn and returns that member's identifier
	/// string, e.g. WORLD_END_3 gives "GP_ACHIEVEMENT_ID_WORLD_END_3".
	/// </summary>
	private string GetGPAchievementID(Achievement.ID _achievementID)
	{
		if(_achievementID == Achievement.ID.WORLD_END_1)
			return "GP_ACHIEVEMENT_ID_WORLD_END_1"; // WORLD_END_1
		
		if(_achievementID == Achievement.ID.WORLD_END_2)
			return "GP_ACHIEVEMENT_ID_WORLD_END_2"; // WORLD_END_2
		
		if(_achievementID == Achievement.ID.WORLD_END_3)
			return "GP_ACHIEVEMENT_ID_WORLD_END_3"; // WORLD_END_3
		
		if(_achievementID == Achievement.ID.WORLD_END_4)
			return "GP_ACHIEVEMENT_ID_WORLD_END_4"; // WORLD_END_4
		
		if(_achievementID == Achievement.ID.WORLD_END_5)
			return "GP_ACHIEVEMENT_ID_WORLD_END_5"; // WORLD_END_5
		
		if(_achievementID == Achievement.ID.WORLD_END_6)
			return "GP_ACHIEVEMENT_ID_WORLD_END_6"; // WORLD_END_6
		
		if(_achievementID == Achievement.ID.WORLD_END_EPILOGUE)
			return "GP_ACHIEVEMENT_ID_WORLD_END_EPILOGUE"; // WORLD_END_EPILOGUE
		
		

		if(_achievementID == Achievement.ID.ALL_STARS_REGULAR_1)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_REGULAR_1"; // ALL_STARS_REGULAR_1
		
		if(_achievementID == Achievement.ID.ALL_STARS_REGULAR_2)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_REGULAR_2"; // ALL_STARS_REGULAR_2
		
		if(_achievementID == Achievement.ID.ALL_STARS_REGULAR_3)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_REGULAR_3"; // ALL_STARS_REGULAR_3
		
		if(_achievementID == Achievement.ID.ALL_STARS_REGULAR_4)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_REGULAR_4"; // ALL_STARS_REGULAR_4
		
		if(_achievementID == Achievement.ID.ALL_STARS_REGULAR_5)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_REGULAR_5"; // ALL_STARS_REGULAR_5
		
		if(_achievementID == Achievement.ID.ALL_STARS_REGULAR_6)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_REGULAR_6"; // ALL_STARS_REGULAR_6
		


		if(_achievementID == Achievement.ID.ALL_STARS_SECRET_1)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_SECRET_1"; // ALL_STARS_SECRET_1
		
		if(_achievementID == Achievement.ID.ALL_STARS_SECRET_2)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_SECRET_2"; // ALL_STARS_SECRET_2
		
		if(_achievementID == Achievement.ID.ALL_STARS_SECRET_3)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_SECRET_3"; // ALL_STARS_SECRET_3
		
		if(_achievementID == Achievement.ID.ALL_STARS_SECRET_4)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_SECRET_4"; // ALL_STARS_SECRET_4
		
		if(_achievementID == Achievement.ID.ALL_STARS_SECRET_5)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_SECRET_5"; // ALL_STARS_SECRET_5
		
		if(_achievementID == Achievement.ID.ALL_STARS_SECRET_6)
			return "GP_ACHIEVEMENT_ID_ALL_STARS_SECRET_6"; // ALL_STARS_SECRET_6
		
		// An ID that matches none of the checks above yields string.Empty, and AwardAchievement
		// passes that on unchanged.
		return string.Empty;
	}

	/// <summary>
	/// Only logs the outcome, including the failure code; the handler's state does not change
	/// either way.
	/// </summary>
	private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
	{
		if (result.IsSuccess)
		{
			UnityEngine.Debug.Log("Connected!");
		}
		else
		{
			UnityEngine.Debug.Log("Connection failed with code: " + result.code.ToString());
		}
	}
	
	/// <summary>
	/// Returns true as soon as the unlock request is issued; whether the unlock worked is only
	/// reported later through OnAchievementUpdated.
	/// </summary>
	public override bool AwardAchievement(Achievement achievement)
	{
		string GPAchievementID = GetGPAchievementID(achievement.m_eAchievementID);
		GooglePlayManager.Instance.UnlockAchievementById(GPAchievementID);
		
		return true;
	}
	
	/// <summary>
	/// Logs the achievement identifier with the response status that the plugin reports.
	/// </summary>
	private void OnAchievementUpdated(GP_AchievementResult result)
	{
		string status = result.Response.ToString();
		string achievementId = result.achievementId;

		UnityEngine.Debug.Log("Android Achievement Updated. Id: " + achievementId + "\n status: " + status);
	}
	
	/// <summary>
	/// Google Play needs no per-frame work here.
	/// </summary>
	public override void Update()
	{

	}
}
