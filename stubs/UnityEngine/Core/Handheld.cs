// Stand-in for the Unity engine's Handheld: plain, vibration does nothing here.
namespace UnityEngine
{
	public static class Handheld
	{
		public static void Vibrate() { }
	}
}
