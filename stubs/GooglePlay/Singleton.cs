// Stand-in for the SA plug-ins' SA.Common.Pattern.Singleton<T>: the one live component of type T,
// found in the scene or created on a GameObject of its own that survives scene loads.
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance = null;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Object.FindObjectOfType<T>();
					if (_instance == null)
					{
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
					Object.DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}
	}
}
