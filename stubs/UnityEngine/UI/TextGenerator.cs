// Stand-in for the Unity engine's TextGenerator: a plain approximation of a text's preferred width (no font is rasterised: each character
// advances half the font size, bold a little more; the widest line counts).
namespace UnityEngine
{
	public class TextGenerator
	{
		private const float ADVANCE_PER_FONT_SIZE = 0.5f;
		private const float BOLD_WIDENING = 1.1f;

		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			if (string.IsNullOrEmpty(str))
			{
				return 0f;
			}
			int longestLine = 0;
			foreach (string line in str.Split('\n'))
			{
				longestLine = Mathf.Max(longestLine, line.Length);
			}
			float width = longestLine * settings.fontSize * ADVANCE_PER_FONT_SIZE;
			if (settings.fontStyle == FontStyle.Bold || settings.fontStyle == FontStyle.BoldAndItalic)
			{
				width *= BOLD_WIDENING;
			}
			return width;
		}
	}
}
