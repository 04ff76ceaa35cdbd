/*
 * Opens the platform's achievements screen: Game Center on iOS, and Google Play on every other
 * platform.
 */
using UnityEngine;

public class Button_ShowMobileAchievements : MonoBehaviour
{
	public void ShowAchievements()
	{
 		if( PlatformManager.IsPlatformMobile_iOS() )
		{
			KTGameCenter.SharedCenter().ShowAchievements();
		}
		else
		{
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
		}
    }
}
