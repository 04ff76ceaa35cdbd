/*
 * Represents one world's box in the challenges menu, which morphs between a small tile in the
 * all-worlds grid and a large single-world view. Initialize builds a column icon for each
 * available challenge type and a row for each track challenge, then precomputes the start and end
 * rects of the box, the header and the icons for both views. OnMenuSetViewState chooses the
 * world-view target: the selected box expands to its own large rect, and every other box is pushed
 * away from it and faded out. UpdateVisualsFromLoc then blends position, size and alpha by a 0..1
 * location and passes the same values to the rows.
 */
using UnityEngine;

public class ChallengesMenu_WorldBox : MonoBehaviour
{
	[SerializeField] private GameObject challengeRowPrefab;
	ChallengesMenu_ChallengeRow[] challengeRows;

	[SerializeField] private GameObject[] gos_colTypeIconPrefabs;
	[SerializeField] private GameObject go_colTypeIcons;
	private UnityEngine.UI.Graphic[] myGraphics;
	UnityEngine.UI.Image[] is_colTypeIcons;
	/// <summary>
	/// Column icons are white at 80/255 alpha, and this alpha is multiplied by the row-text alpha
	/// when applied.
	/// </summary>
	Color c_colTypeIcons = new Color(1f, 1f, 1f, 80f / 255);

	[SerializeField] private UnityEngine.UI.Image i_lockedOverlay;
	[SerializeField] private UnityEngine.UI.Selectable mySelectable;
	[SerializeField] private UnityEngine.UI.Text t_worldNameHeader;
	[SerializeField] private int worldIndex;
	private bool isLocked;
	/// <summary>
	/// These are the colours of the child graphics that existed when Awake ran; they let alpha be
	/// scaled repeatedly without losing the original values.
	/// </summary>
	private Color[] myGraphicsColors;

	/// <summary>
	/// This is 1 for the box selected in world view and 0 for the others; it is the alpha reached
	/// as the location approaches 1.
	/// </summary>
	private float alphaTarget_worldView;


	Rect r_worldNameHeader_allWorlds = new Rect(12f, -10f, 100f, 52f);
	Rect r_worldNameHeader_world     = new Rect(27f, -22f, 160f, 86f);
	Rect r_allWorlds;
	Rect r_world_me;
	Rect r_worldTarget;

	Rect[] r_colTypeIcons_allWorlds;
	Rect[] r_colTypeIcons_world;

	RectTransform rectTransform;


	public bool IsLocked { get { return this.isLocked; } }
	public int WorldIndex { get { return this.worldIndex; } }

	public ChallengesMenu_ChallengeRow GetChallengeRow(int index)
	{
		return challengeRows[index];
	}
	/// <summary>
	/// The search is linear and returns the first row whose track set has the given name, or null
	/// if none matches.
	/// </summary>
	public ChallengesMenu_ChallengeRow GetChallengeRow(string name)
	{
		foreach(ChallengesMenu_ChallengeRow row in challengeRows)
		{
			if (row.MyChallengeTrackSet.Name == name)
			{
				return row;
			}
		}
		return null;
	}


	


	/// <summary>
	/// These functions map column and row numbers to layout positions, and fractional values are
	/// allowed. For example, GetPosCol_allWorlds(2) = 60 and GetPosRow_world(1) = -150.
	/// </summary>
	public static float GetPosCol_allWorlds(float _col)
	{
		return -5f + _col * 25f + 15;
	}
	public static float GetPosCol_world(float _col)
	{
		return 5f + _col * 72f + 30;
	}
	public static float GetPosRow_allWorlds(float _row)
	{
		return -50f - _row * 26;
	}
	public static float GetPosRow_world(float _row)
	{
		return -94f - _row * 56;
	}



	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();

