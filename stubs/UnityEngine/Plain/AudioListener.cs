// Stand-in for the Unity engine's AudioListener: the master volume and pause that the game sets; nothing is heard.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		private static float s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = Mathf.Clamp01(value); }
		}

		public static bool pause { get; set; }
	}
}
