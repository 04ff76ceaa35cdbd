// Stand-in for the Google Analytics plug-in's SA.Analytics.Google.Client: the game builds its hits
// and hands them here, where they are dropped; nothing is sent.
namespace SA.Analytics.Google
{
	public class Client
	{
		public void StartSession()
		{
			// No session is opened: analytics are off in this build.
		}

		public void SendEventHit(string category, string action, string label, int value, bool nonInteraction)
		{
			// Not sent: analytics are off in this build.
		}

		public void SendExceptionHit(string description, bool isFatal)
		{
			// Not sent: analytics are off in this build.
		}
	}
}
