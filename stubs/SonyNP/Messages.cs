// Stand-in for the Sony NP toolkit's Messages: the message that the toolkit hands to its event handlers.
namespace Sony.NP
{
	public class Messages
	{
		public enum MessageType
		{
			NotSet,
			NPInitialized,
			TrophyGotTrophyInfo,
		}

		public class PluginMessage
		{
			public MessageType type;
		}
	}
}
