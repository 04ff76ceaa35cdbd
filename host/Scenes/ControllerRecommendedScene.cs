// The builder of ControllerRecommendedScene, the first scene: the camera, the program-wide controllers, the canvas with the
// notice that a controller is recommended and the scrim that fades it, and the scene's controller that moves on to the main menu.
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameHostNS
{
	public static class ControllerRecommendedScene
	{
		[Scene(SceneNames.CONTROLLER_RECOMMENDED)]
		static void Build()
		{
			SceneKit.MainCamera(typeof(AudioListener));

			MainMenuScene.Controllers(false);
			SceneKit.Go("EventSystem", null, typeof(EventSystem));

			Transform content = MainMenuScene.Canvas();
			MainMenuScene.Label(content, "ControllerRecommended", "ControllerRecommendedText");
			FullScrim scrim = MainMenuScene.Scrim(content.parent);

			ControllerRecommendedSceneController controller = SceneKit.Go("ControllerRecommendedSceneController", null, typeof(ControllerRecommendedSceneController))
				.GetComponent<ControllerRecommendedSceneController>();
			SceneKit.Set(controller, "fullScrim", scrim);
		}
	}
}
