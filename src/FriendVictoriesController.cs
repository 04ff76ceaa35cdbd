/*
 * Drives a scripted sequence in world 7, moving through Steps as gameplay events arrive. Entering
 * friendVictoryRegular starts ExploringVacantLevels. Leaving a segue street in
 * friendVictoryUnlockFriends with more than two carts starts UnlockingFriends. Teleports,
 * free-friend star collections and a channel-3 coverup unlock advance it further. SetCurrentStep
 * switches the music and can pin the camera and player to relevantLevelRef. Separately, a
 * finale-friend cart killed by an invisible EnemyGate in world 7, or in friendsHelp in world 9,
 * becomes a free friend component chosen by its type, and the public queries expose those friends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendVictoriesController : MonoBehaviour
{
	private enum Steps
	{
		NoSequence,
		ExploringVacantLevels,
		UnlockingFriends,
		HelpingFriend,
		JustHelpedFriend,
		PartingWithRegularFriend
	}

	/// <summary>
	/// While true, OnSetCurrentLevel ignores level changes, so relevantLevelRef stays on the pinned
	/// level.
	/// </summary>
	private bool isForcedFocusOnRelevantLevel;
	
	private Steps currentStep = Steps.NoSequence;
	
	/// <summary>
	/// Separate slots per type; each CreateFreeFinaleFriend call fills at most one of them.
	/// </summary>
	private FreeFinaleFriend_Regular freeFinaleFriend_Regular;
	private FreeFinaleFriend_Lockstep freeFinaleFriend_Lockstep;
	private FreeFinaleFriend_Obedient freeFinaleFriend_Obedient;
	private FreeFinaleFriend_Echo freeFinaleFriend_Echo;
	private Level relevantLevelRef;

	[SerializeField] private GameBackground gameBackgroundRef = null;
	[SerializeField] private GameCameraController cameraControllerRef = null;
	[SerializeField] private GameController gameControllerRef = null;
	[SerializeField] private MusicController musicControllerRef = null;
	[SerializeField] private SfxController sfxControllerRef = null;
	
	[SerializeField] private ObedientController obedientControllerRef = null;
	
	
	public static Vector2 REGULAR_FRIENDS_STAR_SECOND_POS
	{
		get
		{
			// Passes an angle of 90 with mobile levels and 0 otherwise to GetRotatedVector3,
			// applied to the fixed point (4640, −580).
			float xPosRot = GameProperties.UseMobileLevels() ? 90f : 0f;

			return GameMathUtils.GetRotatedVector3(new Vector2(4640f, -580f), xPosRot);
		}
	}

	public bool IsSequenceActive()
	{
		return (currentStep != Steps.NoSequence);
	}

	public bool IsFreeEchoFriendUsingPlayerInputSnapshots()
	{
		return (freeFinaleFriend_Echo != null && freeFinaleFriend_Echo.IsUsingSourceCartRefInputSnapshots());
	}
	
	public bool IsFreeLockstepFriend()
	{
		return (freeFinaleFriend_Lockstep != null);
	}

	public bool IsFreeObedientFriendAcceptingObedientPulling()
	{
		return (freeFinaleFriend_Obedient != null && freeFinaleFriend_Obedient.DoAcceptObedientPulling);
	}

	/// <summary>
	/// Reports false outside a sequence even if a friend slot is filled.
	/// </summary>
	public bool IsAnyFreeFinaleFriend()
	{
		if (currentStep == Steps.NoSequence)
		{
			return false;
		}

		return (freeFinaleFriend_Regular != null || freeFinaleFriend_Lockstep != null || freeFinaleFriend_Obedient != null || freeFinaleFriend_Echo != null);
	}

	/// <summary>
	/// False for levels that aren't friend-victory levels with a star, and for a missing star.
	/// </summary>
	private bool IsFriendVictoryLevelWithUncollectedStar(Level _level)
	{
		if (GameProperties.IsFriendVictoryLevelWithStar(_level))
		{
			return (_level.FriendsStar != null && !_level.FriendsStar.IsCollected);
		}

		return false;
	}
	
	public FriendsStar GetRegularFriendsStar()
	{
		Level level = gameControllerRef.CurrentWorld.GetLevel("friendVictoryRegular");

		return level.FriendsStar;
	}
	
	public GameCameraController CameraControllerRef
	{
		get { return cameraControllerRef; }
	}

	public Player PlayerRef
	{
		get { return gameControllerRef.Player; }
	}
	
	
	private void Awake()
	{
		currentStep = Steps.NoSequence;
		
		GameManagers.Instance.EventManager.CartDiedEvent += OnCartDied;
		GameManagers.Instance.EventManager.CartUseCartTeleporterEvent += OnCartUseCartTeleporter;
		GameManagers.Instance.EventManager.CoverupChannelUnlockedEvent += OnCoverupChannelUnlocked;
		GameManagers.Instance.EventManager.FreeFinaleFriendCollectFriendsStarEvent += OnFreeFinaleFriendCollectStar;
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent += OnSetCurrentLevel;
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += OnStartedGameAtLevel;
		GameManagers.Instance.EventManager.PlayerHeadExitSegueStreetToNonSegueStreetEvent += OnPlayerHeadExitSegueStreetToNonSegueStreet;
	}

	private void OnDestroy()
	{
		GameManagers.Instance.EventManager.CartDiedEvent -= OnCartDied;
		GameManagers.Instance.EventManager.CartUseCartTeleporterEvent -= OnCartUseCartTeleporter;
		GameManagers.Instance.EventManager.CoverupChannelUnlockedEvent -= OnCoverupChannelUnlocked;
		GameManagers.Instance.EventManager.FreeFinaleFriendCollectFriendsStarEvent -= OnFreeFinaleFriendCollectStar;
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent -= OnSetCurrentLevel;
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= OnStartedGameAtLevel;
		GameManagers.Instance.EventManager.PlayerHeadExitSegueStreetToNonSegueStreetEvent -= OnPlayerHeadExitSegueStreetToNonSegueStreet;
	}
	
	private void CreateFreeFinaleFriend(Cart sourceCart)
	{
		// Type 0 is Regular, 1 Lockstep, 2 Obedient and 3 Echo; any other value leaves the new
		// GameObject without a friend component.
		int type = FinaleFriendTypes.GetTypeFromCart(sourceCart);
		
		GameObject freeFinaleFriendObj = new GameObject();
		
		if (type == 0)
		{
			freeFinaleFriend_Regular = freeFinaleFriendObj.AddComponent<FreeFinaleFriend_Regular>();	
			freeFinaleFriend_Regular.InitializeRegular(sourceCart, this, sfxControllerRef);
		}
		else if (type == 1)
		{
			freeFinaleFriend_Lockstep = freeFinaleFriendObj.AddComponent<FreeFinaleFriend_Lockstep>();	
			freeFinaleFriend_Lockstep.InitializeLockstep(sourceCart);
		}
		else if (type == 2)
		{
			freeFinaleFriend_Obedient = freeFinaleFriendObj.AddComponent<FreeFinaleFriend_Obedient>();
			freeFinaleFriend_Obedient.InitializeObedient(sourceCart, this, obedientControllerRef);
		}
		else if (type == 3)
		{
			freeFinaleFriend_Echo = freeFinaleFriendObj.AddComponent<FreeFinaleFriend_Echo>();	
			freeFinaleFriend_Echo.InitializeEcho(sourceCart, gameControllerRef.Player);
		}
	}

	private void SetForcedFocusOnRelevantLevel(bool _isForcedFocus)
	{
		isForcedFocusOnRelevantLevel = _isForcedFocus;
		
		// When focus ends, null and string.Empty are passed in place of the pinned level.
		cameraControllerRef.SetForcedLevelToFocusOn(_isForcedFocus ? relevantLevelRef : null);
		// When forcing focus, relevantLevelRef must already be set, because its LevelKey is read.
		gameControllerRef.Player.SetOnlyLevelAllowedIn(_isForcedFocus ? relevantLevelRef.LevelKey : string.Empty);
	}

	public void UpdateWorldAreAnyObedientsAround()
	{
		// Only raises a flag; the world acts on it next frame.
		gameControllerRef.CurrentWorld.DoUpdateNumCartTypesActiveNextFrame = true;
	}

	private void MoveFriendsStarInRegularLevelToSecondPosition()
	{
		GetRegularFriendsStar().transform.localPosition = REGULAR_FRIENDS_STAR_SECOND_POS;
	}

	public void SnuffBackgroundToBlackForRegularFriend()
	{
		gameBackgroundRef.FadeToBlack();
	}

	public void OpenCreditsLevel()
	{
		musicControllerRef.DoUpdateSongWhenChangeCurrentLevel = true;

		// Records completion and ends world 7 before the credits start, and sets the five-second
		// fade first so the credits scene load uses it.
		GameManagers.Instance.DataManager.OnCompleteFriendsVictorySequence();
		gameControllerRef.OnReachWorldEnd(7);

		GameManagers.Instance.DataManager.gameSceneFadeFromBlackDuration = 5f;
		gameControllerRef.StartGameAtCreditsLevel();

		// World 6 is stored for the next load of the game scene.
		GameManagers.Instance.DataManager.SetWorldIndexOnLoadGameScene(6);

		StartCoroutine(DeleteAllWorldSnapshotDataFromFriendsVictoryWorldCoroutine());
	}
	
	private IEnumerator DeleteAllWorldSnapshotDataFromFriendsVictoryWorldCoroutine()
	{
		// Deletion of world 7 snapshot data is deferred by one second of scaled time.
		yield return new WaitForSeconds(1f);
			
		gameControllerRef.DeleteAllWorldSnapshotData(7);
	}
	
	private void OnStartedGameAtLevel(Level level)
	{
		// Clears any pin so the starting level always becomes relevantLevelRef.
		isForcedFocusOnRelevantLevel = false;
		
		OnSetCurrentLevel(level);
	}
	
	private void OnSetCurrentLevel(Level _currentLevel)
	{
		if (isForcedFocusOnRelevantLevel)
		{
			return;
		}
		
		relevantLevelRef = _currentLevel;
		
		// Levels outside world 7 still update relevantLevelRef but never change the step.
		if (relevantLevelRef.WorldIndex != 7)
		{
			return;
		}

		string levelKey = relevantLevelRef.LevelKey;

		// The sequence starts only from NoSequence, so re-entering this level does not restart it.
		if (currentStep == Steps.NoSequence && levelKey == "friendVictoryRegular")
		{
			SetCurrentStep(Steps.ExploringVacantLevels);
		}
	}
	
	private void OnFreeFinaleFriendCollectStar()
	{
		// Moves to JustHelpedFriend whatever the current step is.
		SetCurrentStep(Steps.JustHelpedFriend);
	}

	private void OnCartDied(Level level, Cart cart)
	{
		// Only finale-friend carts killed by an invisible EnemyGate qualify.
		if (cart.IsFinaleFriend && cart.PropThatKilledMe is EnemyGate && (cart.PropThatKilledMe as EnemyGate).IsInvisible)
		{
			bool doAllow = false;
			
			if (level.WorldIndex == 7)
			{
				doAllow = true;
			}
			if (level.WorldIndex == 9 && level.LevelKey == "friendsHelp")
			{
				doAllow = true;
			}
			
			if (doAllow)
			{
				CreateFreeFinaleFriend(cart);
			}
		}
	}

	private void OnCartUseCartTeleporter(Cart cart, CartTeleporter teleporter, Level levelFrom)
	{
		// Unlocking counts as finished when the level teleported from lists one cart or none.
		if (currentStep == Steps.UnlockingFriends && levelFrom.allCarts.Count <= 1)
		{
			SetCurrentStep(Steps.JustHelpedFriend);
		}

		// A Regular-type friend heading into friendVictoryRegular moves that level's star to its
		// second position.
		if (FinaleFriendTypes.GetTypeFromCart(cart) == 0 && teleporter.LevelKeyTo == "friendVictoryRegular")
		{
			MoveFriendsStarInRegularLevelToSecondPosition();
		}
	}

	private void OnCoverupChannelUnlocked(Level _level, int _channel)
	{
		// Only channel 3 of friendVictoryRegular in world 7, during an active sequence, triggers
		// the parting step.
		if (currentStep != Steps.NoSequence && _level.WorldIndex == 7
			&& _level.LevelKey == "friendVictoryRegular" && _channel == 3)
		{
			SetCurrentStep(Steps.PartingWithRegularFriend);
		}
	}

	private void OnPlayerHeadExitSegueStreetToNonSegueStreet(SegueStreet segueStreetLeft)
	{
		// Relies on a level having already been set through OnSetCurrentLevel or
		// OnStartedGameAtLevel.
		if (relevantLevelRef.WorldIndex != 7)
		{
			return;
		}
	
		if (relevantLevelRef.LevelKey == "friendVictoryUnlockFriends")
		{
			// Needs three or more carts in the unlock level, and only advances from
			// ExploringVacantLevels.
			if (currentStep == Steps.ExploringVacantLevels && relevantLevelRef.allCarts.Count > 2)
			{
				SetCurrentStep(Steps.UnlockingFriends);
			}
		}
		else
		{
			// Helping resumes only after a previous help has finished and the new level still has
			// an uncollected friends star.
			if (IsFriendVictoryLevelWithUncollectedStar(relevantLevelRef) && currentStep == Steps.JustHelpedFriend)
			{
				SetCurrentStep(Steps.HelpingFriend);
			}
		}
	}

	private void SetCurrentStep(Steps _step)
	{
		currentStep = _step;
		
		// Called after assignment, so anything checking the step during this update sees the new
		// value.
		gameControllerRef.UpdateCanSaveToPlayerPrefs();
		
		// NoSequence has no case here, so it changes nothing but the step itself.
		switch (currentStep)
		{
			case Steps.ExploringVacantLevels:
				// Stops level changes from swapping the song; OpenCreditsLevel turns this back on.
				musicControllerRef.DoUpdateSongWhenChangeCurrentLevel = false;
				musicControllerRef.PlaySong_FriendsPreVictoryPlacidLoop();
				break;
			case Steps.UnlockingFriends:
			case Steps.HelpingFriend:
				musicControllerRef.PlaySong_Altruism();
				// Pins the camera and the player to the level where this step began.
				SetForcedFocusOnRelevantLevel(true);
				break;
			case Steps.JustHelpedFriend:
				SetForcedFocusOnRelevantLevel(false);
				break;
			case Steps.PartingWithRegularFriend:
				musicControllerRef.FadeCurrentSong(0.0001f, 6f);
				break;
		}
	}
}
