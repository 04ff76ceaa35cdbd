// Stand-in for the Unity engine's UnityEvent<T0>: a list of one-argument listeners, invoked in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract class UnityEvent<T0>
	{
		private readonly List<UnityEventCall> m_Calls = new List<UnityEventCall>();

		public void AddListener(UnityAction<T0> call)
		{
			m_Calls.Add(new UnityEventCall(call));
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			m_Calls.RemoveAll(c => c.Matches(call));
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityEventCall call in m_Calls.ToArray())
			{
				call.CreateDelegate<UnityAction<T0>>()(arg0);
			}
		}
	}
}
