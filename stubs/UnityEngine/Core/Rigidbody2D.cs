// Stand-in for the Unity engine's Rigidbody2D: plain, keeps its settings; its presence lets the triggers of its colliders report (Physics2D).
namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		public bool isKinematic;
		public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
	}

	public enum RigidbodySleepMode2D
	{
		NeverSleep = 0,
		StartAwake = 1,
		StartAsleep = 2
	}
}
