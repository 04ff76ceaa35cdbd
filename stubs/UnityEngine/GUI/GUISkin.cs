// Stand-in for the Unity engine's GUISkin: the named styles of the immediate-mode GUI; GetStyle hands out the same style object each time, so changes to it last.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : Object
	{
		private static readonly string[] BUILT_IN_STYLE_NAMES = { "Box", "Button", "Toggle", "Label", "TextField", "TextArea", "Window" };

		private readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();

		public GUISkin()
		{
			foreach (string styleName in BUILT_IN_STYLE_NAMES)
			{
				GUIStyle style = new GUIStyle();
				style.name = styleName;
				m_Styles[styleName.ToLowerInvariant()] = style;
			}
		}

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle style;
			if (styleName != null && m_Styles.TryGetValue(styleName.ToLowerInvariant(), out style))
			{
				return style;
			}
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}
}
