using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to track total starts.
/// Total starts count is needed long before level is loaded in certain places like main menu.
/// Previously every time star collected, we were updating a list of Star.cs.
/// Star objects are usually added and deleted when levels are loaded and unloaded.
/// Star.cs is one of very early components getting initialized when loading a level... way, way :) too slow to conclude total stars at that point.
/// That's why StarsStatuses.cs is doing it in advance for entire save slot and for all worlds before actual levels and stars are loaded.
/// </summary>
public class StarsStatuses
{
    // static utils for memory card save data
    // done because sometimes we need to read this without instantiating entire StarsStatuses.cs

    private int ssi; // save slot index

    // used for star collected state when playing Regular game or "Not Yours" mode
    // dictionary key is constructed in StarDictionaryKey()
    private Dictionary<string, bool> isCollected_standardGame;

    // used for star collected values when playing Challenge Mode (which, like Not Yours mode, repeats same few levels entirely)
    private Dictionary<string, bool> isCollected_challengeMode;
    
    private bool isGiantStarCollected; // Np.Touch Giant Star

    private DataManager dataManager;

    public StarsStatuses(DataManager _dataManager)
    {
        dataManager = _dataManager;
    }

    public static int GetTotalStarsCollectedRegular(int _ssi)
    {
        return PlayerPrefs.GetInt(SaveKeys.TotalStarsCollectedRegular(_ssi));
    }

    public static int GetTotalStarsCollectedSecret(int _ssi)
    {
        return PlayerPrefs.GetInt(SaveKeys.TotalStarsCollectedSecret(_ssi));
    }

    public static int GetTotalStarsCollectedNotYours(int _ssi)
    {
        return PlayerPrefs.GetInt(SaveKeys.TotalStarsCollectedNotYours(_ssi));
    }

    public static void SetTotalStarsCollectedRegular(int _ssi, int _value)
    {
        PlayerPrefs.SetInt(SaveKeys.TotalStarsCollectedRegular(_ssi), _value);
    }

    public static void SetTotalStarsCollectedSecret(int _ssi, int _value)
    {
        PlayerPrefs.SetInt(SaveKeys.TotalStarsCollectedSecret(_ssi), _value);
    }

    public static void SetTotalStarsCollectedNotYours(int _ssi, int _value)
    {
        PlayerPrefs.SetInt(SaveKeys.TotalStarsCollectedNotYours(_ssi), _value);
    }

    private string StarDictionaryKey(int worldIndex, string levelKey, int starIndex)
    {
        return "w" + worldIndex + "_" + levelKey + "_" + starIndex;
    }

    public bool GetIsCollected(int worldIndex, string levelKey, int starIndex)
    {
        string key = StarDictionaryKey(worldIndex, levelKey, starIndex);
        if (ChallengeModeController.IsChallengeMode)
        {
            if (isCollected_challengeMode.ContainsKey(key))
            {
                return isCollected_challengeMode[key];
            }
        }
        else
        {
            if (isCollected_standardGame.ContainsKey(key))
            {
                return isCollected_standardGame[key];
            }
        }

        return false; // errr, shouldn't get here, unless isConnectedToStart stuff went wrong somewhere along the loop
    }

    public void SetIsCollected(int worldIndex, string levelKey, int starIndex, bool isCollected)
    {
        string key = StarDictionaryKey(worldIndex, levelKey, starIndex);
        if (ChallengeModeController.IsChallengeMode)
        {
            isCollected_challengeMode[key] = isCollected;
        }
        else
        {
            isCollected_standardGame[key] = isCollected;
            PlayerPrefs.SetInt(SaveKeys.IsStarCollected(ssi, worldIndex, levelKey, starIndex), isCollected ? 1 : 0);
        }
    }

    public bool IsGiantStarCollected
    {
        get
        {
            return isGiantStarCollected;
        }
        set
        {
            // writes to disk every time! getter reads from memory
            isGiantStarCollected = value;
            PlayerPrefs.SetInt(SaveKeys.IsGiantStarCollected(GameManagers.Instance.DataManager.CurrentSaveSlotIndex), value ? 1 : 0);
        }
    }

    public void SetSaveSlotIndex(int _ssi)
    {
        ssi = _ssi;
        ReloadAllValuesFromPlayerPrefs();
    }

    private void ReloadAllValuesFromPlayerPrefs()
    {
        // giant star, byfar easiestAll Star in the game :)
        isGiantStarCollected = PlayerPrefs.GetInt(SaveKeys.IsGiantStarCollected(ssi)) == 1;

        // loop through all levels connected to start and init dictionary for quick read and write collected state access
        isCollected_standardGame = new Dictionary<string, bool>();
        for (int i = 0; i < dataManager.NumWorldDatas; i++)
        {
            WorldData worldData = dataManager.GetWorldData(i, false);
            foreach (LevelData levelData in worldData.levelDatas.Values)
            {
                if (!levelData.isConnectedToStart)
                    continue;

                for (int j = 0; j < levelData.starDatas.Count; j++)
                {
                    bool isCollected = PlayerPrefs.GetInt(SaveKeys.IsStarCollected(ssi, worldData.worldIndex, levelData.levelKey, j)) == 1;
                    isCollected_standardGame[StarDictionaryKey(worldData.worldIndex, levelData.levelKey, j)] = isCollected;
                }
            }
        }
    }

    public void ResetChallengeModeValues(Challenge currentChallenge)
    {
        // loop though all levels and reload whether or not they are connected to start

        int worldIndex = currentChallenge.WorldIndex;
        isCollected_challengeMode = new Dictionary<string, bool>();
            
        foreach (string levelKey in currentChallenge.AllLevelKeys)
        {
            LevelData levelData = GameManagers.Instance.DataManager.GetWorldData(worldIndex, false).GetLevelData(levelKey, false);
            for (int j = 0; j < levelData.starDatas.Count; j++)
            {
                SetIsCollected(worldIndex, levelKey, j, false);
            }
        }
    }
}
