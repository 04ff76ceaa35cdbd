// The builder of MainMenuScene: the camera, the title song, the background, the program-wide controllers, and the canvas
// with MainMenuController's menus (primary, options with its resolution, quality and controls menus, language, save slots)
// and the scrim, linked as the editor's scene file would link them. Menu helpers shared with the other menu scenes are here.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using LocalizedText = SmartLocalization.Editor.LocalizedText;

namespace GameHostNS
{
	/// <summary>
	/// Builds the main menu scene from code. Its internal helpers (Label, Slider, ControlsDisplay,
	/// Canvas, Scrim, Controllers, MakeButton) are also called by the other scene builders, such as
	/// GameScene's pause screen.
	/// </summary>
	public static class MainMenuScene
	{
		/// <summary>
		/// The order of steps is camera, song, background, controllers, event system, canvas,
		/// menus, then the scrim. The scrim is made last so it is the canvas's last child and draws
		/// over every menu.
		/// </summary>
		[Scene(SceneNames.MAIN_MENU_SCENE)]
		static void Build()
		{
			Camera cam = SceneKit.MainCamera(typeof(BaseCameraController), typeof(ColorCorrectionCurves), typeof(AudioListener));
			GameObject camGo = cam.gameObject;
			cam.orthographicSize = 360f; // half the original screen's height
			BaseCameraController cameraController = camGo.GetComponent<BaseCameraController>();
			SceneKit.Set(cameraController, "primaryCamera", cam);
			SceneKit.Set(cameraController, "colorCorrectionScript", camGo.GetComponent<ColorCorrectionCurves>());

			// MusicController (GameScene) knows the title song by this name.
			MainMenuSong song = SceneKit.Blank(SceneKit.Go("Song_MainMenu", null, typeof(MainMenuSong)).GetComponent<MainMenuSong>());
			// GetComponentsInChildren includes the song's own object. Each AudioSource loads the
			// clip named after its object, so a track object "X" loads "Audio/Music/MainMenu_X".
			// Resources.Load gives null when there is no such asset.
			foreach (AudioSource track in song.GetComponentsInChildren<AudioSource>())
			{
				track.clip = Resources.Load<AudioClip>("Audio/Music/MainMenu_" + track.name);
				track.loop = true;
			}

			GameBackground background = SceneKit.Go("GameBackground", null, typeof(GameBackground)).GetComponent<GameBackground>();
			BGWallpaperGradients gradients = SceneKit.Blank(SceneKit.Go("BGWallpaperGradients", background.transform, typeof(BGWallpaperGradients)).GetComponent<BGWallpaperGradients>());
			SceneKit.Set(background, "cameraRef", cam);
			SceneKit.Set(background, "wallpaperGradients", gradients);

			// True also adds ControllerSetupChecker and AutomaticControllerTypeSetter.
			Controllers(true);
			EventSystem events = SceneKit.Go("EventSystem", null, typeof(EventSystem)).GetComponent<EventSystem>();
			events.sendNavigationEvents = false;

			// Menus go under the returned content object, while the scrim goes on its parent, the
			// canvas itself, outside the DeviceOrientationMatcher object.
			Transform content = Canvas();
			MainMenuController controller = SceneKit.Go("MainMenuController", null, typeof(MainMenuController)).GetComponent<MainMenuController>();
			SceneKit.Set(controller, "cameraRef", cam);
			SceneKit.Set(controller, "gameBackground", background);

			// Primary menu
			MainMenu_PrimaryMenu primary = Menu<MainMenu_PrimaryMenu>("PrimaryMenu", content);
			SceneKit.Blank(primary);
			// There are three play buttons, one for each platform group: PC, mobile, and Xbox with
			// PlayStation. Each is shown only where its PlatformSpecificButton flags say.
			Button play = MakeButton("Button_Play", primary.transform, "MainMenu_Play", typeof(PlatformSpecificButton));
			Platforms(play, true, false, false, false);
			Button playMobile = MakeButton("Button_PlayMobile", primary.transform, "MainMenu_Play", typeof(PlatformSpecificButton));
			Platforms(playMobile, false, true, false, false);
			Button playConsole = MakeButton("Button_PlayConsole", primary.transform, "MainMenu_Play", typeof(PlatformSpecificButton));
			Platforms(playConsole, false, false, true, true);
			Button challenge = MakeButton("Button_ChallengeMode", primary.transform, "MainMenu_ChallengeMode");
			Button options = MakeButton("Button_Options", primary.transform, "MainMenu_Options");
			Button credits = MakeButton("Button_Credits", primary.transform, "MainMenu_Credits");
			Button quit = MakeButton("Button_Quit", primary.transform, "MainMenu_Quit", typeof(PlatformSpecificButton));
			Platforms(quit, true, false, false, false);
			// Picks the button the primary menu treats as "playButton". Mobile is tested first,
			// then the PC runtime, and any other platform falls to the console button. For
			// example, a PC runtime that is not mobile gets play.
			SceneKit.Set(primary, "playButton", PlatformManager.IsPlatformMobile() ? playMobile : PlatformManager.IsRuntimePlatformPC() ? play : playConsole);
			// All seven buttons are listed in display order, whichever platform hides some of
			// them.
			SceneKit.Set(primary, "selectables", new Selectable[] { play, playMobile, playConsole, challenge, options, credits, quit });
			challenge.onClick.AddListener(controller.OpenChallengeModeMenu);
			credits.onClick.AddListener(controller.OpenCreditsLevel);
			quit.onClick.AddListener(controller.QuitApplication);

			// Options and the menus it opens
			MainMenu_OptionsMenu optionsMenu = Menu<MainMenu_OptionsMenu>("OptionsMenu", content);
			Transform optionButtons = SceneKit.Ui("OptionsButtons", optionsMenu.transform).transform;
			SceneKit.Set(optionsMenu, "go_optionsButtons", optionButtons.gameObject);
			Back(optionsMenu, controller);

			// The four booleans are PC, mobile, Xbox and PlayStation, in that order. The music
			// toggle shows on all four.
			Selectable toggleMusic = Toggle<Button_ToggleMusic>(optionButtons, "Options_Music", true, true, true, true);
			toggleMusic.GetComponent<Button>().onClick.AddListener(toggleMusic.GetComponent<Button_ToggleMusic>().ToggleMusic);
			Selectable musicVolume = Slider<Slider_MusicVolume>(optionButtons, "Options_MusicVolume", 0f, 1f, 1f);
			Selectable toggleSfx = Toggle<Button_ToggleSfx>(optionButtons, "Options_Sfx", true, true, true, true);
			toggleSfx.GetComponent<Button>().onClick.AddListener(toggleSfx.GetComponent<Button_ToggleSfx>().ToggleSfx);
			Selectable sfxVolume = Slider<Slider_SfxVolume>(optionButtons, "Options_SfxVolume", 0f, 1f, 1f);
			Slider_ScreenBrightness brightness = Slider<Slider_ScreenBrightness>(optionButtons, "Options_ScreenBrightness", -1f, 0f, 1f);
			SceneKit.Set(brightness, "cameraControllerRef", cameraController);
			Selectable streetOpacity = Slider<StreetOpacitySlider>(optionButtons, "Options_StreetOpacity", 0f, 1f, 1f);
			Selectable fullscreen = Toggle<Button_ToggleFullscreen>(optionButtons, "Options_Fullscreen", true, false, false, false);
			fullscreen.GetComponent<Button>().onClick.AddListener(fullscreen.GetComponent<Button_ToggleFullscreen>().ToggleFullscreen);
			// Resolution and quality are PC-only value buttons. Their clicks, added further down,
			// open the resolution and quality menus.
			Button resolution = ValueButton<Button_ScreenResolution>(optionButtons, "Options_ScreenResolution", true, false, false, false);
			Button quality = ValueButton<Button_QualityLevel>(optionButtons, "Options_QualityLevel", true, false, false, false);
			// The controller-type button shows on PC and consoles, not mobile. Its text is a plain
			// Text named "Text", and its click opens the controls display.
			Button controllerType = MakeButton("Button_ToggleControllerType", optionButtons, null, typeof(Button_ToggleControllerType), typeof(PlatformSpecificButton));
			Platforms(controllerType, true, false, true, true);
			SceneKit.Set(controllerType.GetComponent<Button_ToggleControllerType>(), "buttonText", SceneKit.Ui("Text", controllerType.transform, typeof(Text)).GetComponent<Text>());
			Selectable vibration = Toggle<Button_ToggleVibration>(optionButtons, "Options_Vibration", false, true, false, false);
			vibration.GetComponent<Button>().onClick.AddListener(vibration.GetComponent<Button_ToggleVibration>().ToggleVibrationWithImmediateFeedback);
			Button vjSensitivity = MakeButton("Button_VJSensitivity", optionButtons, null, typeof(Button_VJSensitivity), typeof(PlatformSpecificButton));
			Platforms(vjSensitivity, false, true, false, false);
			// The sensitivity button gets no label key. Blank sets up its component, and its click
			// cycles the sensitivity.
			SceneKit.Blank(vjSensitivity.GetComponent<Button_VJSensitivity>());
			vjSensitivity.onClick.AddListener(vjSensitivity.GetComponent<Button_VJSensitivity>().CycleVJSensitivity);
			Selectable conserveBattery = Toggle<Button_ToggleConserveBattery>(optionButtons, "Options_ConserveBattery", false, true, false, false);
			conserveBattery.GetComponent<Button>().onClick.AddListener(conserveBattery.GetComponent<Button_ToggleConserveBattery>().ToggleConserveBattery);
			Button language = MakeButton("Button_Language", optionButtons, "MainMenu_Language");
			Button support = MakeButton("Button_ContactSupport", optionButtons, "Options_ContactSupport", typeof(Button_ContactSupport), typeof(PlatformSpecificButton));
			Platforms(support, true, true, false, false);
			support.onClick.AddListener(support.GetComponent<Button_ContactSupport>().OpenSupportEmail);
			// The menu's selectables in display order: fifteen entries, including the sliders,
			// which are Selectables too.
			SceneKit.Set(optionsMenu, "selectables", new Selectable[] { toggleMusic, musicVolume, toggleSfx, sfxVolume, brightness, streetOpacity, fullscreen, resolution,
				quality, controllerType, vibration, vjSensitivity, conserveBattery, language, support });

			MainMenu_ScreenResolutionMenu resolutionMenu = Menu<MainMenu_ScreenResolutionMenu>("ScreenResolutionMenu", content);
			SceneKit.Blank(resolutionMenu);
			Back(resolutionMenu, controller);
			Transform resolutionButtons = SceneKit.Ui("ResolutionButtons", resolutionMenu.transform).transform;
			// Only one Button_SetScreenResolution is built. The menu gets it as "sourceButton" and
			// starts with an empty selectables array.
			Button setResolution = MakeButton("Button_SetResolution", resolutionButtons, null, typeof(Button_SetScreenResolution));
			Button_SetScreenResolution setResolutionSource = setResolution.GetComponent<Button_SetScreenResolution>();
			SceneKit.Set(setResolutionSource, "buttonText", SceneKit.Ui("Text", setResolution.transform, typeof(Text)).GetComponent<Text>());
			setResolution.onClick.AddListener(setResolutionSource.ApplyMyResolution);
			SceneKit.Set(resolutionMenu, "sourceButton", setResolutionSource);
			SceneKit.Set(resolutionMenu, "selectables", new Selectable[0]);
			resolution.onClick.AddListener(() => controller.OpenMenu(resolutionMenu));

			MainMenu_QualityLevelMenu qualityMenu = Menu<MainMenu_QualityLevelMenu>("QualityLevelMenu", content);
			SceneKit.Blank(qualityMenu);
			Back(qualityMenu, controller);
			Selectable[] qualityButtons = new Selectable[3];
			for (int i = 0; i < qualityButtons.Length; i++)
			{
				// The for loop has a single variable i shared by every lambda, so each button
				// copies it first. Without the copy, all three buttons would call
				// SetQualityLevel(3), the value i holds when the loop ends.
				int level = i;
				Button b = MakeButton("Button_QualityLevel_" + i, qualityMenu.transform, "QualityLevel_" + i);
				b.onClick.AddListener(() => qualityMenu.SetQualityLevel(level));
				qualityButtons[i] = b;
			}
			SceneKit.Set(qualityMenu, "selectables", qualityButtons);
			quality.onClick.AddListener(() => controller.OpenMenu(qualityMenu));

			ControlsDisplayMenu controlsMenu = Menu<ControlsDisplayMenu>("ControlsDisplayMenu", content);
			// Beside the menu, not in it: the display must have started before the menu first opens it.
			SceneKit.Set(controlsMenu, "controlsDisplay", ControlsDisplay(content));
			controllerType.onClick.AddListener(() => controller.OpenMenu(controlsMenu));

			MainMenu_LanguageMenu languageMenu = Menu<MainMenu_LanguageMenu>("LanguageMenu", content);
			SceneKit.Blank(languageMenu);
			Back(languageMenu, controller);
			Transform languageButtons = SceneKit.Ui("LanguageButtons", languageMenu.transform).transform;
			SceneKit.Set(languageMenu, "go_languageButtons", languageButtons.gameObject);
			// In the order of the menu's language indexes; each shows its own name.
			string[][] languages = { new[] { "English", "English" }, new[] { "French", "Français" } };
			Selectable[] languageSelectables = new Selectable[languages.Length];
			for (int i = 0; i < languages.Length; i++)
			{
				string name = languages[i][0];
				// No key is passed, so MakeButton adds no localized label. The language's own name
				// is set as plain text on the line below.
				Button b = MakeButton("Button_Language_" + name, languageButtons, null);
				SceneKit.Ui("Text", b.transform, typeof(Text)).GetComponent<Text>().text = languages[i][1];
				b.onClick.AddListener(() => languageMenu.SelectLanguage(name));
				languageSelectables[i] = b;
			}
			SceneKit.Set(languageMenu, "selectables", languageSelectables);
			language.onClick.AddListener(() => controller.OpenMenu(languageMenu));

			// Save slots: the PC menu that the controller links, and the variants of mobile and consoles.
			MainMenu_SaveSlotsMenu slotsMenu = SaveSlotsMenu(content, controller);
			MainMenu_SaveSlots_Mobile slotsMobile = SaveSlotsMobile(content, controller);
			MainMenu_SaveSlots_NonMobile slotsConsole = SaveSlotsNonMobile(content, controller);
			SceneKit.Set(controller, "primaryMenu", primary);
			SceneKit.Set(controller, "saveSlotsMenu", slotsMenu);
			play.onClick.AddListener(() => controller.OpenMenu(slotsMenu));
			playMobile.onClick.AddListener(() => controller.OpenMenu(slotsMobile));
			playConsole.onClick.AddListener(() => controller.OpenMenu(slotsConsole));
			options.onClick.AddListener(() => controller.OpenMenu(optionsMenu));

			// The scrim is made after every menu and on the canvas, so it is the last sibling
			// there and covers the content. All three save slot menus and the controller share
			// this one scrim.
			FullScrim scrim = Scrim(content.parent);
			SceneKit.Set(controller, "fullScrim", scrim);
			slotsMenu.fullScrimRef = scrim;
			slotsMobile.fullScrimRef = scrim;
			slotsConsole.fullScrimRef = scrim;
			// Runs after everything under the canvas exists, including the scrim, so it covers
			// every selectable the menus made.
			SceneKit.TouchOnlySelectables(content.parent);
		}

