// Stand-in for the Unity engine's UnityEngine.SocialPlatforms.IUserProfile: a player's name and id.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
}
