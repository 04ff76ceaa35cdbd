/*
 * Runs the end-of-game victory sequence on a victory level as a state machine driven by
 * currentState. Update steps the frame-based states, and the camera's reach-target event advances
 * the two states that wait on camera moves. The ordinary player is swapped for a FreePlayer, which
 * crosses the final street while the background darkens, and is then freed. A giant star is
 * spawned ahead, revealed by a camera zoom and collected, then the player must leave the view
 * before the credits level opens. Mobile levels travel along y and the others along x, and
 * timeUntilNextStateChange is reused by several states as their countdown.
 */
using UnityEngine;
using System.Collections;

public class PlayerVictoryController : MonoBehaviour
{
	private const float CAMERA_ZOOM_AMOUNT_TO_REVEAL_GIANT_STAR = 0.24f;
	private const float DISTANCE_FROM_GIANT_STAR_TO_REVEAL_IT = 2800f;
	/// <summary>
	/// Used as a Min in UpdateGiantStarPos, so the star never drifts further away. It stays where
	/// it was first placed unless the player moves back, in which case it follows and stays at most
	/// 6000 units ahead.
	/// </summary>
	private const float GIANT_STAR_MIN_DISTANCE_FROM_PLAYER = 6000f;
	private const float TIME_TO_WANDER_UNTIL_CREATE_GIANT_STAR = 1f;

	/// <summary>
	/// The final street runs 4000 units along y on mobile levels and along x otherwise.
	/// </summary>
	public static float FINAL_STREET_START_POS_X = 0f;
	public static float FINAL_STREET_START_POS_Y = 0f;
	public static float FINAL_STREET_END_POS_X = GameProperties.UseMobileLevels() ? 0: 4000;
	public static float FINAL_STREET_END_POS_Y = GameProperties.UseMobileLevels() ? 4000: 0;


	private const int STATE_NO_FREE_PLAYER = 0;
	private const int STATE_FREE_PLAYER_LOCKED_ON_LINE = 1;
	private const int STATE_SEARCHING_FOR_STAR = 2;
	private const int STATE_APPROACHING_STAR = 3;
	private const int STATE_REVEALING_STAR = 4;
	private const int STATE_ABLE_TO_COLLECT_STAR = 5;
	private const int STATE_JUST_COLLECTED_STAR = 6;
	private const int STATE_FREE_PLAYER_CAN_EXIT_PREP = 7;
	private const int STATE_FREE_PLAYER_CAN_EXIT = 8;
	private const int STATE_FREE_PLAYER_EXITING = 9;
	private const int STATE_FREE_PLAYER_EXITED = 10;
	private const int STATE_OPENED_CREDITS_LEVEL = 11;

	private bool isFreePlayerLevel = false;
	private Color bgColor_default;
	/// <summary>
	/// The background lerps toward this color as the free player nears the point where it is freed.
	/// </summary>
	private Color bgColor_lost = new Color(12f / 255f, 30f / 255f, 36f / 255f);

	private FadeOutStreet fadeOutStreetRef = null;
	private FreePlayer freePlayer = null;
	private FutureAdventureAura futureAdventureAura = null;
	private GiantStar giantStar = null;

	private Level currentLevelRef = null;
	[SerializeField] private GameCameraController cameraControllerRef;
	[SerializeField] private GameBackground gameBackgroundRef;
	[SerializeField] private GameController gameControllerRef;
	[SerializeField] private Letterbox letterbox;
	[SerializeField] private MusicController musicControllerRef;
	[SerializeField] private SfxController sfxControllerRef;
	[SerializeField] private AudioClip audioClipFinalNote;
	[SerializeField] private AudioClip audioClipGiantStarCollected;
	[SerializeField] private AudioClip audioClipGiantStarRevealed;

	/// <summary>
	/// A negative value means no countdown is running. SearchingForStarUpdate uses this to tell
	/// "waiting to spawn the star" from "star exists".
	/// </summary>
	private float timeUntilAddGiantStar = -1f;
	private float timeUntilNextStateChange = -1f;
	/// <summary>
	/// Starts at -1, which matches no branch in Update, so nothing runs until OnSetCurrentLevel
	/// assigns a state.
	/// </summary>
	private int currentState = -1;


	public FreePlayer FreePlayer{ get{ return freePlayer; } }


	

	/// <summary>
	/// Adds the level's offset to the player's level-local position, giving the point the camera
	/// targets.
	/// </summary>
	private Vector2 freePlayerGlobalPos()
	{
		return freePlayer.transform.localPosition + currentLevelRef.transform.localPosition;
	}