		/// <summary>
		/// The PC save slot menu: a back button, a title, three side-by-side slots each with its
		/// own erase button and stats, and the erase bar.
		/// </summary>
		static MainMenu_SaveSlotsMenu SaveSlotsMenu(Transform _content, MainMenuController _controller)
		{
			MainMenu_SaveSlotsMenu menu = Menu<MainMenu_SaveSlotsMenu>("SaveSlotsMenu", _content);
			Back(menu, _controller);
			Label(menu.transform, "SaveSlots_Title", "Title");
			GameObject slots = SceneKit.Ui("Slots", menu.transform);
			GameObject[] slotButtons, eraseButtons;
			SaveSlotButtonStats[] stats;
			Selectable[] selectables;
			// No pointer-up action is passed, so these erase buttons get no EventTrigger, and a
			// click only calls OnEraseSaveSlotButtonDown with the slot's index.
			SlotsWithEraseButtons(slots.transform, _controller, menu.OnEraseSaveSlotButtonDown, out slotButtons, out eraseButtons, out stats, out selectables);
			SceneKit.Set(menu, "go_slots", slots);
			SceneKit.Set(menu, "saveSlotButtonGOs", slotButtons);
			SceneKit.Set(menu, "eraseSaveSlotButtonGOs", eraseButtons);
			SceneKit.Set(menu, "saveSlotButtonStats", stats);
			SceneKit.Set(menu, "selectables", selectables);
			EraseBar(menu, "eraseSaveSlotBarGO");
			return menu;
		}

