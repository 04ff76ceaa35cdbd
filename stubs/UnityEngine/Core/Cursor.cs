// Stand-in for the Unity engine's Cursor: plain, keeps the visibility and lock state that the game sets.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
