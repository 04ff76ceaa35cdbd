// Stand-in for the Unity engine's audio filters (AudioLowPassFilter, AudioReverbFilter): they keep the settings the game gives them; nothing is filtered.
namespace UnityEngine
{
	public class AudioLowPassFilter : Behaviour
	{
		/// Hertz.
		public float cutoffFrequency { get; set; } = 5000f;
		public float lowpassResonanceQ { get; set; } = 1f;
	}

	public class AudioReverbFilter : Behaviour
	{
		public float decayHFRatio { get; set; } = 0.5f;
		/// Millibels.
		public float reverbLevel { get; set; } = -10000f;
	}
}
