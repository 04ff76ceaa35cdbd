using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the main menu selection of a Save Slot.
/// </summary>
public class MainMenu_SaveSlots_Mobile : MainMenu_SaveSlotsBase {

	private bool isConfirmingSaveSlotErase = false; // This menu implements a special "Hold to Erase" Save Slot functionality, this is true when the user has touched an Erase Save Slot button.
	private bool pInputAnyKey;
	private float timeHeldDownEraseButton = 0f; // When the user is holding down and Erase Save Slot button, this tracks how long they've been holding for, cached as a class member for use in UpdateEraseSaveSlotBar;

	[Header("Mobile Main Objects")]
	[SerializeField] private MainMenuController mainMenuControllerRef = null;
	[SerializeField] private GameObject go_slots = null;

	[Header("Erase Save Slot")]
	[SerializeField] private GameObject go_eraseSaveSlotButton = null;
	[SerializeField] private GameObject go_eraseSaveSlotBar = null;
	[SerializeField] private Image eraseSaveSlotBarFill = null;
	[SerializeField] private Image eraseSaveSlotBarStroke = null;

	[Header("Save Slot Stats")]
	[SerializeField] private Image i_selectedSlotTabHighlight;
	[SerializeField] private SaveSlotButtonStats saveSlotStats;
	[SerializeField] private SaveSlotPlayButton bonusWorldAPlayButton;
	[SerializeField] private SaveSlotPlayButton bonusWorldBPlayButton;

	private int selectedSlotIndex = -1; // index of save slot being interacted with

	protected override void Awake() {
		mainMenuSongRef = FindObjectOfType<MainMenuSong>();
		
		base.Awake();

		// Hide the erase save slot bar.
		go_eraseSaveSlotBar.SetActive(false);

		// Set the initially selected save slot to the current save slot.
		int ssi = GameManagers.Instance.DataManager.CurrentSaveSlotIndex;
		SelectSaveSlot(ssi);

		// Set the contents positions based on the device orientation.
		SetContentsPositions();
		
		// Subscribe to get updates when the device orientation changes.
		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent += SetContentsPositions;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		
		// Unsubscribe from the event manager events we've subscribed to so we don't get updates anymore after this lies dormant.
		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent -= SetContentsPositions;
	}

	private void SetContentsPositions() {
	}

	public override void Open() {
		base.Open();

		mainMenuSongRef.SetPercussionTrackMuted(false);
	}

	public override void Close(bool isSucceededByAnotherMenu = false) {
		base.Close(isSucceededByAnotherMenu);

		mainMenuSongRef.SetPercussionTrackMuted(true);
	}

	protected override void FinishClosing() {
		base.FinishClosing();
	}

	protected override void Update() {
		// Call base.Update() to make sure that IsWaitingForAnyInputButtonPress gets updated.
		base.Update();

		if (!gameObject.activeInHierarchy) {
			return;
		}

		SaveSlotEraseUpdate();
	}

	private void SaveSlotEraseUpdate() {
		if (isConfirmingSaveSlotErase) {
			// Add to fillAmount depending on how long the button's been pressed.
			this.timeHeldDownEraseButton += Time.deltaTime;	
			
			// Trigger EraseSaveSlot() coroutine.
			if (this.timeHeldDownEraseButton >= ERASE_SAVE_SLOT_BUTTON_HOLD_DURATION) {
				this.isConfirmingSaveSlotErase = false;
				OnConfirmEraseSaveSlot();
			}

			this.UpdateEraseSaveSlotBar();
		}
	}
	
	// As time is held, add to the Erase Save Slot bar.
	private void UpdateEraseSaveSlotBar() {
		// This is a semi-confusing math problem, but essentially we want to turn the intervalue of [0.1, 2] into [0, 1] so we can use it as a scaling factor for the erase save slot bar.
		// We also want the resulting motion to be exponential, using Mathf.Pow allows us to achieve that.
		float fillScalar = Mathf.Pow((this.timeHeldDownEraseButton - 0.1f) / (ERASE_SAVE_SLOT_BUTTON_HOLD_DURATION - 0.1f), 0.7f);
		if (float.IsNaN(fillScalar)) { fillScalar = 0f; }
		float currWidth = ERASE_SAVE_SLOT_BAR_WIDTH_FULL * Mathf.Max(0, fillScalar);

		GameUtils.SizeUIGraphic(eraseSaveSlotBarFill, currWidth, ERASE_SAVE_SLOT_BAR_HEIGHT);
	}

