/*
 * Sends achievement awards to Game Center through the KTGameCenter shared instance, which
 * authenticates in the constructor. AwardAchievement submits each achievement by the name of its
 * enum member and reports true without waiting for a result. Login is a separate path through
 * Unity's Social API.
 */
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class AchievementHandler_iOS : BaseAchievementHandler 
{
	static System.Action<bool> cb;
	static System.Action< IAchievement[] > cc;
	
	public AchievementHandler_iOS(AchievementManager _achievementManager) : base(_achievementManager)
	{
		KTGameCenter.SharedCenter().Authenticate();
	}
	
	
	#region login/logout methods
    /// <summary>
    /// Authenticates the local user through Unity's Social API. On success it logs the user's
    /// details, then loads the achievement list and logs how many there are. On failure it only
    /// logs.
    /// </summary>
    void Login()
    {
        Social.localUser.Authenticate( (bool success) => {
        	if (success) {
        		Debug.Log("Authentication successful");
        		string userInfo = "Username: " + Social.localUser.userName + 
        			"\nUser ID: " + Social.localUser.id + 
        			"\nIsUnderage: " + Social.localUser.underage;
        		Debug.Log(userInfo);

                Social.LoadAchievements(delegate (IAchievement[] achievements)
                {
                    if (achievements.Length == 0)
                        Debug.Log("Error: no achievements found");
                    else
                        Debug.Log("Got " + achievements.Length + " achievements");
                });
        	}
        	else
        		Debug.Log ("Authentication failed");
        });
    }

    #endregion
	
	public override bool AwardAchievement(Achievement achievement)
	{
		// The Game Center identifier is the enum member's name from ToString, e.g. WORLD_END_1.
		KTGameCenter.SharedCenter().SubmitAchievement(100, achievement.m_eAchievementID.ToString(), true);
		
		return true;
	}
	
	
	public override void Update()
	{

	}
	

}
