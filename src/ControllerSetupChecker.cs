/*
 * Loads the controller setup scene from Awake whenever the input manager reports that setup is
 * still required.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ControllerSetupChecker : MonoBehaviour
{
	private void Awake()
	{
		if (GameManagers.Instance.InputManager.DoesGameRequireControllerTypeSetup())
		{
			SceneManager.LoadScene("ControllerSetupScene");
		}
	}
}
