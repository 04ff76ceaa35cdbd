/*
 * Runs a challenge menu with two views: all worlds, and one world's challenge tiles. Awake removes
 * locked hidden world boxes, sets up the rest, opens, and either returns to the last played
 * challenge or shows all worlds. A view change sets a 0/1 target that FixedUpdate eases toward,
 * driving the world boxes and the info panel. Submitting a box opens its world and submitting a
 * tile plays its challenge. Cancel first leaves the world view, then moves focus to the back
 * button, then loads the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Menu_ChallengeModeMenu : BaseMenu
{
	/// <summary>
	/// Cast to float, these values are the transition targets: AllWorlds is 0 and World is 1.
	/// </summary>
	public enum ViewStates { AllWorlds, World }

	[SerializeField] private List<ChallengesMenu_WorldBox> worldChallengesBoxes;

	private int worldIndexSelected;
	private ViewStates viewState;

	private float vsLoc; // from 0 to 1: from AllWorlds view to World view
	private float vsLocTarget; // from 0 to 1: from AllWorlds view to World view

	[SerializeField] private Camera cameraRef;
	[SerializeField] private ChallengesMenu_InfoPanel infoPanel;
	[SerializeField] private ChallengesMenu_SelectionHighlight selectionHighlight;
	[SerializeField] private FullScrim fullScrimRef;
	[SerializeField] private GameBackground gameBackground;
	[SerializeField] private GameObject go_backButton;

	private MainMenuSong mainMenuSongRef;

	private EventSystem currentEventSystem { get { return EventSystem.current; } }

	/// <summary>
	/// Matches on each box's WorldIndex rather than list position, because hidden boxes are removed
	/// from the list.
	/// </summary>
	private ChallengesMenu_WorldBox GetWorldChallengeBox(int worldIndex)
	{
		foreach (ChallengesMenu_WorldBox box in worldChallengesBoxes)
		{
			if (box.WorldIndex == worldIndex)
			{
				return box;
			}
		}
		return null;
	}

	protected override void Awake()
	{
		Time.timeScale = 1;

		// Remove locked worldboxes if appropriate
		for (int i = worldChallengesBoxes.Count - 1; i >= 0; i--)
		{
			if (worldChallengesBoxes[i] != null)
			{
				int worldIndex = worldChallengesBoxes[i].WorldIndex;
				bool isWorldLocked = !GameManagers.Instance.DataManager.HasEverReachedWorldEnd(worldIndex);

				bool shouldSkipWorld = isWorldLocked && GameProperties.GetIsWorldHidden(worldIndex);
				if (shouldSkipWorld)
				{
					DestroyImmediate(worldChallengesBoxes[i].gameObject);
					worldChallengesBoxes.RemoveAt(i);
					continue;
				}

				// Set up the worldboxes
				worldChallengesBoxes[i].Initialize(GameManagers.Instance.ChallengesManager.GetWorldChallenges(worldIndex), isWorldLocked);
			}
		}

		// base.Awake picks the default selection through the override below, then deactivates the
		// menu; Open activates it again.
		base.Awake();

		Open();

		if (ChallengeModeController.LastPlayedChallenge != null)
		{
			int worldIndex = ChallengeModeController.LastPlayedChallenge.WorldIndex;
			worldIndex = Mathf.Max(0, worldIndex);

			SelectWorldBox(GetWorldChallengeBox(worldIndex));
			SetSelectedGameObject(GetDefaultSelectedGameObject());

			// Jumps straight to the target so the restored world view appears with no transition.
			vsLoc = vsLocTarget;
			UpdateAllComponentsFromVSLoc();
		}
		else
		{
			SetViewState(ViewStates.AllWorlds, 1);
		}
	}

	void Start()
	{
		SetBackgroundForMenu();
		mainMenuSongRef = GameObject.FindObjectOfType<MainMenuSong>();
		mainMenuSongRef.SetPercussionTrackMuted(false);
	}

	private void SetBackgroundForMenu()
	{
		gameBackground.SetBackgroundForMenu(BGTheme.ChallengeModeMenu);
	}

	protected override GameObject GetDefaultSelectedGameObject()
	{
		Challenge challenge = ChallengeModeController.LastPlayedChallenge;
		GameObject defaultSelectedGO = base.GetDefaultSelectedGameObject();
		if (challenge != null)
		{
			// Follows world box, then the row by track name, then the tile by challenge type.
			defaultSelectedGO = GetWorldChallengeBox(challenge.WorldIndex).GetChallengeRow(challenge.TrackName).GetTileGO(challenge.Type);
		}

		return defaultSelectedGO;
	}

	private void SelectWorldBox(ChallengesMenu_WorldBox worldBox)
	{
		SetViewState(ViewStates.World, worldBox.WorldIndex);

		SetSelectedGameObject(worldBox.GetChallengeRow(0).GetFirstTileGO()); // we want the top-left tile of the selected world
	}

	private void SetViewState(ViewStates _viewState, int _worldIndexSelected)
	{
		worldIndexSelected = _worldIndexSelected;
		viewState = _viewState;

		// The chosen box's anchored position is passed to every box along with the new view state.
		Vector2 selectedWorldBoxLoc = GetWorldChallengeBox(worldIndexSelected).GetComponent<RectTransform>().anchoredPosition;

		// For each menu, set the view state:
		for (int i = 0; i < worldChallengesBoxes.Count; i++)
		{
			worldChallengesBoxes[i].OnMenuSetViewState(viewState, worldIndexSelected, selectedWorldBoxLoc);
		}

		// selection
		if (viewState == ViewStates.AllWorlds)
		{
			SetSelectedGameObject(GetWorldChallengeBox(worldIndexSelected).gameObject);
		}

		// Boxes are refreshed with the current location before the new target is set; FixedUpdate
		// then eases toward it. In the World view the caller sets the selection.
		UpdateAllComponentsFromVSLoc();
		vsLocTarget = (float)viewState;
	}

	public void OnBackButtonClicked()
	{
		switch (viewState)
		{
			case ViewStates.AllWorlds:
				OpenMainMenuScene();
				break;
			case ViewStates.World:
				Cancel();
				break;
		}
	}

	public void PlayChallenge(Challenge _challenge)
	{
		ChallengeModeController.SetCurrentChallenge(_challenge);
		OpenGameplayScene();
	}

	private void OpenMainMenuScene()
	{
		ChallengeModeController.NullifyCurrentChallenge();
		OpenScene("MainMenuScene");
	}

	private void OpenGameplayScene()
	{
		// Only going to gameplay destroys the menu song; going back to the main menu keeps it.
		mainMenuSongRef.DestroySelf();
		OpenScene("GameScene");
	}

	private void OpenScene(string sceneName)
	{
		StartCoroutine(OpenSceneWithLoadingFeedbackCoroutine(sceneName));
	}

	private IEnumerator OpenSceneWithLoadingFeedbackCoroutine(string sceneName)
	{
		// Waits one frame so the black scrim is drawn before the load begins.
		fullScrimRef.Show(Color.black, 0.5f, true);
		yield return null;
		SceneManager.LoadScene(sceneName);
	}

	protected override void OnSetSelectedGameObject(GameObject selectedGO)
	{
		selectionHighlight.UpdateSelection(selectedGO);
	}

	protected override void Cancel()
	{
		base.Cancel();

		if (viewState == ViewStates.World)
		{
			SetViewState(ViewStates.AllWorlds, worldIndexSelected);
		}
		else if (viewState == ViewStates.AllWorlds)
		{
			// First move the selection to the back button; cancelling again leaves the menu
			if (CurrentlySelectedGameObject() != go_backButton)
			{
				SetSelectedGameObject(go_backButton);
			}
			else
			{
				OpenMainMenuScene();
			}
		}
	}

	protected override void OnSubmittedCurrentlySelectedGO(GameObject submittedGO)
	{
		// World boxes are checked before tiles. Other selectables, such as the back button, are
		// already handled by their own submit event.
		if (submittedGO.GetComponent<ChallengesMenu_WorldBox>() != null)
		{
			OnWorldBoxClicked(submittedGO.GetComponent<ChallengesMenu_WorldBox>());
		}
		else if (submittedGO.GetComponent<ChallengesMenu_ChallengeTile>() != null)
		{
			OnChallengeTileClicked(submittedGO.GetComponent<ChallengesMenu_ChallengeTile>());
		}
	}

	private void OnWorldBoxClicked(ChallengesMenu_WorldBox box)
	{
		if (!box.IsLocked)
		{
			SelectWorldBox(box);
		}
	}

	public void OnChallengeTileClicked(ChallengesMenu_ChallengeTile tile)
	{
		if (!tile.IsTileLocked)
		{
			PlayChallenge(tile.MyChallenge);
		}
	}

	protected override void Update()
	{
		// Refreshes the input manager before base.Update reads movement and buttons this frame.
		GameManagers.Instance.InputManager.DependentFlexibleUpdate();

		base.Update();
	}

	private void FixedUpdate()
	{
		// Update view-transition stuff.
		if (vsLoc != vsLocTarget)
		{
			// Each fixed step closes 1/14 of the gap, so the speed follows the fixed timestep
			// rather than the frame rate. Example: from 0 toward 1, the first step reaches about
			// 0.071, and it snaps once within 0.001.
			vsLoc += (vsLocTarget - vsLoc) / 14f;
			if (Mathf.Abs(vsLoc - vsLocTarget) < .001f)
			{
				// Snap to target
				vsLoc = vsLocTarget;
			}
			UpdateAllComponentsFromVSLoc();
		}
	}

	private void UpdateAllComponentsFromVSLoc()
	{
		// One eased value is shared by every box and the info panel, so they move in step.
		float vsLocEased = GameMathUtils.EaseInOutQuad(vsLoc);
		for (int i = 0; i < worldChallengesBoxes.Count; i++)
		{
			worldChallengesBoxes[i].UpdateVisualsFromLoc(vsLocEased);
		}
		infoPanel.UpdateWidthFromViewStateLoc(vsLocEased);
	}
}
