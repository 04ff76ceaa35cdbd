// Stand-in for the Unity engine's AudioClip: a named sound asset with a length and no samples; a blank placeholder lasts one second.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		private const int DEFAULT_FREQUENCY = 44100;

		private int m_Samples;
		private int m_Channels;
		private int m_Frequency;

		public AudioClip()
		{
			m_Samples = DEFAULT_FREQUENCY;
			m_Channels = 2;
			m_Frequency = DEFAULT_FREQUENCY;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			return clip;
		}

		/// Seconds.
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
	}
}
