// GameScene's edit mode: the edit mode controller with its UI (the properties panel), the level name field, the street-end selection rect,
// and the links from the game controller and the core's PropAdder to them.
using UnityEngine;

namespace GameHostNS
{
	public static partial class GameScene
	{
		static partial void BuildEditMode()
		{
			GameObject root = SceneKit.Go("EditMode");
			EditModeController editMode = SceneKit.Go("EditModeController", root.transform, typeof(EditModeController)).GetComponent<EditModeController>();

			// The UI shows only in edit mode; the controller turns it on and off.
			GameObject uiGo = SceneKit.Go("EditModeUI", root.transform, typeof(EditModeUI), typeof(PropertiesUI));
			uiGo.SetActive(false);
			EditModeUI ui = uiGo.GetComponent<EditModeUI>();
			PropertiesUI properties = uiGo.GetComponent<PropertiesUI>();
			SceneKit.Set(ui, "propertiesUI", properties);
			SceneKit.Set(properties, "editModeControllerRef", editMode);

			EditableLevelName levelName = SceneKit.Go("EditableLevelName", root.transform, typeof(EditableLevelName)).GetComponent<EditableLevelName>();
			SceneKit.Set(levelName, "editModeControllerRef", editMode);

			StreetEndSelectionRect selectionRect = SceneKit.Go("StreetEndSelectionRect", root.transform, typeof(StreetEndSelectionRect)).GetComponent<StreetEndSelectionRect>();
			SceneKit.Blank(selectionRect);

			SceneKit.Set(editMode, "editModeUI", ui);
			SceneKit.Set(editMode, "streetEndSelectionRect", selectionRect);
			SceneKit.Set(editMode, "gameControllerRef", Controller);
			SceneKit.Set(Controller, "editModeController", editMode);

			PropAdder propAdder = Controller.PropAdderRef != null ? Controller.PropAdderRef : Object.FindObjectOfType<PropAdder>();
			if (propAdder != null)
			{
				SceneKit.Set(propAdder, "gameControllerRef", Controller);
				SceneKit.Set(Controller, "propAdderRef", propAdder);
			}
		}
	}
}
