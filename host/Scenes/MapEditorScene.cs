// The builder of MapEditorScene: the map editor's camera, the canvas with its instructions text, and MapEditor linked to both.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace GameHostNS
{
	public static class MapEditorScene
	{
		[Scene(SceneNames.MAP_EDITOR)]
		static void Build()
		{
			GameObject cam = SceneKit.MainCamera(typeof(BlurOptimized), typeof(MapEditorCamera)).gameObject;
			cam.transform.localPosition = new Vector3(0f, 0f, -10f);
			cam.GetComponent<BlurOptimized>().enabled = false;

			GameObject canvas = SceneKit.Ui("Canvas", null, typeof(CanvasScaler));
			Text instructions = SceneKit.Ui("InstructionsText", canvas.transform, typeof(Text)).GetComponent<Text>();

			MapEditor editor = SceneKit.Go("MapEditor", null, typeof(MapEditor)).GetComponent<MapEditor>();
			SceneKit.Set(editor, "mapEditorCamera", cam.GetComponent<MapEditorCamera>());
			SceneKit.Set(editor, "instructionsText", instructions);
		}
	}
}
