/*
 * Runs the cutscene that moves the camera from a finished world to the next one, as a state
 * machine driven by a countdown in Update and by camera and game events. Touching a world warp
 * while the camera is almost fully zoomed into gameplay starts it. The steps run in order: a timed
 * warp burst, a zoom out to the current world, a pan to the next world, a timed unveil, and a zoom
 * in. Player input, player visibility and the music flag are switched on at the start. Input is
 * given back during the zoom-in, and the music flag is cleared when the sequence ends or a level
 * starts.
 */
using UnityEngine;

public class WorldUnveilController : MonoBehaviour {

	#region Private Types

		/// <summary>
		/// States always advance in numeric order. Bursting and unveiling end when the countdown
		/// expires, and every other state ends on a camera event.
		/// </summary>
		private const int STATE_CLOSED								= 0;
		private const int STATE_BURSTING_WORLD_WARP					= 1;
		private const int STATE_ZOOMING_OUT_TO_CURRENT_WORLD		= 2;
		private const int STATE_PANNING_TO_NEXT_WORLD				= 3;
		private const int STATE_UNVEILING_NEXT_WORLD				= 4;
		private const int STATE_ZOOMING_IN_TO_NEXT_WORLD			= 5;

	#endregion


	#region Serialized

		[SerializeField] private GameCameraController cameraControllerRef;
		[SerializeField] private GameController gameControllerRef;
		[SerializeField] private MusicController musicControllerRef;
		[SerializeField] private PlayerFacade playerFacadeRef;
		[SerializeField] private SfxController sfxControllerRef;

	#endregion


	#region Private variables

		/// <summary>
		/// Counts down in unscaled seconds: 1.4 for the warp burst, then whatever
		/// World.UnveilAsNewWorld returns for the unveil.
		/// </summary>
		private float timeUntilNextStep;
		/// <summary>
		/// Holds the latest gameplay view amount from the camera event, which decides whether a
		/// warp touch is accepted.
		/// </summary>
		private float viewAmountGameplay;
		private int nextWorldIndex;
		private int currentState;

	#endregion


	#region Public Properties

		public bool IsSequenceActive {
			get {
				return (currentState != STATE_CLOSED);
			}
		}

		public int WorldUnveilingIndex {
			get {
				return nextWorldIndex;
			}
		}

	#endregion


	#region Monobehaviour

		private void Start ()
		{
			currentState = STATE_CLOSED;

			// Each subscription here has a matching removal in OnDestroy, so the handlers stop
			// once the object is gone.
			GameManagers.Instance.EventManager.CameraReachSpecialTargetEvent += OnCameraReachSpecialTarget;
			GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent += OnCameraViewStateLocChanged;
			GameManagers.Instance.EventManager.PlayerTouchWorldWarpEvent += OnPlayerTouchWorldWarp;
			GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += OnStartGameAtLevel;
		}

		private void OnDestroy ()
		{
			GameManagers.Instance.EventManager.CameraReachSpecialTargetEvent -= OnCameraReachSpecialTarget;
			GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent -= OnCameraViewStateLocChanged;
			GameManagers.Instance.EventManager.PlayerTouchWorldWarpEvent -= OnPlayerTouchWorldWarp;
			GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= OnStartGameAtLevel;
		}

		private void Update ()
		{
			if (timeUntilNextStep > 0.0f) {
				// Unscaled time keeps the countdown running even when Time.timeScale is zero.
				timeUntilNextStep -= Time.unscaledDeltaTime;

				// Only the two timed states react to expiry; in any other state the timer running
				// out does nothing.
				if (timeUntilNextStep <= 0.0f) {
					if (currentState == STATE_BURSTING_WORLD_WARP) {
						OnFinishedBurstingWorldWarp();
					}
					else if (currentState == STATE_UNVEILING_NEXT_WORLD) {
						OnFinishNextWorldUnveil();
					}
				}
			}
		}

	#endregion


	#region Private Methods

		private void OnStartGameAtLevel (Level currentLevel)
		{
			// Starting a level in the middle of the sequence closes it, so the music flag and
			// pause-button visibility are restored.
			if (IsSequenceActive) {
				EndWholeSequence();
			}
		}

		private void OnPlayerTouchWorldWarp ()
		{
			// Only when really zoomed in on the world
			if (viewAmountGameplay > 0.98f) {
				// The finished world is reported before the sequence begins, and the target is the
				// current index plus one, so world 3 leads to world 4.
				gameControllerRef.OnReachWorldEnd(gameControllerRef.CurrentWorldIndex);
				int nextWorldIndex = gameControllerRef.CurrentWorldIndex + 1;
				BeginWholeSequence(nextWorldIndex);
			}
		}

