// Stand-in for the Unity engine's UnityEngine.SocialPlatforms.IAchievement: one achievement of the social platform.
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}
}
