// GameScene's mobile parts: the virtual joystick's first-use explanation, the drawer of the joystick's triggers, and the
// pause menu's achievements button, which the game keeps on mobile only (PlatformSpecificButton). The scene holds them on
// every platform; the game's code decides where they show.
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

namespace GameHostNS
{
	public static partial class GameScene
	{
		static partial void BuildMobile()
		{
			// The first-use explanation that the intro sequence shows and hides.
			VJFUE vjfue = SceneKit.Ui("VJFUE", Canvas, typeof(CanvasGroup), typeof(VJFUE)).GetComponent<VJFUE>();
			VJFUETouchDownHere touchDownHere = SceneKit.Ui("VJFUETouchDownHere", vjfue.transform, typeof(CanvasGroup), typeof(VJFUETouchDownHere)).GetComponent<VJFUETouchDownHere>();
			SceneKit.Set(touchDownHere, "myCanvasGroup", touchDownHere.GetComponent<CanvasGroup>());
			SceneKit.Blank(touchDownHere);
			SceneKit.Set(vjfue, "canvasGroup", vjfue.GetComponent<CanvasGroup>());
			vjfue.GetComponent<CanvasGroup>().blocksRaycasts = false; // it only draws: touches go through to the joystick and the buttons
			SceneKit.Set(vjfue, "touchDownHere", touchDownHere);
			SceneKit.Set(vjfue, "gameControllerRef", Controller);
			SceneKit.Set(Sequence, "vjfueRef", vjfue);

			// The joystick's trigger icons: its center, its radius, the finger, then one a trigger, under one parent.
			DebugVirtualJoystickDrawer drawer = SceneKit.Ui("DebugVirtualJoystickDrawer", Canvas, typeof(DebugVirtualJoystickDrawer)).GetComponent<DebugVirtualJoystickDrawer>();
			Transform icons = SceneKit.Ui("TriggerIcons", drawer.transform).transform;
			Image[] images = new Image[12];
			for (int i = 0; i < images.Length; i++)
			{
				images[i] = SceneKit.Ui("TriggerIcon" + i, icons, typeof(Image)).GetComponent<Image>();
				images[i].raycastTarget = false;
			}
			SceneKit.Set(drawer, "is_joystickTriggerIcons", images);

			// The achievements button of the pause menu, before its main menu button.
			PauseScreen pause = (PauseScreen)typeof(GameController).GetField("pauseScreenRef", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Controller);
			BaseMenu_Game pauseMenu = pause == null ? null : (BaseMenu_Game)typeof(PauseScreen).GetField("pauseMenu_regular", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pause);
			if (pauseMenu != null)
			{
				Button button = MenuButton(pauseMenu.transform, "Button_ShowMobileAchievements", "Achievements", null);
				SceneKit.Set(button.gameObject.AddComponent<PlatformSpecificButton>(), "isOnMobile", true);
				button.onClick.AddListener(button.gameObject.AddComponent<Button_ShowMobileAchievements>().ShowAchievements);
				button.transform.SetSiblingIndex(Mathf.Max(0, pauseMenu.transform.childCount - 2));
			}
		}
	}
}
