using UnityEngine;

public class SegueStreet : Street {

	private int levelLinkID;
	private int otherWorldIndex;
	private string otherLevelKey;

	public SegueStreet() : base() {}

	public override bool CanBeDestroyedFromLevel {
		get { return false; }
	}

	public int LevelLinkID {
		get { return levelLinkID; }
	}

	public int OtherWorldIndex {
		get { return otherWorldIndex; }
	}
	public string OtherLevelKey {
		get { return otherLevelKey; }
	}

	public bool AmIConnectedToUnvisitedLevel() {
		Level otherLevel = levelRef.WorldRef.GetLevel (otherLevelKey);
		return !otherLevel.HasPlayerBeenHere;
	}

	/*
	 * For setting up the max light on the body end. We want to see the same amount of subsequent content in the externalLevel, but we don't always want to look mistakenly connected.
	 */
	public SegueStreet GetOtherSegueStreet() {
		for (int i = 0; i < bestFitConnectionsEnd.Count; i++) {
			if (bestFitConnectionsEnd[i].OtherStreet is SegueStreet){ 
				return bestFitConnectionsEnd[i].OtherStreet as SegueStreet;
			}
		}
		return null;
	}
	
	public void Initialize(Level _levelRef, StreetData data, string _otherLevelKey, int _levelLinkID){
		Initialize (_levelRef, _levelRef.StreetsLayerTF, _levelRef.LevelKey + "_to_" + _otherLevelKey, data);
		otherWorldIndex = levelRef.WorldIndex;
		otherLevelKey = _otherLevelKey;
		levelLinkID = _levelLinkID;
		float maxLoc = 1;

		if (AmIConnectedToUnvisitedLevel()){ // We need to limit the visibility of the segue streets in order to allow the player to discover them in the first place.
			maxLoc = StreetUtils.GetLocIntersectionWithLevelVisibilityEdge(StartPos, EndPos);
			maxLoc = Mathf.Min(maxLoc, 0.98f);
			body.SetMaxLightEndLoc(maxLoc); // Basically, as the player approaches the level boundary, the maxLightEndLoc should jump to 100%, so we get the Sign content, but the player doesn't get confused on whether or not she reached a new level.
			body.SetMinLightEndLoc(0f);
			int numLevelsWithNewContent = LevelUtils.GetNumSubsequentLevels (levelRef.WorldDataRef, levelRef.LevelKey, otherLevelKey, false);
			(body as SegueStreetBody).AddSubsequentContentSign (numLevelsWithNewContent);
		}
	}
}
