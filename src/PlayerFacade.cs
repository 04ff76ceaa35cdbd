/*
 * Draws a simplified marker for the player while the camera is zoomed out: a head line, two
 * breathing aura sprites, and body lines only during a red flash. The player is learned from
 * CartInitializedEvent and the zoom from CameraZoomChangedEvent. Whether the marker is active is
 * decided on each camera view-state change. While visible, it updates the breath cycle and all
 * visuals every frame and tells the player its head is replaced.
 * FlashPlayerBodyLineAsPreventingTeleporting builds the body lines, and they are destroyed once
 * their timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerFacade : MonoBehaviour {

	private const float BODY_FLASH_AS_RED_DURATION = 1.7f;

	SpriteLine[] bodyLines;

	[SerializeField] GameObject bodyLayer;
	[SerializeField] GameObject bodyLinesLayer;

	[SerializeField] SpriteLine headLine;

	[SerializeField] SpriteRenderer auraLargeSprite;
	[SerializeField] SpriteRenderer auraSmallSprite;

	bool isForcedHidden;

	bool isActive;
	bool isVisible; // isActive AND not forcedInvisible

	public bool IsForcedHidden {
		get {
			return isForcedHidden;
		}
		set {
			isForcedHidden = value;
			UpdateVisibility();
		}
	}

	Color playerHeadColor;

	float breathCycle;
	float breathCycleEffect;

	float timeUntilFinishFlashingBodyLinesRed;

	float cachedCameraViewStateLoc = 1;
	int cachedCameraViewState;

	/// <summary>
	/// Starting at 1 keeps the marker inactive until a zoom event below 1 arrives.
	/// </summary>
	float cachedCameraZoomAmount = 1;

	private Player playerRef;


	void Start () {
		bodyLayer.SetActive(false);
		GameManagers.Instance.EventManager.CartInitializedEvent += OnCartInitialized;
		GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent += OnCameraViewStateLocChanged;
		GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
	}

	void OnDestroy () {
		GameManagers.Instance.EventManager.CartInitializedEvent -= OnCartInitialized;
		GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent -= OnCameraViewStateLocChanged;
		GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
	}

	void CreateBodyLines () {
		DestroyBodyLines();
		// No joints means no lines, and a single joint gives an empty array.
		if (playerRef == null ||
			playerRef.joints == null || playerRef.joints.Count == 0) {
			return;
		}
		// Line ends are taken relative to the player's position, because UpdatePos moves this
		// transform to that same point.
		Vector2 bodyPairPosOffset = playerRef.GlobalPos;
		bodyLines = new SpriteLine[playerRef.joints.Count-1];
		for (int n = 0; n < bodyLines.Length; n++) {
			SpriteLine bodyLine = new GameObject().AddComponent<SpriteLine>();
			bodyLine.name = "PlayerFacadeBodyLine_" + n;
			bodyLine.transform.SetParent(bodyLinesLayer.transform);
			bodyLine.transform.localPosition = Vector2.zero;
			bodyLine.transform.localScale = Vector3.one;
			bodyLine.Initialize(
				playerRef.joints[n].GlobalPos() - bodyPairPosOffset,
				playerRef.joints[n+1].GlobalPos() - bodyPairPosOffset
			);
			bodyLine.SetThickness(GameVisualProperties.CartBodyThickness);
			bodyLines[n] = bodyLine;
		}
		// A single segment shorter than 40 is stretched to 40 along its own angle, so length 10 at
		// 0° ends at start + (40, 0).
		if (bodyLines.Length == 1 && bodyLines[0].Length < 40f) {
			float ang = bodyLines[0].Angle * Mathf.Deg2Rad;
			bodyLines[0].EndPos = bodyLines[0].StartPos + new Vector2(Mathf.Cos(ang) * 40f, Mathf.Sin(ang) * 40f);
		}
	}

	void DestroyBodyLines() {
		if (bodyLines != null) {
			for (int n = 0; n < bodyLines.Length; n++) {
				Destroy(bodyLines[n].gameObject);
			}
		}
		// Null tells UpdateBodyLines and ApplyBodyLinesColor callers that no lines exist.
		bodyLines = null;
	}

	void SetPlayerRef (Player _playerRef) {
		playerRef = _playerRef;
		UpdatePos();
		UpdateColors();
		UpdateHeadAura();
		// The head is a horizontal segment 15 units wide, centred on the origin and rotated in
		// UpdateHeadAngle.
		float headWidth = 15f;
		float headThickness = GameVisualProperties.CartBodyThickness;
		headLine.Initialize(new Vector2(-headWidth * 0.5f, 0), new Vector2(headWidth * 0.5f, 0));
		headLine.SetThickness(headThickness);
		headLine.SetSortingOrder(1);
	}

	void UpdateColors () {
		if (playerRef != null) {
			playerHeadColor = playerRef.HeadColor;
		}
		headLine.SetColor(playerHeadColor);
		auraLargeSprite.color = playerHeadColor;
		auraSmallSprite.color = playerHeadColor;
	}

	public void FlashPlayerBodyLineAsPreventingTeleporting () {
		timeUntilFinishFlashingBodyLinesRed = BODY_FLASH_AS_RED_DURATION;
		CreateBodyLines();
		ApplyBodyLinesColor();
	}


	void OnCartInitialized (Cart _cart) {
		// Carts that are not the Player are ignored, and so are repeat events for the current
		// player.
		if (_cart is Player && _cart != playerRef) {
			SetPlayerRef(_cart as Player);
		}
	}

	void OnCameraViewStateLocChanged (int pviewState, int viewState, float viewStateLoc, float viewAmountGameplay, float viewAmountWorldAndBeyond, float viewAmountWorldSelect) {
		cachedCameraViewStateLoc = viewStateLoc;
		cachedCameraViewState = viewState;
		// Active starts true and is cleared when the zoom is 1 or more, when there is no player or
		// the player is dead, or when the camera sits fully in the gameplay view.
		isActive = true;
		if (cachedCameraZoomAmount >= 1) {
			isActive = false;
		} else if (playerRef == null || playerRef.IsDead) {
			isActive = false;
		} else if (cachedCameraViewState == GameCameraController.VIEW_GAMEPLAY && cachedCameraViewStateLoc == 1f) {
			isActive = false;
		}
		// Forced hiding is lifted once the gameplay view is fully reached.
		if (isForcedHidden && viewState == GameCameraController.VIEW_GAMEPLAY && viewAmountGameplay == 1f) {
			IsForcedHidden = false;
		}
		if (playerRef == null) {
			return;
		}
		UpdateVisibility();
	}

	void UpdateVisibility () {
		// The same flag that shows the body layer also tells the player to hide its own head.
		isVisible = isActive && !isForcedHidden;
		bool headReplaced = isVisible;
		bodyLayer.SetActive(isVisible);
		playerRef.SetIsHeadReplacedByFacade(headReplaced);
		if (isVisible) {
			UpdateAllVisuals();
		}
	}

	void OnCameraZoomChanged (float _zoomAmount) {
		cachedCameraZoomAmount = _zoomAmount;
	}
	

	void Update () {
		if (isVisible) {
			UpdateBreathCycle();
			UpdateAllVisuals();
		}
	}

	void UpdateAllVisuals () {
		UpdatePos();
		UpdateHeadAngle();
		UpdateColors();
		UpdateHeadAura();
		UpdateBodyLines();
		// The scale is 1/min(1, zoom), so zoom 0.25 gives 4×, which offsets the zoom-out, and any
		// zoom of 1 or more gives 1.
		transform.localScale = Vector3.one / Mathf.Min(1, cachedCameraZoomAmount);
	}

	void UpdatePos () {
		if (playerRef != null && playerRef.Head != null) {
			transform.localPosition = playerRef.GlobalPos;
		}
	}

	void UpdateHeadAngle () {
		if (playerRef != null && playerRef.Head != null ) {
			headLine.transform.localEulerAngles = new Vector3(0, 0, playerRef.Head.Street.Angle);
		}
	}

	void UpdateBreathCycle () {
		float breathSpeed = 0.018f;
		// The cycle advances a fixed step per frame and never wraps, so the 1.7 exponent applies
		// only during the first π.
		breathCycle += breathSpeed;
		breathCycleEffect = (Mathf.Cos(breathCycle) + 1) * 0.5f;
		float breathCyclePow = breathCycle < Mathf.PI ? 1.7f : 1;
		breathCycleEffect = Mathf.Pow(breathCycleEffect, breathCyclePow);
	}

	void UpdateHeadAura () {
		float auraSmallAlpha = 0.1f;
		// The effect lies in [0, 1]: the large aura's alpha goes from 0.10 to 0.12 and its size
		// from 460 to 450, while the small aura's size goes from 70 to 73.
		float auraLargeAlpha = 0.1f + breathCycleEffect * 0.02f;
		float auraSmallSize = 70 + breathCycleEffect * 3;
		float auraLargeSize = 460 - breathCycleEffect * 10;
		GameUtils.SetSpriteAlpha(auraLargeSprite, auraLargeAlpha);
		GameUtils.SetSpriteAlpha(auraSmallSprite, auraSmallAlpha);
		GameUtils.SizeSprite(auraLargeSprite, auraLargeSize, auraLargeSize, false);
		GameUtils.SizeSprite(auraSmallSprite, auraSmallSize, auraSmallSize, false);
	}

	void UpdateBodyLines () {
		if (bodyLines == null) {
			return;
		}
		ApplyBodyLinesColor();
		// The timer counts unscaled time, and the lines are removed once it reaches zero.
		timeUntilFinishFlashingBodyLinesRed -= Time.unscaledDeltaTime;
		if (timeUntilFinishFlashingBodyLinesRed <= 0) {
			timeUntilFinishFlashingBodyLinesRed = -1;
			DestroyBodyLines();
		}
	}

	void ApplyBodyLinesColor () {
		Color onColor = playerRef.BodyLineColor;
		Color flashColor = new Color(0.8f, 0.02f, 0); // red
		float flashSpeed = 20;
		// redFlash swings between 0 and 1 at 20 rad/s, about 3.2 flashes per second.
		float redFlash = (1 + Mathf.Sin(Time.unscaledTime * flashSpeed)) * 0.5f;
		Color cL = Color.Lerp(onColor, flashColor, redFlash);
		// Alpha stays at 1 while 0.3 s or more remain, so 0.15 s left gives 0.5.
		float flashFadeAlpha = Mathf.InverseLerp(0, 0.3f, timeUntilFinishFlashingBodyLinesRed); // last 0.3 seconds fade out
		cL.a *= flashFadeAlpha;
		for (int n = 0; n < bodyLines.Length; n++) {
			bodyLines[n].SetColor(cL);
		}
	}
}