	private bool IsPlayerFarEnoughToReplaceWithFreePlayer()
	{
		if(GameProperties.UseMobileLevels())
			return currentLevelRef.PlayerRef.transform.localPosition.y > -100;
		return currentLevelRef.PlayerRef.transform.localPosition.x > -100;
	}

	/// <summary>
	/// The 3400 threshold equals the upper bound of the color lerp, so the background reaches
	/// bgColor_lost exactly when the player is freed.
	/// </summary>
	private bool IsFreePlayerFarEnoughToFreeFreePlayer()
	{
		if(GameProperties.UseMobileLevels())
			return freePlayer.transform.localPosition.y > 3400;
		return freePlayer.transform.localPosition.x > 3400;
	}

	/// <summary>
	/// Example: with the star at x=9000, discovery happens once the player passes x=6200.
	/// </summary>
	private bool IsPlayerCloseEnoughToGiantStarToDiscoverIt()
	{
		if(GameProperties.UseMobileLevels())
			return freePlayer.PosLocal().y > giantStar.transform.localPosition.y - DISTANCE_FROM_GIANT_STAR_TO_REVEAL_IT;
		return freePlayer.PosLocal().x > giantStar.transform.localPosition.x - DISTANCE_FROM_GIANT_STAR_TO_REVEAL_IT;
	}

	private void Start()
	{
		// Both handlers are removed in OnDestroy, so the event manager does not keep calling into
		// a destroyed object.
		GameManagers.Instance.EventManager.CameraReachSpecialTargetEvent += OnCameraReachSpecialTarget;
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent += OnSetCurrentLevel;
	}

	private void OnDestroy()
	{
		GameManagers.Instance.EventManager.CameraReachSpecialTargetEvent -= OnCameraReachSpecialTarget;
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent -= OnSetCurrentLevel;
	}


	private IEnumerator DestroyPlayerNextFrameCoroutine()
	{
		//we have to wait a frame. when the free player is created... the player in the old world
		//will freeze it's input force.... and the free player will take it's value... (because they share an Input.cs)
		//the freeplayer will freeze because of the other player's value.. so we wait a frame before destroying it.
		yield return null;
		gameControllerRef.DestroyPlayer();
	}

	private void DestroyFutureAdventureAura()
	{
		// Each destroy helper nulls its field even when already null, so later null checks and
		// re-creation see a clean slate.
		if(futureAdventureAura != null)
			Destroy(futureAdventureAura.gameObject);
		futureAdventureAura = null;
	}

	private void DestroyFreePlayer()
	{
		if(freePlayer != null)
			Destroy(freePlayer.gameObject);
		freePlayer = null;
	}

	private void DestroyGiantStar()
	{
		if(giantStar != null)
			Destroy(giantStar.gameObject);
		giantStar = null;
	}

	/// <summary>
	/// The FreePlayer is initialized from the current level's player, so this must run before that
	/// player is destroyed on the next frame.
	/// </summary>
	private void CreateFreePlayer()
	{
		DestroyFreePlayer();
		GameObject freePlayerGO = new GameObject();
		freePlayer = freePlayerGO.AddComponent<FreePlayer>();
		freePlayer.Initialize(currentLevelRef.PlayerRef);
		cameraControllerRef.OnFreePlayerCreated();
	}

	private void AddFadeOutStreet()
	{
		//fadeOutStreetRef.LevelRef null check is for backwards compatibility. if the player had saved the game on the level with this feature... then the fadeOutStreetRef would create a reference error since its RuntimeLevelRef would be cleared
		if(fadeOutStreetRef == null || fadeOutStreetRef.LevelRef == null || fadeOutStreetRef.LevelRef.IsEntireWorldBeingDestroyed)
			fadeOutStreetRef = currentLevelRef.AddFadeOutStreet();
	}

	private void AddGiantStar()
	{
		// The star is first placed far out at 100000. UpdateGiantStarPos then pulls the travel
		// axis to 6000 ahead of the player and aligns the other axis with the player. Example:
		// with the player at x=4000, the star goes to x=min(100000, 10000)=10000.
		DestroyGiantStar();
		GameObject prefabGO = (GameObject)Resources.Load("Prefabs/Props/GiantStar");
		giantStar = ((GameObject)Instantiate(prefabGO)).GetComponent<GiantStar>();
		giantStar.transform.SetParent(currentLevelRef.transform);
		giantStar.transform.localScale = Vector3.one;
		giantStar.transform.localPosition = new Vector3(100000, 100000, 0);
		giantStar.Initialize(this);
		UpdateGiantStarPos();
	}


