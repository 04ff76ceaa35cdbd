/*
 * On open, makes the next-challenge button interactable only if the challenges manager reports a
 * next challenge after the current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_ChallengeModeResults : BaseMenu_Game
{
	[SerializeField] private Button b_nextChallenge;

	public override void Open()
	{
		base.Open();

		b_nextChallenge.interactable = GameManagers.Instance.ChallengesManager.IsNextChallengeAvailable(ChallengeModeController.CurrentChallenge);
	}
}
