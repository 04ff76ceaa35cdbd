// Stand-in for the Unity engine's TextGenerationSettings: the settings a UI Text lays out its text with.
namespace UnityEngine
{
	public struct TextGenerationSettings
	{
		public int fontSize;
		public float scaleFactor;
		public FontStyle fontStyle;
		public Vector2 generationExtents;
	}
}
