using UnityEngine;
using System.Linq;

public class SequenceController : MonoBehaviour
{
	private const string SEQ_INTRO_GAME = "seqIntroGame";
	private const string SEQ_INTRO_GAME_TRAILER = "seqIntroGameTrailer";
	private const string SEQ_CURTAIN_CALL_AWAKENING = "seqCurtainCallAwakening";
	private const string SEQ_BONUS_WORLD_A_UNVEIL = "seqBonusWorldAUnveil";
	
	private const string INPUT_TYPE_ANY_AXIS_MOVEMENT_OR_BUTTON_EXCEPT_PAUSE = "anyAxisMovementOrButtonExceptPause";
	private const string INPUT_TYPE_HORIZONTAL_AXIS_MOVEMENT = "axisMovement";
	
	// Bools.
	private bool isPausingProhibited = false;
	public bool IsPausingProhibited
	{
		get
		{
			return this.isPausingProhibited;
		}
	}

	// Ints.
	private int currentStep = 0;
	
	// Floats.
	private float timeUntilNextStep = 0f;
	
	// Strings.
	private string currentSequence;
	private string requiredInputType;
	
	// References.
	[SerializeField] private FullScrim fullScrim;
	
	[SerializeField] private GameCameraController cameraControllerRef;
	
	[SerializeField] private GameController gameControllerRef;
	
	[SerializeField] private MusicController musicControllerRef;
	
	[SerializeField] private PlayerFacade playerFacadeRef;
	
	[SerializeField] private VJFUE vjfueRef;


	public bool IsSequenceActive()
	{
		return (this.currentSequence != null && this.currentSequence != string.Empty);
	}
	
	private Player PlayerRef
	{
		get
		{
			return this.gameControllerRef.Player;
		}
	}


	// Use this for initialization
	void Start ()
	{
		this.currentSequence = null;
		this.timeUntilNextStep = -1f;
		
		// Set up event handlers.
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += this.OnGameControllerStartedGameAtLevel;
		GameManagers.Instance.EventManager.WorldFinishUnveilEvent += this.OnWorldFinishUnveil;
	}
	
	void OnDestroy()
	{
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= this.OnGameControllerStartedGameAtLevel;
		GameManagers.Instance.EventManager.WorldFinishUnveilEvent -= this.OnWorldFinishUnveil;
	}


	void Update()
	{
		if (this.IsSequenceActive())
		{
			if (this.timeUntilNextStep != -1f)
			{
				timeUntilNextStep -= Time.unscaledDeltaTime;
				
				if (timeUntilNextStep <= 0f)
				{
					timeUntilNextStep = -1f;
					this.GoToNextStep();
				}
			}
			else if (this.requiredInputType != null && Time.timeScale > 0.2f)
			{
				Vector2 inputForce = this.gameControllerRef.Player.InputForce;
	            if (
	                (
		                this.requiredInputType == INPUT_TYPE_ANY_AXIS_MOVEMENT_OR_BUTTON_EXCEPT_PAUSE &&
		                (
		                    (Input.anyKeyDown && !GameManagers.Instance.InputManager.GetButtonDown_Pause()) ||
		                    (Mathf.Abs(inputForce.x) > 0.1f || Mathf.Abs(inputForce.y) > 0.1f)
		                )
	                )
	                ||
		            (
		                Mathf.Abs(inputForce.x) > 0.1f &&
		                this.requiredInputType == INPUT_TYPE_HORIZONTAL_AXIS_MOVEMENT
		            )
	            )
	            {
					this.GoToNextStep();
	            }
			}
		}
	}
	
	private void SetPlayerInputLock(bool _isInputLocked)
	{
		this.gameControllerRef.SetIsPlayerInputLocked(_isInputLocked);
	}
	
	private void StartSequence(string newSeqName)
	{
		if (this.IsSequenceActive())
		{
			Debug.LogError("Hey, bud! We're trying to start sequence " + newSeqName + ", but we haven't finished sequence " + this.currentSequence + ".");
			return;
		}
		
		this.timeUntilNextStep = -1f;
		this.currentStep = 0;
		this.currentSequence = newSeqName;
		this.requiredInputType = null;
		this.SetPlayerInputLock(false);
		GameManagers.Instance.EventManager.UpdatePauseButtonMobileVisibility();
		this.GoToNextStep();
	}
	
