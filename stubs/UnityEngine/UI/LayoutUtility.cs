// Stand-in for the Unity engine's LayoutUtility: a RectTransform's preferred width, taken from the layout element on it (here the Text) or its own width.
namespace UnityEngine.UI
{
	public static class LayoutUtility
	{
		public static float GetPreferredWidth(RectTransform rect)
		{
			Text text = rect.GetComponent<Text>();
			if (text != null && text.isActiveAndEnabled)
			{
				return text.preferredWidth;
			}
			return 0f;
		}
	}
}
