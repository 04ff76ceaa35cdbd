/*
 * The contents of a world's link file: every LevelLinkData of the world, in the form JsonUtility
 * reads and writes (it takes a list only inside an object).
 */
using System.Collections.Generic;

[System.Serializable]
public class WorldLevelLinksData
{
	public List<LevelLinkData> levelLinkDatas;
}
