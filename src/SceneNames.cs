// SceneNames.cs


public class SceneNames {

	/// <summary>
	/// Each value has to match a scene's name exactly. Being const, the strings are compiled into
	/// the code that uses them.
	/// </summary>
	public const string CHALLENGE_MODE_MENU = "ChallengeModeMenuScene";
	public const string CONTROLLER_RECOMMENDED = "ControllerRecommendedScene";
	public const string CONTROLLER_SETUP_SCENE = "ControllerSetupScene";
	/// <summary>
	/// The value is "GameScene", not the constant's own name.
	/// </summary>
	public const string GAMEPLAY = "GameScene";
	public const string LEVEL_JUMP = "LevelJumpScene";
	public const string MAIN_MENU_SCENE = "MainMenuScene";
	public const string MAP_EDITOR = "MapEditorScene";
	public const string DEBUG_SONY_NP_EXAMPLES_SCENE = "SonyNPExamplesScene";
}