	// Called from OnPointerDown for EraseSaveSlot buttons on mobile.
	private void StartConfirmingSaveSlotErase() {
		this.timeHeldDownEraseButton = 0f;
		this.isConfirmingSaveSlotErase = true;
		ShowEraseSaveSlotBar();
		GameUtils.SizeUIGraphic(this.eraseSaveSlotBarFill, 0f, ERASE_SAVE_SLOT_BAR_HEIGHT);
	}

	// Called in OnPointerUp for EraseSaveSlot buttons on mobile.
	public override void CancelSaveSlotErase() {
		HideEraseSaveSlotBar();

		this.timeHeldDownEraseButton = -1f;
		this.isConfirmingSaveSlotErase = false;
	}

	private void OnConfirmEraseSaveSlot() {
		StartCoroutine(EraseSaveSlotWithFeedbackCoroutine());
	}

	private IEnumerator EraseSaveSlotWithFeedbackCoroutine() {
		this.fullScrimRef.Show(Color.black, 0.6f, true);
		this.fullScrimRef.ShowLoadingText();

		// Wait a frame before doing the heavy lifting, so the above changes have a frame to process in separation.
		yield return null;

		GameManagers.Instance.DataManager.EraseSaveSlot(selectedSlotIndex);

		UpdateVisualsFromSelectedSlot();

		// Wait a frame before finishing so the above changes have a frame to process in separation.
		yield return null;

		CancelSaveSlotErase();
		this.fullScrimRef.Hide();
		yield break;
	}

	public void OnEraseSaveSlotButtonDown() {
		StartConfirmingSaveSlotErase();
	}

	public void OnEraseSaveSlotButtonUp() {
		CancelSaveSlotErase();
	}

	public void OnPlayButtonClicked(int firstWorldIndex) {
		// Normal worlds should start at whichever was last played.
		if (GameProperties.IsBonusWorldIndex(firstWorldIndex)) {
			StartGameAtWorld(firstWorldIndex);
		} else {
			// If we can find the last played world in the save file, use that, otherwise play the provided index.
			int currSS = GameManagers.Instance.DataManager.CurrentSaveSlotIndex;
			int playWorldIndex = PlayerPrefs.GetInt(SaveKeys.GetLastNonBonusWorldPlayedIndex(currSS), firstWorldIndex);
			StartGameAtWorld(playWorldIndex);
		}
	}

	public void SelectSaveSlot(int _ssi){
		selectedSlotIndex = _ssi;		
		UpdateVisualsFromSelectedSlot();
	}

	private void UpdateVisualsFromSelectedSlot(){
		saveSlotStats.UpdateVisuals(selectedSlotIndex);
		// highlight should peek out from whatever slot is currently selected
		// and retrieve the save slot GO from their possible game objects
		GameObject saveSlotObject = GetSaveSlotButtonGO(selectedSlotIndex);
		i_selectedSlotTabHighlight.transform.localPosition = new Vector3(saveSlotObject.transform.localPosition.x, i_selectedSlotTabHighlight.transform.localPosition.y);

		// Update bonus world button data
		bonusWorldAPlayButton.UpdateVisuals(selectedSlotIndex);
		bonusWorldBPlayButton.UpdateVisuals(selectedSlotIndex);
	}

	private void ShowEraseSaveSlotBar() {
		this.go_eraseSaveSlotBar.SetActive(true);
		GameUtils.SizeUIGraphic(eraseSaveSlotBarStroke, ERASE_SAVE_SLOT_BAR_WIDTH_FULL, ERASE_SAVE_SLOT_BAR_HEIGHT);
	}

	private void HideEraseSaveSlotBar() {
		this.go_eraseSaveSlotBar.SetActive(false);
	}

	private void StartGameAtWorld(int worldIndex) {
		GameManagers.Instance.DataManager.SetWorldIndexOnLoadGameScene(worldIndex);
		mainMenuControllerRef.PlaySaveSlot(selectedSlotIndex);
	}
}
