/*
 * A level's background dials, saved inside its LevelData: how long the background particles live
 * (a scale on their lifetime) and how still or kinetic they are (0 still, 1 fully moving). Reset
 * sets the dials that suit a theme.
 */
[System.Serializable]
public class BGDialsData
{
	public float lifetimeScale = 1f;
	public float stillToKinetic = 1f;


	public float LifetimeScale { get { return lifetimeScale; } }
	public float StillToKinetic { get { return stillToKinetic; } }


	public void Reset(BGTheme _bgTheme)
	{
		switch (_bgTheme)
		{
			case BGTheme.SolidBackground:
				lifetimeScale = 1f;
				stillToKinetic = 0f;
				break;
			case BGTheme.CoolAbyss:
				lifetimeScale = 1.5f;
				stillToKinetic = 0.5f;
				break;
			case BGTheme.RainbowRide:
				lifetimeScale = 0.8f;
				stillToKinetic = 1f;
				break;
			default:
				lifetimeScale = 1f;
				stillToKinetic = 1f;
				break;
		}
	}
}