		/// <summary>
		/// The mobile menu shows three slot tabs that choose a slot, with one shared stats object,
		/// three play buttons and one hold-to-erase button for the chosen slot.
		/// </summary>
		static MainMenu_SaveSlots_Mobile SaveSlotsMobile(Transform _content, MainMenuController _controller)
		{
			MainMenu_SaveSlots_Mobile menu = Menu<MainMenu_SaveSlots_Mobile>("SaveSlotsMenu_Mobile", _content);
			Back(menu, _controller);
			GameObject slots = SceneKit.Ui("Slots", menu.transform);
			GameObject[] tabs = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				int index = i;
				Button tab = SlotButton(slots.transform, i);
				tab.onClick.AddListener(() => menu.SelectSaveSlot(index));
				tabs[i] = tab.gameObject;
			}
			SceneKit.Set(menu, "gos_saveSlotButtons", tabs);
			SceneKit.Set(menu, "go_slots", slots);
			SceneKit.Set(menu, "mainMenuControllerRef", _controller);
			SceneKit.Set(menu, "i_selectedSlotTabHighlight", SceneKit.Ui("SelectedSlotTabHighlight", slots.transform, typeof(Image)).GetComponent<Image>());
			// A single stats object serves all tabs, and its "saveSlotIndex" starts at 0.
			SceneKit.Set(menu, "saveSlotStats", Stats(slots.transform, 0));
			// The first world index of each play button is 1 for the regular play button and 8 and
			// 9 for the two bonus buttons. PlayButton gives locked and unlocked contents only when
			// GameProperties counts the index as a bonus world.
			SaveSlotPlayButton playButton = PlayButton(menu, slots.transform, "Button_Play", 1);
			SaveSlotPlayButton bonusA = PlayButton(menu, slots.transform, "Button_PlayBonusWorldA", 8);
			SaveSlotPlayButton bonusB = PlayButton(menu, slots.transform, "Button_PlayBonusWorldB", 9);
			SceneKit.Set(menu, "bonusWorldAPlayButton", bonusA);
			SceneKit.Set(menu, "bonusWorldBPlayButton", bonusB);
			// This erase button is built with an EventTrigger. HoldToErase puts both pointer down
			// and pointer up on it, and it has no click listener.
			Button erase = MakeButton("Button_EraseSaveSlot", slots.transform, "SaveSlots_HoldToErase", typeof(EventTrigger));
			HoldToErase(erase, menu.OnEraseSaveSlotButtonDown, menu.OnEraseSaveSlotButtonUp);
			SceneKit.Set(menu, "go_eraseSaveSlotButton", erase.gameObject);
			// Seven selectables: the three tabs, the three play buttons, then erase.
			SceneKit.Set(menu, "selectables", new Selectable[] { tabs[0].GetComponent<Button>(), tabs[1].GetComponent<Button>(), tabs[2].GetComponent<Button>(),
				playButton.GetComponent<Button>(), bonusA.GetComponent<Button>(), bonusB.GetComponent<Button>(), erase });
			EraseBar(menu, "go_eraseSaveSlotBar");
			return menu;
		}

