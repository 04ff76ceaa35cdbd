// Stand-in for the Unity engine's AudioSource: keeps clip, volume, pitch and loop, and follows playback on Time.time (playing until Stop, or until a non-looping clip's length has passed); nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private float m_Volume = 1f;
		private bool m_Playing;
		private bool m_Paused;
		/// Time.time at which the clip's position was (or will be) 0.
		private float m_StartTime;
		private float m_PausedPosition;
		/// Position set while stopped, where the next Play starts.
		private float m_SeekPosition;
		private float m_OneShotsEndTime = float.NegativeInfinity;
		private bool m_Started;

		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public bool isPlaying
		{
			get
			{
				UpdateEnded();
				return (m_Playing && !m_Paused) || Time.time < m_OneShotsEndTime;
			}
		}

		/// Playback position in seconds.
		public float time
		{
			get
			{
				UpdateEnded();
				if (!m_Playing)
				{
					return m_SeekPosition;
				}
				if (m_Paused)
				{
					return m_PausedPosition;
				}
				return ClipPosition(Time.time - m_StartTime);
			}
			set
			{
				float position = Mathf.Max(0f, value);
				if (!m_Playing)
				{
					m_SeekPosition = position;
				}
				else if (m_Paused)
				{
					m_PausedPosition = position;
				}
				else
				{
					m_StartTime = Time.time - position;
				}
			}
		}

		public void Play()
		{
			StartAt(Time.time - m_SeekPosition);
		}

		public void PlayDelayed(float delay)
		{
			StartAt(Time.time + Mathf.Max(0f, delay) - m_SeekPosition);
		}

		/// time is on the AudioSettings.dspTime clock.
		public void PlayScheduled(double time)
		{
			PlayDelayed((float)(time - AudioSettings.dspTime));
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_SeekPosition = 0f;
			m_OneShotsEndTime = float.NegativeInfinity;
		}

		public void Pause()
		{
			if (m_Playing && !m_Paused)
			{
				m_PausedPosition = ClipPosition(Time.time - m_StartTime);
				m_Paused = true;
			}
		}

		public void UnPause()
		{
			if (m_Playing && m_Paused)
			{
				m_StartTime = Time.time - m_PausedPosition;
				m_Paused = false;
			}
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// Plays the clip over whatever the source plays; the source reports playing until the clip's length has passed.
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				return;
			}
			m_OneShotsEndTime = Mathf.Max(m_OneShotsEndTime, Time.time + clip.length);
		}

		#region Messages from the engine loop
		/// Play on awake: the clip starts once the object is set up (at Start), and again each time the source is re-enabled.
		private void Start()
		{
			m_Started = true;
			if (playOnAwake && !m_Playing)
			{
				Play();
			}
		}

		private void OnEnable()
		{
			if (m_Started && playOnAwake)
			{
				Play();
			}
		}

		/// A disabled source falls silent.
		private void OnDisable()
		{
			Stop();
		}
		#endregion

		private void StartAt(float startTime)
		{
			m_SeekPosition = 0f;
			if (clip == null)
			{
				m_Playing = false;
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_StartTime = startTime;
		}

		/// A non-looping clip stops once its length has passed.
		private void UpdateEnded()
		{
			if (m_Playing && !m_Paused && !loop && clip != null && Time.time >= m_StartTime + clip.length)
			{
				m_Playing = false;
				m_SeekPosition = 0f;
			}
		}

		private float ClipPosition(float elapsed)
		{
			if (elapsed <= 0f || clip == null)
			{
				return 0f;
			}
			float length = clip.length;
			if (length <= 0f)
			{
				return 0f;
			}
			return loop ? elapsed % length : Mathf.Min(elapsed, length);
		}
	}
}
