/*
 * Button for switching Xbox profiles. The profile label is set once at start, and the open action
 * only writes a debug log message.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button_SwitchProfileXbox : MonoBehaviour
{
	[SerializeField] private Text profileNameText;

	void Start()
	{
		UpdateProfileNameText();
	}

	void OnDestroy()
	{
	}

	void TEST_OnSuspendingEvent()
	{
		Debug.Log( Time.frameCount + " OnSuspendingEvent!" );
	}

	void UpdateProfileNameText()
	{
		// The label always shows this fixed text.
		string gamertag = "[unavailable]";

		profileNameText.text = gamertag;
	}

	public void OpenProfileSwitchXboxMenu()
	{
		Debug.Log( "TODO: Opening profile switch Xbox menu." );
	}
}