		static MainMenu_SaveSlots_NonMobile SaveSlotsNonMobile(Transform _content, MainMenuController _controller)
		{
			MainMenu_SaveSlots_NonMobile menu = Menu<MainMenu_SaveSlots_NonMobile>("SaveSlotsMenu_NonMobile", _content);
			Back(menu, _controller);
			GameObject slots = SceneKit.Ui("Slots", menu.transform);
			GameObject[] slotButtons, eraseButtons;
			SaveSlotButtonStats[] stats;
			Selectable[] selectables;
			// Here the pointer-up action is passed, so each erase button also gets an EventTrigger
			// with a pointer-up entry.
			SlotsWithEraseButtons(slots.transform, _controller, menu.OnEraseSaveSlotButtonDown, out slotButtons, out eraseButtons, out stats, out selectables, menu.OnEraseSaveSlotButtonUp);
			SceneKit.Set(menu, "gos_saveSlotButtons", slotButtons);
			SceneKit.Set(menu, "go_slots", slots);
			SceneKit.Set(menu, "eraseSaveSlotButtonGOs", eraseButtons);
			SceneKit.Set(menu, "saveSlotButtonStats", stats);
			SceneKit.Set(menu, "selectables", selectables);
			EraseBar(menu, "eraseSaveSlotBarGO");
			return menu;
		}