		this.myGraphics = gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>();
		this.myGraphicsColors = new Color[this.myGraphics.Length];
		for (int i = 0; i < myGraphics.Length; i++)
		{
			myGraphicsColors[i] = this.myGraphics[i].color;
		}
	}

	public void Initialize(WorldChallenges _worldChallenges, bool _isLocked)
	{
		rectTransform = GetComponent<RectTransform>(); // the menu initializes its boxes from its own Awake, which may come before theirs
		this.isLocked = _isLocked;


		int numChallengeTypes = GameManagers.Instance.ChallengesManager.AvailableChallengeTypes.Count;
		int numChallenges = _worldChallenges.trackChallenges.Count;




		is_colTypeIcons = new UnityEngine.UI.Image[numChallengeTypes];
		for(int i=0;i< is_colTypeIcons.Length;i++)
		{
			ChallengeTypes challengeType = GameManagers.Instance.ChallengesManager.AvailableChallengeTypes[i];
			// The prefab is chosen by the enum value of the challenge type, not by the loop index,
			// so gos_colTypeIconPrefabs must have an entry for every type value in use.
			GameObject prefab = this.gos_colTypeIconPrefabs[(int)challengeType];
			is_colTypeIcons[i] = GameObject.Instantiate(prefab).GetComponent<UnityEngine.UI.Image>();
			this.is_colTypeIcons[i].transform.SetParent(this.go_colTypeIcons.transform);
			this.is_colTypeIcons[i].transform.localScale = Vector3.one;
			this.is_colTypeIcons[i].transform.localPosition = Vector3.zero;
		}


		// The small rect starts at the box's current anchored position, so the grid layout must
		// already be in place. Its height uses the row one past the last: with 4 challenges,
		// |GetPosRow_allWorlds(5)| - 9 = 171.
		r_allWorlds = new Rect(rectTransform.anchoredPosition, new Vector2(rectTransform.sizeDelta.x, Mathf.Abs(GetPosRow_allWorlds(numChallenges+1)) - 9));
		// The large rect has a fixed origin and width. With 4 challenges its height is
		// |GetPosRow_world(5)| - 30 = 344.
		r_world_me  = new Rect(-150, -150, 340, Mathf.Abs(GetPosRow_world(numChallenges+1)) - 30);


		r_colTypeIcons_allWorlds = new Rect[numChallengeTypes];
		r_colTypeIcons_world     = new Rect[numChallengeTypes];

		// A row value of -0.7 places the icon header above row 0; in world view
		// GetPosRow_world(-0.7) is about -54.8.
		float posRow = -0.7f;
		for(int i=0;i< numChallengeTypes;i++)
		{
			r_colTypeIcons_world[i] = new Rect();
			r_colTypeIcons_world[i].position = new Vector2(GetPosCol_world(i), GetPosRow_world(posRow));
			r_colTypeIcons_world[i].size = is_colTypeIcons[i].rectTransform.sizeDelta;

			r_colTypeIcons_allWorlds[i] = new Rect();
			r_colTypeIcons_allWorlds[i].position = new Vector2(GetPosCol_allWorlds(i), GetPosRow_allWorlds(posRow));
			// In the all-worlds grid the icons are 40% of their prefab size.
			r_colTypeIcons_allWorlds[i].size = r_colTypeIcons_world[i].size * 0.4f;
		}



		// The header text uses the serialized worldIndex, not anything taken from
		// _worldChallenges.
		this.t_worldNameHeader.text = GameProperties.GetWorldNamePlayerFacing(worldIndex);

		//Fill out our rows!
		this.challengeRows = new ChallengesMenu_ChallengeRow[numChallenges];
		ChallengeTrackSet lastChallenges = null;
		for (int i = 0; i < this.challengeRows.Length; i++)
		{
			ChallengesMenu_ChallengeRow row = GameObject.Instantiate(challengeRowPrefab).GetComponent<ChallengesMenu_ChallengeRow>();
			row.gameObject.name = "Row" + i;
			row.transform.SetParent(this.transform);
			row.transform.localScale = Vector3.one;

			// Each row also receives the previous track set, which is null for the first row.
			row.Initialize(_worldChallenges.trackChallenges[i], lastChallenges, this.isLocked, i);

			challengeRows[i] = row;
			lastChallenges = _worldChallenges.trackChallenges[i];
		}


		this.i_lockedOverlay.enabled = this.isLocked;
		// The overlay is moved to the last sibling so that it draws above the rows that were just
		// added.
		this.i_lockedOverlay.transform.SetAsLastSibling();
	}

	void SetContentsInteractable(bool _interactable)
	{
		// A locked world's rows stay non-interactable whatever the caller asks for.
		if (this.isLocked)
			_interactable = false;
		
		for(int i=0;i<this.challengeRows.Length;i++)
		{
			this.challengeRows[i].OnWorldBoxSetInteractable(_interactable);
		}
	}

	void ApplyAlphas(float _myGraphicsAlphas, float _rowsTextsAlpha)
	{
		for (int i = 0; i < this.myGraphics.Length; i++)
		{
			GameUtils.SetUIGraphicColorWithCompoundAlpha(this.myGraphics[i], this.myGraphicsColors[i], _myGraphicsAlphas);
		}
		for (int i = 0; i < this.is_colTypeIcons.Length; i++)
		{
			GameUtils.SetUIGraphicColorWithCompoundAlpha(this.is_colTypeIcons[i], this.c_colTypeIcons, _rowsTextsAlpha);
		}
	}

	public void OnMenuSetViewState(Menu_ChallengeModeMenu.ViewStates _viewState, int worldIndexSelected, Vector2 boxSelectedPos)
	{
		if (_viewState == Menu_ChallengeModeMenu.ViewStates.AllWorlds)
		{
			this.mySelectable.interactable = true;
			SetContentsInteractable(false);
		}
		else // World view (show single box that's big)
		{
			this.mySelectable.interactable = false;
			if (worldIndexSelected == this.WorldIndex)
			{
				SetContentsInteractable(true);
				r_worldTarget = r_world_me;
				alphaTarget_worldView = 1;
			}
			else
			{
				// The offset runs from this box toward the selected one, and the target lies 1.4
				// times that offset in the opposite direction. A box at (0,0) with the selection
				// at (100,0) heads to (-140,0).
				Vector2 vectorTowards = (boxSelectedPos - this.r_allWorlds.position);
				r_worldTarget = new Rect(this.r_allWorlds.position - vectorTowards * 1.4f, r_world_me.size);
				alphaTarget_worldView = 0;
				SetContentsInteractable(false);
			}
		}
	}

	public void UpdateVisualsFromLoc(float loc)
	{
		rectTransform.anchoredPosition = Vector2.Lerp(r_allWorlds.position, r_worldTarget.position, loc);
		rectTransform.sizeDelta = Vector2.Lerp(r_allWorlds.size, r_worldTarget.size, loc);

		// The alpha factor reaches 1 at a location of about 0.71, and Mathf.Lerp clamps, so fading
		// ends before the motion does. At 0.5 the factor is 0.7: the selected box has graphics at
		// 1 and row texts at 0.7, and the other boxes have graphics at 0.3 and row texts at 0.
		float alpha_fromLoc = loc * 1.4f;
		float alpha_myGraphics = Mathf.Lerp(1, alphaTarget_worldView, alpha_fromLoc);
		float alpha_rowsTexts =  Mathf.Lerp(0, alphaTarget_worldView, alpha_fromLoc);
		this.ApplyAlphas(alpha_myGraphics, alpha_rowsTexts);
		

		t_worldNameHeader.rectTransform.anchoredPosition = Vector2.Lerp(r_worldNameHeader_allWorlds.position, r_worldNameHeader_world.position, loc);
		t_worldNameHeader.rectTransform.sizeDelta = Vector2.Lerp(r_worldNameHeader_allWorlds.size, r_worldNameHeader_world.size, loc);

		for (int col = 0; col < is_colTypeIcons.Length; col++)
		{
			is_colTypeIcons[col].rectTransform.anchoredPosition = Vector2.Lerp(r_colTypeIcons_allWorlds[col].position, r_colTypeIcons_world[col].position, loc);
			is_colTypeIcons[col].rectTransform.sizeDelta = Vector2.Lerp(r_colTypeIcons_allWorlds[col].size, r_colTypeIcons_world[col].size, loc);
		}


		//Update visuals of the challenges
		for (int i = 0; i < this.challengeRows.Length; i++)
		{
			// Rows receive the same location and alphas, so they animate in step with the box.
			this.challengeRows[i].UpdateVisualsFromLoc(loc, alpha_myGraphics, alpha_rowsTexts);
		}
	}


}
