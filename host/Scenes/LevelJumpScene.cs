// The builder of LevelJumpScene: the camera, the canvas that LevelJump finds by name (taking pointer clicks, as a canvas does) with the scrim it covers the screen with, the event system, and LevelJump.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHostNS
{
	public static class LevelJumpScene
	{
		[Scene(SceneNames.LEVEL_JUMP)]
		static void Build()
		{
			SceneKit.MainCamera();

			GameObject canvas = SceneKit.Ui("Canvas", null, typeof(CanvasScaler), typeof(GraphicRaycaster));
			Image scrim = SceneKit.Ui("FullScrim", canvas.transform, typeof(Image)).GetComponent<Image>();
			scrim.color = Color.black;
			scrim.enabled = false;

			SceneKit.Go("EventSystem", null, typeof(EventSystem));
			SceneKit.Go("LevelJump", null, typeof(LevelJump));
		}
	}
}
