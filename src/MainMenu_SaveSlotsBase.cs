using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the main menu selection of a Save Slot.
/// </summary>
public abstract class MainMenu_SaveSlotsBase : BaseMenu_MainMenu {

	protected const float ERASE_SAVE_SLOT_BUTTON_HOLD_DURATION = 2f; // How long to hold the Erase SaveSlot button before confirming the deletion.

	protected const float ERASE_SAVE_SLOT_BAR_WIDTH_FULL = 160f;
	protected const float ERASE_SAVE_SLOT_BAR_HEIGHT = 60f;

	[Header("Main Objects")]
	[SerializeField] private GameObject[] gos_saveSlotButtons = null;

	public FullScrim fullScrimRef;

	protected MainMenuSong mainMenuSongRef;

	public GameObject GetSaveSlotButtonGO(int index) => this.gos_saveSlotButtons[Mathf.Max(0, Mathf.Min(this.gos_saveSlotButtons.Length - 1, index))];

	public abstract void CancelSaveSlotErase();

	protected override GameObject GetDefaultSelectedGameObject() {
		// Attempt to get the PlayButton of the current save slot.
		var ci = Mathf.Clamp(GameManagers.Instance.DataManager.CurrentSaveSlotIndex, 0, this.gos_saveSlotButtons.Length - 1);
		return this.gos_saveSlotButtons[ci];
	}
}
