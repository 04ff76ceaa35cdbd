// GameScene's challenge mode part: the challenge mode controller, its countdown HUD, the challenge HUD with its stats,
// results HUD and results menu, the finish line facade, and PropAdder's checkpoint and finish line prefabs.
using UnityEngine;
using UnityEngine.UI;

namespace GameHostNS
{
	public static partial class GameScene
	{
		/// <summary>
		/// Builds challenge mode's objects into the game scene and links them with Controller and
		/// Sfx, so both must be set before it runs. The challenge controller and its HUD are linked
		/// both ways.
		/// </summary>
		static partial void BuildChallengeMode()
		{
			ChallengeModeController challenge = SceneKit.Go("ChallengeModeController", null, typeof(ChallengeModeController)).GetComponent<ChallengeModeController>();
			SceneKit.Blank(challenge);
			// The game controller gets the challenge controller before anything else is built. The
			// HUD and the results buttons below then reach that same controller.
			SceneKit.Set(Controller, "challengeModeController", challenge);

			// The countdown's "Go!".
			GameObject countdownGO = SceneKit.Ui("ChallengeModeCountdownHUD", Canvas, typeof(ChallengeModeCountdownHUD));
			ChallengeModeCountdownHUD countdown = countdownGO.GetComponent<ChallengeModeCountdownHUD>();
			Text countdownText = SceneKit.Ui("CountdownText", countdownGO.transform, typeof(Text)).GetComponent<Text>();
			countdownText.raycastTarget = false; // it only draws, over the credits' exit button too
			SceneKit.Set(countdown, "countdownText", countdownText);

			// The challenge HUD: the running value, the stats before the countdown, the results.
			GameObject hudGO = SceneKit.Ui("ChallengeModeHUD", Canvas, typeof(ChallengeModeHUD));
			ChallengeModeHUD hud = hudGO.GetComponent<ChallengeModeHUD>();
			// The current value sits straight under the HUD, outside Stats and the results
			// objects.
			FormattedDecimalTexts currentValue = ChallengePrefabs.Value("CurrentValue", hudGO.transform);

			GameObject statsGO = SceneKit.Ui("Stats", hudGO.transform);
			ChallengeNameDisplay statsName = ChallengePrefabs.NameDisplay("NameDisplay", statsGO.transform);
			ChallengeMedal statsMedal = ChallengePrefabs.Medal("StatsMedal", statsGO.transform);
			MainMenuScene.Label(statsGO.transform, "ChallengeMode_Best", "BestLabel");
			// Both best values, here and in the results HUD, are made with true as the third
			// argument, unlike the current, target and this-run values.
			FormattedDecimalTexts bestValue = ChallengePrefabs.Value("BestValue", statsGO.transform, true);
			MainMenuScene.Label(statsGO.transform, "ChallengeMode_Time", "TargetLabel");
			FormattedDecimalTexts targetValue = ChallengePrefabs.Value("TargetValue", statsGO.transform);

			GameObject resultsHUDGO = SceneKit.Ui("ChallengeMode_ResultsHUD", hudGO.transform, typeof(ChallengeMode_ResultsHUD));
			ChallengeMode_ResultsHUD resultsHUD = resultsHUDGO.GetComponent<ChallengeMode_ResultsHUD>();
			MainMenuScene.Label(resultsHUDGO.transform, "ChallengeMode_Results", "Title");
			ChallengeMedal[] medals = new ChallengeMedal[3];
			FormattedDecimalTexts[] targets = new FormattedDecimalTexts[3];
			// The loop makes three medal and target value pairs under the results HUD, matched by
			// index, and does not position them.
			for (int i = 0; i < 3; i++)
			{
				medals[i] = ChallengePrefabs.Medal("TargetMedal" + i, resultsHUDGO.transform);
				targets[i] = ChallengePrefabs.Value("TargetValue" + i, resultsHUDGO.transform);
			}
			SceneKit.Set(resultsHUD, "targetMedals", medals);
			SceneKit.Set(resultsHUD, "fdts_targetValues", targets);
			SceneKit.Set(resultsHUD, "fdt_thisValue", ChallengePrefabs.Value("ThisValue", resultsHUDGO.transform));
			MainMenuScene.Label(resultsHUDGO.transform, "ChallengeMode_Best", "BestLabel");
			SceneKit.Set(resultsHUD, "fdt_bestValue", ChallengePrefabs.Value("BestValue", resultsHUDGO.transform, true));
			SceneKit.Set(resultsHUD, "challengeNameDisplay", ChallengePrefabs.NameDisplay("NameDisplay", resultsHUDGO.transform));

			// The results menu: retry, next challenge, back to the challenge menu.
			GameObject resultsMenuGO = SceneKit.Ui("Menu_ChallengeModeResults", hudGO.transform, typeof(CanvasGroup), typeof(Menu_ChallengeModeResults));
			// Retry and next call methods on the challenge controller made above. The third button
			// calls the game controller's OpenChallengeModeMenu.
			ResultsButton(resultsMenuGO.transform, "Button_Retry", "ChallengeMode_Retry").onClick.AddListener(challenge.RestartChallenge);
			Button next = ResultsButton(resultsMenuGO.transform, "Button_NextChallenge", "ChallengeMode_Next");
			next.onClick.AddListener(challenge.PlayNextChallenge);
			ResultsButton(resultsMenuGO.transform, "Button_ChallengeMode", "MainMenu_ChallengeMode").onClick.AddListener(Controller.OpenChallengeModeMenu);
			// The next button is also stored on the results menu as b_nextChallenge, besides
			// getting its listener.
			SceneKit.Set(resultsMenuGO.GetComponent<Menu_ChallengeModeResults>(), "b_nextChallenge", next);

			// The finish line as seen zoomed out, placed in the world.
			GameObject facade = SceneKit.Go("ChallengeFinishLineFacade", null, typeof(SpriteRenderer));

			// The HUD's links are set once all its parts, the facade and the results menu exist.
			SceneKit.Set(hud, "statsMedal", statsMedal);
			SceneKit.Set(hud, "go_finishLineFacade", facade);
			SceneKit.Set(hud, "go_stats", statsGO);
			SceneKit.Set(hud, "resultsMenu", resultsMenuGO.GetComponent<Menu_ChallengeModeResults>());
			SceneKit.Set(hud, "resultsHUD", resultsHUD);
			SceneKit.Set(hud, "nameDisplay", statsName);
			SceneKit.Set(hud, "fdt_currentValue", currentValue);
			SceneKit.Set(hud, "fdt_bestValue", bestValue);
			SceneKit.Set(hud, "fdt_targetValue", targetValue);
			SceneKit.Set(hud, "challengeModeController", challenge);

			SceneKit.Set(challenge, "countdownHUD", countdown);
			SceneKit.Set(challenge, "challengeModeHUD", hud);
			SceneKit.Set(challenge, "gameControllerRef", Controller);
			SceneKit.Set(challenge, "sfxControllerRef", Sfx);

			// PropAdder's challenge props.
			PropAdder adder = (PropAdder)typeof(GameController).GetField("propAdderRef", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Controller);
			// A missing checkpoint prefab is replaced, and so is one without a
			// ChallengeModeCheckpoint component. A set prefab that has the component is kept.
			if (adder != null && (adder.challengeModeCheckpointPrefab == null || adder.challengeModeCheckpointPrefab.GetComponent<ChallengeModeCheckpoint>() == null))
			{
				adder.challengeModeCheckpointPrefab = ChallengePrefabs.Checkpoint();
			}
			// The same rule holds for the finish line prefab and its ChallengeModeFinishLine
			// component.
			if (adder != null && (adder.challengeModeFinishLinePrefab == null || adder.challengeModeFinishLinePrefab.GetComponent<ChallengeModeFinishLine>() == null))
			{
				adder.challengeModeFinishLinePrefab = ChallengePrefabs.FinishLine();
			}
		}

		/// <summary>
		/// Makes a button with an Image and a localized label child named Text, and returns the
		/// Button for its listener. Unlike MenuButton, it adds no MenuButton component and does not
		/// call Row.
		/// </summary>
		static Button ResultsButton(Transform _menu, string _name, string _key)
		{
			GameObject go = SceneKit.Ui(_name, _menu, typeof(Image), typeof(Button));
			MainMenuScene.Label(go.transform, _key, "Text");
			return go.GetComponent<Button>();
		}
	}
}
