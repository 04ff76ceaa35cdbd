// Stand-in for TextMesh Pro's TextMeshProUGUI: the UI text component (a TMP_Text on a RectTransform).
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
