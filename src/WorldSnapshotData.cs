/*
 * Serializable holder for per-level data keyed by string, player data and world time.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WorldSnapshotData {

	public Dictionary<string, LevelData> levelDatas;
	public PlayerData playerData;
	public float worldTime;


}
