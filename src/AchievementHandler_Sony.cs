/*
 * Drives trophies through the Sony NP toolkit: Update pumps the plugin every frame, then waits
 * until NP is ready and trophies are available before requesting trophy info, progress and group
 * info once. When trophy info arrives, each cached unlock state is copied onto the achievement
 * whose ID is the trophy's number. Awarding passes the achievement ID to the toolkit as the trophy
 * number and marks the achievement achieved only on NoError.
 */
using Sony.NP;
using System;
using UnityEngine;

public class AchievementHandler_Sony : BaseAchievementHandler
{
	/// <summary>
	/// Set by OnNPInitialized; until it is true, Update does nothing but pump the plugin.
	/// </summary>
	private bool m_NpReady = false;
	private bool m_bRequestedLoadAchievements = false;

	public AchievementHandler_Sony(AchievementManager _achievementManager)
		: base(_achievementManager)
	{
	}

	private void OnNPInitialized(Messages.PluginMessage msg)
	{
		m_NpReady = true;
	}

	private void RequestLoadAchievements()
	{
		if (m_bRequestedLoadAchievements)
		{
			return;
		}

		if (!Trophies.RequestTrophyInfoIsBusy())
		{
			ErrorHandler(Trophies.RequestTrophyInfo());
		}
		if (!Trophies.RequestTrophyProgressIsBusy())
		{
			ErrorHandler(Trophies.RequestTrophyProgress());
		}
		if (!Trophies.RequestGroupInfoIsBusy())
		{
			ErrorHandler(Trophies.RequestGroupInfo());
		}

		// Set after one pass, so Update stops issuing requests every frame.
		m_bRequestedLoadAchievements = true;
	}

	private void OnTrophyGotTrophyInfo(Messages.PluginMessage msg)
	{
		Trophies.TrophyData[] td = Trophies.GetCachedTrophyData();
		Trophies.TrophyDetails[] tdd = Trophies.GetCachedTrophyDetails();

		// Trophy i maps to the local achievement whose ID is i, as AwardAchievement awards it; a trophy
		// with no local achievement gets null back and is logged with its name and description.
		for (int i = 0; i < td.Length; i++)
		{
			Achievement achievement = achievementManagerRef.GetAchievementByID((Achievement.ID)i);
			if (achievement != null)
			{
				achievement.m_bAchieved = td[i].unlocked;
			}
			else
			{
				Debug.LogError("Oops! We don't have a (locally known) achievement. index: " + i + "  name: " + tdd[i].name + "  description: " + tdd[i].description);
			}
		}
	}

	public override bool AwardAchievement(Achievement achievement)
	{
		bool bAchievementsReady = Trophies.TrophiesAreAvailable;
		if (bAchievementsReady)
		{
			ErrorCode errorCode = ErrorHandler(Trophies.AwardTrophy((Int32)achievement.m_eAchievementID));
			if (errorCode == ErrorCode.NoError)
			{
				achievement.m_bAchieved = true;
				return true;
			}
		}

		Debug.LogError("  Not awarded: Trophies not available. " + achievement.m_eAchievementID);
		return false;
	}

	/// <summary>
	/// Returns NoError unchanged; otherwise prefers the toolkit's last recorded error, falling back
	/// to the given code when none is recorded.
	/// </summary>
	private ErrorCode ErrorHandler(ErrorCode errorCode = ErrorCode.ENotInitialized)
	{
		Debug.Log("Attempting to do something. Error code: " + errorCode);
		if (errorCode != ErrorCode.NoError)
		{
			ResultCode rc;
			rc = new ResultCode();
			Trophies.GetLastError(out rc);
			if (rc.lastError != ErrorCode.NoError)
			{
				Debug.LogError("Error: " + rc.className + ": " + rc.lastError + ", sce error 0x" + rc.lastErrorSCE.ToString("X8"));
				return rc.lastError;
			}
		}
		return errorCode;
	}

	private void OnSomeEvent(Messages.PluginMessage msg)
	{
		Debug.Log("Event: " + msg.type);
	}

	public override void Update()
	{
		Main.Update();
		if (!m_NpReady)
		{
			return;
		}

		if (!Trophies.TrophiesAreAvailable)
		{
			return;
		}

		if (!m_bRequestedLoadAchievements)
		{
			RequestLoadAchievements();
		}
	}
}
