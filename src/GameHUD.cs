/*
 * The gameplay HUD over the view: the loading overlay shown while GameController builds a world,
 * the reset meter that fills while the reset button is held (full at
 * GameController.RESET_LEVEL_BUTTON_HOLD_DURATION, when the reset happens), and the notice that the
 * player must reset, shown when saving is off until a reload or when the player is known to be
 * trapped. Reset clears all of it once a game has started at a level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameHUD : MonoBehaviour {

	[SerializeField] private GameObject go_loadingOverlay;
	[SerializeField] private Image i_resetMeterFill;
	[SerializeField] private GameObject go_resetMeter;
	[SerializeField] private GameObject go_mustResetNotice;

	private void Awake() {
		GameManagers.Instance.EventManager.ResetButtonDownEvent += OnResetButtonDown;
		GameManagers.Instance.EventManager.ResetButtonHeldEvent += OnResetButtonHeld;
		GameManagers.Instance.EventManager.ResetButtonUpEvent += OnResetButtonUp;
		GameManagers.Instance.EventManager.DisabledSavingSnapshotsUntilReloadEvent += OnDisabledSavingSnapshotsUntilReload;
		GameManagers.Instance.EventManager.PlayerInKnownTrappedScenarioEvent += OnPlayerInKnownTrappedScenario;
		Reset();
	}

	private void OnDestroy() {
		GameManagers.Instance.EventManager.ResetButtonDownEvent -= OnResetButtonDown;
		GameManagers.Instance.EventManager.ResetButtonHeldEvent -= OnResetButtonHeld;
		GameManagers.Instance.EventManager.ResetButtonUpEvent -= OnResetButtonUp;
		GameManagers.Instance.EventManager.DisabledSavingSnapshotsUntilReloadEvent -= OnDisabledSavingSnapshotsUntilReload;
		GameManagers.Instance.EventManager.PlayerInKnownTrappedScenarioEvent -= OnPlayerInKnownTrappedScenario;
	}

	public void ShowLoadingOverlay() {
		go_loadingOverlay.SetActive(true);
	}

	public void Reset() {
		go_loadingOverlay.SetActive(false);
		go_mustResetNotice.SetActive(false);
		SetResetMeter(0f, false);
	}

	#region Reset button

	private void OnResetButtonDown(ResetButtonActions _actionAvailable) {
		SetResetMeter(0f, _actionAvailable != ResetButtonActions.None);
	}

	private void OnResetButtonHeld(float _timeHeld) {
		SetResetMeter(_timeHeld / GameController.RESET_LEVEL_BUTTON_HOLD_DURATION, true);
	}

	private void OnResetButtonUp() {
		SetResetMeter(0f, false);
	}

	private void SetResetMeter(float _fillAmount, bool _isVisible) {
		go_resetMeter.SetActive(_isVisible);
		i_resetMeterFill.fillAmount = Mathf.Clamp01(_fillAmount);
	}

	private void OnDisabledSavingSnapshotsUntilReload(ResetButtonActions _actionAvailable, bool _doNeedToReload) {
		go_mustResetNotice.SetActive(_doNeedToReload && _actionAvailable != ResetButtonActions.None);
	}

	private void OnPlayerInKnownTrappedScenario() {
		go_mustResetNotice.SetActive(true);
	}

	#endregion
}
