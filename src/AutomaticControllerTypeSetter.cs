/*
 * Asks the input manager to refresh the controller type in Start, again about 0.1 seconds later,
 * and then every two seconds while the flag stays set.
 */
using UnityEngine;

public class AutomaticControllerTypeSetter : MonoBehaviour
{
	private const float CHECK_INTERVAL = 2f;

	private bool doAutomaticallyUpdateControllerType = true;
	private float timeUntilNextCheck = -1f;
	
	
	private void Start()
	{
		timeUntilNextCheck = 0.1f;
		GameManagers.Instance.InputManager.AutomaticallyUpdateControllerType();
	}

	private void Update()
	{
		if (doAutomaticallyUpdateControllerType)
		{
			// Unscaled time keeps these checks running even when the time scale is zero.
			timeUntilNextCheck -= Time.unscaledDeltaTime;

			if (timeUntilNextCheck <= 0f)
			{
				GameManagers.Instance.InputManager.AutomaticallyUpdateControllerType();
				timeUntilNextCheck = CHECK_INTERVAL;
			}
		}
	}
}
