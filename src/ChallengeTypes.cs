/*
 * The kinds of challenge a track can be played as. Challenge arrays, save keys and icon sprites
 * are indexed by these values, so keep the order. Time names the plain time challenge, whose icon
 * is placed for a time challenge.
 */
public enum ChallengeTypes
{
	Vanilla_Time,
	Vanilla_Distance,
	Lavaboard_Time,
	FullTilt_Time,
	Time = Vanilla_Time
}
