/*
 * Drives the challenge-mode HUD through the phases of a challenge. OnPrepareChallengeCountdown
 * shows the stats and the begin button and places the finish-line facade.
 * OnBeginChallengeCountdown hides the stats and the button again. OnFinishChallenge opens the
 * results menu and the results HUD. While challenge mode is on, each frame refreshes the
 * current-value text. The begin button is rebuilt from a prefab that matches the controller type,
 * and the finish-line facade is scaled to follow the camera zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeModeHUD : MonoBehaviour {

	[SerializeField] ChallengeMedal statsMedal;
	[SerializeField] GameObject go_finishLineFacade;

	[SerializeField] GameObject go_stats;
	[SerializeField] Menu_ChallengeModeResults resultsMenu;
	[SerializeField] ChallengeMode_ResultsHUD resultsHUD;

	[SerializeField] ChallengeNameDisplay nameDisplay;
	[SerializeField] FormattedDecimalTexts fdt_currentValue;
	[SerializeField] FormattedDecimalTexts fdt_bestValue;
	[SerializeField] FormattedDecimalTexts fdt_targetValue;
	GameObject go_beginChallengeButton;

	[SerializeField] ChallengeModeController challengeModeController;

	void Awake () {
		// The HUD stays hidden until OnPrepareChallengeCountdown activates it.
		gameObject.SetActive(false);
		go_finishLineFacade.SetActive(false);
		resultsHUD.gameObject.SetActive(false);
		UpdateValueTexts();
		// Both handlers are removed again in OnDestroy.
		GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
		GameManagers.Instance.EventManager.SetControllerTypeEvent += OnSetControllerType;
	}

	public void OnDestroy () {
		GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
		GameManagers.Instance.EventManager.SetControllerTypeEvent -= OnSetControllerType;
	}

	public void OnFinishChallenge () {
		resultsMenu.Open();
		go_beginChallengeButton.SetActive(false);
		UpdateStats();
		resultsHUD.OnFinishChallenge(ChallengeModeController.CurrentChallenge, challengeModeController.CurrentValue);
	}

	void UpdateStats () {
		Challenge challenge = ChallengeModeController.CurrentChallenge;
		statsMedal.SetRank(challenge.BestRank);
		nameDisplay.SetChallengeText(challenge);
		fdt_targetValue.UpdateText(challenge.NextTargetValue, ChallengeModeController.IsTimeChallenge);
		fdt_bestValue.UpdateText(challenge.BestValue, ChallengeModeController.IsTimeChallenge);
	}

	public void OnPrepareChallengeCountdown () {
		gameObject.SetActive(true);
		// The button is rebuilt first, because the rebuild replaces the object and only carries
		// over its earlier active state. The next line then shows it.
		UpdateBeginChallengeButtonGO();
		go_stats.SetActive(true);
		go_beginChallengeButton.SetActive(true);
		UpdateStats();
		PositionFinishLineFacade();
		go_finishLineFacade.SetActive(true);
	}

	public void OnBeginChallengeCountdown () {
		go_stats.SetActive(false);
		go_beginChallengeButton.SetActive(false);
	}

	void OnSetControllerType (int controllerType) {
		UpdateBeginChallengeButtonGO();
	}

	void OnCameraZoomChanged (float zoomAmount) {
		// The facade is left alone while the results are showing.
		if (ChallengeModeController.IsChallengeMode && ChallengeModeController.CurrentState != ChallengeModeController.ChallengeModeState.Results) {
			// The facade appears only once the camera is zoomed out below 0.95.
			go_finishLineFacade.SetActive(zoomAmount < 0.95f);
			float facadeScale = zoomAmount;
			// At zoom 0.5 the value is 0.5 + 0.5 × 0.03 = 0.515, which gives a scale of 1/0.515 ≈
			// 1.94. At zoom 1 the scale is 1, and Max keeps it from ever falling below 1.
			facadeScale += (1-zoomAmount) * 0.03f;
			facadeScale = 1/facadeScale;
			facadeScale = Mathf.Max(1, facadeScale);
			go_finishLineFacade.transform.localScale = new Vector3(facadeScale, facadeScale, 1);
		}
	}

	void UpdateValueTexts () {
		// The live value is shown only while the challenge is Playing, counting down, or waiting
		// for input to play.
		bool showValue = ChallengeModeController.CurrentState == ChallengeModeController.ChallengeModeState.Playing ||
							ChallengeModeController.CurrentState == ChallengeModeController.ChallengeModeState.Countdown ||
							ChallengeModeController.CurrentState == ChallengeModeController.ChallengeModeState.WaitingForInputToPlay;
		fdt_currentValue.SetVisibility(showValue);
		if (showValue) {
			float currentValue = challengeModeController.CurrentValue;
			fdt_currentValue.UpdateText(currentValue, ChallengeModeController.IsTimeChallenge);
		}
	}

	void UpdateBeginChallengeButtonGO () {
		// The old button's active state carries over to its replacement. When no button exists
		// yet, the new one starts inactive.
		bool wasActive = false;
		if (go_beginChallengeButton != null) {
			wasActive = go_beginChallengeButton.activeSelf;
			Destroy(go_beginChallengeButton);
		}
		string controllerKey;
		// Both PS4 variants share the DS4 prefab, and any other controller type falls back to the
		// Xbox prefab.
		switch (GameManagers.Instance.InputManager.ControllerType) {
			case ControllerTypes.KEYBOARD:
				controllerKey = "Keyboard";
				break;
			case ControllerTypes.PS4_BLUETOOTH:
			case ControllerTypes.PS4_WIRED:
				controllerKey = "DS4";
				break;
			default:
				controllerKey = "Xbox";
				break;
		}
		GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/BeginChallengeButton_" + controllerKey);
		go_beginChallengeButton = Instantiate(prefab);
		go_beginChallengeButton.transform.SetParent(transform);
		// Places the button 126 units below the HUD's anchor.
		go_beginChallengeButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -126f, 0);
		go_beginChallengeButton.SetActive(wasActive);
	}

	void PositionFinishLineFacade () {
		Challenge challenge = ChallengeModeController.CurrentChallenge;
		LevelData finishLevelData = GameManagers.Instance.DataManager.GetWorldData(challenge.WorldIndex, false).GetLevelData(challenge.LevelKey_End, false);
		// The finish point is the end level's absolute position plus the challenge's end offset
		// within that level.
		Vector2 finishLineFacadePos = finishLevelData.AbsolutePos + challenge.PosEnd;
		go_finishLineFacade.transform.localPosition = finishLineFacadePos;
	}

	void Update () {
		// Update only runs while this object is active, and the extra check keeps the value text
		// from updating outside challenge mode.
		if (ChallengeModeController.IsChallengeMode) {
			UpdateValueTexts();
		}
	}

}
