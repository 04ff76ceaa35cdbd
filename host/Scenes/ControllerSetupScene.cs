// The builder of ControllerSetupScene, which ControllerSetupChecker opens when a gamepad is in use and no controller type is set:
// the camera, the program-wide controllers, the canvas with its title, and the scene's controller.
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameHostNS
{
	public static class ControllerSetupScene
	{
		[Scene(SceneNames.CONTROLLER_SETUP_SCENE)]
		static void Build()
		{
			SceneKit.MainCamera(typeof(AudioListener));

			MainMenuScene.Controllers(false);
			SceneKit.Go("EventSystem", null, typeof(EventSystem));

			Transform content = MainMenuScene.Canvas();
			MainMenuScene.Label(content, "ControllerSetup_Title", "Title");
			SceneKit.Go("ControllerSetupController", null, typeof(ControllerSetupController));
		}
	}
}
