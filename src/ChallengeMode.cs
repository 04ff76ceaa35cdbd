/*
 * Keeps challenge-mode records. Each ChallengeTrackSet describes one track (world, level keys,
 * start and end positions) and builds one Challenge per challenge type, each with its own target
 * table. A Challenge loads its best value from PlayerPrefs when it is built, works out its rank
 * from that value, and writes the value back whenever BestValue is set. Only the value is stored,
 * and the rank is always recalculated. Lower is better: a value at or under targetValues[0] is
 * gold, then silver and bronze, and a value of zero or less counts as no result.
 */
using UnityEngine;

#region Serialized Data Types

	/// <summary>
	/// Adds no fields and carries only what LocerData provides.
	/// </summary>
	[System.Serializable]
	public class ChallengeModeCheckpointData : LocerData
	{
	}

#endregion


public class Challenge
{
	private ChallengeTypes type;
	/// <summary>
	/// GetRank reads indices 0, 1 and 2, so each array needs at least three entries in ascending
	/// order: gold, silver, bronze.
	/// </summary>
	private float[] targetValues;
	private ChallengeRank bestRank;
	private float bestValue; // rank isn't saved, it can be calculated based on the best value


	private ChallengeTrackSet myTrack;



	public Challenge (ChallengeTrackSet _myTrack, ChallengeTypes _type, float[] _targetValues)
	{
		myTrack = _myTrack;
		type = _type;
		targetValues = _targetValues;

		bestValue = PlayerPrefs.GetFloat(SaveKeys.ChallengeModeBestValue(myTrack, type));

		// The saved value must be loaded first, because the rank is derived from it.
		UpdateBestRanks();
	}




#region Public Properties

	public ChallengeRank BestRank {
		get {
			return bestRank;
		}
	}

	public float[] TargetValues {
		get {
			return targetValues;
		}
	}

	public float NextTargetValue {
		get {
			// The index is the rank's integer value minus one, clamped so it never drops below 0.
			return targetValues[Mathf.Max(0, (int)bestRank - 1)];
		}
	}

	public ChallengeTypes Type {
		get {
			return type;
		}
	}

	# region Track passthrough

		public int TrackIndex
		{
			get
			{
				return myTrack.TrackIndex;
			}
		}

		public int WorldIndex
		{
			get
			{
				return myTrack.WorldIndex;
			}
		}

		public string TrackName
		{
			get
			{
				return myTrack.Name;
			}
		}


		public string LevelKey_Start
		{
			get
			{
				return myTrack.LevelKey_Start;
			}
		}

		public string LevelKey_End
		{
			get
			{
				return myTrack.LevelKey_End;
			}
		}


		public string[] AllLevelKeys
		{
			get
			{
				return myTrack.AllLevelKeys;
			}
		}


		public Vector2 PosStart
		{
			get
			{
				return myTrack.PosStart;
			}
		}

		public Vector2 PosEnd
		{
			get
			{
				return myTrack.PosEnd;
			}
		}

	# endregion

#endregion // Public Properties



#region Public Methods

	public bool EarnedRank(int _rankInt)
	{
		// With targets {30, 45, 60} and a best value of 40, EarnedRank(1) is true and
		// EarnedRank(0) is false. A best value of 0 earns no rank.
		return bestValue > 0.0f && bestValue <= targetValues[_rankInt];
	}

	public ChallengeRank GetRank(float value)
	{
		// Thresholds are checked from gold down and the first match wins. With targets {30, 45,
		// 60}: 40 gives Silver, 60 gives Bronze, 61 gives None, and 0 gives None.
		if (value <= 0.0f)
		{
			return ChallengeRank.None;
		}
		else if (value <= targetValues[0])
		{
			return ChallengeRank.Gold;
		}
		else if (value <= targetValues[1])
		{
			return ChallengeRank.Silver;
		}
		else if (value <= targetValues[2])
		{
			return ChallengeRank.Bronze;
		}
		
		return ChallengeRank.None;
	}

#endregion




#region Challenge Mode Value Interface

	public float BestValue
	{
		get
		{
			return bestValue;
		}
		set
		{
			// The setter doesn't compare against the old value, so any assignment replaces the
			// record; callers decide whether a new value is better. The rank is refreshed before
			// the save.
			bestValue = value;
			UpdateBestRanks();

			// Save new value at our key
			PlayerPrefs.SetFloat(SaveKeys.ChallengeModeBestValue(myTrack, type), bestValue);
		}
	}

#endregion


#region Private Methods

	private void UpdateBestRanks()
	{
		bestRank = GetRank(bestValue);
	}

#endregion
}


public class ChallengeTrackSet
{
	// A track has 3 challenge types
	public Challenge[] challenges;

	private string name;
	private int trackIndex;
	private int worldIndex;
	private string[] allLevelKeys;
	private Vector2 posStart;
	private Vector2 posEnd;

	public ChallengeTrackSet(int _worldIndex, int _trackIndex, string _trackName, string[] _allLevelKeys, Vector2 _posStart, Vector2 _posEnd, float[] _targets_vanilla_time, float[] _targets_vanilla_distance, float[] _targets_lavaboard_time)
	{
		// These fields are set before the challenges are built, because each Challenge constructor
		// passes this track to SaveKeys to load its best value.
		worldIndex = _worldIndex;
		trackIndex = _trackIndex;
		name = _trackName;
		allLevelKeys = _allLevelKeys;
		posStart = _posStart;
		posEnd = _posEnd;

		// Each track has 3 different challenge modes on it
		challenges = new Challenge[3];
		// GetChallenge indexes this array by casting the challenge type to int, so the enum values
		// must match these slots: 0, 1, 2.
		challenges[0] = new Challenge(this, ChallengeTypes.Vanilla_Time, _targets_vanilla_time);
		challenges[1] = new Challenge(this, ChallengeTypes.Vanilla_Distance, _targets_vanilla_distance);
		challenges[2] = new Challenge(this, ChallengeTypes.Lavaboard_Time, _targets_lavaboard_time);
	}


#region Public Properties

		public int TrackIndex {
			get {
				return trackIndex;
			}
		}


		public int WorldIndex {
			get {
				return worldIndex;
			}
		}


		public string Name {
			get {
				return name;
			}
		}


		public string LevelKey_Start {
			get {
				// On an empty key array this and LevelKey_End throw IndexOutOfRangeException. With
				// one key, start and end are the same key.
				return allLevelKeys[0];
			}
		}

		public string LevelKey_End {
			get {
				return allLevelKeys[allLevelKeys.Length-1];
			}
		}


		public string[] AllLevelKeys
		{
			get
			{
				return allLevelKeys;
			}
		}


		public Vector2 PosStart
		{
			get
			{
				return posStart;
			}
		}

		public Vector2  PosEnd
		{
			get
			{
				return posEnd;
			}
		}


		public Challenge GetChallenge(ChallengeTypes _challengeType)
		{
			return challenges[(int)_challengeType];
		}

#endregion
}
