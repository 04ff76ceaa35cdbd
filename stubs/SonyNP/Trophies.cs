// Stand-in for the Sony NP toolkit's Trophies: an NP service that never signed in. Trophies are
// never available, every request fails with ENotInitialized and nothing is cached.
namespace Sony.NP
{
	public static class Trophies
	{
		public class TrophyData
		{
			public bool unlocked;
		}

		public class TrophyDetails
		{
			public string name;
			public string description;
		}

		private static ResultCode lastError = new ResultCode { className = "Trophies", lastError = ErrorCode.NoError, lastErrorSCE = 0 };

		public static bool TrophiesAreAvailable
		{
			get { return false; }
		}

		public static bool RequestTrophyInfoIsBusy()
		{
			return false;
		}

		public static bool RequestTrophyProgressIsBusy()
		{
			return false;
		}

		public static bool RequestGroupInfoIsBusy()
		{
			return false;
		}

		public static ErrorCode RequestTrophyInfo()
		{
			return Fail();
		}

		public static ErrorCode RequestTrophyProgress()
		{
			return Fail();
		}

		public static ErrorCode RequestGroupInfo()
		{
			return Fail();
		}

		public static ErrorCode AwardTrophy(int trophyID)
		{
			return Fail();
		}

		public static TrophyData[] GetCachedTrophyData()
		{
			return new TrophyData[0];
		}

		public static TrophyDetails[] GetCachedTrophyDetails()
		{
			return new TrophyDetails[0];
		}

		public static void GetLastError(out ResultCode result)
		{
			result = lastError;
		}

		private static ErrorCode Fail()
		{
			lastError.lastError = ErrorCode.ENotInitialized;
			return ErrorCode.ENotInitialized;
		}
	}
}
