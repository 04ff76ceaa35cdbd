// Stand-in for the Unity engine's GUIStyle: the look of an immediate-mode GUI control, kept as the game sets it (nothing is drawn).
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyle()
		{
			name = string.Empty;
			alignment = TextAnchor.UpperLeft;
			fontStyle = FontStyle.Normal;
		}

		public string name { get; set; }

		public TextAnchor alignment { get; set; }

		public int fontSize { get; set; }

		public FontStyle fontStyle { get; set; }
	}
}
