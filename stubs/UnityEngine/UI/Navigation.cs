// Stand-in for the Unity engine's Navigation: how a Selectable hands the selection on (its mode and, in Explicit mode, the neighbour on each side).
namespace UnityEngine.UI
{
	public struct Navigation
	{
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode { get; set; }

		public Selectable selectOnUp { get; set; }

		public Selectable selectOnDown { get; set; }

		public Selectable selectOnLeft { get; set; }

		public Selectable selectOnRight { get; set; }

		public static Navigation defaultNavigation
		{
			get
			{
				Navigation navigation = new Navigation();
				navigation.mode = Mode.Automatic;
				return navigation;
			}
		}
	}
}