	private void AddFutureAdventureAura()
	{
		DestroyFutureAdventureAura();
		GameObject prefabGO = (GameObject)Resources.Load("Prefabs/Effects/FutureAdventureAura");
		futureAdventureAura = ((GameObject)Instantiate(prefabGO)).GetComponent<FutureAdventureAura>();
		futureAdventureAura.Initialize(cameraControllerRef, currentLevelRef);
	}

	

	private void Update()
	{
		// A paused game (timeScale 0) freezes the whole sequence, timers included.
		if(Time.timeScale == 0)
			return;
		
		GameManagers.Instance.DataManager.isFreePlayerLevel = isFreePlayerLevel;

		if(isFreePlayerLevel)
		{
			if(currentState == STATE_NO_FREE_PLAYER)
				UpdateFreePlayerCreation();
			else if(currentState == STATE_FREE_PLAYER_LOCKED_ON_LINE)
				UpdateFreePlayerLockedOnLine();
			else if(currentState == STATE_SEARCHING_FOR_STAR)
				SearchingForStarUpdate();
			else if(currentState == STATE_REVEALING_STAR)
				RevealingStarUpdate();
			else if(currentState == STATE_ABLE_TO_COLLECT_STAR)
				;
			else if(currentState == STATE_JUST_COLLECTED_STAR)
				JustCollectedStarUpdate();
			else if(currentState == STATE_FREE_PLAYER_CAN_EXIT_PREP)
				PlayerExitsPrepUpdate();
			else if(currentState == STATE_FREE_PLAYER_CAN_EXIT)
				PlayerCanExitUpdate();
			else if(currentState == STATE_FREE_PLAYER_EXITING)
				PlayerExitingUpdate();
			else if(currentState == STATE_FREE_PLAYER_EXITED)
				PlayerExitedUpdate();
		}
	}

	private void UpdateFreePlayerCreation()
	{
		// The null check keeps a second FreePlayer from being created.
		if(freePlayer == null && IsPlayerFarEnoughToReplaceWithFreePlayer())
		{
			ReplacePlayerWithFreePlayer();
			currentState = STATE_FREE_PLAYER_LOCKED_ON_LINE;
		}
	}

	private void UpdateFreePlayerLockedOnLine()
	{
		if(isFreePlayerLevel && freePlayer != null)
		{
			// InverseLerp clamps to 0..1. Example: on mobile, y=1700 gives t=0.5, which is halfway
			// between the two colors.
			float t;
			if(GameProperties.UseMobileLevels())
				t = Mathf.InverseLerp(FINAL_STREET_START_POS_Y, 3400, freePlayer.PosLocal().y);
			else
				t = Mathf.InverseLerp(FINAL_STREET_START_POS_X, 3400, freePlayer.PosLocal().x);
			SetBackgroundColor(Color.Lerp(bgColor_default, bgColor_lost, t));

			if(IsFreePlayerFarEnoughToFreeFreePlayer())
				FreeFreePlayer();
		}
	}

	private void SearchingForStarUpdate()
	{
		// While the countdown is non-negative, the star does not exist yet. Once it has been
		// added, the else branch keeps it positioned and checks for discovery.
		if(timeUntilAddGiantStar >= 0)
		{
			timeUntilAddGiantStar -= Time.deltaTime;
			if(timeUntilAddGiantStar <= 0)
				AddGiantStar();
		}
		else
		{
			UpdateGiantStarPos();
			if(IsPlayerCloseEnoughToGiantStarToDiscoverIt())
				OnFreePlayerDiscoverGiantStar();
		}
	}

	private void RevealingStarUpdate()
	{
		// The aura alpha falls as the camera's SpecialTargetViewLoc rises during the zoom.
		// OnFinishedRevealingGiantStar then sets it fully to 0.
		giantStar.ScaleGiantAuraSpriteAlpha(1 - cameraControllerRef.SpecialTargetViewLoc);
	}

	private void JustCollectedStarUpdate()
	{
		timeUntilNextStateChange -= Time.deltaTime;
		if(timeUntilNextStateChange <= 0)
			OnFinishedCollectingStar();
	}

	private void PlayerExitsPrepUpdate()
	{
		// Re-targets the camera on the player every frame, at zoom 1, until the camera-reach event
		// moves the state on.
		cameraControllerRef.SetSpecialViewRectTarget(freePlayerGlobalPos(), 1);
	}

