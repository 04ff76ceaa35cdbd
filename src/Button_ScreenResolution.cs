/*
 * Labels the button with the current screen size in parentheses, refreshing it when the screen
 * size changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button_ScreenResolution : MonoBehaviour
{
	[SerializeField] private Text valueText;




	void Start()
	{
		UpdateValueText();
		// Subscribes after the first label update; OnDestroy removes the same handler.
		GameManagers.Instance.EventManager.ScreenSizeChangedEvent += OnScreenSizeChanged;
	}

	void OnDestroy()
	{
		GameManagers.Instance.EventManager.ScreenSizeChangedEvent -= OnScreenSizeChanged;
	}

	void OnScreenSizeChanged()
	{
		UpdateValueText();
	}

	void UpdateValueText()
	{
		// Shown as "(width x height)", e.g. "(1920x1080)".
		valueText.text = "(" + Screen.width + "x" + Screen.height + ")";
	}
}
