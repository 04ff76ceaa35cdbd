/*
 * The one holder of the game-wide managers. It is created on first access on its own GameObject,
 * which DontDestroyOnLoad keeps across scene loads, so every scene reaches the same managers
 * through GameManagers.Instance. The plain-class managers are created in dependency order (the
 * event hub first, then the saved data, then the rest), and the AchievementManager component is
 * added beside it and registers itself from its Start. The leaderboard manager has no lifecycle of
 * its own, so it is ticked from here every frame, and the input manager notes each frame's button
 * presses here for the game's next tick.
 */
using UnityEngine;

public class GameManagers : MonoBehaviour
{
	#region Private variables

	private static GameManagers instance;

	private EventManager eventManager;
	private DataManager dataManager;
	private InputManager inputManager;
	private AnalyticsManager analyticsManager;
	private SoundManager soundManager;
	private ChallengesManager challengesManager;
	private QualityManager qualityManager;
	private LocalizationManager localizationManager;
	private VibrationManager vibrationManager;
	private LeaderboardManager leaderboardManager;
	private AchievementManager achievementManager;

	#endregion


	#region Public properties

	public static GameManagers Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("GameManagers");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GameManagers>();
				instance.CreateManagers();
			}
			return instance;
		}
	}

	public EventManager EventManager { get { return eventManager; } }
	public DataManager DataManager { get { return dataManager; } }
	public InputManager InputManager { get { return inputManager; } }
	public AnalyticsManager AnalyticsManager { get { return analyticsManager; } }
	public SoundManager SoundManager { get { return soundManager; } }
	public ChallengesManager ChallengesManager { get { return challengesManager; } }
	public QualityManager QualityManager { get { return qualityManager; } }
	public LocalizationManager LocalizationManager { get { return localizationManager; } }
	public VibrationManager VibrationManager { get { return vibrationManager; } }
	public LeaderboardManager LeaderboardManager { get { return leaderboardManager; } }
	public AchievementManager AchievementManager { get { return achievementManager; } }

	#endregion


	#region Public methods

	public void SetAchievementManager(AchievementManager _achievementManager)
	{
		achievementManager = _achievementManager;
	}

	#endregion


	#region Private methods

	private void CreateManagers()
	{
		// The event hub comes first: the other managers raise events from their constructors.
		eventManager = new EventManager();
		dataManager = new DataManager();
		inputManager = new InputManager();
		soundManager = new SoundManager();
		localizationManager = new LocalizationManager();
		qualityManager = new QualityManager();
		vibrationManager = new VibrationManager();
		analyticsManager = new AnalyticsManager();
		challengesManager = new ChallengesManager();
		leaderboardManager = new LeaderboardManager();

		// A component: it registers itself through SetAchievementManager from its Start.
		gameObject.AddComponent<AchievementManager>();
	}

	private void Update()
	{
		inputManager.ObserveFrame();
		leaderboardManager.Update();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	#endregion
}
