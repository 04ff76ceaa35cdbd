/*
 * Shows the virtual joystick sensitivity as a localized label followed by one to three "o" marks,
 * and refreshes it on start and after each cycle through the data manager.
 */
using SmartLocalization ;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Button_VJSensitivity : MonoBehaviour {

	[SerializeField] private TextMeshProUGUI text;

	// Use this for initialization
	void Start () {
		UpdateText();
	}
	
	public void CycleVJSensitivity(){
		GameManagers.Instance.DataManager.CycleVJSensitivity();
		UpdateText();
	}

	private void UpdateText(){
		int currSetting = PlayerPrefs.GetInt(SaveKeys.VIRTUAL_JOYSTICK_SENSITIVITY, GameProperties.DEFAULT_VIRTUAL_JOYSTICK_SENSITIVITY);
		string sensitivityLabel = "o";
		// Stored values other than 0, 1 or 2 keep the single "o" default.
		switch(currSetting){
			case 0:
				sensitivityLabel = "o";
				break;
			case 1:
				sensitivityLabel = "oo";
				break;
			case 2:
				sensitivityLabel = "ooo";
				break;
		}

		var currLabel = LanguageManager.Instance.GetTextValue("VJSensitivity");
		text.text = currLabel + ": " + sensitivityLabel;
	}
}
