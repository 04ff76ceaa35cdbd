// Stand-in for the Unity engine's PointerEventData: a pointer (mouse or touch) event, its button and screen position.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			button = InputButton.Left;
			position = Vector2.zero;
		}

		public InputButton button { get; set; }

		public Vector2 position { get; set; }

		public GameObject pointerPress { get; set; }
	}
}
