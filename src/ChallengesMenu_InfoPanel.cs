/*
 * Each frame this reads the EventSystem's selected object, and when it differs from the previous
 * frame's, forwards a world-box, challenge-tile or nothing-selected notification to both the map
 * preview and the friends leaderboard. The reset-level button steps through the panel objects,
 * showing exactly one at a time. An outside caller drives the panel width through a 0..1
 * view-state location, after which the map preview re-fits its placemats to the new size.
 */
using UnityEngine;

public class ChallengesMenu_InfoPanel : MonoBehaviour
{
	[SerializeField] private ChallengesMenu_LeaderboardFriends leaderboardFriends;
	[SerializeField] private ChallengesMenu_MapPreview          mapPreview;
	[SerializeField] private GameObject[] gos_panels;

	[SerializeField] private RectTransform rectTransform;
	const float width_allWorldsView = 390f;
	const float width_worldView = 512f;



	private UnityEngine.EventSystems.EventSystem currentEventSystem { get { return UnityEngine.EventSystems.EventSystem.current; } }
	int activePanelIndex;
	GameObject currentlySelectedGO;
	/// <summary>
	/// Holds last frame's selection so that a change can be detected by comparing it with
	/// currentlySelectedGO.
	/// </summary>
	GameObject pcurrentlySelectedGO;



	private void Start()
	{
		SetActivePanel(0);
	}
	void CycleActivePanel()
	{
		SetActivePanel(activePanelIndex + 1);
	}
	void SetActivePanel(int _activePanelIndex)
	{
		this.activePanelIndex = _activePanelIndex;
		// Only one array length is added or subtracted: with 3 panels, 3 wraps to 0 and -1 wraps
		// to 2.
		if (activePanelIndex < 0)
			activePanelIndex += this.gos_panels.Length;
		if (activePanelIndex >= this.gos_panels.Length)
			activePanelIndex -= this.gos_panels.Length;
		for (int i = 0; i < this.gos_panels.Length; i++)
		{
			gos_panels[i].SetActive(activePanelIndex == i);
		}
	}

	void OnCurrentlySelectedGOChanged()
	{
		ChallengesMenu_ChallengeTile tile = null;
		ChallengesMenu_WorldBox box = null;
		if (currentlySelectedGO != null)
		{
			tile = this.currentlySelectedGO.GetComponent<ChallengesMenu_ChallengeTile>();
			box = this.currentlySelectedGO.GetComponent<ChallengesMenu_WorldBox>();
		}
		// The world box is tested before the tile, so an object carrying both components is
		// handled as a world box.
		if (box != null)
			OnWorldBoxSelected(box);
		else if (tile != null)
			OnChallengeTileSelected(tile);
		else
			OnNoChallengesSelected();
	}

	void OnNoChallengesSelected()
	{
		this.mapPreview.OnNoChallengesSelected();
		this.leaderboardFriends.OnNoChallengesSelected();
	}

	void OnWorldBoxSelected(ChallengesMenu_WorldBox worldBox)
	{
		this.mapPreview.OnWorldBoxSelected(worldBox);
		this.leaderboardFriends.OnWorldBoxSelected(worldBox);
	}
	
	void OnChallengeTileSelected(ChallengesMenu_ChallengeTile challengeTile)
	{
		this.mapPreview.OnChallengeTileSelected(challengeTile);
		this.leaderboardFriends.OnChallengeTileSelected(challengeTile);
	}

	void Update()
	{
		CheckIfChallengeSelectedChanged();

		RegisterButtonInput();
	}

	void CheckIfChallengeSelectedChanged()
	{
		if (currentEventSystem != null)
			currentlySelectedGO = currentEventSystem.currentSelectedGameObject;
		else
			currentlySelectedGO = null;

		// Listeners are notified only on a change, not every frame; a null selection counts as a
		// change, which sends the nothing-selected case.
		if (currentlySelectedGO != pcurrentlySelectedGO)
		{
			OnCurrentlySelectedGOChanged();
		}
		pcurrentlySelectedGO = currentlySelectedGO;
	}


	void RegisterButtonInput()
	{
		if (GameManagers.Instance.InputManager.GetButtonDown_ResetLevel())
		{
			CycleActivePanel();
		}
	}

	public void UpdateWidthFromViewStateLoc(float _loc)
	{
		// A loc of 0 gives 390, 1 gives 512 and 0.5 gives 451. The placemats are re-fitted
		// afterwards because the display area inside the panel may have changed size.
		this.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(width_allWorldsView, width_worldView, _loc), this.rectTransform.sizeDelta.y);
		this.mapPreview.PositionAndScalePlacematsGO();
	}



}
