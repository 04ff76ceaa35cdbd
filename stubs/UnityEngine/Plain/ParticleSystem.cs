// Stand-in for the Unity engine's ParticleSystem: keeps the module values the game sets (main, emission) and its play state and emitted count; simulates and draws nothing.
namespace UnityEngine
{
	/// <summary>
	/// Writes through main or emission reach the system's own fields, because both module structs
	/// hold the system itself. Play, Stop, Pause and Clear with withChildren true also call every
	/// ParticleSystem under its object, inactive ones included, passing false to each. Being
	/// disabled stops the system and clears it.
	/// </summary>
	public class ParticleSystem : Component
	{
		#region Module storage
		private float m_Duration = 5f;
		private bool m_Loop = true;
		private bool m_PlayOnAwake = true;
		private float m_SimulationSpeed = 1f;
		private int m_MaxParticles = 1000;
		private MinMaxCurve m_StartDelay = 0f;
		private MinMaxCurve m_StartLifetime = 5f;
		private MinMaxCurve m_StartSpeed = 5f;
		private MinMaxCurve m_StartSize = 1f;
		private MinMaxCurve m_StartRotation = 0f;
		private MinMaxGradient m_StartColor = Color.white;
		private bool m_EmissionEnabled = true;
		private MinMaxCurve m_RateOverTime = 10f;
		private MinMaxCurve m_RateOverDistance = 0f;
		#endregion

		private bool m_Playing;
		private bool m_Paused;
		private float m_PlayStartTime;
		/// <summary>
		/// Changes only through Emit, Clear, a clearing stop or a non-looping system ending, so
		/// particles never expire and playing adds none, unlike Unity, where the count tracks the
		/// live particles.
		/// </summary>
		private int m_ParticleCount;
		private bool m_Started;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		/// Playing from Play until Stop, or, for a system that doesn't loop, until its duration and its particles' lifetime have passed.
		public bool isPlaying
		{
			get
			{
				// Counts from the last fresh Play, so time spent paused brings the end nearer, and
				// startDelay is ignored; a paused Unity system does not advance.
				if (m_Playing && !m_Paused && !m_Loop && Time.time >= m_PlayStartTime + m_Duration + m_StartLifetime.constantMax)
				{
					m_Playing = false;
					m_ParticleCount = 0;
				}
				return m_Playing && !m_Paused;
			}
		}

		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing && !m_Paused; } }
		public bool isEmitting { get { return isPlaying && m_EmissionEnabled; } }
		public int particleCount { get { return m_ParticleCount; } }

		public float time
		{
			// Also counted from the last fresh Play, so it keeps rising while paused, never wraps
			// at duration and ignores simulationSpeed, unlike Unity's playback time.
			get { return m_Playing ? Mathf.Max(0f, Time.time - m_PlayStartTime) : 0f; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			if (!m_Playing || m_Paused)
			{
				if (!m_Paused)
				{
					m_PlayStartTime = Time.time;
				}
				m_Playing = true;
				m_Paused = false;
			}
			ForChildren(withChildren, ps => ps.Play(false));
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			m_Playing = false;
			m_Paused = false;
			if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
			{
				m_ParticleCount = 0;
			}
			ForChildren(withChildren, ps => ps.Stop(false, stopBehavior));
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			if (m_Playing)
			{
				m_Paused = true;
			}
			ForChildren(withChildren, ps => ps.Pause(false));
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			m_ParticleCount = 0;
			ForChildren(withChildren, ps => ps.Clear(false));
		}

		/// Counts the particles emitted at once, up to main.maxParticles.
		public void Emit(int count)
		{
			m_ParticleCount = Mathf.Min(m_MaxParticles, m_ParticleCount + Mathf.Max(0, count));
		}

		#region Messages from the engine loop
		/// Play on awake: the system starts once its object is set up (at Start), and again each time its object is re-activated.
		private void Start()
		{
			m_Started = true;
			if (m_PlayOnAwake && !m_Playing)
			{
				Play(false);
			}
		}

		private void OnEnable()
		{
			if (m_Started && m_PlayOnAwake)
			{
				Play(false);
			}
		}

		private void OnDisable()
		{
			Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
		#endregion

		private void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
		{
			if (!withChildren || gameObject == null)
			{
				return;
			}
			foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true))
			{
				if (ps != this)
				{
					action(ps);
				}
			}
		}

		#region Modules
		/// A view on the system's main settings; setting a property sets it on the system.
		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system)
			{
				m_System = system;
			}

			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
			public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
			public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
			public MinMaxCurve startDelay { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
			public MinMaxCurve startRotation { get { return m_System.m_StartRotation; } set { m_System.m_StartRotation = value; } }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
		}

		/// A view on the system's emission settings; setting a property sets it on the system.
		public struct EmissionModule
		{
			private readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public MinMaxCurve rateOverDistance { get { return m_System.m_RateOverDistance; } set { m_System.m_RateOverDistance = value; } }
		}

		/// A value given as a constant or a range between two constants.
		public struct MinMaxCurve
		{
			private ParticleSystemCurveMode m_Mode;
			private float m_ConstantMin;
			private float m_ConstantMax;

			public MinMaxCurve(float constant)
			{
				m_Mode = ParticleSystemCurveMode.Constant;
				m_ConstantMin = constant;
				m_ConstantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				m_Mode = ParticleSystemCurveMode.TwoConstants;
				m_ConstantMin = min;
				m_ConstantMax = max;
			}

			public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
			public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
			public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
			public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		/// A colour given as a constant or a range between two colours.
		public struct MinMaxGradient
		{
			private ParticleSystemGradientMode m_Mode;
			private Color m_ColorMin;
			private Color m_ColorMax;

			public MinMaxGradient(Color color)
			{
				m_Mode = ParticleSystemGradientMode.Color;
				m_ColorMin = color;
				m_ColorMax = color;
			}

			public MinMaxGradient(Color min, Color max)
			{
				m_Mode = ParticleSystemGradientMode.TwoColors;
				m_ColorMin = min;
				m_ColorMax = max;
			}

			public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
			public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
			public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
			public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}
		#endregion
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public enum ParticleSystemGradientMode
	{
		Color = 0,
		Gradient = 1,
		TwoColors = 2,
		TwoGradients = 3,
		RandomColor = 4
	}
}
