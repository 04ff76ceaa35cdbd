/*
 * For bonus world buttons, uses a save slot's regular star total to decide whether the button is
 * unlocked. It then toggles the locked and unlocked contents, shows progress toward the threshold
 * and flags a newly reached unlock. Clicks pass the world index to the mobile save slot menu, and
 * non-bonus indices leave the visuals unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles Save Slot Play Button logic such as unlocking, word strings..
/// </summary>
public class SaveSlotPlayButton : MonoBehaviour {

	private const int NUM_STARS_TO_UNLOCK_BONUS_WORLD_A = 50;
	private const int NUM_STARS_TO_UNLOCK_BONUS_WORLD_B = 100;

	[SerializeField] private GameObject go_newText;
	[SerializeField] private GameObject go_contentsUnlocked;
	[SerializeField] private GameObject go_contentsLocked;
	[SerializeField] private Text t_starsRequired;
	
	[Header("References")]
	[SerializeField] private int firstWorldIndex;
	[SerializeField] private MainMenu_SaveSlots_Mobile saveSlotsMenuRef;

	public void UpdateVisuals(int saveSlotIndex){
		if(GameProperties.IsBonusWorldIndex(firstWorldIndex)){
			bool unlocked = true;
			int currentStars = PlayerPrefs.GetInt(SaveKeys.TotalStarsCollectedRegular(saveSlotIndex));
			// World index 8 needs 50 stars and any other bonus index needs 100, so 37 stars toward
			// world 8 reads "37 / 50".
			if(firstWorldIndex == 8)
				unlocked &= currentStars >= NUM_STARS_TO_UNLOCK_BONUS_WORLD_A;
			else // second world
				unlocked &= currentStars >= NUM_STARS_TO_UNLOCK_BONUS_WORLD_B;
			
			var button = GetComponent<Button>();
			button.interactable = unlocked;
			go_contentsUnlocked.SetActive(unlocked);
			go_contentsLocked.SetActive(!unlocked);

			if(t_starsRequired != null){
				int starsNeeded = firstWorldIndex == 8  ? NUM_STARS_TO_UNLOCK_BONUS_WORLD_A : NUM_STARS_TO_UNLOCK_BONUS_WORLD_B;
				t_starsRequired.text = currentStars + " / " + starsNeeded;
			}

			if(go_newText != null){
				bool alreadyUnlocked = GameManagers.Instance.DataManager.GetWorldData(firstWorldIndex, true).IsWorldUnlocked;
				// The "new" marker shows only when the stars meet the threshold but the world data
				// does not yet record the world as unlocked.
				go_newText.SetActive(!alreadyUnlocked && unlocked);
			}
		}
	}

	public void OnClicked(){
		saveSlotsMenuRef.OnPlayButtonClicked(firstWorldIndex);
	}

}
