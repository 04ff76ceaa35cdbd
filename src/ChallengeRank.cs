/*
 * A challenge result's rank, best first: a lower value is a better rank, so a medal counts as
 * earned when the best rank is less than or equal to the medal's own. Gold, Silver and Bronze
 * match the target value indices 0, 1 and 2; None comes after them.
 */
public enum ChallengeRank
{
	Gold,
	Silver,
	Bronze,
	None
}
