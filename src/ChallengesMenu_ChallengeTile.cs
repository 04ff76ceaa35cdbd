/*
 * Shows one challenge as a selectable tile in the challenges menu, with a medal at the challenge's
 * best rank. Initialize must run first: it parents the tile, works out its column positions,
 * applies the starting layout, sets the medal and whether the tile can be selected, and stores
 * each child Graphic's base color. A single 0–1 factor then drives ApplyPositionScaleLoc, which
 * blends between the all-worlds layout and the single-world layout, while ApplyAlpha fades the
 * tile. Clicks go to the challenge mode menu found in the scene.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ChallengesMenu_ChallengeTile : Selectable
{
	[SerializeField]
	private ChallengeMedal medal;

	[SerializeField]
	private RectTransform rectTransform;

	private Graphic[] myGraphics;

	private bool isTileLocked;

	private Color[] myGraphicsColors;



 
	Vector2 pos_allWorlds;

	Vector2 pos_world;

	public bool IsTileLocked {
		get 
		{
			return this.isTileLocked;
		}
	}

	private Challenge myChallenge;
	public Challenge MyChallenge {
		get {
			return this.myChallenge;
		}
	}

 
	public void Initialize ( Transform _parentTransform, Challenge _myChallenge, bool _isWorldBoxLocked, bool _isTileLocked, int _col)
	{
		this.myChallenge = _myChallenge;
		this.isTileLocked = _isTileLocked;

		this.name = "Tile_" + this.myChallenge.Type.ToString();

		this.transform.SetParent (_parentTransform);
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;

		// Only x depends on the column; y stays 0 in both layouts.
		pos_allWorlds = new Vector2(ChallengesMenu_WorldBox.GetPosCol_allWorlds( _col), 0);
		pos_world = new Vector2(ChallengesMenu_WorldBox.GetPosCol_world( _col), 0);
		// A factor of 0 starts the tile in the all-worlds layout.
		ApplyPositionScaleLoc (0);

		this.medal.SetRank (this.myChallenge.BestRank);
		this.medal.UpdateAlphaFromChallengeTileIsLocked (this.isTileLocked);

		this.OnWorldBoxSetInteractable (!_isWorldBoxLocked);


		// Colors are stored after the medal update, so ApplyAlpha fades from whatever colors the
		// medal set.
		myGraphics = this.gameObject.GetComponentsInChildren <Graphic>();
		myGraphicsColors = new Color[myGraphics.Length];
		for (int i = 0; i < myGraphics.Length; i++) {
			myGraphicsColors [i] = myGraphics [i].color;
		}
	}


	public void ApplyAlpha (float _alpha)
	{
		for (int i = 0; i < myGraphics.Length; i++) {
			GameUtils.SetUIGraphicColorWithCompoundAlpha (myGraphics[i], myGraphicsColors[i], _alpha);
		}
	}

	public void ApplyPositionScaleLoc (float _loc)
	{
		this.rectTransform.anchoredPosition = Vector2.Lerp (pos_allWorlds, pos_world, _loc);

		// A factor of 0 gives scale 1, 0.5 gives 1.5, and 1 gives 2.
		float scale = Mathf.Lerp (1.0f, 2.0f, _loc);
		this.medal.transform.localScale = Vector3.one * scale;
	}
		
	public void OnWorldBoxSetInteractable (bool _isWorldBoxInteractable)
	{
		this.interactable = _isWorldBoxInteractable;
	}


	/// <summary>
	/// Action is put in here instead of directly on the button, in case I want to implement clickable medals (direct world/rank selection)
	/// </summary>
	public void OnClicked ()
	{
		Menu_ChallengeModeMenu menu = FindObjectOfType <Menu_ChallengeModeMenu>();
		menu.OnChallengeTileClicked (this);
	}

}
