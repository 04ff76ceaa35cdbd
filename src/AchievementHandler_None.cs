/// <summary>
/// Achievement handler that does nothing: AwardAchievement always returns false and Update is
/// empty.
/// </summary>
public class AchievementHandler_None : BaseAchievementHandler 
{
	public AchievementHandler_None(AchievementManager _achievementManager) : base(_achievementManager)
	{

	}
	
	public override bool AwardAchievement(Achievement achievement)
	{
		return false;
	}
	
	public override void Update()
	{

	}
}
