/*
 * Builds the level placemats for one world and colours them for the map preview. Initialize makes
 * a placemat, keyed by level key, for each level that is connected to the start and is neither
 * gameplay-only nor secret, and precomputes nine track colours shifted from the world's background
 * hue. UpdateVisuals first resets every placemat to a faint inactive colour. It then either
 * highlights the given challenge's levels with their track colour and a pulse, or, for an unlocked
 * world with no challenge, colours the levels of each track without a pulse.
 */
using System.Collections.Generic;
using UnityEngine;


public class ChallengesMenu_WorldLevelPlacemats : MonoBehaviour
{
	Dictionary<string, ChallengesMenu_LevelPlacemat> levelPlacemats;
	GameObject levelPlacematPrefab;


	bool isWorldUnlocked;

	Color worldBGColor;
	Color inactivePlacematColor;
	Color[] trackPlacematColors;


	int worldIndex;
	Rect boundsRectPlayableLevels;
	public Rect BoundsRectPlayableLevels { get { return this.boundsRectPlayableLevels; } }


	Color GetTrackColor(int trackIndex)
	{
		HSBColor hsbBG = new HSBColor(this.worldBGColor);
		// Each further track shifts the hue by 0.015 and lowers brightness by 0.12. Track 0 has
		// brightness 0.99 and track 8 has 0.03, and alpha is fixed at 0.7.
		float newHue = (hsbBG.h - 0.04f + (trackIndex * 0.015f)) % 1;
		float newBrightness = (0.99f - (trackIndex * 0.12f)) % 1;

		return new HSBColor(newHue, hsbBG.s, newBrightness, 0.7f).ToColor();
	}


	public void Initialize(GameObject go_worldPlacemats, int _worldIndex)
	{
		this.worldIndex = _worldIndex;

		// The object is created with a plain Transform by the map preview, so a RectTransform is
		// added to position it as UI.
		this.gameObject.AddComponent<RectTransform>();
		this.transform.SetParent(go_worldPlacemats.transform);
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;

		this.name = "WorldPlacemats_" + this.worldIndex;

		WorldData worldData = GameManagers.Instance.DataManager.GetWorldData(this.worldIndex, true);

		//We can tell if world is unlocked by checking if ending has been attained.
		isWorldUnlocked = GameManagers.Instance.DataManager.HasEverReachedWorldEnd(this.worldIndex);

		this.boundsRectPlayableLevels = worldData.BoundsRectPlayableLevels;
		


		this.worldBGColor = Colors.GetBGColor_ViewAllWorlds(Colors.GetBGTheme(this.worldIndex));

		this.inactivePlacematColor = new Color(1f, 1f, 1f, 0.04f);
		// Nine colours are computed, and UpdateVisuals indexes them by challenge.TrackIndex, so a
		// track index must be below 9.
		trackPlacematColors = new Color[9];
		for(int i=0;i<trackPlacematColors.Length;i++)
		{
			trackPlacematColors[i] = GetTrackColor(i);
		}



		this.levelPlacematPrefab = Resources.Load<GameObject>("Prefabs/Menus/ChallengesMenu_MapPreview_LevelPlacemat");
		this.levelPlacemats = new Dictionary<string, ChallengesMenu_LevelPlacemat>();
		
		foreach (LevelData ld in worldData.levelDatas.Values)
		{
			if (!ld.isConnectedToStart || ld.isOnlyVisibleInGameplay || ld.isSecretLevel)
			 continue;
			
			ChallengesMenu_LevelPlacemat levelPlacemat = GameObject.Instantiate(levelPlacematPrefab).GetComponent<ChallengesMenu_LevelPlacemat>();
			// Passing the bounds centre places the placemats relative to the same rect that the
			// map preview uses to scale this container.
			levelPlacemat.Initialize(this.transform, ld, this.boundsRectPlayableLevels.center);
			
			// A repeated key replaces the earlier entry in the dictionary, but the earlier
			// placemat object stays in the scene.
			levelPlacemats[ld.levelKey] = levelPlacemat;

			
		}
	}

	/// <summary>
	/// Give me a challenge, and I'll update the level placemats to highlight that challenge.
	/// </summary>
	public void UpdateVisuals(Challenge challenge)
	{
		// The reset clears highlights from an earlier challenge before the new colours are
		// applied.
		foreach (ChallengesMenu_LevelPlacemat levelPlacemat in this.levelPlacemats.Values)
		{
			levelPlacemat.SetColor(inactivePlacematColor);
		}
		
		if (challenge != null)
		{
			foreach (string levelKey in challenge.AllLevelKeys)
			{
				// Levels filtered out in Initialize are skipped here without logging, unlike the
				// unlocked-world branch below.
				if (levelPlacemats.ContainsKey(levelKey))
					levelPlacemats[levelKey].SetColor(this.trackPlacematColors[challenge.TrackIndex], true);
			}
			
		}
		else if (this.isWorldUnlocked)
		{
			WorldChallenges worldChallenges = GameManagers.Instance.ChallengesManager.GetWorldChallenges(this.worldIndex);
			// The loop stops one entry short, so the last entry of trackChallenges keeps the
			// inactive colour.
			for (int i = 0; i < worldChallenges.trackChallenges.Count - 1; i++)
			{
				// Here the colour is recomputed from the loop index rather than read from
				// trackPlacematColors, and it is applied without the pulse.
				Color placematColor = GetTrackColor(i);
				foreach (string levelKey in worldChallenges.trackChallenges[i].AllLevelKeys)
				{
					if (!levelPlacemats.ContainsKey(levelKey))
					{
						Debug.LogError("Oops! Level is in challenge file, but not a known level: world " + this.worldIndex + ", " + levelKey);
						continue;
					}
					levelPlacemats[levelKey].SetColor(placematColor);
				}
			}
		}
	}
}