		/// The three slots of the menus with an erase button a slot, side by side: each slot's button, erase button and stats. The erase button's
		/// click (Submit on it) starts the erase; with _onEraseUp, an EventTrigger's pointer up also ends the hold.
		static void SlotsWithEraseButtons(Transform _slots, MainMenuController _controller, System.Action<int> _onEraseDown,
			out GameObject[] _slotButtons, out GameObject[] _eraseButtons, out SaveSlotButtonStats[] _stats, out Selectable[] _selectables,
			UnityEngine.Events.UnityAction _onEraseUp = null)
		{
			// There are three slots and six selectables, two for each slot.
			_slotButtons = new GameObject[3];
			_eraseButtons = new GameObject[3];
			_stats = new SaveSlotButtonStats[3];
			_selectables = new Selectable[6];
			for (int i = 0; i < 3; i++)
			{
				int index = i;
				RectTransform slot = SceneKit.Ui("SaveSlot_" + i, _slots).GetComponent<RectTransform>();
				// The x position is (i - 1) * 500, so the slots sit at -500, 0 and 500, with the
				// middle slot centred.
				slot.anchoredPosition = new Vector2((i - 1) * 500f, 0f);
				Button slotButton = SlotButton(slot, i);
				slotButton.onClick.AddListener(() => _controller.OnSaveSlotButtonClick(index));
				// The EventTrigger is added only when HoldToErase will run. HoldToErase reads it
				// with GetComponent and adds entries to it.
				Button erase = MakeButton("Button_EraseSaveSlot_" + i, slot, "SaveSlots_HoldToErase", _onEraseUp != null ? new[] { typeof(EventTrigger) } : new Type[0]);
				// The index is captured through the per-iteration copy. The down action gets the
				// slot's index, while the up action takes none.
				erase.onClick.AddListener(() => _onEraseDown(index));
				if (_onEraseUp != null)
				{
					// A null down action means the click starts the erase and the trigger adds
					// only a pointer-up entry.
					HoldToErase(erase, null, _onEraseUp);
				}
				_stats[i] = Stats(slot, i);
				_slotButtons[i] = slotButton.gameObject;
				_eraseButtons[i] = erase.gameObject;
				// The selectables interleave: slot 0, erase 0, slot 1, erase 1, slot 2, erase 2.
				_selectables[2 * i] = slotButton;
				_selectables[2 * i + 1] = erase;
			}
		}

