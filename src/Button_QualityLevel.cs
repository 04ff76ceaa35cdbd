/*
 * Each frame, labels the button with the localized name of the current quality level, shown in
 * parentheses.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class Button_QualityLevel : MonoBehaviour
{
	[SerializeField] private Text valueText;

	void Update()
	{
		int qualityLevel = QualitySettings.GetQualityLevel();

		// The lookup key is built from the level index, so each quality level needs its own text
		// entry.
		string text_quality = LanguageManager.Instance.GetTextValue( "QualityLevel_" + qualityLevel );
		valueText.text = "(" + text_quality + ")";
	}
}
