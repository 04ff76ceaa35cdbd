/*
 * Plain record for one achievement: an enum ID, a display name, a description, and an achieved
 * flag that every new instance starts as false.
 */
using UnityEngine; 

public class Achievement
{
	#region Public Types

		/// <summary>
		/// Each entry's integer value follows its place in this list, starting with
		/// ALL_OTHER_ACHIEVEMENTS at 0. Inserting an entry shifts the value of every entry after
		/// it.
		/// </summary>
		public enum ID
		{
			ALL_OTHER_ACHIEVEMENTS,
			WORLD_END_1,
			WORLD_END_2,
			WORLD_END_3,
			WORLD_END_4,
			WORLD_END_5,
			WORLD_END_6,
			WORLD_END_EPILOGUE,
			WORLD_END_BONUS_A,
			WORLD_END_BONUS_B,
			ALL_STARS_REGULAR_1,
			ALL_STARS_REGULAR_2,
			ALL_STARS_REGULAR_3,
			ALL_STARS_REGULAR_4,
			ALL_STARS_REGULAR_5,
			ALL_STARS_REGULAR_6,
			ALL_STARS_REGULAR_BONUS_A,
			ALL_STARS_REGULAR_BONUS_B,
			ALL_STARS_SECRET_1,
			ALL_STARS_SECRET_2,
			ALL_STARS_SECRET_3,
			ALL_STARS_SECRET_4,
			ALL_STARS_SECRET_5,
			ALL_STARS_SECRET_6,
			ALL_STARS_SECRET_BONUS_A,
			ALL_STARS_SECRET_BONUS_B
		}

	#endregion


	#region Public Properties

		public ID m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;

	#endregion


	#region Public Methods

		public Achievement(ID achievementID, string name, string desc) 
		{
			m_eAchievementID = achievementID;
			m_strName = name; 
			m_strDescription = desc;
			m_bAchieved = false;
		}

	#endregion
}
