/*
 * One link between two levels of the same world: the key of each level and, for each, the point in
 * that level's own (local) coordinates where its half of the SegueStreet starts. Level builds a
 * SegueStreet from its own point to the midpoint of the two points, so the halves of both levels
 * meet there. A link is stored in the world's link file (WorldData loads it, LevelSaverLoader
 * writes it); its ID is given by WorldData when it loads or adds the link.
 */
using UnityEngine;

[System.Serializable]
public class LevelLinkData
{
	public string levelDataAKey;
	public string levelDataBKey;
	public Vector2 connectingPosA;			// relative to levelA's absolutePos
	public Vector2 connectingPosB;			// relative to levelB's absolutePos
	public bool isSecretLink = false;

	private int levelLinkID = -1;


	public LevelLinkData()
	{
	}

	public LevelLinkData(string _levelDataAKey, string _levelDataBKey, Vector2 _connectingPosA, Vector2 _connectingPosB, bool _isSecretLink)
	{
		levelDataAKey = _levelDataAKey;
		levelDataBKey = _levelDataBKey;
		connectingPosA = _connectingPosA;
		connectingPosB = _connectingPosB;
		isSecretLink = _isSecretLink;
	}


	#region Public properties
	public string LevelDataAKey { get { return levelDataAKey; } }
	public string LevelDataBKey { get { return levelDataBKey; } }
	public Vector2 ConnectingPosA { get { return connectingPosA; } }
	public Vector2 ConnectingPosB { get { return connectingPosB; } }
	public bool IsSecretLink { get { return isSecretLink; } }

	public int LevelLinkID
	{
		get { return levelLinkID; }
		set { levelLinkID = value; }
	}
	#endregion


	#region Public methods
	public bool DoesLinkLevel(string _levelKey)
	{
		return (levelDataAKey == _levelKey || levelDataBKey == _levelKey);
	}

	public string OtherKey(string _levelKey)
	{
		return (_levelKey == levelDataAKey) ? levelDataBKey : levelDataAKey;
	}

	// The connecting point that lies in _levelKey's level, in that level's local coordinates.
	public Vector2 GetConnectingPosA(string _levelKey)
	{
		return (_levelKey == levelDataAKey) ? connectingPosA : connectingPosB;
	}

	// The connecting point that lies in the OTHER level (not _levelKey's), in the other level's local coordinates.
	public Vector2 GetConnectingPosB(string _levelKey)
	{
		return (_levelKey == levelDataAKey) ? connectingPosB : connectingPosA;
	}

	public void SetConnectingPos(bool _isPosA, Vector2 _pos)
	{
		if (_isPosA)
		{
			connectingPosA = _pos;
		}
		else
		{
			connectingPosB = _pos;
		}
	}
	#endregion
}
