/*
 * Sets which pause-menu navigation buttons can be pressed: level select needs at least one
 * selectable level and a level that allows it, while world select needs no active sequence and a
 * level that allows it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseScreen_PauseMenu : BaseMenu_Game
{
	[SerializeField] private Button levelSelectButton;
	[SerializeField] private Button worldSelectButton;

	[SerializeField] private GameController gameControllerRef;
	[SerializeField] private LevelSelectController levelSelectControllerRef;
	
	/// <summary>
	/// Each check can only clear its flag, so a button is interactable only when every condition
	/// passes.
	/// </summary>
	protected override void UpdateSpecificButtonsInteractable()
	{
		bool isLevelSelectableNow = true;
		if (levelSelectControllerRef.GetNumSelectableLevels() == 0)
		{
			isLevelSelectableNow = false;
		}
		if (!GameProperties.CanLevelSelectFromLevel(gameControllerRef.CurrentLevel))
		{
			isLevelSelectableNow = false;
		}
		levelSelectButton.interactable = isLevelSelectableNow;

		bool isWorldSelectableNow = true;
		if (gameControllerRef.IsSequenceControllerSequenceActive)
		{
			isWorldSelectableNow = false;
		}
		if (!GameProperties.CanWorldSelectFromLevel(gameControllerRef.CurrentLevel))
		{
			isWorldSelectableNow = false;
		}
		worldSelectButton.interactable = isWorldSelectableNow;
	}
}
