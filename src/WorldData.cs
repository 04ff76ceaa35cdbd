/*
 * One world's levels as data: every LevelData of the world by level key (loaded from the world's
 * level files by LevelSaverLoader), the LevelLinkDatas that join them, and the world's saved state
 * for a save slot (unlocked, unveiled, reached its end). SetAllLevelDatasBounds works out what the
 * files don't hold: each level's bounds and border walls, which levels can be reached from the
 * world's first level, which are secret, and the world's bounds and centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldData
{
	public int worldIndex;
	public Dictionary<string, LevelData> levelDatas;

	private List<LevelLinkData> levelLinkDatas;

	private int saveSlotIndex = -1;
	private bool isChallengeWorldData = false;
	private string searchStartLevelKey;

	private Rect boundsRectAllLevels;
	private Rect boundsRectPlayableLevels;
	private Vector2 centerPos;


	public WorldData(int _worldIndex)
	{
		worldIndex = _worldIndex;
		levelDatas = new Dictionary<string, LevelData>();
		levelLinkDatas = new List<LevelLinkData>();
	}


	#region Public properties
	public int WorldIndex { get { return worldIndex; } }
	public Dictionary<string, LevelData> LevelDatas { get { return levelDatas; } }
	public List<LevelLinkData> LevelLinkDatas { get { return levelLinkDatas; } }

	public Rect BoundsRectAllLevels { get { return boundsRectAllLevels; } }
	public Rect BoundsRectPlayableLevels { get { return boundsRectPlayableLevels; } }
	public Vector2 CenterPos { get { return centerPos; } }

	public bool IsPlayableWorld { get { return GameProperties.GetIsWorldPlayable(worldIndex); } }
	public bool IsHiddenWorld { get { return GameProperties.GetIsWorldHidden(worldIndex); } }

	public bool IsWorldUnlocked
	{
		get
		{
			return PlayerPrefs.GetInt(SaveKeys.IsWorldUnlocked(saveSlotIndex, worldIndex)) == 1;
		}
	}

	public bool HasUnveiledWorld
	{
		get
		{
			return PlayerPrefs.GetInt(SaveKeys.HasUnveiledWorld(saveSlotIndex, worldIndex)) == 1;
		}
		set
		{
			if (isChallengeWorldData)
			{
				return;
			}
			PlayerPrefs.SetInt(SaveKeys.HasUnveiledWorld(saveSlotIndex, worldIndex), value ? 1 : 0);
		}
	}
	#endregion


	#region Initializing
	public void Initialize(int _saveSlotIndex)
	{
		saveSlotIndex = _saveSlotIndex;
		isChallengeWorldData = false;
		searchStartLevelKey = GameProperties.GetFirstLevelName(worldIndex);

		levelDatas = LevelSaverLoader.LoadLevelDatas(worldIndex);
		levelLinkDatas = LevelSaverLoader.LoadLevelLinkDatas(worldIndex);

		foreach (LevelData levelData in levelDatas.Values)
		{
			ApplySavedProgressToLevelData(levelData);
		}

		SetAllLevelDatasBounds();
	}

	// Only the challenge track's levels, and only the links between them; no saved progress.
	public void InitializeFromChallenge(Challenge _challenge)
	{
		saveSlotIndex = GameManagers.Instance.DataManager.CurrentSaveSlotIndex;
		isChallengeWorldData = true;
		searchStartLevelKey = _challenge.LevelKey_Start;

		Dictionary<string, LevelData> allLevelDatas = LevelSaverLoader.LoadLevelDatas(worldIndex);
		levelDatas = new Dictionary<string, LevelData>();
		foreach (string levelKey in _challenge.AllLevelKeys)
		{
			if (allLevelDatas.ContainsKey(levelKey))
			{
				levelDatas[levelKey] = allLevelDatas[levelKey];
			}
			else
			{
				Debug.LogError("Challenge " + _challenge.TrackName + " names a level that world " + worldIndex + " doesn't have: " + levelKey);
			}
		}

		levelLinkDatas = new List<LevelLinkData>();
		foreach (LevelLinkData levelLinkData in LevelSaverLoader.LoadLevelLinkDatas(worldIndex))
		{
			if (levelDatas.ContainsKey(levelLinkData.LevelDataAKey) && levelDatas.ContainsKey(levelLinkData.LevelDataBKey))
			{
				levelLinkDatas.Add(levelLinkData);
			}
		}

		SetAllLevelDatasBounds();
	}

	private void SetLevelLinkIDs()
	{
		for (int i = 0; i < levelLinkDatas.Count; i++)
		{
			levelLinkDatas[i].LevelLinkID = i;
		}
	}

	// The slot's last snapshot of a level holds the player's progress in it (visited, passed
	// through, time spent). A pristine LevelData carries it too, so a level that's reset or reloaded
	// from its file still knows the player has been there.
	private void ApplySavedProgressToLevelData(LevelData _levelData)
	{
		// The key of this WorldData's save slot: the DataManager that names the current slot is
		// still being built when it first loads the worlds.
		string snapshotKey = SaveKeys.SerializedLevelDataSnapshot(saveSlotIndex, worldIndex, _levelData.LevelKey);
		if (!PlayerPrefs.HasKey(snapshotKey))
		{
			return;
		}

		LevelData savedLevelData = new LevelData(worldIndex, _levelData.LevelKey);
		JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(snapshotKey), savedLevelData);

		_levelData.hasPlayerBeenHere = savedLevelData.hasPlayerBeenHere;
		_levelData.hasPlayerPassedThroughMe = savedLevelData.hasPlayerPassedThroughMe;
		_levelData.timeSpentInLevel = savedLevelData.timeSpentInLevel;
		_levelData.timeSpentInLevelBeforeCollectedStar = savedLevelData.timeSpentInLevelBeforeCollectedStar;
	}
	#endregion


	#region Levels
	// _doMakeCopy gives a copy that gameplay may change freely; otherwise the world's own LevelData.
	public LevelData GetLevelData(string _levelKey, bool _doMakeCopy)
	{
		if (_levelKey == null || !levelDatas.ContainsKey(_levelKey))
		{
			Debug.LogError("World " + worldIndex + " has no level with this key: " + _levelKey);
			return null;
		}

		LevelData levelData = levelDatas[_levelKey];
		if (!_doMakeCopy)
		{
			return levelData;
		}

		LevelData copy = new LevelData(levelData.WorldIndex, levelData.LevelKey);
		JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(levelData), copy);
		copy.SetPosWorld(levelData.PosWorld);
		return copy;
	}

	public void SetLevelData(LevelData _levelData)
	{
		levelDatas[_levelData.LevelKey] = _levelData;
	}

	public void CreateLevelDataIfKeyDoesntExist(string _levelKey)
	{
		if (levelDatas.ContainsKey(_levelKey))
		{
			return;
		}

		// A new level starts with one street under its player start, so there's somewhere to stand.
		LevelData levelData = new LevelData(worldIndex, _levelKey);
		StreetData streetData = new StreetData();
		streetData.startPos = new Vector2(levelData.playerStartData.pos.x - 200f, levelData.playerStartData.pos.y);
		streetData.endPos = new Vector2(levelData.playerStartData.pos.x + 300f, levelData.playerStartData.pos.y);
		levelData.streetDatas.Add(streetData);
		levelData.SetAbsolutePos(GetBrandNewLevelPos(), false);

		levelDatas.Add(_levelKey, levelData);
		SetAllLevelDatasBounds();

		LevelSaverLoader.SaveLevelData(levelData);
	}

	// A free spot for a new level: one screen to the right of every level in the world.
	public Vector2 GetBrandNewLevelPos()
	{
		if (levelDatas.Count == 0)
		{
			return GetDefaultWorldRect().center;
		}

		Vector2 screenSize = GameVisualProperties.OriginalScreenSize;
		return new Vector2(boundsRectAllLevels.xMax + screenSize.x, boundsRectAllLevels.center.y);
	}
	#endregion


	#region Level links
	public List<LevelLinkData> GetLevelLinksConnectingLevel(string _levelKey)
	{
		List<LevelLinkData> links = new List<LevelLinkData>();
		for (int i = 0; i < levelLinkDatas.Count; i++)
		{
			if (levelLinkDatas[i].DoesLinkLevel(_levelKey))
			{
				links.Add(levelLinkDatas[i]);
			}
		}
		return links;
	}

	public bool DoesLevelLinkToAnotherLevel(string _levelKey)
	{
		for (int i = 0; i < levelLinkDatas.Count; i++)
		{
			if (levelLinkDatas[i].DoesLinkLevel(_levelKey))
			{
				return true;
			}
		}
		return false;
	}
	#endregion


	#region Bounds, connections, secrets
	public void SetAllLevelDatasBounds()
	{
		SetLevelLinkIDs();

		// 1. Each level's own bounds (its streets, and where its links reach).
		foreach (LevelData levelData in levelDatas.Values)
		{
			levelData.SetInternalBounds(levelDatas, levelLinkDatas);
		}

		// 2. Linked levels' flush bounds meet; then each level's walls open where a linked level borders it.
		foreach (LevelLinkData levelLinkData in levelLinkDatas)
		{
			levelDatas[levelLinkData.LevelDataAKey].ModifyBoundsFlushToMeetLevel(levelDatas[levelLinkData.LevelDataBKey]);
		}
		foreach (LevelData levelData in levelDatas.Values)
		{
			levelData.ResetWallSegmentsFromBoundsLocalFlush();
		}
		foreach (LevelLinkData levelLinkData in levelLinkDatas)
		{
			LevelData levelDataA = levelDatas[levelLinkData.LevelDataAKey];
			LevelData levelDataB = levelDatas[levelLinkData.LevelDataBKey];
			levelDataA.SubtractFromWallSegmentsFromLevel(levelDataB);
			levelDataB.SubtractFromWallSegmentsFromLevel(levelDataA);
		}

		// 3. Which levels can be reached from the start, and which only through secret links.
		SetIsConnectedToStartFromSearch();
		SetIsSecretLevels();

		// 4. The world's rectangles and centre.
		SetWorldBoundsAndCenter();
	}

	// A breadth-first search along the links from the world's first level.
	private void SetIsConnectedToStartFromSearch()
	{
		foreach (LevelData levelData in levelDatas.Values)
		{
			levelData.isConnectedToStart = false;
			levelData.WasUsedInSearchAlgorithm = false;
		}

		if (searchStartLevelKey == null || !levelDatas.ContainsKey(searchStartLevelKey))
		{
			return;
		}

		Queue<LevelData> levelsToSearch = new Queue<LevelData>();
		levelsToSearch.Enqueue(levelDatas[searchStartLevelKey]);
		levelDatas[searchStartLevelKey].WasUsedInSearchAlgorithm = true;

		while (levelsToSearch.Count > 0)
		{
			LevelData levelData = levelsToSearch.Dequeue();
			levelData.isConnectedToStart = true;

			foreach (LevelLinkData levelLinkData in levelLinkDatas)
			{
				if (!levelLinkData.DoesLinkLevel(levelData.LevelKey))
				{
					continue;
				}

				LevelData otherLevelData = levelDatas[levelLinkData.OtherKey(levelData.LevelKey)];
				if (!otherLevelData.WasUsedInSearchAlgorithm)
				{
					otherLevelData.WasUsedInSearchAlgorithm = true;
					levelsToSearch.Enqueue(otherLevelData);
				}
			}
		}
	}

	// A level is secret when every link that reaches it is a secret link.
	private void SetIsSecretLevels()
	{
		foreach (LevelData levelData in levelDatas.Values)
		{
			bool hasAnyLink = false;
			bool hasAnyRegularLink = false;

			foreach (LevelLinkData levelLinkData in levelLinkDatas)
			{
				if (levelLinkData.DoesLinkLevel(levelData.LevelKey))
				{
					hasAnyLink = true;
					if (!levelLinkData.IsSecretLink)
					{
						hasAnyRegularLink = true;
					}
				}
			}

			bool isStartLevel = (levelData.LevelKey == searchStartLevelKey);
			levelData.SetIsSecretLevel(hasAnyLink && !hasAnyRegularLink && !isStartLevel);
		}
	}

	private void SetWorldBoundsAndCenter()
	{
		bool hasAnyLevel = false;
		bool hasAnyPlayableLevel = false;

		foreach (LevelData levelData in levelDatas.Values)
		{
			Rect levelBounds = levelData.BoundsGlobalFlush;

			boundsRectAllLevels = hasAnyLevel ? GameMathUtils.GetCompoundRectangle(boundsRectAllLevels, levelBounds) : levelBounds;
			hasAnyLevel = true;

			if (levelData.isConnectedToStart && !levelData.isOnlyVisibleInGameplay)
			{
				boundsRectPlayableLevels = hasAnyPlayableLevel ? GameMathUtils.GetCompoundRectangle(boundsRectPlayableLevels, levelBounds) : levelBounds;
				hasAnyPlayableLevel = true;
			}
		}

		if (!hasAnyLevel)
		{
			boundsRectAllLevels = GetDefaultWorldRect();
		}
		if (!hasAnyPlayableLevel)
		{
			boundsRectPlayableLevels = boundsRectAllLevels;
		}

		centerPos = boundsRectPlayableLevels.center;

		foreach (LevelData levelData in levelDatas.Values)
		{
			levelData.SetPosWorld(levelData.AbsolutePos - centerPos);
		}
	}

	// A world with no levels still takes one screen of room, in the row of worlds.
	private Rect GetDefaultWorldRect()
	{
		Vector2 screenSize = GameVisualProperties.OriginalScreenSize;
		Vector2 center = GameProperties.GetWorldDefaultCenterPos(worldIndex);
		return new Rect(center - screenSize * 0.5f, screenSize);
	}
	#endregion


	#region Saved state
	public void SetIsWorldUnlockedToTrue()
	{
		if (isChallengeWorldData || IsWorldUnlocked)
		{
			return;
		}

		PlayerPrefs.SetInt(SaveKeys.IsWorldUnlocked(saveSlotIndex, worldIndex), 1);
		GameManagers.Instance.AnalyticsManager.OnFirstEnteredWorld(worldIndex);
	}

	public void OnReachWorldEnd()
	{
		if (isChallengeWorldData)
		{
			return;
		}

		GameManagers.Instance.DataManager.OnPlayerReachWorldEnd(saveSlotIndex, worldIndex);
		GameManagers.Instance.AchievementManager.OnPlayerReachWorldEnd(worldIndex);
	}
	#endregion
}
