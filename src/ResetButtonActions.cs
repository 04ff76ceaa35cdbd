/*
 * What pressing the reset button does at the moment.
 */
public enum ResetButtonActions
{
	None,
	ResetCurrentLevel,
	ReloadPreviousSnapshot,
	ReloadImmediatelyFromAnyButton,
	ResetEntireFinale
}
