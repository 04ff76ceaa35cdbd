// The builder of GameScene: the game controller and the controllers, camera, world root and HUDs it links to.
// The pause screen, challenge mode, edit mode and mobile parts are built by the partial methods in GameScene.*.cs.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace GameHostNS
{
	public static partial class GameScene
	{
		/// What the parts share: the scene's game controller, its UI canvas and its main camera.
		static GameController Controller;
		/// <summary>
		/// The scene's UI canvas from SceneKit.MenuCanvas, shared with the partial builders.
		/// BuildMobile parents the first-use explanation and the joystick drawer to it. Build sets
		/// it before the partial builders run, so none of them sees it unset.
		/// </summary>
		static Transform Canvas;
		static Camera MainCamera;
		/// The core's controllers that the parts may link to.
		static GameCameraController CameraController;
		/// <summary>
		/// Shared so that BuildMobile can set the sequence's "vjfueRef" on it after this method has
		/// made it.
		/// </summary>
		static SequenceController Sequence;
		static MusicController Music;
		static SfxController Sfx;
		static FullScrim Scrim;
		static GameBackground Background;
		/// <summary>
		/// BuildPauseScreen hands this PlayerFacade to the level select controller as its
		/// "playerFacadeRef".
		/// </summary>
		static PlayerFacade PlayerFacadeRef;

		/// <summary>
		/// Build fills every shared field first and calls the partial builders only at its end,
		/// because they read those fields (Controller, Canvas, CameraController, Sequence,
		/// PlayerFacadeRef).
		/// </summary>
		[Scene(SceneNames.GAMEPLAY)]
		static void Build()
		{
			// Made first because later steps add its methods as click listeners, such as
			// Debug_JumpToPreviousWorld and OnButtonDown_Pause.
			Controller = SceneKit.Go("GameController", null, typeof(GameController)).GetComponent<GameController>();

			// The main camera comes with its image effects and audio listener on one object. The
			// effects are gathered into the pool below so that GamePrefabs.Fill can hand them to
			// the components that need them.
			MainCamera = SceneKit.MainCamera(typeof(GameCameraController), typeof(ColorCorrectionCurves),
				typeof(BloomOptimized), typeof(BlurOptimized), typeof(Fisheye), typeof(ScreenOverlay), typeof(AudioListener));
			GameObject cam = MainCamera.gameObject;
			CameraController = cam.GetComponent<GameCameraController>();
			// The second camera hangs under the main one, so it follows the main camera's moves,
			// and it is set orthographic. The camera controller receives it as "bloomFreeCamera".
			Camera bloomFree = SceneKit.Go("BloomFreeCamera", cam.transform, typeof(Camera)).GetComponent<Camera>();
			bloomFree.orthographic = true;
			SceneKit.Set(CameraController, "primaryCamera", MainCamera);
			SceneKit.Set(CameraController, "bloomFreeCamera", bloomFree);

			Transform gameWorld = SceneKit.Go("GameWorld", null, typeof(GameWorld)).transform;
			cam.transform.SetParent(gameWorld, false); // the camera moves in the scaled world's units (its localPosition is the view's centre)
			Transform auras = SceneKit.Go("WorldsAuras", gameWorld).transform;

			Canvas = SceneKit.MenuCanvas("Canvas");
			EventSystem events = SceneKit.Go("EventSystem", null, typeof(EventSystem)).GetComponent<EventSystem>();
			// With navigation events off, the EventSystem sends no move, submit or cancel events
			// from its input module to the selected UI object.
			events.sendNavigationEvents = false;

			Transform controllers = SceneKit.Go("Controllers").transform;
			// Add names each object after its type, so this one is called
			// "GameplaySnapshotController" under "Controllers".
			GameplaySnapshotController snapshots = Add<GameplaySnapshotController>(controllers);
			Sequence = Add<SequenceController>(controllers);
			GameObject musicGo = SceneKit.Go("MusicController", controllers, typeof(MusicController), typeof(AudioLowPassFilter), typeof(AudioReverbFilter));
			Music = musicGo.GetComponent<MusicController>();
			// The ambient loop sits under the music controller's object rather than under
			// "Controllers".
			WorldViewAmbientLoop ambient = Add<WorldViewAmbientLoop>(musicGo.transform);
			Sfx = Add<SfxController>(controllers);
			ObedientController obedient = Add<ObedientController>(controllers);
			PlayerVictoryController playerVictory = Add<PlayerVictoryController>(controllers);
			FriendVictoriesController friendVictories = Add<FriendVictoriesController>(controllers);
			WorldUnveilController unveil = Add<WorldUnveilController>(controllers);
			// The unveil effect is a child of the unveil controller's object and is not put in the
			// pool.
			Add<WorldUnveilEffect>(unveil.transform);
			SpecialMusicFeedbackController special = Add<SpecialMusicFeedbackController>(controllers);
			PropAdder propAdder = Add<PropAdder>(controllers);
			LockstepController lockstep = Add<LockstepController>(controllers);
			LockstepDanceChecker danceChecker = Add<LockstepDanceChecker>(controllers);
			PropPrefabs.Fill(propAdder);

			Background = Add<GameBackground>(SceneKit.Go("Background").transform);
			BGWallpaperGradients gradients = Add<BGWallpaperGradients>(Background.transform);
			// A child of GameWorld, like the camera, so the player's object lies in the same world
			// transform.
			PlayerFacadeRef = Add<PlayerFacade>(gameWorld);

			Scrim = SceneKit.Ui("FullScrim", Canvas, typeof(FullScrim)).GetComponent<FullScrim>();
			GameHUD hud = SceneKit.Ui("GameHUD", Canvas, typeof(GameHUD)).GetComponent<GameHUD>();
			// The overlay's object is kept twice: as the HUD's "go_loadingOverlay" and, through
			// its LoadingOverlay, in the pool.
			GameObject loading = SceneKit.Ui("LoadingOverlay", hud.transform, typeof(LoadingOverlay));
			SceneKit.Set(hud, "go_loadingOverlay", loading);
			GameObject resetMeter = SceneKit.Ui("ResetMeter", hud.transform);
			SceneKit.Set(hud, "go_resetMeter", resetMeter);
			SceneKit.Set(hud, "i_resetMeterFill", SceneKit.Ui("ResetMeterFill", resetMeter.transform, typeof(Image)).GetComponent<Image>());
			GameObject mustReset = SceneKit.Ui("MustResetNotice", hud.transform, typeof(Text), typeof(SmartLocalization.Editor.LocalizedText));
			// The notice's text comes from the "Controls_Reset" key of the localization tables,
			// not from a literal string.
			mustReset.GetComponent<SmartLocalization.Editor.LocalizedText>().localizedKey = "Controls_Reset";
			SceneKit.Set(hud, "go_mustResetNotice", mustReset);
			Letterbox letterbox = SceneKit.Ui("Letterbox", Canvas, typeof(Letterbox)).GetComponent<Letterbox>();
			// The help that LockstepDanceChecker shows when the player wiggles near lockstep enemies: its canvas group fades the content.
			LockstepDancingHelpHUD danceHelp = SceneKit.Ui("LockstepDancingHelpHUD", Canvas, typeof(CanvasGroup), typeof(LockstepDancingHelpHUD)).GetComponent<LockstepDancingHelpHUD>();
			GameObject danceHelpContent = SceneKit.Ui("Content", danceHelp.transform);
			MainMenuScene.Label(danceHelpContent.transform, "LockstepHelp");
			SceneKit.Set(danceHelp, "canvasGroup", danceHelp.GetComponent<CanvasGroup>());
			SceneKit.Set(danceHelp, "contentTF", danceHelpContent.transform);

			// Debug: the typed phrase that unlocks debug commands, and the corner-tap debug panel with its world jumps.
			SceneKit.Go("DebugControlsUnlocker", null, typeof(DebugControlsUnlocker));
			DebugHUD debugHud = SceneKit.Ui("DebugHUD", Canvas, typeof(DebugHUD)).GetComponent<DebugHUD>();
			Button toggle = SceneKit.Ui("Button_ToggleDebugHUD", debugHud.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
			toggle.onClick.AddListener(debugHud.ToggleContentsVisibility);
			// The debug toggle starts inactive. DebugHUD receives it as "b_toggleVisibility", so
			// any later showing goes through that field.
			toggle.gameObject.SetActive(false);
			GameObject debugContents = SceneKit.Ui("Contents", debugHud.transform);
			SceneKit.Ui("Button_PreviousWorld", debugContents.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(Controller.Debug_JumpToPreviousWorld);
			SceneKit.Ui("Button_NextWorld", debugContents.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(Controller.Debug_JumpToNextWorld);
			SceneKit.Set(debugHud, "b_toggleVisibility", toggle);
			SceneKit.Set(debugHud, "go_contents", debugContents);

			// The credits level's exit button (shown on the credits level; a press leaves it as the pause button does).
			ExitCreditsButtonMobile exitCredits = SceneKit.Ui("ExitCreditsButtonMobile", Canvas, typeof(ExitCreditsButtonMobile)).GetComponent<ExitCreditsButtonMobile>();
			Button exitButton = SceneKit.Ui("Button_ExitCredits", exitCredits.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
			exitButton.onClick.AddListener(Controller.OnButtonDown_Pause);
			// Hidden at build time. ExitCreditsButtonMobile gets the object as "go_button" and
			// decides when it is shown.
			exitButton.gameObject.SetActive(false);
			SceneKit.Set(exitCredits, "go_button", exitButton.gameObject);

			// The candidates that GamePrefabs.Fill may link into one another. Anything outside
			// this array, such as the debug HUD or the credits button, is linked by explicit
			// SceneKit.Set calls instead. Camera and the audio filters are listed only as values
			// to hand out.
			Component[] pool =
			{
				Controller, CameraController, MainCamera, snapshots, Sequence, Music, ambient, Sfx, obedient, playerVictory,
				friendVictories, unveil, special, propAdder, lockstep, danceChecker, danceHelp, Background,
				gradients, PlayerFacadeRef, Scrim, hud, letterbox,
				musicGo.GetComponent<AudioLowPassFilter>(), musicGo.GetComponent<AudioReverbFilter>(),
				cam.GetComponent<ColorCorrectionCurves>(), cam.GetComponent<BloomOptimized>(), cam.GetComponent<BlurOptimized>(),
				cam.GetComponent<Fisheye>(), cam.GetComponent<ScreenOverlay>(), loading.GetComponent<LoadingOverlay>(),
			};
			SceneKit.Set(Controller, "gameWorldTransform", gameWorld);
			SceneKit.Set(Controller, "worldsAurasParentTransform", auras);
			// The player facade is filled on its own, with true, before the pool loop runs.
			GamePrefabs.Fill(PlayerFacadeRef, true);
			foreach (Component c in pool)
			{
				// Only MonoBehaviours from GameController's assembly are filled. Camera,
				// AudioLowPassFilter and AudioReverbFilter are Behaviours, not MonoBehaviours, so
				// they stay values only.
				if (c is MonoBehaviour && c.GetType().Assembly == typeof(GameController).Assembly)
				{
					GamePrefabs.Fill(c, pool);
				}
			}

			// The order matters. BuildPauseScreen stores the pause screen in Controller's
			// "pauseScreenRef", which BuildMobile reads back through reflection. If BuildMobile
			// ran first, that read would give null and no achievements button would be added.
			BuildPauseScreen();
			BuildChallengeMode();
			BuildEditMode();
			BuildMobile();
		}

		/// <summary>
		/// Makes an object named after T under _parent with T as its only listed component. For
		/// example, Add&lt;SfxController&gt;(controllers) gives "SfxController".
		/// </summary>
		static T Add<T>(Transform _parent) where T : Component
		{
			return SceneKit.Go(typeof(T).Name, _parent, typeof(T)).GetComponent<T>();
		}

		/// <summary>
		/// These are the declarations that Build calls. Under C# rules, a partial void method with
		/// no implementing part compiles to nothing, and so do the calls to it.
		/// </summary>
		static partial void BuildPauseScreen();
		static partial void BuildChallengeMode();
		static partial void BuildEditMode();
		static partial void BuildMobile();
	}
}
