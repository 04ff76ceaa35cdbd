// Stand-in for the Unity engine's UnityEvent calls (stand-in only helper): a listener kept as its target and method, as Unity keeps persistent calls,
// so that Instantiate, which remaps Object fields inside a copied hierarchy, points a copied event's calls at the copies.
using System;
using System.Reflection;

namespace UnityEngine.Events
{
	internal class UnityEventCall
	{
		private object m_Target;

		private MethodInfo m_Method;

		public UnityEventCall(Delegate _call)
		{
			m_Target = _call.Target;
			m_Method = _call.Method;
		}

		public bool Matches(Delegate _call)
		{
			return _call != null && ReferenceEquals(_call.Target, m_Target) && _call.Method == m_Method;
		}

		public T CreateDelegate<T>() where T : Delegate
		{
			return (T)Delegate.CreateDelegate(typeof(T), m_Target, m_Method);
		}
	}
}
