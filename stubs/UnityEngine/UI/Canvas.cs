// Stand-in for the Unity engine's Canvas: its render mode only. A world-space canvas lies in the scene, so EventSystem takes the mouse to it through the main camera.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		[SerializeField] private RenderMode m_RenderMode;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}
	}
}
