// Stand-in for the Google Analytics plug-in's SA.Analytics.Google.Manager: holds the one client;
// tracking never starts, so no hit ever leaves the machine.
namespace SA.Analytics.Google
{
	public static class Manager
	{
		private static Client _client = new Client();

		public static Client Client
		{
			get { return _client; }
		}

		public static void StartTracking()
		{
			// Analytics are off in this build: nothing to start.
		}
	}
}
