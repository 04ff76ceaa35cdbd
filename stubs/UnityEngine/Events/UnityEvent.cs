// Stand-in for the Unity engine's UnityEvent: a list of listeners (what the editor wires as persistent calls is added by the scene builders with AddListener), invoked in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<UnityEventCall> m_Calls = new List<UnityEventCall>();

		public void AddListener(UnityAction call)
		{
			m_Calls.Add(new UnityEventCall(call));
		}

		public void RemoveListener(UnityAction call)
		{
			m_Calls.RemoveAll(c => c.Matches(call));
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		public void Invoke()
		{
			foreach (UnityEventCall call in m_Calls.ToArray())
			{
				call.CreateDelegate<UnityAction>()();
			}
		}
	}
}
