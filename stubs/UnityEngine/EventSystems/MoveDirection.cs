// Stand-in for the Unity engine's MoveDirection: the direction of a navigation move.
namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left = 0,
		Up = 1,
		Right = 2,
		Down = 3,
		None = 4
	}
}
