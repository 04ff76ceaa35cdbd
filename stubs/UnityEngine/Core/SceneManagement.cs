// Stand-in for the Unity engine's SceneManagement: Scene, SceneManager and AsyncOperation; a load happens at the end of the frame through the host's scene builder (EngineLoop.SceneBuilder).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }

		public float progress { get { return m_IsDone ? 1f : 0f; } }

	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_Name;
		internal int m_BuildIndex;

		public string name { get { return m_Name; } }

		public int buildIndex { get { return m_Name == null ? -1 : m_BuildIndex; } }

		public bool isLoaded { get { return m_Name != null; } }

		public bool IsValid()
		{
			return m_Name != null;
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return EngineLoop.ActiveScene;
		}

		public static void LoadScene(string sceneName)
		{
			EngineLoop.RequestSceneLoad(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return EngineLoop.RequestSceneLoad(sceneName);
		}
	}
}