	private void EndSequence()
	{
		if (!this.IsSequenceActive())
		{
			Debug.LogError("Hey, dood! We're trying to end a sequence... but we're not running one right now. :P");
			return;
		}
		
		this.timeUntilNextStep = -1f;
		this.currentStep = 0;
		this.currentSequence = null;
		this.requiredInputType = null;
		this.isPausingProhibited = false;
		
		this.SetPlayerInputLock(false);
		this.PlayerRef.SetIsAwake(true, false);
		this.playerFacadeRef.IsForcedHidden = false;
		this.cameraControllerRef.SetSpecialTargetValues(this.PlayerRef.GlobalPos, 1f, 0f);
		this.cameraControllerRef.SetSpecialTargetViewLocSpeed(0f, false);
		this.cameraControllerRef.IsSpecialTarget = false;
		GameManagers.Instance.EventManager.UpdatePauseButtonMobileVisibility();
	}
	
	private void GoToNextStep()
	{
		int expectedCase = 1;
		
		this.currentStep++;
		
		if (this.currentSequence == SEQ_INTRO_GAME)
		{
			// ESCAPE FROM THE APARTMENT!
			if (this.currentStep == expectedCase++)
			{
				this.vjfueRef.Hide();
				
				// Set up...
				this.musicControllerRef.PlaySong_AdventurePreamblePadLoop();
				this.gameControllerRef.CurrentLevel.LightOffLevel();
				this.SetPlayerInputLock(true);
				
				// Player should be entirely black.
				this.PlayerRef.TeleportToStreet(this.gameControllerRef.CurrentLevel.playerStart.MyLocer.Street, this.gameControllerRef.CurrentLevel.playerStart.MyLocer.Loc, 0);
				this.PlayerRef.LightUpWithDelay(0f);
				this.PlayerRef.SetIsAwake(false, false);
				this.PlayerRef.SetIsHoldingBreath(true);
				
				// Set the camera zoom and view.
				this.cameraControllerRef.ResetPosAndZoom();
				float targetZoomAmountForIntroSequence = (Screen.width > Screen.height ? 50f : 30f);
				this.cameraControllerRef.SetSpecialTargetValues(this.PlayerRef.GlobalPos, targetZoomAmountForIntroSequence, 1f);
				
				// Hold on black.
				this.fullScrim.FadeFromAtoB(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 1f), 1f, false);
				
				// Time to wait.
				this.timeUntilNextStep = 1f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Fade from black.
				this.fullScrim.FadeFromAtoB(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), 2f, false);
				
				// Time to wait.
				this.timeUntilNextStep = 2f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Wait until the player is moving.
				this.requiredInputType = SequenceController.INPUT_TYPE_ANY_AXIS_MOVEMENT_OR_BUTTON_EXCEPT_PAUSE;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Music.
				this.musicControllerRef.PlaySong_Adventure(true);
				
				// Player should now be awake and visible while running.
				this.PlayerRef.SetIsAwake(true, true);
				
				// Wait...
				this.timeUntilNextStep = 2f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Allow the player to breathe normally while doing things.
				this.PlayerRef.SetIsHoldingBreath(false);
				
				// Zoom out on the camera, kind of.
				this.cameraControllerRef.SetSpecialTargetViewLocSpeed(-0.006f, false);
				
				// Wait...
				this.timeUntilNextStep = 1.4f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Wait until the player is moving horizontally.
				this.requiredInputType = SequenceController.INPUT_TYPE_HORIZONTAL_AXIS_MOVEMENT;
				
				// THEN player can do their thing.
				this.SetPlayerInputLock(false);
				
				this.vjfueRef.Show();
			}
			else
			{
				// Go back to non-sequence gameplay.
				this.gameControllerRef.CurrentLevel.LightUpLevel(this.PlayerRef.Head.Street, this.PlayerRef.Head.LocRear);
				this.EndSequence();
			}
		}
		
		// INTRO SEQUENCE WORLD 1 LEVEL 1 FOR TRAILER VIDEO
		if (this.currentSequence == SEQ_INTRO_GAME_TRAILER)
		{
			if (this.currentStep == expectedCase++)
			{
				this.vjfueRef.Hide();
				
				// Will not fade in.
				// Set up...
				this.musicControllerRef.PlaySong_AdventurePreamblePadLoop();
				this.gameControllerRef.CurrentLevel.LightOffLevel();
				this.SetPlayerInputLock(true);
				
				// Player should be entirely black.
				this.PlayerRef.TeleportToStreet(this.gameControllerRef.CurrentLevel.playerStart.MyLocer.Street, this.gameControllerRef.CurrentLevel.playerStart.MyLocer.Loc, 0);
				this.PlayerRef.LightUpWithDelay(0f);
				this.PlayerRef.SetIsAwake(false, false);
				this.PlayerRef.SetIsHoldingBreath(true);
				
				// Set the camera zoom and view.
				this.cameraControllerRef.ResetPosAndZoom();
				float targetZoomAmountForIntroSequence = 26f;
				this.cameraControllerRef.SetSpecialTargetValues(this.PlayerRef.GlobalPos, targetZoomAmountForIntroSequence, 1f);
				
				// Time to wait.
				this.timeUntilNextStep = 0.3f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Wait until the player is moving.
				this.requiredInputType = SequenceController.INPUT_TYPE_ANY_AXIS_MOVEMENT_OR_BUTTON_EXCEPT_PAUSE;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Music.
				this.musicControllerRef.PlaySong_Adventure(true);
				
				// Player should now be awake and visible while running.
				this.PlayerRef.SetIsAwake(true, true);
				
				// Wait...
				this.timeUntilNextStep = 0.8f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Allow the player to breathe normally while doing things.
				this.PlayerRef.SetIsHoldingBreath(false);
				
				// Zoom out on the camera, kind of.
				this.cameraControllerRef.SetSpecialTargetViewLocSpeed(-0.009f, false);
				
				// THEN player can do their thing.
				this.SetPlayerInputLock(false);
				
				// Wait...
				this.timeUntilNextStep = 1f;
			}
			else
			{
				// Go back to non-sequence gameplay.
				this.gameControllerRef.CurrentLevel.LightUpLevel(this.PlayerRef.Head.Street, this.PlayerRef.Head.LocRear);
				this.EndSequence();
			}
		}
		
		if (this.currentSequence == SEQ_CURTAIN_CALL_AWAKENING)
		{
			// COME SEE US SOME TIME!
			if (this.currentStep == expectedCase++)
			{
				// Set up...
				this.musicControllerRef.PlaySong_AdventurePreamblePadLoop();
				this.gameControllerRef.CurrentLevel.LightOffLevel();
				this.SetPlayerInputLock(true);
				
				// Player should be entirely black.
				this.PlayerRef.TeleportToStreet(this.gameControllerRef.CurrentLevel.playerStart.MyLocer.Street, this.gameControllerRef.CurrentLevel.playerStart.MyLocer.Loc, 0);
				this.PlayerRef.LightUpWithDelay(0f);
				this.PlayerRef.SetIsAwake(false, false);
				this.PlayerRef.SetIsHoldingBreath(true);
				
				// Set the camera zoom and view.
				if (this.cameraControllerRef.GetViewAmountGameplay_ViaViewStateLoc() == 1f)
				{
					// If the camera is looking at the player...
					float targetZoomAmountForIntroSequence = (Screen.width > Screen.height ? 50f : 30f);
					this.cameraControllerRef.SetSpecialTargetValues(this.PlayerRef.GlobalPos, targetZoomAmountForIntroSequence, 1f);
					
					// Time to wait.
					this.timeUntilNextStep = 3f;
				}
				else
				{
					// If the camera is looking at the center.
					float targetZoomAmountForIntroSequence = (Screen.width > Screen.height ? 50f : 30f);
					this.cameraControllerRef.SetSpecialTargetValues(this.PlayerRef.GlobalPos, targetZoomAmountForIntroSequence, 0f);
					this.cameraControllerRef.SetSpecialTargetViewLocSpeed(GameCameraController.VSL_SPEED_MEDIUM, true);
					
					// Time to wait.
					this.timeUntilNextStep = 5.5f;
				}
				
				this.cameraControllerRef.SetViewRectToToSpecialTargetValues();
			}
			else if (this.currentStep == expectedCase++)
			{
				// Wait until the player is moving.
				this.requiredInputType = SequenceController.INPUT_TYPE_ANY_AXIS_MOVEMENT_OR_BUTTON_EXCEPT_PAUSE;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Music.
				this.musicControllerRef.PlaySong_AdventureCurtainCall(true);
				
				// Player should now be awake and visible while running.
				this.PlayerRef.SetIsAwake(true, true);
				
				// Wait...
				this.timeUntilNextStep = 2.5f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Allow the player to breathe normally while doing things.
				this.PlayerRef.SetIsHoldingBreath(false);
				
				// Zoom out on the camera, actually.
				float targetZoomAmountForIntroSequence = (Screen.width > Screen.height ? 50f : 30f);
				this.cameraControllerRef.SetSpecialTargetValues(this.PlayerRef.GlobalPos, targetZoomAmountForIntroSequence, 1f);
				this.cameraControllerRef.SetSpecialTargetViewLocSpeed(-0.006f, false);
				this.cameraControllerRef.SetViewRectFrom(this.cameraControllerRef.ViewRect_Gameplay);
				
				// Wait...
				this.timeUntilNextStep = 1.4f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Wait until the player is moving horizontally.
				this.requiredInputType = SequenceController.INPUT_TYPE_HORIZONTAL_AXIS_MOVEMENT;
				
				// THEN player can do their thing.
				this.SetPlayerInputLock(false);
			}
			else
			{
				// Go back to non-sequence gameplay.
				this.gameControllerRef.CurrentLevel.LightUpLevel(this.PlayerRef.Head.Street, this.PlayerRef.Head.LocRear);
				this.EndSequence();
			}
		}
		
		if (this.currentSequence == SEQ_BONUS_WORLD_A_UNVEIL)
		{
			if (this.currentStep == expectedCase++)
			{
				// Pausing not permitted.
				this.isPausingProhibited = true;
				
				// Player input lock.
				this.SetPlayerInputLock(true);
				
				// Hide the player!
				this.playerFacadeRef.IsForcedHidden = true;
				
				// Behind-the-scenes camera view sneakiness.
				this.cameraControllerRef.OnBeginBonusWorldUnveilSequence();
				
				// Music.
				this.musicControllerRef.PauseCurrentSong();
				
				// Fade to black, hide.
				this.fullScrim.FadeFromAtoB(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 1f), 2f, true);
				
				// Wait for next change...
				this.timeUntilNextStep = 2f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Fade from black.
				this.fullScrim.FadeFromAtoB(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), 3f, true);
				
				// Wait for next change...
				this.timeUntilNextStep = 3f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Begin pan to world.
				this.cameraControllerRef.WorldUnveil_PanToWorld(8);
				
				// Wait for next change...
				this.timeUntilNextStep = 4f;
			}
			else if (this.currentStep == expectedCase++)
			{
				// Now the old world is gone, reveal the new one.
				this.gameControllerRef.SetCurrentWorld(8, GameProperties.GetFirstLevelName(8));
				
				// Display the title.
				this.timeUntilNextStep = gameControllerRef.GetWorld(8).UnveilAsNewWorld();
			}
			else
			{
				// Continue zooming in to the next world.
				this.cameraControllerRef.WorldUnveil_ZoomInToNextWorld();
				
				// Music.
				this.musicControllerRef.PlayCurrentSong(true);
				
				// Finish things off...
				this.EndSequence();
			}
		}
	}
	
	// Called once the Game Controller has finished setting up the level and everything.
	private void OnGameControllerStartedGameAtLevel(Level currentLevel)
	{
		int currentWorldIndex = currentLevel.WorldIndex;
		string currentLevelName = currentLevel.LevelKey;
		
		// First thing's first.
		if (this.IsSequenceActive())
		{
			// End the sequence.
			this.EndSequence();
		}
		
		// Is this the Challenge Mode?
		if (ChallengeModeController.IsChallengeMode || Lavaboard.IsActive)
		{
			return;
		}
			
		// "I'LL BRING YOU BACK!"
		if (currentWorldIndex == 1 && currentLevelName == "introGame")
		{
			this.StartSequence(SEQ_INTRO_GAME);
		}

		// "TRAILER VIDEO START"
		if(currentLevelName == "introGame_forTrailer")
		{	
			this.StartSequence(SEQ_INTRO_GAME_TRAILER);
		}
		// "ATTENTION! ATTENTION! THE MYSTERIOUS LADY HAS RETURNED!"
		else if (currentLevel.WorldIndex != 0 && GameManagers.Instance.DataManager.IsBonusWorldAWaitingToBeUnveiled(GameManagers.Instance.DataManager.CurrentSaveSlotIndex))
		{
			this.StartSequence(SEQ_BONUS_WORLD_A_UNVEIL);
		}
		// "COME SEE US SOME TIME!"
		else if (currentWorldIndex == 7 && GameProperties.GetFirstLevelName(currentWorldIndex) == currentLevelName)
		{
			this.StartSequence(SEQ_CURTAIN_CALL_AWAKENING);
		}
	}
	
	private void OnWorldFinishUnveil()
	{
		int currentWorldIndex = gameControllerRef.CurrentWorldIndex;
		string currentLevelName = gameControllerRef.CurrentLevel.LevelKey;
		if (currentWorldIndex == 7 && currentLevelName == GameProperties.GetFirstLevelName(currentWorldIndex))
		{
			this.StartSequence(SEQ_CURTAIN_CALL_AWAKENING);
		}
	}
}
