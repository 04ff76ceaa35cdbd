// GameScene's pause screen: the pause menus, level select, world select, options, the stars count and the world names,
// with the controllers that run level and world select, linked as the editor links them.
using System.Linq;
using SmartLocalization.Editor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameHostNS
{
	public static partial class GameScene
	{
		static partial void BuildPauseScreen()
		{
			GameCameraController camera = CameraController;
			PlayerFacade playerFacade = PlayerFacadeRef;

			// The controllers.
			LevelSelectController levelSelect = SceneKit.Go("LevelSelectController", null, typeof(LevelSelectController)).GetComponent<LevelSelectController>();
			WorldSelectController worldSelect = SceneKit.Go("WorldSelectController", null, typeof(WorldSelectController)).GetComponent<WorldSelectController>();

			// The pause screen and its menus, on a canvas of their own that wakes after the scene's EventSystem (the menus select on Awake).
			Transform canvas = SceneKit.MenuCanvas("PauseCanvas");
			PauseScreen pause = SceneKit.Fill(SceneKit.Ui("PauseScreen", canvas, typeof(PauseScreen))).GetComponent<PauseScreen>();
			Image scrim = SceneKit.Ui("Scrim", pause.transform, typeof(Image)).GetComponent<Image>();
			scrim.color = new Color(0f, 0f, 0f, 0f);

			// Regular pause menu.
			PauseScreen_PauseMenu pauseMenu = Menu<PauseScreen_PauseMenu>("PauseMenu", pause.transform);
			MenuButton(pauseMenu.transform, "Button_Resume", "Pause_Resume", Controller.ClosePauseScreen);
			Button levelSelectButton = MenuButton(pauseMenu.transform, "Button_LevelSelect", "Pause_LevelSelect", levelSelect.TryToOpenLevelSelect);
			Button worldSelectButton = MenuButton(pauseMenu.transform, "Button_WorldSelect", "Pause_WorldSelect", worldSelect.OpenWorldSelect);
			Button optionsButton = MenuButton(pauseMenu.transform, "Button_Options", "Pause_Options", null);
			MenuButton(pauseMenu.transform, "Button_MainMenu", "Pause_MainMenu", Controller.OpenMainMenu);
			SceneKit.Set(pauseMenu, "levelSelectButton", levelSelectButton);
			SceneKit.Set(pauseMenu, "worldSelectButton", worldSelectButton);
			SceneKit.Set(pauseMenu, "gameControllerRef", Controller);
			SceneKit.Set(pauseMenu, "levelSelectControllerRef", levelSelect);

			// Challenge mode's pause menu.
			BaseMenu_Game pauseMenuChallenge = Menu<BaseMenu_Game>("PauseMenu_ChallengeMode", pause.transform);
			MenuButton(pauseMenuChallenge.transform, "Button_Resume", "Pause_Resume", Controller.ClosePauseScreen);
			Button challengeOptionsButton = MenuButton(pauseMenuChallenge.transform, "Button_Options", "Pause_Options", null);
			MenuButton(pauseMenuChallenge.transform, "Button_ChallengeMode", "MainMenu_ChallengeMode", Controller.OpenChallengeModeMenu);
			MenuButton(pauseMenuChallenge.transform, "Button_MainMenu", "Pause_MainMenu", Controller.OpenMainMenu);

			// Level select: the overlays that LevelSelectController makes go under its overlays object.
			PauseScreen_LevelSelectMenu levelSelectMenu = Menu<PauseScreen_LevelSelectMenu>("LevelSelectMenu", pause.transform);
			SceneKit.Set(levelSelectMenu, "doAutomaticallyPositionSelectables", false);
			SceneKit.Set(levelSelectMenu, "levelSelectControllerRef", levelSelect);
			MainMenuScene.Label(levelSelectMenu.transform, "LevelSelect_Title", "Title");
			GameObject overlays = SceneKit.Ui("SelectableLevelOverlays", levelSelectMenu.transform);
			SceneKit.Set(levelSelect, "selectableLevelOverlaysGO", overlays);
			SceneKit.Set(levelSelect, "cameraControllerRef", camera);
			SceneKit.Set(levelSelect, "gameControllerRef", Controller);
			SceneKit.Set(levelSelect, "playerFacadeRef", playerFacade);

			// World select: the scroll arrows at the screen's sides and the tap-to-choose area between them are for touch screens; keys and pads go
			// through WorldSelectController.
			PauseScreen_WorldSelectMenu worldSelectMenu = Menu<PauseScreen_WorldSelectMenu>("WorldSelectMenu", pause.transform);
			SceneKit.Set(worldSelectMenu, "doAutomaticallyPositionSelectables", false);
			SceneKit.Set(worldSelectMenu, "worldSelectControllerRef", worldSelect);
			MainMenuScene.Label(worldSelectMenu.transform, "WorldSelect_Title", "Title");
			foreach (int dir in new[] { -1, 1 })
			{
				GameObject scroll = SceneKit.Ui(dir < 0 ? "WorldSelectScrollButton_Left" : "WorldSelectScrollButton_Right", worldSelectMenu.transform,
					typeof(Image), typeof(Button), typeof(WorldSelectScrollButton), typeof(PlatformSpecificButton));
				RectTransform scrollRect = scroll.GetComponent<RectTransform>();
				scrollRect.anchoredPosition = new Vector2(dir * 800f, 0f);
				scrollRect.sizeDelta = new Vector2(240f, 400f);
				WorldSelectScrollButton scrollButton = scroll.GetComponent<WorldSelectScrollButton>();
				SceneKit.Set(scrollButton, "scrollDir", dir);
				SceneKit.Set(scrollButton, "worldSelectControllerRef", worldSelect);
				SceneKit.Set(scroll.GetComponent<PlatformSpecificButton>(), "isOnMobile", true);
				scroll.GetComponent<Button>().onClick.AddListener(scrollButton.OnClicked);
			}
			GameObject choose = SceneKit.Ui("WorldSelectChooseWorldButton", worldSelectMenu.transform,
				typeof(Image), typeof(Button), typeof(WorldSelectChooseWorldButton), typeof(PlatformSpecificButton));
			choose.GetComponent<RectTransform>().sizeDelta = new Vector2(1200f, 800f);
			WorldSelectChooseWorldButton chooseButton = choose.GetComponent<WorldSelectChooseWorldButton>();
			SceneKit.Set(chooseButton, "worldSelectControllerRef", worldSelect);
			SceneKit.Set(choose.GetComponent<PlatformSpecificButton>(), "isOnMobile", true);
			// Its pointer-down and pointer-up triggers, which a tap fires together.
			choose.GetComponent<Button>().onClick.AddListener(chooseButton.OnPointerDown);
			choose.GetComponent<Button>().onClick.AddListener(chooseButton.OnPointerUp);
			SceneKit.Set(worldSelect, "cameraControllerRef", camera);
			SceneKit.Set(worldSelect, "gameControllerRef", Controller);
			SceneKit.Set(worldSelect, "worldSelectMenuRef", worldSelectMenu);

			// Options.
			PauseScreen_OptionsMenu optionsMenu = Menu<PauseScreen_OptionsMenu>("OptionsMenu", pause.transform);
			Button controlsButton = BuildOptions(optionsMenu.transform, camera);
			// Menu items step up and down only: left and right move the sliders.
			foreach (Selectable item in new Component[] { pauseMenu, pauseMenuChallenge, optionsMenu }.SelectMany(m => m.GetComponentsInChildren<Selectable>()))
			{
				item.navigation = new Navigation { mode = Navigation.Mode.Vertical };
			}
			optionsButton.onClick.AddListener(() => pause.OpenMenu(optionsMenu));

			// The controls display that the Controls option opens: the display lies beside its menu, so it has started before the menu first opens it.
			ControlsDisplayMenu controlsMenu = SceneKit.Ui("ControlsDisplayMenu", pause.transform, typeof(CanvasGroup), typeof(ControlsDisplayMenu)).GetComponent<ControlsDisplayMenu>();
			SceneKit.Set(controlsMenu, "controlsDisplay", MainMenuScene.ControlsDisplay(pause.transform));
			controlsButton.onClick.AddListener(() => pause.OpenMenu(controlsMenu));
			challengeOptionsButton.onClick.AddListener(() => pause.OpenMenu(optionsMenu));

			// The stars collected in the slot.
			GameObject starsGO = SceneKit.Ui("StarsCollectedHUD", pause.transform, typeof(CanvasGroup), typeof(StarsCollectedHUD));
			StarsCollectedHUD stars = starsGO.GetComponent<StarsCollectedHUD>();
			SceneKit.Set(stars, "canvasGroup", starsGO.GetComponent<CanvasGroup>());
			starsGO.GetComponent<CanvasGroup>().blocksRaycasts = false; // a count to read: touches go through to the menus
			MainMenuScene.Label(starsGO.transform, "Pause_Stars", "Title");
			SceneKit.Set(stars, "text_numStarsRegular", SceneKit.Ui("Text_NumStarsRegular", SceneKit.Ui("Row_Regular", starsGO.transform).transform, typeof(Text)).GetComponent<Text>());
			GameObject rowSecret = SceneKit.Ui("Row_Secret", starsGO.transform);
			SceneKit.Set(stars, "go_rowSecret", rowSecret);
			SceneKit.Set(stars, "text_numStarsSecret", SceneKit.Ui("Text_NumStarsSecret", rowSecret.transform, typeof(Text)).GetComponent<Text>());
			GameObject rowNotYours = SceneKit.Ui("Row_NotYours", starsGO.transform);
			SceneKit.Set(stars, "go_rowNotYours", rowNotYours);
			SceneKit.Set(stars, "text_numStarsNotYours", SceneKit.Ui("Text_NumStarsNotYours", rowNotYours.transform, typeof(Text)).GetComponent<Text>());

			SceneKit.Set(pause, "scrimImage", scrim);
			SceneKit.Set(pause, "optionsMenu", optionsMenu);
			SceneKit.Set(pause, "pauseMenu_challengeMode", pauseMenuChallenge);
			SceneKit.Set(pause, "pauseMenu_regular", pauseMenu);
			SceneKit.Set(pause, "levelSelectMenu", levelSelectMenu);
			SceneKit.Set(pause, "worldSelectMenu", worldSelectMenu);
			SceneKit.Set(pause, "starsCollectedHUD", stars);
			SceneKit.Set(pause, "cameraControllerRef", camera);
			SceneKit.Set(pause, "levelSelectControllerRef", levelSelect);
			SceneKit.Set(pause, "worldSelectControllerRef", worldSelect);

			// The world names shown over world select.
			WorldNameHUD worldNames = SceneKit.Ui("WorldNameHUD", canvas, typeof(WorldNameHUD)).GetComponent<WorldNameHUD>();
			GameObject texts = SceneKit.Ui("Texts", worldNames.transform);
			SceneKit.Set(worldNames, "textsGO", texts);
			SceneKit.Set(worldNames, "sourceText", SceneKit.Ui("WorldNameText", texts.transform, typeof(Text)).GetComponent<Text>());

			SceneKit.TouchOnlySelectables(canvas);
			SceneKit.Set(Controller, "pauseScreenRef", pause);
			SceneKit.Set(Controller, "worldSelectController", worldSelect);
		}

		/// The options of the pause screen, its buttons and sliders; those a platform lacks are dropped by the menu.
		static Button BuildOptions(Transform _menu, GameCameraController _camera)
		{
			Button_ToggleMusic music = ToggleOption<Button_ToggleMusic>(_menu, "Button_ToggleMusic", "Options_Music");
			music.GetComponent<Button>().onClick.AddListener(music.ToggleMusic);
			Row(MainMenuScene.Slider<Slider_MusicVolume>(_menu, "Options_MusicVolume", 0f, 1f, 1f));
			Button_ToggleSfx sfx = ToggleOption<Button_ToggleSfx>(_menu, "Button_ToggleSfx", "Options_Sfx");
			sfx.GetComponent<Button>().onClick.AddListener(sfx.ToggleSfx);
			Row(MainMenuScene.Slider<Slider_SfxVolume>(_menu, "Options_SfxVolume", 0f, 1f, 1f));
			Slider_ScreenBrightness brightness = Row(MainMenuScene.Slider<Slider_ScreenBrightness>(_menu, "Options_ScreenBrightness", -1f, 0f, 1f));
			SceneKit.Set(brightness, "cameraControllerRef", _camera);
			Row(MainMenuScene.Slider<StreetOpacitySlider>(_menu, "Options_StreetOpacity", 0f, 1f, 1f));
			Button_ToggleFullscreen fullscreen = ToggleOption<Button_ToggleFullscreen>(_menu, "Button_ToggleFullscreen", "Options_Fullscreen");
			fullscreen.GetComponent<Button>().onClick.AddListener(fullscreen.ToggleFullscreen);
			Platforms(fullscreen.gameObject, true, false);
			Button_ToggleVibration vibration = ToggleOption<Button_ToggleVibration>(_menu, "Button_ToggleVibration", "Options_Vibration");
			vibration.GetComponent<Button>().onClick.AddListener(vibration.ToggleVibrationWithImmediateFeedback);
			Platforms(vibration.gameObject, false, true);
			Button_ToggleConserveBattery battery = ToggleOption<Button_ToggleConserveBattery>(_menu, "Button_ToggleConserveBattery", "Options_ConserveBattery");
			battery.GetComponent<Button>().onClick.AddListener(battery.ToggleConserveBattery);
			Platforms(battery.gameObject, false, true);

			GameObject controllerType = SceneKit.Ui("Button_ToggleControllerType", _menu, typeof(Button), typeof(Button_ToggleControllerType));
			Button_ToggleControllerType controllerTypeButton = controllerType.GetComponent<Button_ToggleControllerType>();
			SceneKit.Set(controllerTypeButton, "buttonText", SceneKit.Ui("Text", controllerType.transform, typeof(Text)).GetComponent<Text>());
			Row(controllerTypeButton);
			controllerType.GetComponent<Button>().onClick.AddListener(Controller.CycleControllerType);
			Platforms(controllerType, true, false);

			GameObject vj = SceneKit.Ui("Button_VJSensitivity", _menu, typeof(Button), typeof(Button_VJSensitivity));
			Button_VJSensitivity vjButton = vj.GetComponent<Button_VJSensitivity>();
			SceneKit.Set(vjButton, "text", SceneKit.Ui("Text", vj.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			Row(vjButton);
			vj.GetComponent<Button>().onClick.AddListener(vjButton.CycleVJSensitivity);
			Platforms(vj, false, true);

			Button support = MenuButton(_menu, "Button_ContactSupport", "Options_ContactSupport", null);
			support.onClick.AddListener(support.gameObject.AddComponent<Button_ContactSupport>().OpenSupportEmail);
			Platforms(support.gameObject, true, true);
			SceneKit.Set(support.GetComponent<PlatformSpecificButton>(), "isOnXbox", false);
			SceneKit.Set(support.GetComponent<PlatformSpecificButton>(), "isOnPlayStation", false);
			return MenuButton(_menu, "Button_Controls", "Options_Controls", null);
		}

		/// A BaseMenu_Game menu object: a RectTransform, its CanvasGroup and the menu.
		static T Menu<T>(string _name, Transform _parent) where T : BaseMenu_Game
		{
			return SceneKit.Ui(_name, _parent, typeof(CanvasGroup), typeof(T)).GetComponent<T>();
		}

		/// Makes a built row (its label and texts centred in it) a row of a menu: one row high (BaseMenu_Game steps 30 units a row, 38 with
		/// sliders, and 16 more between rows on mobile), hanging from the top-left corner of the menu's rect, where BaseMenu_Game lays the rows
		/// out from the top down and sizes the menu to them.
		static T Row<T>(T _row) where T : Component
		{
			RectTransform rt = _row.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(100f, 30f);
			rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0f, 1f);
			return _row;
		}

		/// A menu button with its localized label, a row; the label only draws, so the button takes the touch. The click calls the method (the
		/// editor's persistent call).
		static Button MenuButton(Transform _menu, string _name, string _key, UnityAction _onClick)
		{
			Button button = SceneKit.Ui(_name, _menu, typeof(Image), typeof(MenuButton)).GetComponent<Button>();
			MainMenuScene.Label(button.transform, _key, "Text").raycastTarget = false;
			Row(button);
			if (_onClick != null)
			{
				button.onClick.AddListener(_onClick);
			}
			return button;
		}

		/// A toggle option: the button, its localized label and the TextMesh Pro text whose alpha the checkbox follows.
		static T ToggleOption<T>(Transform _menu, string _name, string _key) where T : BaseToggleButton
		{
			GameObject go = SceneKit.Ui(_name, _menu, typeof(Button), typeof(T));
			MainMenuScene.Label(go.transform, _key, "Label");
			SceneKit.Set(go.GetComponent<T>(), "buttonText", SceneKit.Ui("ButtonText", go.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			return Row(go.GetComponent<T>());
		}

		static void Platforms(GameObject _go, bool _pcAndConsoles, bool _mobile)
		{
			PlatformSpecificButton platforms = _go.AddComponent<PlatformSpecificButton>();
			SceneKit.Set(platforms, "isOnPC", _pcAndConsoles);
			SceneKit.Set(platforms, "isOnXbox", _pcAndConsoles);
			SceneKit.Set(platforms, "isOnPlayStation", _pcAndConsoles);
			SceneKit.Set(platforms, "isOnMobile", _mobile);
		}
	}
}