	private void PlayerCanExitUpdate()
	{
		Rect r = cameraControllerRef.ViewRect_Actual;
		// Fires once the player is more than 60 units past any edge of the actual view. Adding
		// AbsolutePos converts its local position into the view rect's space.
		if(freePlayer.transform.localPosition.x+currentLevelRef.AbsolutePos.x > r.xMax+60 || freePlayer.transform.localPosition.x+currentLevelRef.AbsolutePos.x < r.xMin-60 || freePlayer.transform.localPosition.y+currentLevelRef.AbsolutePos.y > r.yMax+60 || freePlayer.transform.localPosition.y+currentLevelRef.AbsolutePos.y < r.yMin-60)
			OnFinishedPlayerCanExit();
	}

	private void PlayerExitingUpdate()
	{
		timeUntilNextStateChange -= Time.deltaTime;
		freePlayer.SetInputForceToEscapeViewRect(cameraControllerRef.ViewRect_Actual);
		if(timeUntilNextStateChange <= 0)
			OnFinishedPlayerExiting();
	}

	private void PlayerExitedUpdate()
	{
		timeUntilNextStateChange -= Time.deltaTime;
		freePlayer.SetInputForceToEscapeViewRect(cameraControllerRef.ViewRect_Actual);
		if(timeUntilNextStateChange <= 0)
			OpenCreditsLevel();
	}

	/// <summary>
	/// On mobile levels x tracks the player and y is clamped; otherwise the axes are swapped.
	/// </summary>
	private void UpdateGiantStarPos()
	{
		Vector2 freePlayerPos = freePlayer.PosLocal();
		if(GameProperties.UseMobileLevels())
		{
			giantStar.transform.localPosition = new Vector3(freePlayerPos.x, Mathf.Min(giantStar.transform.localPosition.y, freePlayerPos.y + GIANT_STAR_MIN_DISTANCE_FROM_PLAYER), 0);
		}
		else
		{
			giantStar.transform.localPosition = new Vector3(Mathf.Min(giantStar.transform.localPosition.x, freePlayerPos.x + GIANT_STAR_MIN_DISTANCE_FROM_PLAYER), freePlayerPos.y, 0);
		}
	}

	private void SetBackgroundColor(Color _bgColor)
	{
		gameBackgroundRef.SetBGColorGPTarget(_bgColor);
	}

	private void ReplacePlayerWithFreePlayer()
	{
		CreateFreePlayer();
		// Creation must come first; the old player is destroyed a frame later for the input reason
		// given in the coroutine.
		StartCoroutine(DestroyPlayerNextFrameCoroutine());
	}

	private void FreeFreePlayer()
	{
		freePlayer.FreeMe();
		fadeOutStreetRef.FadeOut();
		// Hides the level's contents so only the free player, star and background remain. It also
		// starts the 1-second wander before the star spawns.
		currentLevelRef.ContentsGO.SetActive(false);
		gameBackgroundRef.SetParticlesToSearchingForGiantStar();
		timeUntilAddGiantStar = TIME_TO_WANDER_UNTIL_CREATE_GIANT_STAR;

		currentState = STATE_SEARCHING_FOR_STAR;
	}

	private void OnSetCurrentLevel(Level _currentLevel)
	{
		currentLevelRef = _currentLevel;

		// The flag is reset for every level. On a non-victory level, any leftover currentState is
		// ignored, because Update checks this flag first.
		isFreePlayerLevel = false;

		int worldIndex = currentLevelRef.WorldIndex;
		// Entering this level turns off snapshot saving until the game is reloaded.
		if(worldIndex == 9 && currentLevelRef.LevelKey == "friendsReturn")
		{
			gameControllerRef.SetCannotSaveSnapshotsUntilReload(true);
		}

		if(GameProperties.IsPlayerVictoryLevel(currentLevelRef))
		{
			isFreePlayerLevel = true;	

			AddFadeOutStreet();

			// The world's gameplay background color becomes the start point of the darkening lerp.
			bgColor_default = Colors.GetBGColor_ViewGameplay(Colors.GetBGTheme(currentLevelRef.WorldIndex));

			currentState = STATE_NO_FREE_PLAYER;
		}
	}

