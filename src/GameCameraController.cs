/*
 * Drives an orthographic game camera from a view rectangle, and eases several post-processing
 * effects with it: bloom, blur, fisheye, screen overlay and a brightness boost. Each
 * FlexibleUpdate builds the gameplay target rect through the GetViewRectTargetGameplay delegate
 * and moves viewRect toward it. It applies the rect to the transform and both cameras, layers
 * screen shake and handheld jitter on top, reads the result back into viewRect_actual and raises
 * change events through the EventManager. Switches between the gameplay, world and world-select
 * views run on viewStateLoc, a 0-to-1 progress that lerps viewRectFrom to viewRectTo, and a
 * special-target lerp can override the rect after that. Initialize must run before anything else:
 * it wires the game controller, builds the focus-prop list and per-world rects, calls Reset and
 * subscribes the handlers that OnDestroy removes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

#pragma warning disable 0618
public class GameCameraController : BaseCameraController
{
	#region Constants
	/// <summary>
	/// Divisors passed with frameTimeScale to GameMathUtils.EaseRect; the larger the value, the
	/// slower the rect follows its target.
	/// </summary>
	private const float VIEW_RECT_EASING_GAMEPLAY_DEFAULT = 20f;
	private const float VIEW_RECT_EASING_GAMEPLAY_CHALLENGE_MODE = 14f;
	private const float VIEW_RECT_EASING_WORLD_SELECT = 22f;
	
	/// <summary>
	/// Bloom settings for plain gameplay; UpdateBloom lerps from these to the WORLD_VIEW set by how
	/// far the view has left gameplay.
	/// </summary>
	private const float BLOOM_BLUR_SIZE_NORMAL = 0.82f;
	private const float BLOOM_INTENSITY_NORMAL = 0.45f;
	private const float BLOOM_THRESHOLD_NORMAL = 0.25f;
	
	private const float BLOOM_BLUR_SIZE_WORLD_VIEW = 2.3f;
	private const float BLOOM_INTENSITY_WORLD_VIEW = 1.1f;
	private const float BLOOM_THRESHOLD_WORLD_VIEW = 0.15f;

	/// <summary>
	/// Default blur easing divisor; with frameTimeScaleUnscaled 1, blur closes one fifth of the gap
	/// to its target each update.
	/// </summary>
	private const float BLUR_EASING_NORMAL = 5f;
	private const float BLUR_SIZE_CHALLENGE_MODE_RESULTS = 2.5f;
	private const float BLUR_SIZE_LOADING = 0.25f;
	private const float BLUR_SIZE_PLAYER_KILLED = 0f;

	private const float SCREEN_BRIGHTNESS_BOOST_NORMAL = 0f;
	private const float COLOR_SATURATION_FINALE_FRIEND_DIED = 0.5f;

	/// <summary>
	/// Resting fisheye strength that the spring in UpdateFisheye always pulls back toward; edit
	/// mode forces strength to 0 instead.
	/// </summary>
	private const float FISHEYE_STRENGTH_NORMAL = 0.048f;
	private const float FISHEYE_STRENGTH_VEL_PLAYER_DIED = 0.04f;

	private const float FAST_TRAVEL_VIEW_SATURATION_SCALE = 0.8f;

	/// <summary>
	/// Speeds of viewStateLoc, added once per unit of frameTimeScaleUnscaled; with a scale of 1,
	/// the default speed needs 1 / 0.005 = 200 steps to finish a transition.
	/// </summary>
	private const float VSL_SPEED_DEFAULT = 0.005f;
	public const float VSL_SPEED_VERY_FAST = 0.012f;
	public const float VSL_SPEED_FAST = 0.008f;
	public const float VSL_SPEED_MEDIUM = 0.0032f;
	public const float VSL_SPEED_SLOW = 0.002f;
	public const float VSL_SPEED_VERY_SLOW = 0.001f;
	#endregion

	#region Constants - Z Positions
	/// <summary>
	/// Depth that ApplyViewRect gives the camera every time it places the transform.
	/// </summary>
	private const float Z_POS = -10f;
	#endregion

	#region Constants - View Sectors
	/// <summary>
	/// Side length of the square cells that GetViewSectorFromPos maps camera positions into.
	/// </summary>
	private const int VIEW_SECTOR_SIZE = 500;
	#endregion

	#region Constants - Views
	/// <summary>
	/// View-state ids kept in viewState and pviewState; any other value falls back to the gameplay
	/// rect and a view amount of 0.
	/// </summary>
	public const int VIEW_GAMEPLAY = 0;
	public const int VIEW_WORLD = 1;
	public const int VIEW_WORLD_SELECT = 2;
	#endregion

	#region Prefab References
	[SerializeField]
	private Camera bloomFreeCamera;
	[SerializeField]
	private BloomOptimized bloomScript;
	[SerializeField]
	private BlurOptimized blurScript;
	[SerializeField]
	private Fisheye fisheyeScript;
	[SerializeField]
	private ScreenOverlay screenOverlayScript;	
	#endregion

	#region Scene References
	[SerializeField]
	private PlayerVictoryController playerVictoryControllerRef;

	private List<Prop> focusProps;			
	#endregion

	#region ViewRect-Resolution Methods
	/// <summary>
	/// Chooses which rect the camera follows in gameplay; it is set to the player, free-player or
	/// no-change variant and is called every update.
	/// </summary>
	private System.Func<Rect> GetViewRectTargetGameplay;
	#endregion
	
	#region References
	private GameController gameControllerRef;
	/// <summary>
	/// When set, gameplay framing centres on this level instead of following the player across
	/// levels.
	/// </summary>
	private Level forcedLevelToFocusOn;
	/// <summary>
	/// Zone latched by GetViewRectTargetGameplay_Player while a forced level is focused, so the
	/// zone's effect keeps applying even when the player no longer touches it.
	/// </summary>
	private CameraEffectZone forcedCameraEffectZoneToFocusOn;
	#endregion

	#region Variables
	private float bloomBlurSize;
	private float bloomIntensity;
	private float bloomThreshold;

	private float blurSize;
	private float blurSizeTarget;
	/// <summary>
	/// Easing divisor last given through SetBlurSizeTarget; UpdateBlur clamps the per-frame divisor
	/// to at least 1, so blur never overshoots its target.
	/// </summary>
	private float blurEasing = 1f;

	private float fisheyeStrength;
	private float fisheyeStrengthVel;
	
	private float handheldEffectAmount;
	private float handheldEffectAmountTarget;
	private float handheldEffectSpeed;
	private float handheldEffectSpeedTarget;
	private float handheldNoiseSeed;

	/// <summary>
	/// Orthographic size that matches a ZoomAmount of 1; Initialize derives it from the original
	/// screen height.
	/// </summary>
	private float orthoSizeNeutral = 1.0F;

	private float screenBrightnessBoost;
	private float screenBrightnessBoostTarget;

	private float screenOverlayIntensity;
	private float screenOverlayIntensityTarget;

	private float screenShakeVolume;
	private float screenShakeVolumeVel;

	private float viewRectEasingGameplay;

	/// <summary>
	/// Current (viewState) and previous (pviewState) view states; a transition runs while they
	/// differ, and OnReachTargetViewState makes them equal.
	/// </summary>
	private int viewState = -1;
	private int pviewState = -1;
	/// <summary>
	/// Transition progress from 0 to 1; Reset and the snapping helpers first set it to -1 so that
	/// the following SetViewStateLoc(1) registers as a change and fires its events.
	/// </summary>
	private float viewStateLoc = 1f;
	private float viewStateLocVel = 0.01f;

	private bool isDragPanning;
	private bool isGrabPanning;

	private bool isManualCameraControl;

	private bool isSpecialTarget;

	private bool isZoomedOut;

	/// <summary>
	/// Highest effect volume seen for the latched zone; it only grows, so the latched zone's zoom
	/// does not fade once reached.
	/// </summary>
	private float forcedCameraEffectZoneToFocusOnEffectVolume;
	/// <summary>
	/// porthographicSize, protation and plocalPosition hold the last values reported through
	/// events; FlexibleUpdate compares against them to decide when to notify again.
	/// </summary>
	private float porthographicSize;
	private float protation;
	private float specialTargetViewLoc;
	private float specialTargetViewLocSpeed;

	/// <summary>
	/// Fixed zoom for the world-select rects, a little tighter on mobile.
	/// </summary>
	private readonly float WORLD_SELECT_ZOOM_AMOUNT = PlatformManager.IsPlatformMobile() ? 0.023f : 0.02f;

	/// <summary>
	/// viewRect is the rect the camera is placed from; viewRect_actual is read back from the
	/// transform after shake and jitter, so it can differ from viewRect.
	/// </summary>
	private Rect viewRect;

	private Rect viewRect_actual;
	private Rect viewRect_worldSelect;
	private Rect viewRectTarget;

	private Rect viewRectTarget_gameplay;
	private Rect viewRectTarget_world;
	private Rect viewRectTarget_worldSelect;
	private Rect viewRectTarget_viewSpecialTarget;

	/// <summary>
	/// One world-select rect per world, in DataManager order, built by SetViewValues_WorldSelect.
	/// </summary>
	private Rect[] viewRectTarget_worldSelectWorlds;

	/// <summary>
	/// Mouse and view positions captured on button down, used as the anchor while panning.
	/// </summary>
	private Vector2 viewRectCenterOnMouseDown;
	private Vector2 mousePosScreenOnDown;
	private Vector2 viewSector;
	
	private Vector3 plocalPosition;

	/// <summary>
	/// End points of the view-state transition; viewRectFrom is also the start point of the
	/// special-target lerp.
	/// </summary>
	private Rect viewRectTo;
	private Rect viewRectFrom;
	private Vector3 currentFullViewPosTarget;
	#endregion

	#region Properties - Easing
	public bool DoesSpecialTargetUseUnscaledTime { get; set; }
	#endregion

	#region Properties - Manager
	private EventManager eventManager { get { return GameManagers.Instance.EventManager; } }
	#endregion

	#region Properties - Game References
	/// <summary>
	/// Only CurrentLevelRef checks gameControllerRef for null, which lets FlexibleUpdate bail out
	/// before Initialize; the other two need an initialized controller.
	/// </summary>
	private Level CurrentLevelRef { get { return gameControllerRef == null ? null : gameControllerRef.CurrentLevel; } }
	private Level NextLevelRef { get { return gameControllerRef.NextLevel; } }
	private Player PlayerRef { get { return gameControllerRef.Player; } }
	#endregion

	#region Properties - Input
	private Vector3 MousePosScreen { get { return GameManagers.Instance.InputManager.MousePosScreen; } }
	#endregion

	#region Properties - ViewState Amount
	public bool IsSpecialTarget
	{
		get
		{
			return isSpecialTarget;
		}

		set
		{
			isSpecialTarget = value;
		}
	}
	#endregion

	#region Properties - Location
	public float SpecialTargetViewLoc { get { return specialTargetViewLoc; } }
	#endregion
	
	#region Properties - View-Rect
	public float ZoomAmount
	{
		get
		{
			// Greater than 1 means zoomed in; for example, a neutral size of 18 and an
			// orthographic size of 9 give 2.
			return orthoSizeNeutral / primaryCamera.orthographicSize;
		}
	}

	public float ZoomAmountTarget_viewWorld
	{
		get
		{
			return GetZoomAmountForViewRect(viewRectTarget_world);
		}
	}

	public Rect ViewRect_Actual { get { return viewRect_actual; } }
	public Rect ViewRect_Gameplay { get { return viewRectTarget_gameplay; } }
	public Rect ViewRect_World { get { return viewRectTarget_world; } }
	public Rect ViewRect_WorldSelect { get { return viewRect_worldSelect; } }
	#endregion

	#region ColorCorrect Methods
	protected override float GetAppliedBrightness()
	{
		// The boost from UpdateColorCorrection is added on top of the base brightness.
		return screenBrightness + screenBrightnessBoost;
	}
	#endregion

	#region Focus Props Methods
	/// <summary>
	/// True if any focus prop is a Cart; an empty list gives false.
	/// </summary>
	public bool HasFocusPropCarts()
	{
		if (focusProps.Count == 0)
		{
			return false;
		}

		for (int i = 0; i < focusProps.Count; i++)
		{
			if (focusProps[i] is Cart)
			{
				return true;
			}
		}

		return false;
	}
	#endregion

	#region Camera Effect Zone Methods
	/// <summary>
	/// A latched forced zone takes precedence over the zone the player touches; with neither, the
	/// result is null.
	/// </summary>
	private CameraEffectZone GetCurrentCamEffectZone()
	{
		if (forcedCameraEffectZoneToFocusOn != null)
		{
			return forcedCameraEffectZoneToFocusOn;
		}
		if (PlayerRef == null)
		{
			return null;
		}

		return PlayerRef.CameraEffectZoneTouching;
	}

	private float GetCamEffectVolumeFromZone(CameraEffectZone camEffectZone)
	{
		// Reads PlayerRef.GlobalPos, so a player must exist when a zone is found; the latched
		// volume acts as a floor while a zone is forced.
		float effectVolume = camEffectZone.GetEffectVolumeFromGlobalPoint(PlayerRef.GlobalPos);
		if (forcedCameraEffectZoneToFocusOn != null)
		{
			effectVolume = Mathf.Max(effectVolume, forcedCameraEffectZoneToFocusOnEffectVolume);
		}

		return effectVolume;
	}

	private float GetPosEffectVolumeFromZone(CameraEffectZone camEffectZone, float camEffectVolume)
	{
		// The zone's CamPosEffectVolume scales how strongly position is pulled, separately from
		// zoom; the latched volume again acts as a floor.
		float posEffectVolume = camEffectVolume * camEffectZone.CamPosEffectVolume;
		if (forcedCameraEffectZoneToFocusOn != null)
		{
			posEffectVolume = Mathf.Max(posEffectVolume, forcedCameraEffectZoneToFocusOnEffectVolume);
		}

		return posEffectVolume;
	}
	#endregion

	#region Unity Methods
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		// Rects are drawn at 0.05 scale: yellow for the placed rect, cyan for the actual rect,
		// magenta for the gameplay target.
		Gizmos.DrawWireCube(viewRect.center * 0.05f, new Vector3(viewRect.size.x, viewRect.size.y, 10) * 0.05f);

		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(viewRect_actual.center * 0.05f, new Vector3(viewRect_actual.size.x, viewRect_actual.size.y, 10) * 0.05f);

		if (GetViewRectTargetGameplay != null)
		{
			// Calling the delegate here runs the same computation as the update, including the
			// forced-zone latch.
			Rect posTarget = GetViewRectTargetGameplay();
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube(posTarget.center * 0.05f, new Vector3(posTarget.size.x, posTarget.size.y, 10) * 0.05f);
		}
	}

	private void OnDestroy()
	{
		// Undoes the subscriptions made in Initialize so the EventManager stops calling into this
		// camera.
		RemoveEventListeners();
	}
	#endregion

	#region Debug Methods
	public void Debug_MultiplyZoomAmount(float multAmount)
	{
		// Turns on manual control so UpdateViewRect stops pulling the rect back to the gameplay
		// target.
		isManualCameraControl = true;

		// Grows the rect by (1 - multAmount) of its size and keeps its centre: with 0.5 and a
		// width of 1000, the new width is 1500, giving a lower zoom.
		Vector2 rectSize = viewRect.size * (1 - multAmount);
		viewRect.size += rectSize;
		viewRect.center -= rectSize * 0.5f;
	}
	#endregion

	#region Initialization Methods
	public void Initialize(GameController _gameControllerRef)
	{
		// The controller must be set before Reset, because the gameplay target reads player and
		// level through it.
		gameControllerRef = _gameControllerRef;

		// Half the original screen height times 0.05 gives the orthographic size at which one
		// screen fits exactly.
		orthoSizeNeutral = GameVisualProperties.OriginalScreenSize.y / 2.0F * 0.05F;
		viewRect = viewRectTarget = new Rect(0, 0, 1000, 1000);
		// The list must exist before Reset, since the player target iterates it once a current
		// level exists.
		focusProps = new List<Prop>();
		// Builds the world-select rects up front, because OnWorldSelectControllerSelectWorld
		// indexes into them.
		SetViewValues_WorldSelect();
		Reset();

		AddEventListeners();
	}

	private void AddEventListeners()
	{
		eventManager.GameControllerSetCurrentLevelEvent += OnSetCurrentLevel;
		eventManager.GameControllerStartedGameAtLevelEvent += OnStartedGameAtLevel;

		eventManager.PauseMenuOpenedEvent += OnPauseMenuOpened;
		eventManager.PauseScreenClosedEvent += OnPauseScreenClosed;
		eventManager.PlayerDiedEvent += OnPlayerDied;

		eventManager.PropSetCamFocusTypeEvent += OnPropSetCamFocusType;

		eventManager.WorldSelectControllerSelectWorldEvent += OnWorldSelectControllerSelectWorld;
		eventManager.WorldSelectOpenedEvent += OnWorldSelectOpened;
	}

	private void RemoveEventListeners()
	{
		eventManager.GameControllerSetCurrentLevelEvent -= OnSetCurrentLevel;
		eventManager.GameControllerStartedGameAtLevelEvent -= OnStartedGameAtLevel;

		eventManager.PauseMenuOpenedEvent -= OnPauseMenuOpened;
		eventManager.PauseScreenClosedEvent -= OnPauseScreenClosed;
		eventManager.PlayerDiedEvent -= OnPlayerDied;

		eventManager.PropSetCamFocusTypeEvent -= OnPropSetCamFocusType;

		eventManager.WorldSelectControllerSelectWorldEvent -= OnWorldSelectControllerSelectWorld;
		eventManager.WorldSelectOpenedEvent -= OnWorldSelectOpened;
	}

	/// <summary>
	/// Returns every effect, view state and special target to rest, then places the camera on a
	/// fresh gameplay target.
	/// </summary>
	public void Reset()
	{
		bloomBlurSize = BLOOM_BLUR_SIZE_NORMAL;
		bloomIntensity = BLOOM_INTENSITY_NORMAL;
		bloomThreshold = BLOOM_THRESHOLD_NORMAL;

		blurSize = 0f;
		// Blur is zeroed directly and its target set, so UpdateBlur starts idle.
		SetBlurSizeTarget(0f, BLUR_EASING_NORMAL);

		screenBrightnessBoost = screenBrightnessBoostTarget = SCREEN_BRIGHTNESS_BOOST_NORMAL;
		colorSaturation = 1f;

		fisheyeStrength = FISHEYE_STRENGTH_NORMAL;
		fisheyeStrengthVel = 0f;

		screenOverlayIntensity = screenOverlayIntensityTarget = 0f;

		screenShakeVolume = 0f;
		screenShakeVolumeVel = 0f;

		handheldNoiseSeed = 0f;

		// Challenge mode and Lavaboard use a smaller easing divisor, so the camera follows faster
		// there.
		viewRectEasingGameplay = (ChallengeModeController.IsChallengeMode || Lavaboard.IsActive) ? VIEW_RECT_EASING_GAMEPLAY_CHALLENGE_MODE : VIEW_RECT_EASING_GAMEPLAY_DEFAULT;

		viewState = pviewState = VIEW_GAMEPLAY;
		// Setting -1 before SetViewStateLoc(1) forces the view-state and street-display events to
		// fire.
		viewStateLoc = -1f;
		viewStateLocVel = VSL_SPEED_DEFAULT;
		SetViewStateLoc(1f);

		specialTargetViewLoc = 0; 
		specialTargetViewLocSpeed = 0;
		IsSpecialTarget = false;

		SetForcedLevelToFocusOn(null);
		ResetPosAndZoom();

		// Reset always returns to player framing and drops any free-player or no-change mode.
		GetViewRectTargetGameplay = GetViewRectTargetGameplay_Player;
		viewRect = viewRectTarget = GetViewRectTargetGameplay();

		// Shrinks the placed rect by 15% around its centre, so the camera starts slightly zoomed
		// in and eases out to the target.
		Vector2 changeRect = viewRect.size * 0.15f;
		viewRect.size -= changeRect;
		viewRect.position += changeRect * 0.5f;

		ApplyViewRect();
		// The sentinel sector is far from any real position, so the next UpdateViewSector reports
		// a change.
		UpdateViewRectActual();
		viewSector = new Vector2(99999f, 99999f);

		eventManager.OnCameraPosChanged(Vector3.zero);
	}

	public void ResetPosAndZoom()
	{
		GetViewRectTargetGameplay = GetViewRectTargetGameplay_Player;
		// Every rect in the chain is set to the same fresh target, so no easing or transition
		// carries over.
		viewRect = viewRectTarget = viewRectFrom = viewRectTo = viewRectTarget_gameplay = GetViewRectTargetGameplay(); 

		isManualCameraControl = false;

		ApplyViewRect();
		UpdateIsZoomedOut();
	}
	#endregion

	#region Update Methods
	protected override void FlexibleUpdate()
	{
		// Nothing updates until a current level exists; before Initialize, CurrentLevelRef is null
		// as well.
		if (CurrentLevelRef == null)
		{
			return;
		}

		base.FlexibleUpdate();

		UpdateBloom();
		UpdateBlur();
		UpdateFisheye();
		UpdateScreenOverlay();
		// The order matters. Rotation is zeroed before shake sets its angle. UpdateViewRect
		// rewrites position and size before the handheld jitter is added. The actual rect is read
		// last, so it includes both.
		UpdateRotation();
		UpdateViewRect();
		UpdateScreenShake();
		UpdateHandheldEffect();
		UpdateViewRectActual();

		// Zoom is reported only once it has drifted more than 2% from the last reported size;
		// smaller changes build up until they cross that limit.
		if (porthographicSize != primaryCamera.orthographicSize)
		{
			// Hack: homebrew to allow for slightly inaccurate zoomAmount floating points
			float orthoSizeRat = porthographicSize / primaryCamera.orthographicSize;
			if (orthoSizeRat < 0.98f || orthoSizeRat > 1.02f)
			{
				eventManager.OnCameraZoomChanged(ZoomAmount);
				porthographicSize = primaryCamera.orthographicSize;
			}
		}

		// Position events fire only after more than 2 units of movement; the delta passed is
		// previous minus current.
		float posDif = Vector3.Distance(plocalPosition, transform.localPosition);
		if (posDif > 2)
		{
			UpdateViewSector();
			eventManager.OnCameraPosChanged(plocalPosition - transform.localPosition);
			plocalPosition = transform.localPosition;
		}

		if (protation != transform.localEulerAngles.z)
		{
			protation = transform.localEulerAngles.z;
			eventManager.OnCameraRotationChanged(transform.localEulerAngles.z);
		}

		UpdateIsZoomedOut();
	}
	#endregion

	#region Update - Post Processing
	private void UpdateBloom()
	{
		bool doEnable = GameManagers.Instance.QualityManager.IsCameraBloom;
		bloomScript.enabled = doEnable;

		if (doEnable)
		{
			float viewAmount = GetViewAmountWorldAndBeyond();
			bloomBlurSize = Mathf.Lerp(BLOOM_BLUR_SIZE_NORMAL, BLOOM_BLUR_SIZE_WORLD_VIEW, viewAmount);
			bloomIntensity = Mathf.Lerp(BLOOM_INTENSITY_NORMAL, BLOOM_INTENSITY_WORLD_VIEW, viewAmount);
			bloomThreshold = Mathf.Lerp(BLOOM_THRESHOLD_NORMAL, BLOOM_THRESHOLD_WORLD_VIEW, viewAmount);

			bloomScript.blurSize = bloomBlurSize;
			bloomScript.intensity = bloomIntensity;
			bloomScript.threshold = bloomThreshold;
		}
	}

	private void UpdateBlur()
	{
		// Handle blur target update
		if (blurSize != 0f || blurSizeTarget != 0f)
		{
			// The divisor grows with slower frames and never drops below 1; for example, an easing
			// of 5 at a scale of 1 closes 20% of the gap.
			float easingValue = Mathf.Max(1f, blurEasing / frameTimeScaleUnscaled);

			blurSize += (blurSizeTarget - blurSize) / easingValue;
			// Blur under 0.01 is snapped to 0 so the script can be disabled.
			if (blurSize < 0.01f)
			{
				blurSize = 0f;
			}
		}

		// Update blur script
		blurScript.blurSize = blurSize;
		// The blur pass runs only while there is some blur.
		blurScript.enabled = blurSize > 0f;
	}

	private void UpdateBlurSizeTargetFromChallengeModeResultsView()
	{
		// No blur for the first 40% of the transition; loc 0.7 maps to 0.5 before easing, then the
		// result scales up to BLUR_SIZE_CHALLENGE_MODE_RESULTS.
		float viewStateLocAdjusted = Mathf.InverseLerp(0.4f, 1f, viewStateLoc);
		viewStateLocAdjusted = GameMathUtils.EaseInOutQuad(viewStateLocAdjusted);
		
		SetBlurSizeTarget(Mathf.Lerp(0f, BLUR_SIZE_CHALLENGE_MODE_RESULTS, viewStateLocAdjusted), 1f);
	}

	protected override void UpdateColorCorrection()
	{
		if (screenBrightnessBoost != screenBrightnessBoostTarget)
		{
			// Closes 1% of the gap per update and snaps within 0.001; OnActivateWorldWarp sets the
			// boost directly, so it fades back to the target this way.
			screenBrightnessBoost += (screenBrightnessBoostTarget - screenBrightnessBoost) / 100f;
			if (Mathf.Abs(screenBrightnessBoost - screenBrightnessBoostTarget) < 0.001f)
			{
				screenBrightnessBoost = screenBrightnessBoostTarget;
			}
		}

		base.UpdateColorCorrection();
	}

	private void UpdateFisheye()
	{
		// Update enabled state
		if (GameManagers.Instance.QualityManager.IsCameraFisheye == false)
		{
			fisheyeScript.enabled = false;
		}
		else
		{
			fisheyeScript.enabled = true;

			// Accelerate fisheye strength
			if (gameControllerRef.IsEditMode)
			{
				// Edit mode shows no fisheye at all and clears any pending kick.
				fisheyeStrength = 0;
				fisheyeStrengthVel = 0;
			}
			else if (fisheyeStrength != FISHEYE_STRENGTH_NORMAL || fisheyeStrengthVel != 0)
			{
				// Damped spring: velocity decays by 0.93 per frame-time unit and is pulled toward
				// the resting strength by 1/60 of the offset; the kicks from player death and
				// friend death start it.
				fisheyeStrength = fisheyeStrength + fisheyeStrengthVel * frameTimeScale;
				fisheyeStrengthVel = fisheyeStrengthVel * Mathf.Pow(0.93f, frameTimeScale);
				fisheyeStrengthVel = fisheyeStrengthVel + (FISHEYE_STRENGTH_NORMAL - fisheyeStrength) / 60f * frameTimeScale;

				if (Mathf.Abs(fisheyeStrength - FISHEYE_STRENGTH_NORMAL) < 0.001f && Mathf.Abs(fisheyeStrengthVel) < 0.001f)
				{
					fisheyeStrength = FISHEYE_STRENGTH_NORMAL;
					fisheyeStrengthVel = 0;
				}
			}

			// X gets the negated strength and Y the positive one.
			fisheyeScript.strengthX = -fisheyeStrength;
			fisheyeScript.strengthY = fisheyeStrength;
		}

	}

	private void UpdateScreenOverlay()
	{
		// The enabled state uses the value before this update's easing step; intensity closes 1/12
		// of the gap per call.
		screenOverlayScript.enabled = screenOverlayIntensity > 0f;

		screenOverlayScript.intensity = screenOverlayIntensity;
		if (screenOverlayIntensity != screenOverlayIntensityTarget)
		{
			screenOverlayIntensity = screenOverlayIntensity + (screenOverlayIntensityTarget - screenOverlayIntensity) / 12f;
			if (Mathf.Abs(screenOverlayIntensity - screenOverlayIntensityTarget) < 0.001f)
			{
				screenOverlayIntensity = screenOverlayIntensityTarget;
			}
		}
	}
	#endregion

	#region Update - View Rect
	private void UpdateViewRectActual()
	{
		// Rebuilt from the live transform and ZoomAmount, so it reflects shake and jitter and not
		// only viewRect.
		viewRect_actual = GetViewRect(transform.localPosition, ZoomAmount);
	}

	private void UpdateRotation()
	{
		// Clears last frame's shake angle; UpdateScreenShake then sets the new one.
		transform.localEulerAngles = Vector3.zero;
	}

	private void UpdateViewRect()
	{
		// The gameplay target is computed every update, even during manual control or transitions,
		// so other views and events always see a current value.
		viewRectTarget_gameplay = GetViewRectTargetGameplay();

		if (isManualCameraControl == false && gameControllerRef.IsEditMode == false && GetViewRectTargetGameplay != null)
		{
			viewRectTarget = viewRectTarget_gameplay;
			
			// Follows the gameplay target only when the camera is automatic and not in edit mode;
			// otherwise debug input may move the rect instead.
			float easingValue = Mathf.Max(1, viewRectEasingGameplay / frameTimeScale);
			GameMathUtils.EaseRect(ref viewRect, viewRectTarget, easingValue);
		}
		else if (GameProperties.AllowDebugCommands)
		{
			RegisterKeyInputForMovement();
			RegisterMouseInputForMovement();
		}
		
		// The world-select rect eases on unscaled time and only while world select is at least
		// partly in view; it snaps once within 2 units.
		if (GetViewAmountWorldSelect() > 0)
		{
			if (viewRect_worldSelect != viewRectTarget_worldSelect)
			{
				float easingValue = Mathf.Max(1, VIEW_RECT_EASING_WORLD_SELECT / frameTimeScaleUnscaled);
				GameMathUtils.EaseRect(ref viewRect_worldSelect, viewRectTarget_worldSelect, easingValue);

				if (viewState == VIEW_WORLD_SELECT)
				{
					// While world select is the target state, the transition end point follows the
					// moving world-select rect.
					viewRectTo = viewRect_worldSelect;
				}

				if (GameMathUtils.AreRectsAboutEqual(viewRect_worldSelect, viewRectTarget_worldSelect, 2f))
				{
					viewRect_worldSelect = viewRectTarget_worldSelect;
				}
			}
		}

		if (isManualCameraControl == false)
		{
			// In world select this branch keeps running even at loc 1, so the camera goes on
			// tracking viewRectTo as the selected world changes.
			if (viewStateLoc < 1f || viewState == VIEW_WORLD_SELECT)
			{
				SetViewStateLoc(Mathf.Min(1f, viewStateLoc + viewStateLocVel * frameTimeScaleUnscaled));

				float viewStateLocAdj = GameMathUtils.EaseInOutQuad(viewStateLoc);
				// During a transition the lerped rect replaces viewRect outright, overriding the
				// gameplay easing above.
				viewRectTarget = GameMathUtils.LerpRect(viewRectFrom, viewRectTo, viewStateLocAdj);

				// When both states are world, the lerp gets an extra zoom-out that peaks halfway.
				if (viewState == VIEW_WORLD && pviewState == VIEW_WORLD)
				{
					viewRectTarget = GetRectZoomedOutFromWorldToWorldByLoc(viewRectTarget, viewStateLocAdj);
				}

				viewRect = viewRectTarget;

				if (viewStateLoc >= 1f)
				{
					OnReachTargetViewState();
				}
			}

			if (isSpecialTarget)
			{
				// Special-target progress can run on unscaled time; it is clamped to 0..1 and
				// overrides everything above.
				specialTargetViewLoc = specialTargetViewLoc + specialTargetViewLocSpeed * (DoesSpecialTargetUseUnscaledTime ? frameTimeScaleUnscaled : frameTimeScale);
				specialTargetViewLoc = Mathf.Max(0, Mathf.Min(1, specialTargetViewLoc));
				float specialTargetViewLocAdj = GameMathUtils.EaseInOutQuad(specialTargetViewLoc);
				viewRect = viewRectTarget = GameMathUtils.LerpRect(viewRectFrom, viewRectTarget_viewSpecialTarget, specialTargetViewLocAdj);

				// Finished when the progress hits the end it is moving toward; a speed of 0 never
				// finishes.
				if ((specialTargetViewLocSpeed > 0 && specialTargetViewLoc == 1) || (specialTargetViewLocSpeed < 0 && specialTargetViewLoc == 0))
				{
					OnReachSpecialTarget();
				}
			}
		}

		ApplyViewRect();
	}

	private void ApplyViewRect()
	{
		// Only the rect's centre sets the position; its size goes to the orthographic size.
		transform.localPosition = new Vector3(viewRect.center.x, viewRect.center.y, Z_POS);

		ApplyZoomAmountToCameraOrthographicSize();
	}

	private Rect GetRectZoomedOutFromWorldToWorldByLoc(Rect sourceRect, float sourceLoc)
	{
		// sin(loc·π) is 0 at both ends and 1 halfway, so at loc 0.5 a 1000-wide rect is shown 1500
		// wide, keeping its centre.
		float zoomLocAdj = Mathf.Sin(sourceLoc * Mathf.PI);

		Vector2 changeRectSize = (sourceRect.size * 0.5f) * zoomLocAdj;
		return new Rect(sourceRect.position - changeRectSize * 0.5f, sourceRect.size + changeRectSize);
	}
	#endregion

	#region Update - Movement
	private void RegisterKeyInputForMovement()
	{
		// Do nothing if modifier keys are being held down
		if (Input.GetKey(KeyCode.LeftAlt) == false && Input.GetKey(KeyCode.LeftShift) == false && Input.GetKey(KeyCode.RightShift) == false && Input.GetKey(KeyCode.RightAlt) == false && Input.GetKey(KeyCode.LeftControl) == false && Input.GetKey(KeyCode.RightControl) == false)
		{
			if (gameControllerRef.IsEditMode)
			{
				// Arrow key movement
				float xMove = 0;
				float yMove = 0;
				if (Input.GetKey(KeyCode.LeftArrow))
				{
					// 20 units per update per arrow key, only in edit mode.
					xMove -= 20f;
				}
				if (Input.GetKey(KeyCode.RightArrow))
				{
					xMove += 20f;
				}
				if (Input.GetKey(KeyCode.DownArrow))
				{
					yMove -= 20f;
				}
				if (Input.GetKey(KeyCode.UpArrow))
				{
					yMove += 20f;
				}

				viewRect.center += new Vector2(xMove, yMove);
			}

			// Reset
			if (Input.GetKeyDown(KeyCode.C) && CurrentLevelRef != null)
			{
				// Centres on the current level, then resets to player framing.
				viewRect.center = CurrentLevelRef.AbsolutePos;
				ResetPosAndZoom();
			}
		}

		// Mouse grab-pan
		if (isGrabPanning)
		{
			// Grab pan moves the view opposite to the mouse, divided by the zoom, so the content
			// stays under the cursor.
			viewRect.center = viewRectCenterOnMouseDown + new Vector2((mousePosScreenOnDown.x - MousePosScreen.x), (mousePosScreenOnDown.y - MousePosScreen.y)) / GetZoomAmountForViewRect(viewRect);
		}
		// Mouse drag-pan
		else if (isDragPanning)
		{
			// Drag pan moves by a tenth of the mouse offset on every update, so holding the mouse
			// away keeps scrolling.
			viewRect.center += new Vector2((MousePosScreen.x - mousePosScreenOnDown.x), (MousePosScreen.y - mousePosScreenOnDown.y)) * 0.1f;
		}

		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			if (isGrabPanning || isDragPanning)
			{
				// With Shift held, panning locks to the axis that has moved further from the press
				// point.
				if (Mathf.Abs(viewRectCenterOnMouseDown.x - viewRect.center.x) < Mathf.Abs(viewRectCenterOnMouseDown.y - viewRect.center.y))
				{	
					viewRect.center = new Vector2(viewRectCenterOnMouseDown.x, viewRect.center.y);
				}
				else
				{
					viewRect.center = new Vector2(viewRect.center.x, viewRectCenterOnMouseDown.y);
				}
			}
		}
	}

	private void RegisterMouseInputForMovement()
	{
		// Button down is checked first; if both happen in one update, only the press is handled.
		if (GameManagers.Instance.InputManager.GetMouseButtonDown() != -1)
		{
			OnMouseDown();
		}
		else if (GameManagers.Instance.InputManager.GetMouseButtonUp() != -1)
		{
			OnMouseUp();
		}
	}

	private void OnMouseDown()
	{
		int mouseButtonDown = GameManagers.Instance.InputManager.GetMouseButtonDown();
		// Button 1 starts drag pan and button 2 starts grab pan; any button records the anchor
		// points.
		if (mouseButtonDown == 1)
		{
			isDragPanning = true;
		}
		else if (mouseButtonDown == 2)
		{
			isGrabPanning = true;
		}
		
		viewRectCenterOnMouseDown = viewRect.center;
		mousePosScreenOnDown = MousePosScreen;
	}

	private void OnMouseUp()
	{
		int mouseButtonUp = GameManagers.Instance.InputManager.GetMouseButtonUp();
		if (mouseButtonUp == 1)
		{
			isDragPanning = false;
		}
		else if (mouseButtonUp == 2)
		{
			isGrabPanning = false;
		}
	}
	#endregion

	#region View State Methods
	private Rect GetViewRectTargetForViewState(int _viewState)
	{
		if (_viewState == VIEW_GAMEPLAY)
		{
			return viewRectTarget_gameplay;
		}
		else if (_viewState == VIEW_WORLD)
		{
			return viewRectTarget_world;
		}
		else if (_viewState == VIEW_WORLD_SELECT)
		{
			return viewRectTarget_worldSelect;
		}

		// Unknown states fall back to the gameplay target.
		return viewRectTarget_gameplay;
	}

	private Rect GetViewRect(Vector2 _rectCenter, float _zoomAmount)
	{
		Vector2 rectSize = GetViewRectSizeFromZoomAmount(_zoomAmount);
		// Builds a rect of the size implied by the zoom, centred on the given point.
		return new Rect(_rectCenter - rectSize * 0.5f, rectSize);
	}

	private Vector2 GetViewRectSizeFromZoomAmount(float zoomAmount)
	{
		return GameVisualProperties.RelativeScreenSize / zoomAmount;
	}

	private float GetZoomAmountForViewRect(Rect rect)
	{
		// The tighter axis decides, so the whole rect fits: with a relative screen of 1000x500, a
		// 2000x500 rect gives min(0.5, 1) = 0.5.
		return Mathf.Min(GameVisualProperties.RelativeScreenSize.x / rect.width, GameVisualProperties.RelativeScreenSize.y / rect.height);
	}

	private float GetViewAmountForViewState(int _viewState)
	{
		if (_viewState == VIEW_GAMEPLAY)
		{
			return GetViewAmountGameplay_ViaViewRect();
		}
		if (_viewState == VIEW_WORLD)
		{
			return GetViewAmountWorld();
		}
		if (_viewState == VIEW_WORLD_SELECT)
		{
			return GetViewAmountWorldSelect();
		}

		return 0;
	}

	public float GetViewAmountGameplay_ViaViewRect()
	{
		if (viewState == VIEW_GAMEPLAY)
		{
			// Once gameplay has been reached, the value is exactly 1.
			if (pviewState == VIEW_GAMEPLAY || viewStateLoc == 1)
			{
				return 1;
			}
		}

		if (viewState == VIEW_GAMEPLAY)
		{
			// Mid-transition, the value is measured from where viewRect sits between the other
			// state's target and the gameplay target. Unlike the loc-based variant, it follows the
			// real rect.
			return GameMathUtils.InverseLerpRect(GetViewRectTargetForViewState(pviewState), viewRectTarget_gameplay, viewRect);
		}
		else if (pviewState == VIEW_GAMEPLAY)
		{
			return GameMathUtils.InverseLerpRect(GetViewRectTargetForViewState(viewState), viewRectTarget_gameplay, viewRect);
		}
		else
		{
			// Transitions that don't involve gameplay count as 0.
			return 0;
		}
	}

	public float GetViewAmountGameplay_ViaViewStateLoc()
	{
		if (viewState == VIEW_GAMEPLAY)
		{
			// Entering a state returns loc and leaving it returns 1 - loc; for any other state the
			// result is 0. The world variants below follow the same rule.
			return viewStateLoc;
		}
		if (pviewState == VIEW_GAMEPLAY)
		{
			return 1 - viewStateLoc;
		}		
		return 0;
	}

	public float GetViewAmountWorld()
	{
		if (viewState == VIEW_WORLD)
		{
			return viewStateLoc;
		}
		if (pviewState == VIEW_WORLD)
		{
			return 1 - viewStateLoc;
		}	
		return 0;
	}

	public float GetViewAmountWorldAndBeyond()
	{
		// Drives bloom and the street display: 0 in settled gameplay, rising as the view moves to
		// world or world select.
		return 1f - GetViewAmountGameplay_ViaViewRect();
	}

	public float GetViewAmountWorldSelect()
	{
		if (viewState == VIEW_WORLD_SELECT)
		{
			return viewStateLoc;
		}
		if (pviewState == VIEW_WORLD_SELECT)
		{
			return 1 - viewStateLoc;
		}	
		return 0;
	}

	public void SetForcedLevelToFocusOn(Level _forcedLevelToFocusOn)
	{
		forcedLevelToFocusOn = _forcedLevelToFocusOn;

		// Clearing the forced level also drops the latched zone, though its latched volume stays
		// stored.
		if (forcedLevelToFocusOn == null)
		{
			forcedCameraEffectZoneToFocusOn = null;
		}
	}

	public void SetBlurSizeTarget(float _blurSizeTarget, float _blurEasing)
	{
		blurSizeTarget = _blurSizeTarget;
		blurEasing = _blurEasing;
	}

	private void SetViewStateLoc(float _viewStateLoc)
	{
		// Events fire only on a real change; for example, an out-amount of 0.5 gives a background
		// mix of 0.11 and a street fade of 3.
		if (viewStateLoc != _viewStateLoc)
		{
			viewStateLoc = _viewStateLoc;
			float cameraZoomAmountGameplay = GetViewAmountGameplay_ViaViewRect();
			float cameraZoomAmountOut = GetViewAmountWorldAndBeyond();
			eventManager.OnCameraViewStateLocChanged(pviewState, viewState, viewStateLoc, 
				cameraZoomAmountGameplay, cameraZoomAmountOut, GetViewAmountWorldSelect());

			float backgroundColorMix = cameraZoomAmountOut * 0.22f;
			float streetFade = 1f + cameraZoomAmountOut * 4f;
			eventManager.OnCameraChangedStreetDisplayProperties(streetFade, backgroundColorMix);
			
			// In the challenge results world view, blur follows transition progress.
			if (ChallengeModeController.CurrentState == ChallengeModeController.ChallengeModeState.Results && viewState == VIEW_WORLD)
			{
				UpdateBlurSizeTargetFromChallengeModeResultsView();
			}
		}
	}

	private void SetViewState(int _viewState, float _viewStateLocVel, bool _isVelDependentOnRectDifferences = false)
	{
		Rect viewRectTarget = GetViewRectTargetForViewState(_viewState);
		// A new transition starts only if the target rect differs from the current end point; the
		// velocity is stored either way.
		if (GameMathUtils.AreRectsAboutEqual(viewRectTo, viewRectTarget, 0.1f) == false)
		{
			if (_isVelDependentOnRectDifferences)
			{
				// Speeds up the transition by how much of it already remains done, so a partial
				// return doesn't crawl.
				float viewAmount = 1 - GetViewAmountForViewState(_viewState);

				// We want velocity to feel linear, so remove overlap
				viewAmount = GameMathUtils.EaseInOutQuadInverse(viewAmount);
				_viewStateLocVel *= (1 / viewAmount);
			}

			// The start point is a copy of the current rect and loc restarts at 0; viewRectTarget
			// here is a local and does not touch the field.
			pviewState = viewState;
			viewState = _viewState;

			viewRectTarget_gameplay = GetViewRectTargetGameplay();

			viewRectFrom = new Rect(viewRect);
			viewRectTo = GetViewRectTargetForViewState(_viewState);
			SetViewStateLoc(0);

			eventManager.OnCameraSetViewState(pviewState, viewState);
		}

		viewStateLocVel = _viewStateLocVel;
	}

	private void ApplyZoomAmountToCameraOrthographicSize()
	{
		float zoomAmount = GetZoomAmountForViewRect(viewRect);
		float newOrthographicSize = orthoSizeNeutral / zoomAmount;

		// Both cameras always get the same size; the guard also undoes the handheld size jitter
		// from the previous update.
		if (primaryCamera.orthographicSize != newOrthographicSize)
		{
			primaryCamera.orthographicSize = newOrthographicSize;
			bloomFreeCamera.orthographicSize = newOrthographicSize;
		}
	}

	private void UpdateIsZoomedOut()
	{
		float zoomAmount = GetZoomAmountForViewRect(viewRect);
		// Zoomed out means the zoom is below 1, i.e. the rect exceeds the screen on at least one
		// axis; the event fires only on a change.
		bool newIsZoomedOut = zoomAmount < 1f;
		if (isZoomedOut != newIsZoomedOut)
		{
			isZoomedOut = newIsZoomedOut;
			eventManager.OnIsZoomedOutChanged(isZoomedOut);
		}
	}
	#endregion

	#region Worlds and Specials Methods
	public void OnSetCurrentWorld(int _worldIndex)
	{
		SetViewValues_World();
	}

	private void SetViewValues_World()
	{
		Rect viewRect = gameControllerRef.CurrentWorldData.BoundsRectPlayableLevels;

		// Widens the world's playable bounds around their centre: by 16% on desktop, 30% on mobile
		// and 38% in challenge mode, where the rect also shifts up by a tenth of its height.
		float overhangMult = PlatformManager.IsPlatformMobile() ? 0.3f : 0.16f;
		if (ChallengeModeController.IsChallengeMode)
		{
			overhangMult = 0.38f;
		}
		Vector2 changeRect = viewRect.size * overhangMult;
		viewRect.size += changeRect;
		viewRect.center -= changeRect * 0.5f;
		
		if (ChallengeModeController.IsChallengeMode)
		{
			viewRect.center += new Vector2(0f, viewRect.size.y * 0.1f);
		}

		viewRectTarget_world = viewRect;
	}
 
	private void SetViewValues_WorldSelect()
	{ 
		DataManager dataManager = GameManagers.Instance.DataManager;
		viewRectTarget_worldSelectWorlds = new Rect[dataManager.NumWorldDatas];

		// Each world gets the same fixed-zoom size, centred on that world's playable bounds.
		Vector2 rectSize = GetViewRectSizeFromZoomAmount(WORLD_SELECT_ZOOM_AMOUNT);
		for (int i = 0; i < dataManager.NumWorldDatas; i++)
		{
			Rect viewRect = dataManager.GetWorldData(i).BoundsRectPlayableLevels;
			viewRectTarget_worldSelectWorlds[i] = new Rect(viewRect.center - rectSize * 0.5f, rectSize);
		}
	}

	private Rect GetViewRectTargetGameplay_Player()
	{ 
		Rect viewRect = new Rect(viewRectTarget_gameplay);
		// The base size is one screen at zoom 1; the position is kept from the previous gameplay
		// target unless a branch below sets it.
		viewRect.size = GetViewRectSizeFromZoomAmount(1);
		if (forcedLevelToFocusOn != null)
		{
			viewRect.center = GetPosTargetForLevel(forcedLevelToFocusOn);
		}
		else if (PlayerRef != null && NextLevelRef != null && CurrentLevelRef != null)
		{
			if (PlayerRef.joints.Count > 0)
			{ 
				Vector2 hermCenter = GetPosTargetForLevel(CurrentLevelRef);
				Vector2 hermTarget = GetPosTargetForLevel(NextLevelRef);
				// Moves from the current level's framing toward the next one's as the head
				// advances; LocCenter 1 lands halfway.
				viewRect.center = Vector3.Lerp(hermCenter, hermTarget, PlayerRef.Head.LocCenter * 0.5f);
			}
		}
		else if (CurrentLevelRef != null)
		{
			viewRect.center = GetPosTargetForLevel(CurrentLevelRef);
		}

		if (PlayerRef != null)
		{ 
			if (PlayerRef.joints != null)
			{
				if (PlayerRef.joints.Count > 1)
				{
					// Grows the rect to take in a 100x100 square around the tail.
					Rect playerTailRect = new Rect(PlayerRef.Tail.GlobalPos().x - 50, PlayerRef.Tail.GlobalPos().y - 50, 100, 100);
					viewRect = GameMathUtils.GetCompoundRectangle(viewRect, playerTailRect);
				}
			}
		}

		// Camera Effect Zone
		CameraEffectZone camEffectZone = GetCurrentCamEffectZone();
		if (camEffectZone != null)
		{
			if (forcedLevelToFocusOn == null || camEffectZone.LevelRef == forcedLevelToFocusOn)
			{
				float effectVolume = GetCamEffectVolumeFromZone(camEffectZone);
				float effectVolumePos = GetPosEffectVolumeFromZone(camEffectZone, effectVolume);
				float camZoomAmount = camEffectZone.CamZoomAmount;

				// Size blends toward the zone's zoom by effect volume while the centre stays
				// fixed; the centre is then pulled toward the zone's target by the position
				// volume.
				Vector2 viewRectSize = Vector2.Lerp(viewRect.size, GetViewRectSizeFromZoomAmount(camZoomAmount), effectVolume);
				viewRect.center -= (viewRectSize - viewRect.size) * 0.5f;
				viewRect.size = viewRectSize;
				viewRect.center = Vector2.Lerp(viewRect.center, camEffectZone.TargetGlobalCenter(), effectVolumePos);

				// Outside the "friendVictoryRegular" level, a forced focus latches the zone and
				// keeps the larger volume.
				if (forcedLevelToFocusOn != null && string.Equals(forcedLevelToFocusOn.LevelKey, "friendVictoryRegular") == false)
				{
					forcedCameraEffectZoneToFocusOn = camEffectZone;
					forcedCameraEffectZoneToFocusOnEffectVolume = Mathf.Max(effectVolume, forcedCameraEffectZoneToFocusOnEffectVolume);
				}
			}
		}

		if (CurrentLevelRef != null && CurrentLevelRef.DoesCameraIgnoreFocusProps == false)
		{
			// Focus Props
			Rect focusPropsRect = new Rect(viewRect);
			// Each focus prop in the current world adds a 200x200 square; finale-only props count
			// only on finale levels.
			for (int i = 0; i < focusProps.Count; i++)
			{
				if (focusProps[i].CamFocusType == Prop.CamFocusType_OnlyFinale && CurrentLevelRef.IsFinaleLevel == false)
				{
					continue;
				}
				if (focusProps[i].WorldIndex != gameControllerRef.CurrentWorldIndex)
				{
					continue;
				}

				Rect focusPropRect = new Rect(focusProps[i].GlobalPos.x - 100, focusProps[i].GlobalPos.y - 100, 200, 200);
				focusPropsRect = GameMathUtils.GetCompoundRectangle(focusPropsRect, focusPropRect);
			}

			viewRect = GameMathUtils.GetCompoundRectangle(viewRect, focusPropsRect);
		}

		return viewRect;
	}

	private Rect GetViewRectTargetGameplay_FreePlayer()
	{
		Vector2 playerPosAdjusted2 = playerVictoryControllerRef.FreePlayer.PosLocal();

		playerPosAdjusted2.x += CurrentLevelRef.AbsolutePos.x;
		playerPosAdjusted2.y += CurrentLevelRef.AbsolutePos.y;
		Vector2 rectSize = GetViewRectSizeFromZoomAmount(1);
		return new Rect(playerPosAdjusted2 - rectSize * 0.5f, rectSize);
	}

	private Rect GetViewRectTargetGameplay_NoChange()
	{
		return new Rect(viewRectTarget_gameplay);
	}
  
	private Vector3 GetPosTargetForLevel(Level _level)
	{
		Vector2 posCurrent = new Vector2(_level.AbsolutePos.x, _level.AbsolutePos.y);
		if (PlayerRef != null)
		{
			float zoomAmount = GetZoomAmountForViewRect(viewRect);
			// Maps zoom 1 to 0 and zoom 2.5 to 1; past zoom 1 this weight adds head offset, and (1
			// - weight) scales how much the player's level offset is followed.
			float zoomAmountLoc = Mathf.InverseLerp(1f, 2.5f, zoomAmount);
			if (zoomAmount > 1)
			{
				posCurrent.x += PlayerRef.HeadPos().x * zoomAmountLoc;
				posCurrent.y += PlayerRef.HeadPos().y * zoomAmountLoc;
			}

			Rect levelBoundsRect = _level.LevelDataRef.BoundsLocalWithoutSegueStreets;
			// The level bounds, inset by half a screen, give the follow range; the Min/Max with 0
			// keeps 0 inside it. For example, with bounds ±800 and a width of 1000 the range is
			// ±300, so a player at +500 is framed at +300.
			float minX = Mathf.Min(0, levelBoundsRect.xMin + GameVisualProperties.OriginalScreenSize.x * 0.5f);
			float maxX = Mathf.Max(0, levelBoundsRect.xMax - GameVisualProperties.OriginalScreenSize.x * 0.5f);
			posCurrent.x += Mathf.Clamp(PlayerRef.GlobalPos.x - _level.AbsolutePos.x, minX, maxX) * (1f - zoomAmountLoc);

			float minY = Mathf.Min(0, levelBoundsRect.yMin + GameVisualProperties.OriginalScreenSize.y * 0.5f);
			float maxY = Mathf.Max(0, levelBoundsRect.yMax - GameVisualProperties.OriginalScreenSize.y * 0.5f);
			posCurrent.y += Mathf.Clamp(PlayerRef.GlobalPos.y - _level.AbsolutePos.y, minY, maxY) * (1f - zoomAmountLoc);
		}

		return posCurrent;
	}
	#endregion

	#region Update - View Sector
	private Vector2 GetViewSectorFromPos(Vector2 _pos)
	{
		// Truncation goes toward zero, so the cell at 0 covers -499 to 499; for example, (-250,
		// 1200) maps to (0, 2).
		return new Vector2((int)(_pos.x / VIEW_SECTOR_SIZE), (int)(_pos.y / VIEW_SECTOR_SIZE));
	}

	private void UpdateViewSector()
	{
		Vector2 viewSectorPrev = viewSector;
		viewSector = GetViewSectorFromPos(viewRect_actual.center);

		// Fires only on a cell change; FlexibleUpdate calls this only after more than 2 units of
		// movement.
		if (viewSector != viewSectorPrev)
		{
			eventManager.OnCameraViewSectorChanged(ViewRect_Actual, viewRectTarget_gameplay);
		}
	}
	#endregion

	#region Update - Misc
	private void UpdateScreenShake()
	{
		// Return if not active
		if (screenShakeVolume == 0 && screenShakeVolumeVel == 0)
		{
			return;
		}

		// Fixed step of 1, so the shake advances per update regardless of frame time.
		const float frameTimeScaleLocal = 1f;
		screenShakeVolume = screenShakeVolume + screenShakeVolumeVel * frameTimeScaleLocal;
		// Damped spring toward 0: a kick of 2 gives an angle of 2 and a velocity of 1.575 after
		// the first step.
		screenShakeVolumeVel = screenShakeVolumeVel + (0 - screenShakeVolume) / 8 * frameTimeScaleLocal;
		screenShakeVolumeVel = screenShakeVolumeVel * Mathf.Pow(0.9f, frameTimeScaleLocal);

		if (screenShakeVolume != 0f && Mathf.Abs(screenShakeVolume) < 0.001f && Mathf.Abs(screenShakeVolumeVel) < 0.001f)
		{
			screenShakeVolume = 0f;
			screenShakeVolumeVel = 0;
		}

		float screenShakeAngle = screenShakeVolume;
		if (transform.localEulerAngles.z != screenShakeAngle)
		{
			// Rotation was zeroed earlier in the update, so z ends up equal to the shake angle.
			transform.localEulerAngles += new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, screenShakeAngle);
		}
	}

	private void UpdateHandheldEffect()
	{
		if (gameControllerRef.IsEditMode)
		{
			return;
		}
		if (handheldEffectAmount == 0f && handheldEffectAmountTarget == 0f)
		{
			return;
		}

		// Amount and speed each close 1/24 of the gap per update; the effect is skipped in edit
		// mode and stays idle while both amount and target are 0.
		handheldEffectSpeed += (handheldEffectSpeedTarget - handheldEffectSpeed) / 24f;
		handheldEffectAmount += (handheldEffectAmountTarget - handheldEffectAmount) / 24f;
		
		if (handheldEffectAmount > 0.001)
		{
			handheldNoiseSeed += Time.deltaTime * 0.3f * handheldEffectSpeed;
			
			float s = handheldNoiseSeed;
			// Perlin noise is non-negative, so the offset reaches up to 10 units up and right and
			// the size up to 3% larger; the next ApplyViewRect removes both.
			transform.localPosition += new Vector3(Mathf.PerlinNoise(s, s), Mathf.PerlinNoise(s + 20, s + 30)) * 10f * handheldEffectAmount;
			primaryCamera.orthographicSize *= 1 + Mathf.PerlinNoise(s + 60, s + 60) * 0.03f * handheldEffectAmount;
		}
	}
	#endregion
	
	#region World Select Methods
	private void OnWorldSelectOpened()
	{
		// The world must be selected first, so SetViewState reads the right world-select rect as
		// its end point.
		OnWorldSelectControllerSelectWorld(gameControllerRef.CurrentWorldIndex);
		SetViewState(VIEW_WORLD_SELECT, VSL_SPEED_DEFAULT);
	}

	private void OnWorldSelectControllerSelectWorld(int selectedWorldIndex)
	{
		// Out-of-range world indices are ignored.
		if (selectedWorldIndex >= viewRectTarget_worldSelectWorlds.Length || selectedWorldIndex < 0)
			return;

		viewRectTarget_worldSelect = viewRectTarget_worldSelectWorlds[selectedWorldIndex];

		// If world select is under 10% visible, the rect jumps straight to the new world instead
		// of easing there.
		bool doInstantlySeekRectTarget = GetViewAmountWorldSelect() < 0.1f;

		if (doInstantlySeekRectTarget)
		{
			viewRect_worldSelect = viewRectTarget_worldSelect;
		}
	}
	#endregion

	#region World Unveil Sequence Methods
	public void OnActivateWorldWarp()
	{
		// Set directly with the target left unchanged, so UpdateColorCorrection fades the boost
		// back out.
		screenBrightnessBoost = 0.3f;
	}

	public void WorldUnveil_RevealCurrentWorld()
	{
		OnWorldSelectControllerSelectWorld(gameControllerRef.CurrentWorldIndex);
		SetViewState(VIEW_WORLD_SELECT, VSL_SPEED_SLOW);
	}

	public void WorldUnveil_PanToWorld(int worldIndex)
	{
		// Pans from the current rect, restarting progress at 0 and running on unscaled time.
		SetSpecialTargetValues(viewRectTarget_worldSelectWorlds[worldIndex], 0f);
		SetSpecialTargetViewLocSpeed(VSL_SPEED_MEDIUM, true);
	}

	public void WorldUnveil_ZoomInToNextWorld()
	{
		IsSpecialTarget = false;

		OnWorldSelectControllerSelectWorld(gameControllerRef.CurrentWorldIndex);
		// Snapping the world-select rect stops its own easing while the camera returns to
		// gameplay.
		viewRect_worldSelect = viewRectTarget_worldSelect;

		SetViewState(VIEW_GAMEPLAY, VSL_SPEED_MEDIUM);
	}

	public void OnBeginBonusWorldUnveilSequence()
	{
		SetViewValues_WorldSelect();
		OnWorldSelectControllerSelectWorld(6);
		SetViewState(VIEW_WORLD_SELECT, VSL_SPEED_DEFAULT);

		// All rects snap to world select and loc is forced to 1, so the camera starts there with
		// no visible transition.
		viewRect = viewRectTarget = viewRectFrom = viewRectTo = ViewRect_WorldSelect;

		ApplyViewRect();
		UpdateViewRectActual();
		viewSector = new Vector2(99999, 99999);

		eventManager.OnCameraZoomChanged(ZoomAmount);

		viewStateLoc = -1;
		SetViewStateLoc(1);

		gameControllerRef.UpdateTimeScale();
	}
	#endregion

	#region Challenge Mode Methods
	public void OnPrepareChallengeCountdown()
	{
		SetViewValues_World();
		// Velocity 0 leaves the camera parked in world view until OnBeginChallengeCountdown starts
		// a fast return.
		SetViewState(VIEW_WORLD, 0f);

		viewRect = viewRectTarget = viewRectFrom = viewRectTo = ViewRect_World;
		
		ApplyViewRect();
		UpdateViewRectActual();
		viewSector = new Vector2(99999, 99999);

		eventManager.OnCameraZoomChanged(ZoomAmount);
		
		viewStateLoc = -1;
		SetViewStateLoc(1);
	}

	public void OnBeginChallengeCountdown()
	{
		SetViewState(VIEW_GAMEPLAY, VSL_SPEED_VERY_FAST);
	}

	public void OnReachChallengeModeFinishLine()
	{
		// Delay reveal so that the propSpecial effect has time to progress
		Invoke("RevealChallengePostChallenge", 0.5f);
	}

	private void RevealChallengePostChallenge()
	{
		SetViewState(VIEW_WORLD, VSL_SPEED_FAST);
	}
	#endregion

	#region PauseScreen Methods
	private void OnPauseMenuOpened()
	{
		bool isSequenceActive = gameControllerRef.IsSequenceControllerSequenceActive;
		// World view opens on pause only outside sequences and challenge mode, and only where the
		// level allows world select.
		bool canSync = GameProperties.CanWorldSelectFromLevel(CurrentLevelRef) && ChallengeModeController.IsChallengeMode == false;

		if (isSequenceActive == false && canSync)
		{
			SetViewState(VIEW_WORLD, VSL_SPEED_DEFAULT, true);
		}
	}

	private void OnPauseScreenClosed()
	{
		// Closing the pause screen does nothing if the camera is already in gameplay.
		if (viewState == VIEW_GAMEPLAY)
		{
			return;
		}

		SetViewState(VIEW_GAMEPLAY, VSL_SPEED_DEFAULT, true);
	}
	#endregion

	#region Events - GameController
	private void OnStartedGameAtLevel(Level _currentLevel)
	{
		UpdateViewSector();
	}

	private void OnSetCurrentLevel(Level _currentLevel)
	{
		// Finale levels turn the handheld jitter on; other levels ease it back to 0.
		if (_currentLevel.IsFinaleLevel)
		{
			handheldEffectAmountTarget = 1f;
			handheldEffectSpeedTarget = 1f;
		}
		else
		{
			handheldEffectAmountTarget = 0f;
			handheldEffectSpeedTarget = 0f;
		}

		bool enableBloomFreeCamera = false;
		// The second camera, which the bloom script does not process, is enabled only on victory
		// levels.
		if (GameProperties.IsFriendVictoryLevelWithStar(_currentLevel))
		{
			enableBloomFreeCamera = true;
		}
		if (GameProperties.IsPlayerVictoryLevel(_currentLevel))
		{
			enableBloomFreeCamera = true;
		}

		bloomFreeCamera.enabled = enableBloomFreeCamera;
	}
	#endregion

	#region Events - PropsController
	private void OnPropSetCamFocusType(Prop _prop)
	{
		bool containsProp = focusProps.Contains(_prop);
		// Always and OnlyFinale props are added once, and props with any other focus type are
		// removed; the list never holds duplicates.
		if (_prop.CamFocusType == Prop.CamFocusType_Always || _prop.CamFocusType == Prop.CamFocusType_OnlyFinale)
		{
			if (containsProp == false)
			{
				focusProps.Add(_prop);
			}
		}
		else
		{
			if (containsProp)
			{
				focusProps.Remove(_prop);
			}
		}
	}
	#endregion

	#region Events - Finale Friend Returned
	public void OnFinaleFriendDied()
	{
		// Kicks the shake and fisheye springs, desaturates, and freezes gameplay framing on the
		// last target.
		screenShakeVolumeVel = 1;
		fisheyeStrengthVel = 0.024f;
		colorSaturation = COLOR_SATURATION_FINALE_FRIEND_DIED;
		GetViewRectTargetGameplay = GetViewRectTargetGameplay_NoChange;
	}
	#endregion

	#region Events - Player Killed
	private void OnPlayerDied(Level currentLevel)
	{
		screenShakeVolumeVel = 2;
		// Clears blur at once and points the fisheye kick at the death value.
		blurSize = BLUR_SIZE_PLAYER_KILLED;
		SetBlurSizeTarget(BLUR_SIZE_PLAYER_KILLED, BLUR_EASING_NORMAL);
		fisheyeStrengthVel = FISHEYE_STRENGTH_VEL_PLAYER_DIED;
	}
	#endregion

	#region Events - Level Render Load
	public void BlurScreenForLoading()
	{
		// Writes the script directly, so the blur shows before the next update runs.
		blurSize = blurSizeTarget = BLUR_SIZE_LOADING;
		blurScript.blurSize = blurSize;
		blurScript.enabled = true;
	}
	#endregion

	#region Events - Edit Mode
	public void ToggleIsManualCameraControl()
	{
		// While on, automatic following and transitions pause, and debug input may move the
		// camera.
		isManualCameraControl = !isManualCameraControl;
	}

	public void OnFreePlayerCreated()
	{
		GetViewRectTargetGameplay = GetViewRectTargetGameplay_FreePlayer;
	}
	#endregion

	#region ViewState/SpecialTarget Reach Methods
	private void OnReachTargetViewState()
	{
		// Making both states equal ends the transition, so view amounts settle.
		pviewState = viewState;
		SetViewStateLoc(1);
	}

	private void OnReachSpecialTarget()
	{
		// isSpecialTarget stays set; with progress and speed at 0 and the start point at the
		// actual rect, the camera holds where it arrived until the flag is cleared.
		specialTargetViewLoc = 0; 
		specialTargetViewLocSpeed = 0;

		viewRectFrom = viewRect_actual;

		GameManagers.Instance.EventManager.OnCameraReachSpecialTarget();
	}
	#endregion

	#region Special TargetMethods
	public void SetSpecialTargetValues(Vector2 _rectCenter, float _zoomAmount, float _specialTargetViewLocOverride = -1)
	{
		SetSpecialTargetValues(GetViewRect(_rectCenter, _zoomAmount), _specialTargetViewLocOverride);
	}

	private void SetSpecialTargetValues(Rect _viewRectTarget, float _specialTargetViewLocOverride = -1)
	{  
		SetSpecialViewRectTarget(_viewRectTarget);

		viewRectFrom = viewRect;

		isSpecialTarget = true;

		// -1 keeps the current progress; any other value restarts the lerp from there.
		if (_specialTargetViewLocOverride != -1)
			specialTargetViewLoc = _specialTargetViewLocOverride;
	}

	public void SetSpecialViewRectTarget(Vector2 _rectCenter, float _zoomAmount)
	{
		SetSpecialViewRectTarget(GetViewRect(_rectCenter, _zoomAmount));
	}

	private void SetSpecialViewRectTarget(Rect _rect)
	{
		viewRectTarget_viewSpecialTarget = _rect;
	}

	public void SetSpecialTargetViewLocSpeed(float _specialTargetViewLocSpeed, bool _doesSpecialTargetUseUnscaledTime = false)
	{
		specialTargetViewLocSpeed = _specialTargetViewLocSpeed;
		DoesSpecialTargetUseUnscaledTime = _doesSpecialTargetUseUnscaledTime;
	}

	public void SetViewRectFrom(Rect _rect)
	{
		viewRectFrom = _rect;
	}

	public void SetViewRectToToSpecialTargetValues()
	{
		// Copies the special target into the transition end point, so a following view-state lerp
		// heads there.
		viewRectTo = new Rect(viewRectTarget_viewSpecialTarget);
	}
	#endregion
}
