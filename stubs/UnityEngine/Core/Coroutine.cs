// Stand-in for the Unity engine's yield instructions and Coroutine handle, run by the stand-in's frame loop (EngineLoop).
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		[NonSerialized] internal IEnumerator m_Routine;
		[NonSerialized] internal MonoBehaviour m_Owner;
		[NonSerialized] internal bool m_Done;
		[NonSerialized] internal WaitKind m_Wait;
		[NonSerialized] internal float m_ResumeTime;
		[NonSerialized] internal Coroutine m_WaitFor;
		[NonSerialized] internal AsyncOperation m_Operation;
		[NonSerialized] internal int m_LastStepFrame;

		internal enum WaitKind
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Operation,
			Coroutine
		}

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float m_WaitUntilTime = -1f;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntilTime < 0f)
				{
					m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
				}
				bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
				if (!wait)
				{
					m_WaitUntilTime = -1f;
				}
				return wait;
			}
		}

		public override void Reset()
		{
			m_WaitUntilTime = -1f;
		}
	}

}
