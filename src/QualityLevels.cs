// QualityLevels.cs


public class QualityLevels {

	// Various levels of reduced graphics quality for the game.


	public const int VERY_LOW = 0;	// Skip certain effects for more responsive performance.
	public const int GOOD = 1;	// Default.
	public const int GREAT = 2;	// Max mode.
}
