/*
 * Builds a level's map view of star props and street lines. Both are created lazily, the first
 * time they are allowed to show and have a positive alpha. InitializeBasics must run first,
 * because every other path reads the level through levelRef. ShowAll and HideAll set the may-show
 * flags, and SetAlphas drives the fades. Each Maybe-initialize call builds its content on the
 * first call that qualifies. Street lines keep their base colors in a parallel list, so alpha and
 * thickness changes, including those the camera event pushes, can be reapplied without losing each
 * line's own alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelFacade : MonoBehaviour
{
	[SerializeField] private GameObject propsLayerGO;
	[SerializeField] private GameObject streetLinesLayerGO;

	/// <summary>
	/// Secret levels show content only after the player has been there; other levels can always
	/// show it.
	/// </summary>
	private bool CanShowContent { get { return !ld.isSecretLevel || levelRef.HasPlayerBeenHere; } }
	private LevelData ld { get { return levelRef.LevelDataRef; } }
	/// <summary>
	/// Indexed in step with streetLines: entry i is line i's base color, from which every alpha
	/// change is recomputed.
	/// </summary>
	private List<Color> streetLinesColors;

	private List<StarFacade> starFacades;
	private List<SpriteLine> streetLines;

	/// <summary>
	/// Each flag is set once its content is built, which keeps that content from being built twice.
	/// </summary>
	private bool didInitializeProps;
	private bool didInitializeStreets;
	private bool mayShowProps;
	private bool mayShowStreets;
	private float masterAlpha;

	private float facadeStreetsAlpha;
	private float streetsThickness = 2f;
	private float streetsAlphaBump;
	private float streetsMasterAlpha;

	private BGTheme bgTheme;
	private Level levelRef;

	public void InitializeBasics(Level _levelRef)
	{
		levelRef = _levelRef;

		bgTheme = Colors.GetBGTheme(levelRef.WorldIndex);
	}

	void OnDestroy()
	{
		GameManagers.Instance.EventManager.CameraChangedStreetDisplayPropertiesEvent -= OnCameraChangedStreetDisplayProperties;
	}

	/// <summary>
	/// Builds one star prop for each star in the level data, with its collected state read from
	/// saved star statuses. When CanShowContent is false nothing is built and didInitializeProps
	/// stays false, so a later call tries again.
	/// </summary>
	void InitializeProps()
	{
		if (CanShowContent)
		{
			starFacades = new List<StarFacade>();

			for (int i = 0; i < ld.starDatas.Count; i++)
			{
				int starIndex = i;
				bool isCollected = GameManagers.Instance.DataManager.starStatuses.GetIsCollected(levelRef.WorldIndex, levelRef.LevelKey, starIndex);
				AddStarFacade(ld.starDatas[i], isCollected);
			}

			didInitializeProps = true;
		}
	}

	/// <summary>
	/// Builds lines for regular, moving and one-way streets, plus half-links toward linked levels.
	/// Secret streets that have never been lit are skipped. Unlike props, this does not check
	/// CanShowContent.
	/// </summary>
	void InitializeStreets()
	{
		streetLines = new List<SpriteLine>();
		streetLinesColors = new List<Color>();
		
		for (int i = 0; i < ld.streetDatas.Count; i++)
		{
			StreetData sd = ld.streetDatas[i];
			
			if (sd.isSecretStreet && !sd.hasEverBeenLit)
				continue;
			
			// Later checks override earlier ones, so the secret color beats exclude-player, which
			// beats exclude-enemy. For example, a secret street with doAllowPlayer false gets the
			// secret color.
			Color col = Colors.GetStreetColorDefault(bgTheme);
			
			if (sd.doAllowEnemy == false)
				col = Colors.GetStreetColorExcludeEnemy(bgTheme);
			
			if (sd.doAllowPlayer == false)
				col = Colors.GetStreetColorExcludePlayer(bgTheme);
			
			if (sd.isSecretStreet)
				col = Colors.GetStreetColorSecretStreet(bgTheme);
			
			AddStreetLine(sd.startPos, sd.endPos, col, sd.doFadeOutToEnd);
		}
		
		for (int i = 0; i < ld.movingStreetDatas.Count; i++)
		{
			MovingStreetData msd = ld.movingStreetDatas[i];
			
			if (msd.isSecretStreet && !msd.hasEverBeenLit)
				continue;
			
			int msdChannel = msd.channel;
			Color msdColor = Colors.GetMovingStreetPrimaryColor(msdChannel);
			// A channel counts as active when its locTarget is not 0. An active channel draws
			// position B strongly (0.6) and position A faintly (0.1); an inactive channel draws
			// the reverse.
			bool isActive = ld.movingStreetChannelDatas[msdChannel].locTarget != 0f;
			
			AddStreetLine(msd.startPosA, msd.endPosA, new Color(msdColor.r, msdColor.g, msdColor.b, isActive ? 0.1f : 0.6f), false);
			AddStreetLine(msd.startPosB, msd.endPosB, new Color(msdColor.r, msdColor.g, msdColor.b, isActive ? 0.6f : 0.1f), false);
		}
		
		for (int i = 0; i < ld.oneWayStreetDatas.Count; i++)
		{
			OneWayStreetData owsd = ld.oneWayStreetDatas[i];
			
			if (owsd.isSecretStreet && !owsd.hasEverBeenLit)
				continue;
			
			AddStreetLine(owsd.startPos, owsd.endPos, Colors.ONE_WAY_STREET_COLOR_FORWARD, false);
		}
		
		WorldData worldData = levelRef.WorldDataRef;
		
		for (int i = 0; i < worldData.LevelLinkDatas.Count; i++)
		{
			LevelLinkData lld = worldData.LevelLinkDatas[i];
			
			if (lld.DoesLinkLevel(ld.LevelKey))
			{
				AddSegueStreetLine(lld);
			}
		}

		// Stores the base thickness with no alpha bump. The apply step returns early here because
		// didInitializeStreets is not set yet, so these values take effect on the next apply.
		SetStreetLinesThicknessAndAlphaBump(GameVisualProperties.StreetBodyThickness, 0f);
		
		// The subscription is added only when streets are built; OnDestroy removes it, and
		// removing a handler that was never added does nothing for C# events.
		GameManagers.Instance.EventManager.CameraChangedStreetDisplayPropertiesEvent += OnCameraChangedStreetDisplayProperties;
		
		didInitializeStreets = true;
	}

	/// <summary>
	/// Each new line is parented to the streets layer, and its color is added at the same index so
	/// both lists stay aligned.
	/// </summary>
	private void AddStreetLine(Vector2 startPos, Vector2 endPos, Color lineColor, bool doFadeOutToEnd = false)
	{
		SpriteLine streetLine = (new GameObject()).AddComponent<SpriteLine>();
		streetLine.name = "FacadeStreetLine" + streetLines.Count;
		streetLine.transform.SetParent(streetLinesLayerGO.transform);
		streetLine.Initialize(startPos, endPos);
		streetLine.SetColor(lineColor);
		
		if (doFadeOutToEnd)
			streetLine.MakeSpriteFadeOutSprite();

		streetLines.Add(streetLine);
		streetLinesColors.Add(lineColor);
	}

	/// <summary>
	/// Draws only this level's half of a link, from its connecting point to the midpoint toward the
	/// other level. It is skipped until the player has been to that other level. Work is done in
	/// this level's local space: if the other level sits 100 units to the right, its point B is
	/// shifted by (100,0) before the midpoint is taken.
	/// </summary>
	private void AddSegueStreetLine(LevelLinkData levelLinkData)
	{
		string otherLevelKey = levelLinkData.OtherKey(ld.LevelKey);
		Level otherLevel = levelRef.WorldRef.GetLevel(otherLevelKey);
		LevelData otherLevelData = levelRef.WorldDataRef.LevelDatas[otherLevelKey];
		
		if (!otherLevel.HasPlayerBeenHere)
			return;
		
		Vector2 otherAbsoluteRelativePos = otherLevelData.AbsolutePos - ld.AbsolutePos;
		
		Vector2 connectingPosAOriginal = levelLinkData.GetConnectingPosA(ld.LevelKey);
		Vector2 connectingPosBOriginal = levelLinkData.GetConnectingPosB(ld.LevelKey);
		Vector2 connectingPosBEffective = connectingPosBOriginal + otherAbsoluteRelativePos;
		
		Vector2 startPos = connectingPosAOriginal;
		Vector2 endPos = Vector2.Lerp(connectingPosAOriginal, connectingPosBEffective, 0.5f);
		
		Color color = Colors.GetStreetColorDefault(bgTheme);
		
		if (levelLinkData.IsSecretLink)
			color = Colors.GetStreetColorSecretStreet(bgTheme);
		
		AddStreetLine(startPos, endPos, color);
	}

	private void AddStarFacade(StarData starData, bool isCollected)
	{
		// The prefab is loaded from Resources on every call, then instantiated under the props
		// layer at unit scale.
		GameObject obj = (GameObject)Resources.Load("Prefabs/PropFacades/StarFacade");
		StarFacade starFacade = ((GameObject)Instantiate(obj)).GetComponent<StarFacade>();
		starFacade.transform.SetParent(propsLayerGO.transform);
		starFacade.transform.localScale = Vector3.one;
		starFacade.Initialize(starData, isCollected);
		starFacades.Add(starFacade);
	}

	/// <summary>
	/// Builds props only once, only while they may show, and only when the proposed alpha is above
	/// zero, which delays the prefab work until the facade can be seen.
	/// </summary>
	void MaybeInitializeProps(float proposedMasterAlpha)
	{
		if (mayShowProps && !didInitializeProps && proposedMasterAlpha > 0f)
		{
			InitializeProps();
		}
	}

	void MaybeInitializeStreets(float proposedMasterAlpha)
	{
		if (mayShowStreets && !didInitializeStreets && proposedMasterAlpha > 0f)
		{
			InitializeStreets();
		}
	}

	#region HIDE/SHOW

	/// <summary>
	/// Deactivates the object and withdraws both permissions; content already built is kept.
	/// </summary>
	public void HideAll()
	{
		gameObject.SetActive(false);

		mayShowProps = false;
		mayShowStreets = false;
	}

	public void ShowAll()
	{
		ShowStreets();
		ShowProps();
	}

	void ShowProps()
	{
		mayShowProps = true;

		gameObject.SetActive(true);

		// This uses the current alpha, so while it is still 0 nothing is built and a later
		// SetAlphas does the building.
		MaybeInitializeProps(masterAlpha);
		UpdatePropVisuals();
	}

	void ShowStreets()
	{
		mayShowStreets = true;

		gameObject.SetActive(true);

		// Unlike ShowProps, nothing is refreshed here; the next SetAlphas applies the street
		// alpha.
		MaybeInitializeStreets(streetsMasterAlpha);
	}

	#endregion //HIDE/SHOW

	#region MAIN UPDATE

	/// <summary>
	/// Called to drive the fades. Each layer is deactivated at zero alpha and is built the first
	/// time its alpha turns positive.
	/// </summary>
	public void SetAlphas(float _placematsAlpha, float _streetsMasterAlpha)
	{
		masterAlpha = _placematsAlpha;
		propsLayerGO.SetActive(masterAlpha > 0f);
		MaybeInitializeProps(masterAlpha);
		ApplyPropsAlpha();

		streetsMasterAlpha = _streetsMasterAlpha;
		streetLinesLayerGO.SetActive(_streetsMasterAlpha > 0f);
		MaybeInitializeStreets(_streetsMasterAlpha);
		ApplyStreetsAlphaAndThickness();
	}

	void ApplyPropsAlpha()
	{
		if (!didInitializeProps)
			return;

		float modAlpha = masterAlpha;

		for (int i = 0; i < starFacades.Count; i++)
			starFacades[i].SetAlpha(modAlpha);
	}

	void ApplyStreetsAlphaAndThickness()
	{
		if (!didInitializeStreets)
			return;

		// Street alpha is the base alpha plus the camera bump, times both master alphas. For
		// example, base 0.6, bump 0.1 and masters 0.5 and 0.8 give (0.6+0.1)*0.4 = 0.28.
		float modAlpha = masterAlpha * streetsMasterAlpha;
		
		for (int i = 0; i < streetLines.Count; i++)
		{
			streetLines[i].SetThickness(streetsThickness);
			streetLines[i].SetColor(new Color(streetLinesColors[i].r, streetLinesColors[i].g, streetLinesColors[i].b, (streetLinesColors[i].a + streetsAlphaBump) * modAlpha));
		}
	}

	
	// GENERAL

	void UpdatePropVisuals()
	{
		if (!didInitializeProps)
			return;

		// Copies each live star's collected flag onto the prop at the same index.
		if (levelRef.stars != null)
		{
			for (int i = 0; i < levelRef.stars.Count; i++)
				starFacades[i].SetIsCollected(levelRef.stars[i].IsCollected);
		}

		for (int i = 0; i < starFacades.Count; i++)
			starFacades[i].UpdateComponentVisuals();
	}

	/// <summary>
	/// Scales the base street thickness by the camera's factor, stores the alpha bump, and
	/// reapplies both to every line.
	/// </summary>
	private void OnCameraChangedStreetDisplayProperties(float _thicknessScale, float _alphaBump)
	{
		SetStreetLinesThicknessAndAlphaBump(GameVisualProperties.StreetBodyThickness * _thicknessScale, _alphaBump);
	}

	private void SetStreetLinesThicknessAndAlphaBump(float _streetsThickness, float _alphaBump)
	{
		streetsAlphaBump = _alphaBump;
		streetsThickness = _streetsThickness;
		ApplyStreetsAlphaAndThickness();
	}

	#endregion //MAIN UPDATE
}
