using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the main menu selection of a Save Slot.
/// </summary>
public class MainMenu_SaveSlots_NonMobile : MainMenu_SaveSlotsBase {

	private bool isConfirmingSaveSlotErase = false; // This menu implements a special "Hold to Erase" Save Slot functionality, this is true when the user has touched an Erase Save Slot button.
	private bool pInputAnyKey;
	private float timeHeldDownEraseButton = 0f; // When the user is holding down and Erase Save Slot button, this tracks how long they've been holding for, cached as a class member for use in UpdateEraseSaveSlotBar;

	[Header("Non-Mobile Main Objects")]
	[SerializeField] private GameObject go_slots = null;

	[Header("Erase Save Slot")]
	[SerializeField] private GameObject[] eraseSaveSlotButtonGOs = null;
	[SerializeField] private SaveSlotButtonStats[] saveSlotButtonStats = null;
	[SerializeField] private GameObject eraseSaveSlotBarGO = null;
	[SerializeField] private Image eraseSaveSlotBarFill = null;
	[SerializeField] private Image eraseSaveSlotBarStroke = null;

	private int saveSlotErasingIndex = -1;

	protected override void Awake() {
		mainMenuSongRef = FindObjectOfType<MainMenuSong>();
		
		base.Awake();

		// Hide the erase save slot bar.
		this.eraseSaveSlotBarGO.SetActive(false);

		UpdateEraseSaveSlotButtonStats();
	}

	private void UpdateEraseSaveSlotButtonStats() {
		for (int i = 0; i < saveSlotButtonStats.Length; i++) {
			saveSlotButtonStats[i].UpdateVisuals(i);
		}
	}

	public override void Open() {
		base.Open();

		mainMenuSongRef.SetPercussionTrackMuted(false);
	}

	public override void Close(bool isSucceededByAnotherMenu = false) {
		base.Close(isSucceededByAnotherMenu);

		mainMenuSongRef.SetPercussionTrackMuted(true);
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
	private void StartConfirmingSaveSlotErase(int saveSlotIndex) {
		this.timeHeldDownEraseButton = 0f;
		this.saveSlotErasingIndex = saveSlotIndex;
		this.isConfirmingSaveSlotErase = true;
		ShowEraseSaveSlotBar();
		GameUtils.SizeUIGraphic(this.eraseSaveSlotBarFill, 0f, ERASE_SAVE_SLOT_BAR_HEIGHT);
	}

	// Called in OnPointerUp for EraseSaveSlot buttons on mobile.
	public override void CancelSaveSlotErase() {
		HideEraseSaveSlotBar();

		this.saveSlotErasingIndex = -1;

		this.timeHeldDownEraseButton = -1f;
		this.isConfirmingSaveSlotErase = false;
	}

	private void OnConfirmEraseSaveSlot() {
		StartCoroutine(EraseSaveSlotWithFeedbackCoroutine(this.saveSlotErasingIndex));
	}

	private IEnumerator EraseSaveSlotWithFeedbackCoroutine(int saveSlotErasingIndex) {
		this.fullScrimRef.Show(Color.black, 0.6f, true);
		this.fullScrimRef.ShowLoadingText();

		// Wait a frame before doing the heavy lifting, so the above changes have a frame to process in separation.
		yield return null;

		GameManagers.Instance.DataManager.EraseSaveSlot(saveSlotErasingIndex);

		UpdateEraseSaveSlotButtonStats();

		// Wait a frame before finishing so the above changes have a frame to process in separation.
		yield return null;

		CancelSaveSlotErase();
		this.fullScrimRef.Hide();
		yield break;
	}

	public void OnEraseSaveSlotButtonDown(int saveSlotIndex) {
		StartConfirmingSaveSlotErase(saveSlotIndex);
	}

	public void OnEraseSaveSlotButtonUp() {
		CancelSaveSlotErase();
	}

	private void ShowEraseSaveSlotBar() {
		// We size in this order because setting localPosition overrides the size change.
		this.eraseSaveSlotBarGO.SetActive(true);
		GameUtils.SizeUIGraphic(eraseSaveSlotBarStroke, ERASE_SAVE_SLOT_BAR_WIDTH_FULL, ERASE_SAVE_SLOT_BAR_HEIGHT);

		if (saveSlotErasingIndex != -1) {
			var buttonRect = GetSaveSlotButtonGO(saveSlotErasingIndex);
			var saveSlotButtonPosAbs = buttonRect.transform.parent.localPosition + this.go_slots.transform.localPosition;
			this.eraseSaveSlotBarGO.transform.localPosition = new Vector3(saveSlotButtonPosAbs.x - 50f - 32, saveSlotButtonPosAbs.y + 6f, this.eraseSaveSlotBarGO.transform.position.z);
		}
	}

	private void HideEraseSaveSlotBar() {
		this.eraseSaveSlotBarGO.SetActive(false);
	}
}
