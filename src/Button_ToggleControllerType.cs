/*
 * Keeps a button label showing the localized "Buttons" text plus the input manager's current
 * controller type name, refreshing it at Awake and whenever the controller type event fires.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class Button_ToggleControllerType : MonoBehaviour
{
	[SerializeField] private Text buttonText;

	void Awake()
	{
		UpdateButtonText();
		GameManagers.Instance.EventManager.SetControllerTypeEvent += OnSetControllerType;
	}

	void OnDestroy()
	{
		// Unsubscribes so the event stops calling a destroyed component.
		GameManagers.Instance.EventManager.SetControllerTypeEvent -= OnSetControllerType;
	}


	void OnSetControllerType( int controllerType )
	{
		UpdateButtonText();
	}

	public void UpdateButtonText()
	{
		string text_buttons = LanguageManager.Instance.GetTextValue( "Buttons" );
		buttonText.text = text_buttons + ": " + GameManagers.Instance.InputManager.ControllerTypeDisplayName;
	}
}