		/// The controls display that a Controls option opens, with a page of controls a controller kind.
		public static ControlsDisplay ControlsDisplay(Transform _parent)
		{
			// The display holds one "AllContents" object with a title and three pages, one for
			// each controller kind, each with five localized labels.
			ControlsDisplay controls = SceneKit.Ui("ControlsDisplay", _parent, typeof(ControlsDisplay)).GetComponent<ControlsDisplay>();
			GameObject allContents = SceneKit.Ui("AllContents", controls.transform);
			Label(allContents.transform, "Controls_Title", "Title");
			SceneKit.Set(controls, "allContentsGO", allContents);
			foreach (string kind in new[] { "ds4", "keyboard", "xbox" })
			{
				GameObject contents = SceneKit.Ui("Contents_" + kind, allContents.transform);
				foreach (string key in new[] { "Controls_Move", "Controls_Confirm", "Controls_Back", "Controls_Pause", "Controls_Reset" })
				{
					// Each label's object name is its localization key, such as "Controls_Move".
					Label(contents.transform, key, key);
				}
				// The field name is built from the kind, so the keyboard page goes into
				// "contentsGO_keyboard".
				SceneKit.Set(controls, "contentsGO_" + kind, contents);
			}
			// Blank runs after all the pages are linked, and the display is returned for the
			// caller's menu to store.
			return SceneKit.Blank(controls);
		}

