/*
 * Shows the details for whatever the info panel reports as selected. Awake creates twelve
 * per-world placemat sets, gives each medal the rank matching its index and hands the target-value
 * texts to the best-value display. With no selection the contents are hidden. A world box shows
 * the world name and that world's placemats without stats. A challenge tile shows the stats,
 * earned medals and target values, highlights the challenge's levels and dims the panel if the
 * tile is locked. PositionAndScalePlacematsGO fits the selected world's placemats into the display
 * rect; it runs after each selection change and whenever the info panel changes width.
 */
using UnityEngine;


public class ChallengesMenu_MapPreview : MonoBehaviour
{
	[SerializeField] CanvasGroup canvasGroup;
	[SerializeField] ChallengeMedal[] cm_targetMedals;
	[SerializeField] ChallengeNameDisplay nameDisplay;
	[SerializeField] ChallengesMenu_BestValueText bestValueText;
	[SerializeField] FormattedDecimalTexts[] fdt_targetValues;
	[SerializeField] GameObject go_contents;
	[SerializeField] GameObject go_worldPlacemats;
	[SerializeField] GameObject go_stats;

	[SerializeField] UnityEngine.UI.Image i_finishLineIcon;


	[SerializeField] RectTransform rt_levelsDisplayBounds;

	[SerializeField] RectTransform rectTransform;

	private UnityEngine.EventSystems.EventSystem currentEventSystem { get { return UnityEngine.EventSystems.EventSystem.current; } }
	ChallengesMenu_WorldLevelPlacemats[] worldPlacemats;
	GameObject currentlySelectedGO;
	GameObject pcurrentlySelectedGO;
	/// <summary>
	/// A value of -1 means no world is selected and skips the placemat indexing that uses this
	/// value.
	/// </summary>
	int currentlySelectedWorldIndex = -1;




	private void Awake()
	{
		// Twelve world slots are created, so any world index arriving from a box or challenge must
		// be between 0 and 11.
		this.worldPlacemats = new ChallengesMenu_WorldLevelPlacemats[12];
		for (int worldIndex = 0; worldIndex < worldPlacemats.Length; worldIndex++)
		{
			this.worldPlacemats[worldIndex] = (new GameObject()).AddComponent<ChallengesMenu_WorldLevelPlacemats>();
			this.worldPlacemats[worldIndex].Initialize(this.go_worldPlacemats, worldIndex);
		}

		for(int i=0;i<cm_targetMedals.Length;i++)
		{
			// Medal i receives rank (ChallengeRank)i, so the medals must be ordered in the same
			// sequence as the enum.
			this.cm_targetMedals[i].SetRank((ChallengeRank)i);
		}

		this.bestValueText.Initialize(fdt_targetValues);
	}

	void UpdateLevelPlacemats(int _worldIndex, Challenge challenge)
	{
		this.currentlySelectedWorldIndex = _worldIndex;
		
		// Every world's placemats are hidden before the selected world's set is shown, so at most
		// one set is visible.
		for (int worldIndex = 0; worldIndex < worldPlacemats.Length; worldIndex++)
		{
			this.worldPlacemats[worldIndex].gameObject.SetActive(false);
		}

		if (this.currentlySelectedWorldIndex >= 0)
		{
			this.worldPlacemats[currentlySelectedWorldIndex].gameObject.SetActive(true);
			this.worldPlacemats[currentlySelectedWorldIndex].UpdateVisuals(challenge);
		}

		PositionAndScalePlacematsGO();
	}

	public void PositionAndScalePlacematsGO()
	{
		if (this.currentlySelectedWorldIndex >= 0)
		{
			Rect bounds_levels = this.worldPlacemats[this.currentlySelectedWorldIndex].BoundsRectPlayableLevels;
			Rect bounds_placematContainer = this.rt_levelsDisplayBounds.rect;
			// The scale comes from GameMathUtils.GetMinRectScale applied to the world's
			// playable-level bounds and the display rect; the container is then moved to the
			// display rect's anchored position.
			float scale = GameMathUtils.GetMinRectScale(bounds_levels, bounds_placematContainer);
			this.go_worldPlacemats.transform.localScale = Vector3.one * scale;
			this.go_worldPlacemats.transform.localPosition = new Vector3(rt_levelsDisplayBounds.anchoredPosition.x, rt_levelsDisplayBounds.anchoredPosition.y, 0);
		}
	}

	public void OnNoChallengesSelected()
	{
		this.go_contents.SetActive(false);
		this.currentlySelectedWorldIndex = -1;
	}

	public void OnWorldBoxSelected(ChallengesMenu_WorldBox worldBox)
	{
		int worldIndex = worldBox.WorldIndex;
		go_contents.SetActive(true);
		// A world box has no single challenge, so the medal and target-value stats are hidden.
		go_stats.SetActive(false);

		this.nameDisplay.SetWorldText(worldIndex);

		UpdateLevelPlacemats(worldIndex, null);
	}
	
	public void OnChallengeTileSelected(ChallengesMenu_ChallengeTile challengeTile)
	{
		Challenge challenge = challengeTile.MyChallenge;
		int worldIndex = challenge.WorldIndex;
		bool isTimeChallenge = ChallengesManager.IsTimeChallenge(challenge);


		go_contents.SetActive(true);
		go_stats.SetActive(true);

		this.nameDisplay.SetChallengeText(challenge);

		this.bestValueText.OnChallengeSelected(challenge);
		
		// The loop runs over the target-value texts but also indexes the medals with i, so
		// cm_targetMedals needs at least as many entries as fdt_targetValues.
		for (int i = 0; i < fdt_targetValues.Length; i++)
		{
			bool isEarned = challenge.EarnedRank(i);
			this.cm_targetMedals[i].SetIsEarned(isEarned);
			fdt_targetValues[i].UpdateText(challenge.TargetValues[i], isTimeChallenge);
		}

		UpdateLevelPlacemats(worldIndex, challenge);

		// A locked tile's details are drawn at 30% opacity.
		this.canvasGroup.alpha = challengeTile.IsTileLocked ? 0.30f : 1f;
	}
}
