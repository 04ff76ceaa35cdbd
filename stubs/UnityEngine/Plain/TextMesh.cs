// Stand-in for the Unity engine's TextMesh: keeps the text and its look as the game sets them, and estimates the laid-out size for its MeshRenderer's bounds; draws nothing.
namespace UnityEngine
{
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		/// Font size used when fontSize is 0 (the font's own size).
		private const int DEFAULT_FONT_SIZE = 13;
		/// World units per font pixel at characterSize 1.
		private const float UNITS_PER_FONT_PIXEL = 0.1f;
		/// Average glyph advance as a share of the font size.
		private const float AVERAGE_GLYPH_WIDTH = 0.5f;

		public string text { get; set; } = "Hello World";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public float offsetZ { get; set; }
		public float tabSize { get; set; } = 4f;
		public bool richText { get; set; } = true;
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;
		public Font font { get; set; }

		/// The text's box in local units, placed around the transform by the anchor.
		internal Bounds GetLocalBounds()
		{
			string content = text ?? "";
			string[] lines = content.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				if (line.Length > longest)
				{
					longest = line.Length;
				}
			}
			float em = (fontSize > 0 ? fontSize : DEFAULT_FONT_SIZE) * characterSize * UNITS_PER_FONT_PIXEL;
			float width = longest * em * AVERAGE_GLYPH_WIDTH;
			float height = (content.Length == 0) ? 0f : lines.Length * em * lineSpacing;

			int column = (int)anchor % 3;
			int row = (int)anchor / 3;
			float cx = (column == 0) ? width * 0.5f : (column == 2) ? -width * 0.5f : 0f;
			float cy = (row == 0) ? -height * 0.5f : (row == 2) ? height * 0.5f : 0f;
			return new Bounds(new Vector3(cx, cy, 0f), new Vector3(width, height, 0f));
		}
	}
}
