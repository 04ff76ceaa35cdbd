/*
 * On construction, builds twelve WorldChallenges indexed 0 to 11 and a list of enabled challenge
 * types that holds only Vanilla_Time. Next-challenge lookup moves forward along a world's tracks
 * and keeps the same challenge type. A next challenge unlocks only after the previous one has been
 * finished with a rank.
 */
using UnityEngine;

using SmartLocalization;
using System.Collections.Generic;

public class ChallengesManager
{
	// --- Challenge types management ---

	private List<ChallengeTypes> availableChallengeTypes;

	public List<ChallengeTypes> AvailableChallengeTypes { get { return availableChallengeTypes; } }

	// --- WorldChallenges ---

	private List<WorldChallenges> worldChallenges;

	public WorldChallenges GetWorldChallenges(int worldIndex)
	{
		// Indexes the list directly, so a world index outside 0 to 11 throws rather than returning
		// null.
		return worldChallenges[worldIndex];
	}

	// --- Challenges ---

	public Challenge GetNextChallenge(Challenge _previousChallenge)
	{
		if (_previousChallenge == null)
		{
			Debug.LogError("Null challenge passed into ChallengesManager GetNextChallenge.");
			return null;
		}

		// With 5 tracks, a previous track index of 4 gives 5 >= 5, so there is no next challenge.
		if (_previousChallenge.TrackIndex + 1 >= GetWorldChallenges(_previousChallenge.WorldIndex).trackChallenges.Count)
		{
			return null;
		}

		return GetWorldChallenges(_previousChallenge.WorldIndex).trackChallenges[_previousChallenge.TrackIndex + 1].GetChallenge(_previousChallenge.Type);
	}

	public bool IsNextChallengeAvailable(Challenge _previousChallenge)
	{
		if (_previousChallenge == null)
		{
			// No previous challenge means the first one, which is always available.
			return true;
		}

		if (GetNextChallenge(_previousChallenge) == null)
		{
			return false;
		}

		// Unlocked only once the previous challenge has been finished with some rank.
		return _previousChallenge.BestRank != ChallengeRank.None;
	}

	public static bool IsTimeChallenge(Challenge _challenge)
	{
		return IsTimeChallenge(_challenge.Type);
	}

	private static bool IsTimeChallenge(ChallengeTypes _type)
	{
		switch (_type)
		{
			case ChallengeTypes.Vanilla_Time:
			case ChallengeTypes.FullTilt_Time: { return true; }
			default: { return false; }
		}
	}

	// --- Constructors ---

	public ChallengesManager()
	{
		// Only certain challenges will be available in this version
		SetAvailableChallengeTypes();

		// Create challenges from level data
		ReloadChallengeFiles();
	}

	private void SetAvailableChallengeTypes()
	{
		availableChallengeTypes = new List<ChallengeTypes>();
		availableChallengeTypes.Add(ChallengeTypes.Vanilla_Time);
	}

	private void ReloadChallengeFiles()
	{
		worldChallenges = new List<WorldChallenges>();
		for (int i = 0; i < 12; i++)
		{
			worldChallenges.Add(new WorldChallenges(i));
		}
	}
}
