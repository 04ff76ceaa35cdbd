// Stand-in for the Sony NP toolkit's Main: the plug-in pump. No NP service runs here, so there is never a message to deliver.
namespace Sony.NP
{
	public static class Main
	{
		public static void Update()
		{
			// Nothing is pending: the toolkit never initializes, so no event is raised.
		}
	}
}
