/*
 * Menu controller for the in-game pause screen. It chooses between the regular and challenge-mode
 * pause menus and opens level or world select when the event manager reports them. It forwards
 * pause-menu open and close to the event manager and closes the level and world select controllers
 * when their menus close. Each Update eases a darkening scrim toward a target alpha, and the blur
 * and scrim effects are cleared when the screen closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseScreen : BaseMenuController
{
	[SerializeField] private Image scrimImage;

	[SerializeField] private BaseMenu_Game optionsMenu;
	[SerializeField] private BaseMenu_Game pauseMenu_challengeMode;
	[SerializeField] private BaseMenu_Game pauseMenu_regular;
	[SerializeField] private BaseMenu_Game levelSelectMenu;
	[SerializeField] private BaseMenu_Game worldSelectMenu;

	[SerializeField] private StarsCollectedHUD starsCollectedHUD;


	/// <summary>
	/// Alpha the scrim eases toward: 0.3 while the screen is obscured and 0 otherwise.
	/// </summary>
	private float scrimAlphaTarget = 0f;


	[SerializeField] private GameCameraController cameraControllerRef;
	[SerializeField] private LevelSelectController levelSelectControllerRef;
	[SerializeField] private WorldSelectController worldSelectControllerRef;




	protected override void Start()
	{
		base.Start();

		// Every subscription here is removed in OnDestroy; keep the two lists in step.
		GameManagers.Instance.EventManager.LevelSelectOpenedEvent += OnLevelSelectOpened;
		GameManagers.Instance.EventManager.WorldSelectOpenedEvent += OnWorldSelectOpened;

		levelSelectMenu.OpenedEvent += OnLevelSelectMenuOpened;
		levelSelectMenu.ClosedEvent += OnLevelSelectMenuClosed;

		// Both pause-menu variants share the same handlers, so either one reports to the event
		// manager in the same way.
		pauseMenu_challengeMode.OpenedEvent += OnPauseMenuOpened;
		pauseMenu_challengeMode.ClosedEvent += OnPauseMenuClosed;

		pauseMenu_regular.OpenedEvent += OnPauseMenuOpened;
		pauseMenu_regular.ClosedEvent += OnPauseMenuClosed;

		worldSelectMenu.ClosedEvent += OnWorldSelectMenuClosed;
	}

	void OnDestroy()
	{
		GameManagers.Instance.EventManager.LevelSelectOpenedEvent -= OnLevelSelectOpened;
		GameManagers.Instance.EventManager.WorldSelectOpenedEvent -= OnWorldSelectOpened;

		levelSelectMenu.OpenedEvent -= OnLevelSelectMenuOpened;
		levelSelectMenu.ClosedEvent -= OnLevelSelectMenuClosed;

		pauseMenu_challengeMode.OpenedEvent -= OnPauseMenuOpened;
		pauseMenu_challengeMode.ClosedEvent -= OnPauseMenuClosed;

		pauseMenu_regular.OpenedEvent -= OnPauseMenuOpened;
		pauseMenu_regular.ClosedEvent -= OnPauseMenuClosed;

		worldSelectMenu.ClosedEvent -= OnWorldSelectMenuClosed;
	}

	protected override void Update()
	{
		base.Update();

		UpdateScrim();
	}

	void UpdateScrim()
	{
		if( scrimImage.color.a != scrimAlphaTarget )
		{
			// Each call moves a third of the remaining distance, regardless of frame time; e.g.
			// from 0 toward 0.3 the alpha goes 0.1, 0.167, 0.211 and so on.
			GameUtils.SetUIGraphicAlpha( scrimImage, scrimImage.color.a + ( scrimAlphaTarget - scrimImage.color.a ) / 3f );
		}

		// The image is disabled as soon as its alpha reaches zero, so a fully clear scrim is not
		// drawn.
		scrimImage.enabled = ( scrimImage.color.a > 0 );
	}


	protected override void OnOpened()
	{
		base.OnOpened();

		if( ChallengeModeController.IsChallengeMode == false )
		{
			// The stars HUD is shown only outside challenge mode, but it is hidden on every close.
			starsCollectedHUD.Show();
		}

		GameManagers.Instance.EventManager.OnPauseScreenOpened();
	}

	protected override void OnClosed()
	{
		base.OnClosed();

		starsCollectedHUD.Hide();

		HideObscureScreenEffects();

		GameManagers.Instance.EventManager.OnPauseScreenClosed();
	}


	void OnOpenWorldSelect()
	{
		OpenMenu( worldSelectMenu );
	}

	void OpenPauseMenu()
	{
		if( ChallengeModeController.IsChallengeMode )
		{
			OpenMenu( pauseMenu_challengeMode );
		}
		else
		{
			OpenMenu( pauseMenu_regular );
		}
	}


	public void OnButtonDown_Pause()
	{
		// Keyboard users go back one menu per press, while other controllers close the whole pause
		// screen at once.
		if( IsOpen == true )
		{
			if( GameManagers.Instance.InputManager.ControllerType == ControllerTypes.KEYBOARD )
			{
				BackOutOfCurrentMenu();
			}
			else
			{
				CloseCompletely();
			}
		}
		else
		{
			OpenPauseMenu();
		}
	}

	public void OnButtonDown_Cancel()
	{
		if( IsOpen == true )
		{
			BackOutOfCurrentMenu();
		}
	}


	void OnLevelSelectMenuOpened()
	{

	}

	void OnLevelSelectMenuClosed()
	{
		// Closing the level-select menu also closes the level-select view in its controller.
		levelSelectControllerRef.CloseLevelSelect();
	}


	void OnPauseMenuOpened()
	{
		GameManagers.Instance.EventManager.OnPauseMenuOpened();
	}

	void OnPauseMenuClosed()
	{
		GameManagers.Instance.EventManager.OnPauseMenuClosed();
	}


	void OnPauseMenuLimitedOpened()
	{
		ShowObscureScreenEffects();
	}

	void OnPauseMenuLimitedClosed()
	{

	}


	void OnLevelSelectOpened()
	{
		OpenMenu( levelSelectMenu );
	}

	void OnWorldSelectOpened()
	{
		OpenMenu( worldSelectMenu );
	}


	void OnWorldSelectMenuClosed()
	{
		worldSelectControllerRef.CloseWorldSelect();
	}

	void OpenLevel( int worldIndex, string levelKey )
	{
		// Stores the target world and level before loading the scene.
		GameplaySnapshotController.SetWorldAndLevelToLoad( worldIndex, levelKey );
		SceneManager.LoadScene( "GameScene" );
	}


	void ShowObscureScreenEffects()
	{
		// Raises the camera blur toward 2.5 and sets the scrim target to 0.3; UpdateScrim then
		// eases the scrim there.
		cameraControllerRef.SetBlurSizeTarget( 2.5f, 4.0f );
		scrimAlphaTarget = 0.3f;
	}

	void HideObscureScreenEffects()
	{
		cameraControllerRef.SetBlurSizeTarget( 0f, 1.0f );
		scrimAlphaTarget = 0f;
	}
}
