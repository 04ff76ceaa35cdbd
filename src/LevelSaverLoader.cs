/*
 * Reads and writes level files. A level file is the JSON form of one LevelData, at
 * Resources/Levels/World<N>/<levelKey>.json; a world's links are in Resources/Levels/World<N>_LevelLinks.json.
 * WorldData loads them through Resources; edit mode and the map editor write them into the
 * Resources folder under Application.dataPath, which is what the next load reads.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LevelSaverLoader
{
	private const string LEVELS_FOLDER = "Levels";
	private const string LEVEL_LINKS_FILE_SUFFIX = "_LevelLinks";
	private const string FILE_EXTENSION = ".json";


	#region Paths
	private static string GetWorldLevelsResourcesPath(int _worldIndex)
	{
		return LEVELS_FOLDER + "/World" + _worldIndex;
	}

	private static string GetLevelResourcesPath(int _worldIndex, string _levelKey)
	{
		return GetWorldLevelsResourcesPath(_worldIndex) + "/" + _levelKey;
	}

	private static string GetLevelLinksResourcesPath(int _worldIndex)
	{
		return GetWorldLevelsResourcesPath(_worldIndex) + LEVEL_LINKS_FILE_SUFFIX;
	}

	private static string GetFilePathFromResourcesPath(string _resourcesPath)
	{
		return Path.Combine(Application.dataPath, "Resources", _resourcesPath + FILE_EXTENSION);
	}
	#endregion


	#region Loading
	public static Dictionary<string, LevelData> LoadLevelDatas(int _worldIndex)
	{
		Dictionary<string, LevelData> levelDatas = new Dictionary<string, LevelData>();

		TextAsset[] levelFiles = Resources.LoadAll<TextAsset>(GetWorldLevelsResourcesPath(_worldIndex));
		foreach (TextAsset levelFile in levelFiles)
		{
			LevelData levelData = GetLevelDataFromJson(_worldIndex, levelFile.name, levelFile.text);
			if (levelData != null)
			{
				levelDatas[levelData.LevelKey] = levelData;
			}
		}

		return levelDatas;
	}

	public static List<LevelLinkData> LoadLevelLinkDatas(int _worldIndex)
	{
		TextAsset linksFile = Resources.Load<TextAsset>(GetLevelLinksResourcesPath(_worldIndex));
		if (linksFile == null)
		{
			return new List<LevelLinkData>();
		}

		WorldLevelLinksData linksData = JsonUtility.FromJson<WorldLevelLinksData>(linksFile.text);
		if (linksData == null || linksData.levelLinkDatas == null)
		{
			return new List<LevelLinkData>();
		}
		return linksData.levelLinkDatas;
	}

	// The file's name is the level's key, and its folder its world. What the file leaves out keeps
	// the value that a new LevelData starts with.
	private static LevelData GetLevelDataFromJson(int _worldIndex, string _levelKey, string _json)
	{
		LevelData levelData = new LevelData(_worldIndex, _levelKey);
		JsonUtility.FromJsonOverwrite(_json, levelData);

		levelData.worldIndex = _worldIndex;
		levelData.levelKey = _levelKey;

		// Keep the even-rounded position that SetAbsolutePos guarantees.
		levelData.SetAbsolutePos(levelData.absolutePos, false);

		return levelData;
	}
	#endregion


	#region Saving
	// Edit mode: the level as it stands now becomes its level file (and the world's LevelData).
	public static void SaveLevelFile(Level _level)
	{
		LevelData levelData = GetLevelDataForFile(_level, _level.LevelKey);
		WorldData worldData = _level.WorldDataRef;

		worldData.SetLevelData(levelData);
		worldData.SetAllLevelDatasBounds();

		SaveLevelData(levelData);
	}

	// Edit mode: the level as it stands now, saved as a new level of the world under a new key.
	public static void SaveLevelFileAs(Level _level, int _worldIndex, string _newLevelKey)
	{
		LevelData levelData = GetLevelDataForFile(_level, _newLevelKey);
		WorldData worldData = GameManagers.Instance.DataManager.GetWorldData(_worldIndex, true);

		worldData.SetLevelData(levelData);
		worldData.SetAllLevelDatasBounds();

		SaveLevelData(levelData);
	}

	// Only the level's own properties change in its file (position, designer flag, song, visibility,
	// background dials); its props stay as the file has them.
	public static void UpdateLevelPropertiesInLevelFile(LevelData _levelData)
	{
		LevelData fileLevelData = null;
		TextAsset levelFile = Resources.Load<TextAsset>(GetLevelResourcesPath(_levelData.WorldIndex, _levelData.LevelKey));
		if (levelFile != null)
		{
			fileLevelData = GetLevelDataFromJson(_levelData.WorldIndex, _levelData.LevelKey, levelFile.text);
		}

		if (fileLevelData == null)
		{
			SaveLevelData(_levelData);
		}
		else
		{
			fileLevelData.SetAbsolutePos(_levelData.AbsolutePos, false);
			fileLevelData.SetDesignerFlag(_levelData.DesignerFlag, false);
			fileLevelData.songName = _levelData.songName;
			fileLevelData.isOnlyVisibleInGameplay = _levelData.isOnlyVisibleInGameplay;
			fileLevelData.bgDialsData = _levelData.bgDialsData;

			SaveLevelData(fileLevelData);
		}

		// A level that moved changes its neighbours' borders and the world's extent.
		WorldData worldData = GameManagers.Instance.DataManager.GetWorldData(_levelData.WorldIndex, true);
		if (worldData.LevelDatas.ContainsKey(_levelData.LevelKey) && worldData.LevelDatas[_levelData.LevelKey] == _levelData)
		{
			worldData.SetAllLevelDatasBounds();
		}
	}

	// The map editor: the world's links become its link file.
	public static void SaveLevelLinksFile(WorldData _worldData)
	{
		WorldLevelLinksData linksData = new WorldLevelLinksData();
		linksData.levelLinkDatas = _worldData.LevelLinkDatas;

		WriteFile(GetLevelLinksResourcesPath(_worldData.WorldIndex), JsonUtility.ToJson(linksData, true));
	}

	public static void SaveLevelData(LevelData _levelData)
	{
		WriteFile(GetLevelResourcesPath(_levelData.WorldIndex, _levelData.LevelKey), JsonUtility.ToJson(_levelData, true));
	}

	// A level file holds the level's design, not a save slot's progress in it.
	private static LevelData GetLevelDataForFile(Level _level, string _levelKey)
	{
		LevelData levelData = _level.SerializeAsData();
		levelData.levelKey = _levelKey;

		levelData.hasPlayerBeenHere = false;
		levelData.hasPlayerPassedThroughMe = false;
		levelData.timeSpentInLevel = 0f;
		levelData.timeSpentInLevelBeforeCollectedStar = 0f;

		return levelData;
	}

	private static void WriteFile(string _resourcesPath, string _contents)
	{
		string filePath = GetFilePathFromResourcesPath(_resourcesPath);
		Directory.CreateDirectory(Path.GetDirectoryName(filePath));
		File.WriteAllText(filePath, _contents);

		Debug.Log("Saved file: " + filePath);
	}
	#endregion
}
