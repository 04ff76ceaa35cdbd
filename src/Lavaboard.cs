/*
 * The lavaboard challenge: active while challenge mode plays a challenge of the Lavaboard_Time
 * type.
 */
public static class Lavaboard
{
	public static bool IsActive
	{
		get
		{
			return ChallengeModeController.IsChallengeMode
				&& ChallengeModeController.CurrentChallenge != null
				&& ChallengeModeController.CurrentChallenge.Type == ChallengeTypes.Lavaboard_Time;
		}
	}
}