	private void OnFreePlayerDiscoverGiantStar()
	{
		// Input stays frozen for the whole reveal zoom.
		freePlayer.FreezeInputForce();

		// The camera aims 70% of the way along x from the player to the star, at the star's y.
		// Desktop example: player x=6300 and star x=9000 give a target x of 8190. On mobile the
		// star's x already equals the player's, and the target is moved 800 down.
		Vector2 starTargetPos_global = new Vector2(Mathf.Lerp(freePlayer.transform.localPosition.x, giantStar.transform.localPosition.x, 0.7f), giantStar.transform.localPosition.y) + currentLevelRef.AbsolutePos;
		if(GameProperties.UseMobileLevels())
			starTargetPos_global += new Vector2(0, -800);
		cameraControllerRef.SetSpecialTargetValues(starTargetPos_global, CAMERA_ZOOM_AMOUNT_TO_REVEAL_GIANT_STAR, -1f);
		cameraControllerRef.SetSpecialTargetViewLocSpeed(0.002f);
		sfxControllerRef.PlaySound(audioClipGiantStarRevealed, 1f);
		musicControllerRef.PauseCurrentSong();

		currentState = STATE_REVEALING_STAR;
	}


	private void OnCameraReachSpecialTarget()
	{
		// The event is ignored in every other state.
		if(currentState == STATE_REVEALING_STAR)
			OnFinishedRevealingGiantStar();
		else if(currentState == STATE_FREE_PLAYER_CAN_EXIT_PREP)
			OnFinishedPlayerCanExitPrep();
	}

	private void OnFinishedRevealingGiantStar()
	{
		freePlayer.UnfreezeInputForce();

		giantStar.ScaleGiantAuraSpriteAlpha(0);

		Rect r = cameraControllerRef.ViewRect_Actual;
		// Moving the view rect into level-local space lets SetPosBounds keep the player inside the
		// visible area while the star is collectable.
		r.center -= currentLevelRef.AbsolutePos;
		freePlayer.SetPosBounds(r);

		currentState = STATE_ABLE_TO_COLLECT_STAR;
	}

	public void OnFreePlayerTouchGiantStar()
	{
		// Public, so the star side can report contact. It starts a 2.4-second pause before the
		// camera returns to the player.
		giantStar.CollectMe();
		sfxControllerRef.PlaySound(audioClipGiantStarCollected, 1f);
		freePlayer.SetPosBounds();

		timeUntilNextStateChange = 2.4f;
		currentState = STATE_JUST_COLLECTED_STAR;
		gameControllerRef.CurrentWorld.OnGiantStarCollected();
	}

	private void OnFinishedCollectingStar()
	{
		// The camera returns to the player at zoom 1. The next state change comes from the
		// camera-reach event, not from a timer.
		cameraControllerRef.SetSpecialTargetValues(freePlayerGlobalPos(), 1, 0);
		cameraControllerRef.SetSpecialTargetViewLocSpeed(0.002f);
		timeUntilNextStateChange = 4f;
		currentState = STATE_FREE_PLAYER_CAN_EXIT_PREP;
	}

	private void OnFinishedPlayerCanExitPrep()
	{
		currentState = STATE_FREE_PLAYER_CAN_EXIT;
		// The aura appears only once the camera has settled on the player.
		AddFutureAdventureAura();
	}

	private void OnFinishedPlayerCanExit()
	{
		// For the next 1.5 seconds the player's input is frozen, and PlayerExitingUpdate pushes it
		// out of the view rect.
		timeUntilNextStateChange = 1.5f;
		freePlayer.FreezeInputForce();

		currentState = STATE_FREE_PLAYER_EXITING;
	}

	private void OnFinishedPlayerExiting()
	{
		// Blackout and final note play, then a 7-second wait before the credits open.
		timeUntilNextStateChange = 7;
		freePlayer.FreezeInputForce();
		letterbox.ShowBlackout();
		sfxControllerRef.PlaySound(audioClipFinalNote, 1f);

		currentState = STATE_FREE_PLAYER_EXITED;
	}

	private void OpenCreditsLevel()
	{
		// The world end is recorded and the victory sequence marked complete before the credits
		// start. The next scene then fades in from black over 5 seconds.
		gameControllerRef.OnReachWorldEnd(gameControllerRef.CurrentWorldIndex);
		GameManagers.Instance.DataManager.OnCompletePlayerVictorySequence();
		GameManagers.Instance.DataManager.gameSceneFadeFromBlackDuration = 5f;
		gameControllerRef.StartGameAtCreditsLevel();
		currentState = STATE_OPENED_CREDITS_LEVEL;
	}
}
