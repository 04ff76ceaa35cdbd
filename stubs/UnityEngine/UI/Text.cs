// Stand-in for the Unity engine's UI Text: keeps its text, size, style and alignment (the host's `screen` command reads `text`); draws nothing.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] private string m_Text = string.Empty;

		[SerializeField] private int m_FontSize = 14;

		[SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;

		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public virtual float preferredWidth
		{
			// This width is estimated from character count and font size with no font, while Unity
			// measures the laid-out glyphs of the Text's font.
			get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			TextGenerationSettings settings = new TextGenerationSettings();
			settings.generationExtents = extents;
			settings.fontSize = m_FontSize;
			settings.fontStyle = m_FontStyle;
			settings.scaleFactor = 1f;
			return settings;
		}
	}
}
