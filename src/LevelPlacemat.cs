/*
 * Draws a level's placemat on the world map. It has a backing rectangle sized to the level bounds,
 * wall lines along its edges that light up when highlighted, and indicators toward linked secret
 * levels not yet visited. InitializeBasics sets references and zero alphas. InitializeContent must
 * follow before Update or ApplyAlphas do anything. Camera view changes set the backing alpha and
 * one wall-line scale, and world selection sets the highlight that Update eases the other scale
 * toward. Unveil runs a timed backing-color animation that blocks camera-driven alpha changes
 * until it ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelPlacemat : MonoBehaviour
{
	[SerializeField] private GameObject contentsLayerGO;
	[SerializeField] private GameObject wallLinesLayerGO;

	[SerializeField] private SpriteRenderer backingSprite;
	
	/// <summary>
	/// A level is hidden when it is shown only in gameplay, when it is an unvisited secret level,
	/// or when it is unvisited and either not connected to the start or in a non-playable world. A
	/// visited level is hidden only when it is gameplay-only.
	/// </summary>
	private bool IsDeliberatelyInvisible
	{
		get
		{
			if (ld.isOnlyVisibleInGameplay)
				return true;

			if (ld.isSecretLevel && !levelRef.HasPlayerBeenHere)
				return true;

			if (!ld.isConnectedToStart || !levelRef.WorldDataRef.IsPlayableWorld)
			{
				if (!levelRef.HasPlayerBeenHere)
					return true;
			}

			return false;
		}
	}

	public bool HasInitializedContent
	{
		get { return hasInitializedContent; }
	}

	private List<SecretLevelIndicator> secretLevelIndicators;
	private List<SpriteLine> wallLines;

	private const float UNVEIL_DURATION = 2f;
	private const float WALL_LINE_THICKNESS = 90f;
	
	private Color backingColorUnavailable;
	private Color backingColorUnvisited;
	private Color backingColorVisited;
	
	private Color wallLineColorHighlighted;
	private Color wallLineColorHighlightedLocked;
	private Color wallLineColorHighlightedUnlocked;

	
	private bool isCurrentWorld;
	private bool isHighlighted;
	private bool hasInitializedContent;
	
	private bool isUnveiling;
	
	private Color backingColor;
	private float backingAlpha;
	private float secretLevelIndicatorsAlpha;
	private float wallLinesAlpha;
	/// <summary>
	/// Scale1 eases toward 1 or 0 with the highlight in Update; Scale2 follows the world-select
	/// view amount.
	/// </summary>
	private float wallLinesAlphaScale1;
	private float wallLinesAlphaScale2;
	private float unveiledLoc;
	private float timeUntilUnveil;
	private float backingXMin;
	private float backingXMax;
	private float backingYMin;
	private float backingYMax;
	
	/// <summary>
	/// Noise offsets taken from the level's position, so placemats in different places flicker out
	/// of step.
	/// </summary>
	private float wallLinesAlphaFluctuationSeedX;
	private float wallLinesAlphaFluctuationSeedY;
	
	/// <summary>
	/// Indexed in step with secretLevelIndicators: each key is a linked secret level, whose
	/// indicator slot stays null until an indicator is made.
	/// </summary>
	private List<string> secretLevelsToLevelKeys;
	
	private Level levelRef;
	private LevelData ld;

	public void InitializeBasics(Level _levelRef)
	{
		levelRef = _levelRef;
		ld = levelRef.LevelDataRef;
		
		// ld must be assigned before this, because SetBackingAlpha reads IsDeliberatelyInvisible,
		// which uses ld.
		SetBackingAlpha(0f);
		wallLinesAlpha = wallLinesAlphaScale1 = wallLinesAlphaScale2 = 0f;
	}
	
	public void InitializeContent()
	{
		SetPosAndSizeValues();

		wallLinesAlphaFluctuationSeedX = levelRef.AbsolutePos.x * 0.0003f;
		wallLinesAlphaFluctuationSeedY = levelRef.AbsolutePos.y * 0.0003f;

		Color bgColor = Colors.GetBGColor_ViewGameplay(Colors.GetBGTheme(ld.WorldIndex));
		float baseHue = new HSBColor(bgColor).h;
		
		// The visited backing is the background color at 30% brightness with alpha 0.18. The
		// unvisited backing uses the background hue at saturation 0.9, brightness 0.08 and alpha
		// 0.28.
		backingColorVisited = new Color(bgColor.r * 0.3f, bgColor.g * 0.3f, bgColor.b * 0.3f, 0.18f);
		backingColorUnvisited = new HSBColor(baseHue, 0.9f, 0.08f, 0.28f).ToColor();
		backingColorUnavailable = new Color(0f, 0f, 0f, 0.1f);
		// In hidden worlds the unavailable backing is fully transparent.
		if (levelRef.WorldDataRef.IsHiddenWorld)
			backingColorUnavailable = new Color(backingColorUnavailable.r, backingColorUnavailable.g, backingColorUnavailable.b, 0f);
		
		wallLineColorHighlightedUnlocked = new HSBColor(baseHue, 0.6f, 1f).ToColor();
		wallLineColorHighlightedLocked = new Color(0f, 0f, 0f);
		
		// The bounds from SetPosAndSizeValues are needed first. The wall lines must exist before
		// ApplyWallLinesColor, which loops over them without a null check.
		UpdateBackingSpritePosAndSize();
		CreateWallLines();
		CreateSecretLevelIndicators();

		UpdateBackingColor();
		ApplyBackingColor();
		ApplyWallLinesColor();

		secretLevelIndicatorsAlpha = 0f;
		ApplySecretLevelIndicatorsAlpha();

		hasInitializedContent = true;
	}

	void DestroyWallLines()
	{
		if (wallLines != null)
		{
			for (int i = 0; i < wallLines.Count; i++)
				Destroy(wallLines[i].gameObject);
			
			wallLines = null;
		}
	}
	
	void SetPosAndSizeValues()
	{
		backingXMin = ld.BoundsLocalFlush.xMin;
		backingXMax = ld.BoundsLocalFlush.xMax;
		backingYMin = ld.BoundsLocalFlush.yMin;
		backingYMax = ld.BoundsLocalFlush.yMax;
	}

	/// <summary>
	/// Centers the sprite on the bounds and sizes it to them; for example, x from -50 to 150 gives
	/// a center of 50 and a width of 200.
	/// </summary>
	void UpdateBackingSpritePosAndSize()
	{
		float xAvg = (backingXMin + backingXMax) * 0.5f;
		float yAvg = (backingYMin + backingYMax) * 0.5f;
		float xDiff = backingXMax - backingXMin;
		float yDiff = backingYMax - backingYMin;
		GameUtils.SizeSprite(backingSprite, xDiff, yDiff, false);
		
		backingSprite.transform.localPosition = new Vector3(xAvg, yAvg, 0f);
	}
	
	/// <summary>
	/// Replaces any previous wall lines with one line for each wall segment on each of the four
	/// sides.
	/// </summary>
	void CreateWallLines()
	{
		DestroyWallLines();
		wallLines = new List<SpriteLine>();

		LevelData ld = levelRef.LevelDataRef;
		
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < ld.GetWallSegmentsOfSide(i).Count; j++)
			{
				AddWallLine(ld.GetFullWallSegmentGlobal(i, j));
			}
		}

		ApplyWallLinesColor();
	}

	/// <summary>
	/// Makes global segment endpoints local by subtracting the level's absolute position. The line
	/// starts opaque black until ApplyWallLinesColor sets the real color.
	/// </summary>
	void AddWallLine(Vector2[] poses)
	{
		Vector2 poseLocalA = poses[0] - levelRef.LevelDataRef.AbsolutePos;
		Vector2 poseLocalB = poses[1] - levelRef.LevelDataRef.AbsolutePos;

		SpriteLine wallLine = (new GameObject()).AddComponent<SpriteLine>();
		wallLine.name = "FacadeWallLine";
		wallLine.transform.SetParent(wallLinesLayerGO.transform);
		wallLine.Initialize(poseLocalA, poseLocalB);
		wallLine.SetThickness(WALL_LINE_THICKNESS);
		wallLine.SetColor(new Color(0f, 0f, 0f, 1f));

		wallLines.Add(wallLine);
	}

	/// <summary>
	/// Collects each distinct secret level reached through a secret link from this level and
	/// reserves a null indicator slot for it, then decides which indicators to create.
	/// </summary>
	void CreateSecretLevelIndicators()
	{
		secretLevelIndicators = new List<SecretLevelIndicator>();

		List<LevelLinkData> lldsToLevel = levelRef.WorldDataRef.GetLevelLinksConnectingLevel(levelRef.LevelKey);
		
		secretLevelsToLevelKeys = new List<string>();
		for (int i = 0; i < lldsToLevel.Count; i++)
		{
			if (lldsToLevel[i].IsSecretLink)
			{
				string otherKey = lldsToLevel[i].OtherKey(levelRef.LevelKey);

				if (levelRef.WorldDataRef.GetLevelData(otherKey, false).isSecretLevel)
				{
					if (!secretLevelsToLevelKeys.Contains(otherKey))
					{
						secretLevelsToLevelKeys.Add(otherKey);
						secretLevelIndicators.Add(null);
					}
				}
			}
		}

		UpdateSecretLevelIndicatorsExistences();
	}

	/// <summary>
	/// Walks the lists backward because RemoveSecretLevelIndicator deletes entries from both of
	/// them. An indicator exists only while this level has been visited and the secret level has
	/// not.
	/// </summary>
	private void UpdateSecretLevelIndicatorsExistences()
	{
		if (secretLevelsToLevelKeys == null)
			return;

		for (int i = secretLevelsToLevelKeys.Count - 1; i >= 0; i--)
		{
			Level secretLevelRef = levelRef.WorldRef.GetLevel(secretLevelsToLevelKeys[i]);

			if (levelRef.HasPlayerBeenHere && !secretLevelRef.HasPlayerBeenHere)
				MakeSecretLevelIndicator(i);
			else
				RemoveSecretLevelIndicator(i);
		}
	}

	void MakeSecretLevelIndicator(int index)
	{
		if (secretLevelIndicators[index] != null)
			return;

		string secretLevelKey = secretLevelsToLevelKeys[index];
		LevelData secretLD = levelRef.WorldRef.GetLevel(secretLevelKey).LevelDataRef;
	
		GameObject obj = (GameObject)Resources.Load("Prefabs/Effects/SecretLevelIndicator");
		SecretLevelIndicator secretLevelIndicator = ((GameObject)Instantiate(obj)).GetComponent<SecretLevelIndicator>();
		secretLevelIndicator.transform.SetParent(contentsLayerGO.transform);
		secretLevelIndicator.Initialize(levelRef, secretLD);
	
		secretLevelIndicators[index] = secretLevelIndicator;
	}

	/// <summary>
	/// Only a slot holding an indicator is removed, and its key goes with it, so that secret level
	/// is not checked again until CreateSecretLevelIndicators rebuilds the lists.
	/// </summary>
	void RemoveSecretLevelIndicator(int index)
	{
		if (secretLevelIndicators[index] == null)
			return;

		Destroy(secretLevelIndicators[index].gameObject);
		
		secretLevelIndicators.RemoveAt(index);
		secretLevelsToLevelKeys.RemoveAt(index);
	}
	
	#region ALPHAS

	void SetComponentsVisibility(bool _isVisible)
	{
		contentsLayerGO.SetActive(_isVisible);
	}

	/// <summary>
	/// The backing shows only with positive alpha and when the level is not deliberately invisible;
	/// the color is applied only while it shows.
	/// </summary>
	void SetBackingAlpha(float _backingAlpha)
	{
		backingAlpha = _backingAlpha;

		bool _isVisible = backingAlpha > 0f && !IsDeliberatelyInvisible;
		
		backingSprite.gameObject.SetActive(_isVisible);

		if (_isVisible)
			ApplyBackingColor();
	}

	public void ApplyAlphas()
	{
		if (!hasInitializedContent)
			return;
		
		ApplyBackingColor();
		ApplyWallLinesColor();
	}

	void ApplyBackingColor()
	{
		backingSprite.color = new Color(backingColor.r, backingColor.g, backingColor.b, backingColor.a * backingAlpha);
	}
	
	void ApplyWallLinesColor()
	{
		// The product of four factors: for example, highlight alpha 1, wallLinesAlpha 0.34, scale1
		// 0.5 and scale2 1 give 0.17. Below 0.01 the layer is switched off. Until UpdateWallLines
		// first assigns a highlight color, the default Color has alpha 0, so the layer stays off.
		float alpha = wallLineColorHighlighted.a * wallLinesAlpha * wallLinesAlphaScale1 * wallLinesAlphaScale2;
		wallLinesLayerGO.SetActive(alpha > 0.01f);
		
		for (int i = 0; i < wallLines.Count; i++)
		{
			wallLines[i].SetColor(new Color(wallLineColorHighlighted.r, wallLineColorHighlighted.g, wallLineColorHighlighted.b, alpha));
		}
	}

	void ApplySecretLevelIndicatorsAlpha()
	{
		if (secretLevelIndicators == null)
			return;

		for (int i = 0; i < secretLevelIndicators.Count; i++)
		{
			if (secretLevelIndicators[i] != null)
				secretLevelIndicators[i].SetAlpha(secretLevelIndicatorsAlpha);
		}
	}

	#endregion //ALPHAS
	
	void SetIsHighlighted(bool _isHighlighted)
	{
		isHighlighted = _isHighlighted;
	}

	void Update()
	{
		if (!hasInitializedContent)
			return;

		UpdateUnveiling();
		UpdateWallLines();
	}

	void UpdateWallLines()
	{
		if (isHighlighted)
		{
			// Moves a seventh of the remaining distance each frame, e.g. 0, then 0.143, then
			// 0.265, so the speed depends on frame rate.
			wallLinesAlphaScale1 += (1f - wallLinesAlphaScale1) / 7f;

			if (levelRef.WorldDataRef.IsWorldUnlocked)
			{
				// Perlin noise of about 0 to 1 makes the alpha flicker between about 0.2 and 1.06.
				wallLinesAlpha = 0.2f + Mathf.PerlinNoise(Time.unscaledTime + wallLinesAlphaFluctuationSeedX, Time.unscaledTime + wallLinesAlphaFluctuationSeedY) * 0.86f;
				wallLineColorHighlighted = wallLineColorHighlightedUnlocked;
			}
			else
			{
				wallLinesAlpha = 0.34f;
				wallLineColorHighlighted = wallLineColorHighlightedLocked;
			}

			ApplyWallLinesColor();
		}
		else if (wallLinesLayerGO.activeInHierarchy)
		{
			wallLinesAlphaScale1 += (0f - wallLinesAlphaScale1) / 7f;
			ApplyWallLinesColor();
		}
	}
	
	/// <summary>
	/// Counts down the delay, then moves unveiledLoc from 0 to 1 over UNVEIL_DURATION seconds of
	/// unscaled time, so 1 second in gives 0.5. The backing color is recomputed on every frame of
	/// the animation.
	/// </summary>
	void UpdateUnveiling()
	{
		if (!isUnveiling)
			return;
		
		if (timeUntilUnveil >= 0f)
		{
			timeUntilUnveil -= Time.unscaledDeltaTime;
			
			// When the delay runs out, unveiledLoc is reset to 0. From the next frame
			// timeUntilUnveil is negative, so the else branch takes over.
			if (timeUntilUnveil <= 0f)
			{
				unveiledLoc = 0f;
			}
		}
		else
		{
			unveiledLoc += Time.unscaledDeltaTime / UNVEIL_DURATION;
			unveiledLoc = Mathf.Min(1f, unveiledLoc);
			
			if (unveiledLoc >= 1f)
			{
				isUnveiling = false;
			}
		}
		
		UpdateBackingColor();
		ApplyBackingColor();
	}

	
	// INTERACT WITH

	public void OnWorldSelectControllerSelectWorld(int selectedWorldIndex)
	{
		// This local shadows the field; SetIsHighlighted stores it. Invisible placemats are never
		// highlighted.
		bool isHighlighted = (selectedWorldIndex == levelRef.WorldIndex && !IsDeliberatelyInvisible);
		SetIsHighlighted(isHighlighted);
	}
	
	public void OnSetCurrentLevel(Level _currentLevel)
	{
		isCurrentWorld = _currentLevel.WorldIndex == levelRef.WorldIndex;
		UpdateAllVisuals();
	}
	
	public void OnCameraViewStateLocChanged(int pviewState, int viewState, float viewStateLoc, float viewAmountGameplay, float viewAmountWorldAndBeyond, float viewAmountWorldSelect)
	{
		// While unveiling, camera changes are ignored completely, including the secret indicator
		// alpha.
		if (isUnveiling)
			return;
		
		float desiredBackingAlpha;
		
		// Visited levels show their backing only in world select; unvisited ones show it across
		// the whole world-and-beyond range.
		if (levelRef.HasPlayerBeenHere)
		{
			desiredBackingAlpha = viewAmountWorldSelect;
		}
		else
		{
			desiredBackingAlpha = viewAmountWorldAndBeyond;
		}
		
		// Wall lines start to appear once world select passes 0.28 and reach full at 1; for
		// example, 0.64 gives 0.5.
		float desiredWallLinesMult2 = Mathf.InverseLerp(0.28f, 1f, viewAmountWorldSelect);

		desiredBackingAlpha *= levelRef.PlacematMasterAlpha;
		desiredWallLinesMult2 *= levelRef.PlacematMasterAlpha;
		
		SetBackingAlpha(desiredBackingAlpha);
		
		wallLinesAlphaScale2 = desiredWallLinesMult2;

		// Indicators in the current world follow world-and-beyond; in other worlds they follow
		// only world select.
		secretLevelIndicatorsAlpha = isCurrentWorld ? viewAmountWorldAndBeyond : viewAmountWorldSelect;
		ApplySecretLevelIndicatorsAlpha();
	}

	public void Unveil(float delay)
	{
		timeUntilUnveil = delay;
		isUnveiling = true;
		
		UpdateBackingColor();
		ApplyBackingColor();
	}

	void OnFinishUnveiling()
	{
		isUnveiling = false;
	}
	
	private void UpdateAllVisuals()
	{
		UpdateBackingColor();
		ApplyBackingColor();
	
		UpdateSecretLevelIndicatorsExistences();
	}
	
	/// <summary>
	/// During unveiling, the backing blends from unavailable to unvisited, with a white flash that
	/// peaks at 0.3 and is gone by 0.8. Otherwise the color is chosen by visit state and whether
	/// the world is unlocked.
	/// </summary>
	void UpdateBackingColor()
	{
		if (isUnveiling)
		{
			backingColor = Color.Lerp(backingColorUnavailable, backingColorUnvisited, unveiledLoc);
			
			// The flash target is the current color moved 20% toward white.
			Color whiteish = Color.Lerp(backingColor, Color.white, 0.2f);
			
			// For example, at 0.15 the color is halfway to whiteish, and at 0.55 it is halfway
			// back. From 0.8 on, the plain blend is used.
			if (unveiledLoc >= 0f && unveiledLoc < 0.3f)
			{
				float locLoc = Mathf.InverseLerp(0f, 0.3f, unveiledLoc);
				backingColor = Color.Lerp(backingColor, whiteish, locLoc);
			}
			else if (unveiledLoc >= 0.3f && unveiledLoc < 0.8f)
			{
				float locLoc = Mathf.InverseLerp(0.3f, 0.8f, unveiledLoc);
				backingColor = Color.Lerp(whiteish, backingColor, locLoc);
			}
		}
		else if (levelRef.HasPlayerBeenHere)
		{
			backingColor = backingColorVisited;
		}
		else
		{
			if (levelRef.WorldDataRef.IsWorldUnlocked)
				backingColor = backingColorUnvisited;
			else
				backingColor = backingColorUnavailable;
		}
	}
}
