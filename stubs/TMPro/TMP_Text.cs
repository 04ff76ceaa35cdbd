// Stand-in for TextMesh Pro's TMP_Text: the base of its text components; keeps its text (the host's `screen` command reads `text`) and colour; draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		[SerializeField] protected string m_text = string.Empty;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}
	}
}
