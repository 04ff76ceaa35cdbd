// Stand-in for the Unity engine's AudioSettings: the audio clock (dspTime), which runs on unscaled time here.
namespace UnityEngine
{
	public sealed class AudioSettings
	{
		/// Seconds of the audio system's clock.
		public static double dspTime { get { return Time.unscaledTime; } }
	}
}