		/// An erase button held by the pointer, below its slot: an EventTrigger's pointer down (when given) starts the erase, its pointer up cancels it.
		static void HoldToErase(Button _erase, UnityEngine.Events.UnityAction _down, UnityEngine.Events.UnityAction _up)
		{
			// The erase button is moved 300 units below its slot's centre.
			_erase.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -300f);
			EventTrigger trigger = _erase.GetComponent<EventTrigger>();
			foreach (EventTriggerType id in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp })
			{
				EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
				// Pointer down takes _down and pointer up takes _up.
				UnityEngine.Events.UnityAction call = id == EventTriggerType.PointerDown ? _down : _up;
				// An entry is added only for an action that is not null. From
				// SlotsWithEraseButtons, where _down is null, the trigger ends up with a single
				// PointerUp entry.
				if (call != null)
				{
					// The event data is dropped, and the action is called with no arguments.
					entry.callback.AddListener(_ => call());
					trigger.triggers.Add(entry);
				}
			}
		}

		static Button SlotButton(Transform _parent, int _index)
		{
			Button b = MakeButton("Button_SaveSlot_" + _index, _parent, "SaveSlots_Slot");
			// The number is 1-based, so slot index 0 shows "1".
			SceneKit.Ui("Number", b.transform, typeof(Text)).GetComponent<Text>().text = (_index + 1).ToString();
			return b;
		}

		static SaveSlotButtonStats Stats(Transform _parent, int _index)
		{
			SaveSlotButtonStats stats = SceneKit.Ui("SaveSlotButtonStats", _parent, typeof(SaveSlotButtonStats)).GetComponent<SaveSlotButtonStats>();
			GameObject body = SceneKit.Ui("Body", stats.transform);
			SceneKit.Set(stats, "bodyGO", body);
			// Each text object is named after the field it fills, under "Body".
			foreach (string field in new[] { "numStarsCollectedRegularText", "numStarsTotalRegularText", "numStarsCollectedSecretText", "numStarsTotalSecretText" })
			{
				SceneKit.Set(stats, field, SceneKit.Ui(field, body.transform, typeof(Text)).GetComponent<Text>());
			}
			SceneKit.Set(stats, "secretStarIcon", SceneKit.Ui("secretStarIcon", body.transform, typeof(Image)).GetComponent<Image>());
			// Ties the stats to a slot. The PC and console menus pass 0 to 2, the mobile menu
			// passes 0.
			SceneKit.Set(stats, "saveSlotIndex", _index);
			return stats;
		}

		static SaveSlotPlayButton PlayButton(MainMenu_SaveSlots_Mobile _menu, Transform _parent, string _name, int _firstWorldIndex)
		{
			Button b = MakeButton(_name, _parent, "SaveSlots_Play", typeof(SaveSlotPlayButton));
			SaveSlotPlayButton play = b.GetComponent<SaveSlotPlayButton>();
			SceneKit.Set(play, "firstWorldIndex", _firstWorldIndex);
			SceneKit.Set(play, "saveSlotsMenuRef", _menu);
			// Only bonus world buttons get the locked and unlocked contents, the stars-required
			// text and the "new" marker. The regular play button gets only its label and click.
			if (GameProperties.IsBonusWorldIndex(_firstWorldIndex))
			{
				SceneKit.Set(play, "go_contentsUnlocked", SceneKit.Ui("ContentsUnlocked", b.transform));
				GameObject locked = SceneKit.Ui("ContentsLocked", b.transform);
				SceneKit.Set(play, "go_contentsLocked", locked);
				SceneKit.Set(play, "t_starsRequired", SceneKit.Ui("StarsRequired", locked.transform, typeof(Text)).GetComponent<Text>());
				SceneKit.Set(play, "go_newText", SceneKit.Ui("NewText", b.transform));
			}
			b.onClick.AddListener(play.OnClicked);
			return play;
		}

		static void EraseBar(BaseMenu _menu, string _barField)
		{
			// The menus keep the bar under different field names ("eraseSaveSlotBarGO" or
			// "go_eraseSaveSlotBar"), so the caller passes the name. The stroke and fill fields
			// are the same in all of them.
			GameObject bar = SceneKit.Ui("EraseSaveSlotBar", _menu.transform);
			SceneKit.Set(_menu, _barField, bar);
			SceneKit.Set(_menu, "eraseSaveSlotBarStroke", SceneKit.Ui("Stroke", bar.transform, typeof(Image)).GetComponent<Image>());
			SceneKit.Set(_menu, "eraseSaveSlotBarFill", SceneKit.Ui("Fill", bar.transform, typeof(Image)).GetComponent<Image>());
		}

		// ---- shared by the menu scenes ----

		/// The objects that keep the program's properties and follow the screen and the input device.
		internal static void Controllers(bool _withInputSetup)
		{
			// ProgramPropertySetter and ScreenController are always added. The input setup pair is
			// added only when asked for.
			Transform controllers = SceneKit.Go("Controllers").transform;
			SceneKit.Go("ProgramPropertySetter", controllers, typeof(ProgramPropertySetter));
			SceneKit.Go("ScreenController", controllers, typeof(ScreenController));
			if (_withInputSetup)
			{
				SceneKit.Go("ControllerSetupChecker", controllers, typeof(ControllerSetupChecker));
				SceneKit.Go("AutomaticControllerTypeSetter", controllers, typeof(AutomaticControllerTypeSetter));
			}
		}

		/// The UI canvas and the content that turns with the device; returns the content.
		internal static Transform Canvas()
		{
			// The canvas comes from SceneKit.MenuCanvas. Only the "Content" child, which carries
			// DeviceOrientationMatcher, is returned.
			return SceneKit.Ui("Content", SceneKit.MenuCanvas("Canvas"), typeof(DeviceOrientationMatcher)).transform;
		}

		/// The full-screen scrim, last on the canvas, with its loading text.
		internal static FullScrim Scrim(Transform _canvas)
		{
			// The scrim's Image and its loading label, keyed "Loading" and named "LoadingText",
			// are both linked into FullScrim.
			GameObject go = SceneKit.Ui("FullScrim", _canvas, typeof(Image), typeof(FullScrim));
			FullScrim scrim = go.GetComponent<FullScrim>();
			SceneKit.Set(scrim, "scrimImage", go.GetComponent<Image>());
			SceneKit.Set(scrim, "loadingText", Label(go.transform, "Loading", "LoadingText"));
			return scrim;
		}

		internal static Text Label(Transform _parent, string _key, string _name = "Label")
		{
			// A Text with a LocalizedText keyed to _key. The Text is returned so callers can
			// change it, such as turning off raycastTarget.
			GameObject go = SceneKit.Ui(_name, _parent, typeof(Text), typeof(LocalizedText));
			go.GetComponent<LocalizedText>().localizedKey = _key;
			return go.GetComponent<Text>();
		}

		internal static Button MakeButton(string _name, Transform _parent, string _key, params Type[] _components)
		{
			// Button always comes first, followed by the extra components in order. For example,
			// passing typeof(A) gives [Button, A].
			Type[] types = new Type[_components.Length + 1];
			types[0] = typeof(Button);
			Array.Copy(_components, 0, types, 1, _components.Length);
			Button button = SceneKit.Ui(_name, _parent, types).GetComponent<Button>();
			button.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 30f); // a row high
			// A null key adds no label. Those callers then add their own text child.
			if (_key != null)
			{
				Label(button.transform, _key);
			}
			return button;
		}

		static T Menu<T>(string _name, Transform _parent) where T : BaseMenu
		{
			// Unlike GameScene's Menu, this one passes the new object through SceneKit.Fill before
			// taking T.
			return SceneKit.Fill(SceneKit.Ui(_name, _parent, typeof(CanvasGroup), typeof(T))).GetComponent<T>();
		}

		static Button Back(BaseMenu _menu, MainMenuController _controller)
		{
			// Every menu's back button calls BackOutOfCurrentMenu and is stored as the menu's
			// "backButton".
			Button back = MakeButton("Button_Back", _menu.transform, "Menu_Back");
			SceneKit.Set(_menu, "backButton", back);
			back.onClick.AddListener(_controller.BackOutOfCurrentMenu);
			return back;
		}

		static void Platforms(Component _selectable, bool _pc, bool _mobile, bool _xbox, bool _playStation)
		{
			// This reads a PlatformSpecificButton that must already be on the object, which is why
			// callers pass typeof(PlatformSpecificButton) to MakeButton.
			PlatformSpecificButton p = _selectable.GetComponent<PlatformSpecificButton>();
			SceneKit.Set(p, "isOnPC", _pc);
			SceneKit.Set(p, "isOnMobile", _mobile);
			SceneKit.Set(p, "isOnXbox", _xbox);
			SceneKit.Set(p, "isOnPlayStation", _playStation);
		}

		/// A check-box button: its label, and the blank text whose alpha the check box follows.
		static Selectable Toggle<T>(Transform _parent, string _key, bool _pc, bool _mobile, bool _xbox, bool _playStation) where T : BaseToggleButton
		{
			// The object is named after the toggle's type, so each toggle type can appear only
			// once under a parent without sharing a name.
			Button b = MakeButton(typeof(T).Name, _parent, _key, typeof(T), typeof(PlatformSpecificButton));
			Platforms(b, _pc, _mobile, _xbox, _playStation);
			SceneKit.Blank(b.GetComponent<T>());
			return b;
		}

		/// A button that opens a menu and shows the current value in its value text.
		static Button ValueButton<T>(Transform _parent, string _key, bool _pc, bool _mobile, bool _xbox, bool _playStation) where T : MonoBehaviour
		{
			// Adds a "ValueText" child and links it into T's "valueText".
			Button b = MakeButton(typeof(T).Name, _parent, _key, typeof(T), typeof(PlatformSpecificButton));
			Platforms(b, _pc, _mobile, _xbox, _playStation);
			SceneKit.Set(b.GetComponent<T>(), "valueText", SceneKit.Ui("ValueText", b.transform, typeof(Text)).GetComponent<Text>());
			return b;
		}

		/// A slider option with its localized label, its value range as the editor sets it, and blank backing and fill images (the main menu's and the pause screen's options).
		internal static T Slider<T>(Transform _parent, string _key, float _min, float _default, float _max) where T : BaseSlider
		{
			// The arguments run min, default, max, so the brightness slider's (-1, 0, 1) gives a
			// range of -1 to 1 with default 0.
			GameObject go = SceneKit.Ui(typeof(T).Name, _parent, typeof(T));
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 30f);
			Label(go.transform, _key);
			T slider = go.GetComponent<T>();
			SceneKit.Set(slider, "sliderValueMin", _min);
			SceneKit.Set(slider, "sliderValueDefault", _default);
			SceneKit.Set(slider, "sliderValueMax", _max);
			SceneKit.Blank(slider);
			return slider;
		}
	}
}