		private void OnCameraViewStateLocChanged (int _pviewState, int _viewState, float _viewStateLoc, float _viewAmountGameplay, float _viewAmountWorldAndBeyond, float _viewAmountWorldSelect)
		{
			viewAmountGameplay = _viewAmountGameplay;

			// Only an exact 1.0 location counts. The world select view ends both the zoom-out and the pan,
			// and the gameplay view ends the zoom-in.
			if (currentState == STATE_ZOOMING_OUT_TO_CURRENT_WORLD &&
				_viewState == GameCameraController.VIEW_WORLD_SELECT &&
				_viewStateLoc == 1.0f) {
				OnFinishZoomToCurrentWorld();
			}
			else if (currentState == STATE_PANNING_TO_NEXT_WORLD &&
				_viewState == GameCameraController.VIEW_WORLD_SELECT &&
				_viewStateLoc == 1.0f) {
				OnFinishPanToNextWorld();
			}
			else if (currentState == STATE_ZOOMING_IN_TO_NEXT_WORLD &&
				_viewState == GameCameraController.VIEW_GAMEPLAY &&
				_viewStateLoc == 1.0f) {

				EndWholeSequence();
			}
		}

		private void OnCameraReachSpecialTarget ()
		{
			// A pan can end either here or through the view-state event. Whichever comes first
			// moves the state on, so the second is ignored.
			if (currentState == STATE_PANNING_TO_NEXT_WORLD) {
				OnFinishPanToNextWorld();
			}
		}

		private void OnFinishZoomToCurrentWorld ()
		{
			BeginPanToNextWorld();
		}
	
		private void OnFinishPanToNextWorld ()
		{
			BeginUnveilCurrentWorld();
		}

		private void OnFinishNextWorldUnveil ()
		{
			BeginZoomInToNextWorld();
		}

	#endregion


	#region Public Methods

		public void BeginWholeSequence (int _nextWorldIndex)
		{
			nextWorldIndex = _nextWorldIndex;
			currentState = STATE_BURSTING_WORLD_WARP;
			// After 1.4 unscaled seconds, Update calls OnFinishedBurstingWorldWarp.
			timeUntilNextStep = 1.4f;

			cameraControllerRef.OnActivateWorldWarp();

			World nextWorld = gameControllerRef.GetWorld(nextWorldIndex);

			// Lock player from being able to do anything
			gameControllerRef.SetIsPlayerInputLocked(true);
			playerFacadeRef.IsForcedHidden = true;
			nextWorld.IsInUnveilingSequence = true;

			// Once you call this then you cannot *not* call the repective EndWholeSequence below
			musicControllerRef.IsWorldUnveilingSequenceActive = true;

			GameManagers.Instance.EventManager.UpdatePauseButtonMobileVisibility();
		}

		private void OnFinishedBurstingWorldWarp ()
		{
			currentState = STATE_ZOOMING_OUT_TO_CURRENT_WORLD;

			// Zoom out to see the current world!
			cameraControllerRef.WorldUnveil_RevealCurrentWorld();
		}

		private void BeginPanToNextWorld ()
		{
			currentState = STATE_PANNING_TO_NEXT_WORLD;

			gameControllerRef.SetCurrentWorld(nextWorldIndex, string.Empty); // Technically this world is not complete/exited but will be once we finish panning to it.

			cameraControllerRef.WorldUnveil_PanToWorld(nextWorldIndex);

			if (nextWorldIndex == 7) {
				gameControllerRef.Player.SetIsAwake(false, false);
			}
		}

		private void BeginUnveilCurrentWorld ()
		{
			currentState = STATE_UNVEILING_NEXT_WORLD;
			World unveilingWorld = gameControllerRef.CurrentWorld;
			// The unveil's own duration becomes the countdown, and Update then calls
			// OnFinishNextWorldUnveil.
			timeUntilNextStep = unveilingWorld.UnveilAsNewWorld();

			if (unveilingWorld.WorldIndex != 7) {
				musicControllerRef.PlayCurrentSong(true);
			}
			else {
				musicControllerRef.PlaySong_AdventurePreamblePadLoop();
			}
		}

		private void BeginZoomInToNextWorld ()
		{
			currentState = STATE_ZOOMING_IN_TO_NEXT_WORLD;

			cameraControllerRef.WorldUnveil_ZoomInToNextWorld();

			// Input is unlocked as the zoom-in starts, before EndWholeSequence runs.
			gameControllerRef.SetIsPlayerInputLocked(false);
		}
	
		private void EndWholeSequence ()
		{
			currentState = STATE_CLOSED;
			// WorldUnveilingIndex reads -1 after any sequence that has ended.
			nextWorldIndex = -1;

			musicControllerRef.IsWorldUnveilingSequenceActive = false;

			GameManagers.Instance.EventManager.UpdatePauseButtonMobileVisibility();
		}

	#endregion

}
