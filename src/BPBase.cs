/*
 * Base for the background particles that GameBackground spawns: one sprite that drifts with vel,
 * turns with rotationVel, lives for lifetimeDuration and then spawns again somewhere in its camera
 * view rect. Movement and rotation are per-frame amounts at 60 fps, scaled by DeltaTime. When the
 * camera moves, a particle moves parallaxScale of the way with it, so a higher parallaxScale reads
 * as farther away (particles live in world space, inside the camera's view rect). Particles leaving their bounds (the view rect padded by their diameter) wrap to
 * the other side. The sprite's alpha is the base colour's alpha times spriteAlpha (the lifetime
 * fade that UpdateAlpha computes) times the master alpha (set from camera zoom and by the
 * background).
 */
using UnityEngine;

public class BPBase : MonoBehaviour {

	protected GameCameraController cameraControllerRef;
	protected BGDialsData bgDialsRef;
	protected BGTheme bgTheme;
	protected SpriteRenderer spriteRenderer;

	protected float lifetimeDuration = 8f;
	protected float lifetimePercent;
	protected float timeAlive;

	protected Vector3 vel = Vector3.zero;
	protected float rotationVel;
	protected float parallaxScale = 0.5f;
	protected float diameter = 6f;

	protected Color baseColor = Color.white;
	protected float spriteAlpha;

	private float masterAlpha = 1f;
	private float backgroundAlpha = 1f;
	private Rect bounds;

	#region Initialize

	public void Initialize(GameCameraController _cameraControllerRef, BGDialsData _bgDialsRef, BGTheme _bgTheme) {
		cameraControllerRef = _cameraControllerRef;
		bgDialsRef = _bgDialsRef;
		bgTheme = _bgTheme;
		spriteRenderer = GetComponent<SpriteRenderer>();

		bounds = GetMyCameraViewRect();
		AddEventListeners();
		Spawn();

		// Start each particle part-way through its life, so they don't all fade in together.
		timeAlive = Random.Range(0f, lifetimeDuration);
		UpdateLifetimePercent();
		UpdateAlpha();
		ApplyAlpha();
	}

	public void SetBGDials(BGDialsData _bgDialsRef) {
		bgDialsRef = _bgDialsRef;
	}

	private void OnDestroy() {
		if (bgDialsRef != null) {
			RemoveEventListeners();
		}
	}

	protected virtual void AddEventListeners() {
		GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
		GameManagers.Instance.EventManager.CameraPosChangedEvent += OnCameraPosChanged;
	}

	protected virtual void RemoveEventListeners() {
		GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
		GameManagers.Instance.EventManager.CameraPosChangedEvent -= OnCameraPosChanged;
	}

	#endregion

	#region Camera

	protected virtual Rect GetMyCameraViewRect() {
		return DefaultCameraViewRect();
	}

	/// <summary>
	/// The relative screen size centred on the origin, for scenes without a game camera.
	/// </summary>
	protected Rect DefaultCameraViewRect() {
		Vector2 size = GameVisualProperties.RelativeScreenSize;
		return new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y);
	}

	protected virtual void OnCameraZoomChanged(float zoomAmount) {
		SetMasterAlpha(1f);
	}

	/// <summary>
	/// The camera sends the previous position minus the new one, so the particle follows the camera
	/// by subtracting parallaxScale of it.
	/// </summary>
	private void OnCameraPosChanged(Vector3 deltaPos) {
		transform.localPosition -= new Vector3(deltaPos.x, deltaPos.y, 0f) * parallaxScale;
	}

	protected void UpdateBounds(Rect _viewRect) {
		bounds = _viewRect;
		KeepInBounds();
	}

	#endregion

	#region Lifetime

	protected virtual float DeltaTime() {
		return Time.deltaTime;
	}

	/// <summary>
	/// Places the particle at a random spot in its bounds and starts its life again; the subclasses
	/// then set their own lifetime, motion, size and colour.
	/// </summary>
	protected virtual void Spawn() {
		timeAlive = 0f;
		lifetimePercent = 0f;
		bounds = GetMyCameraViewRect();
		transform.localPosition = new Vector3(Random.Range(bounds.xMin, bounds.xMax), Random.Range(bounds.yMin, bounds.yMax), 0f);
		transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));

		lifetimeDuration = Random.Range(6f, 12f) * bgDialsRef.LifetimeScale;
		rotationVel = Random.Range(-1f, 1f);
		float speed = Random.Range(0f, 0.3f);
		float dir = Random.Range(0f, 2 * Mathf.PI);
		vel = new Vector3(Mathf.Sin(dir) * speed, Mathf.Cos(dir) * speed, 0);
		diameter = Random.Range(3f, 8f);
		baseColor = new Color(1f, 1f, 1f, 0.5f);
		GameUtils.SizeSprite(spriteRenderer, diameter, diameter);
	}

	private void Update() {
		if (bgDialsRef == null) { return; }

		float frames = DeltaTime() * 60f;
		timeAlive += DeltaTime();
		UpdateLifetimePercent();
		if (lifetimePercent >= 1f) {
			Spawn();
		}

		transform.localPosition += vel * frames;
		transform.localEulerAngles = new Vector3(0f, 0f, transform.localEulerAngles.z + rotationVel * frames);
		KeepInBounds();

		UpdateAlpha();
		ApplyAlpha();
	}

	private void UpdateLifetimePercent() {
		lifetimePercent = (lifetimeDuration > 0f) ? Mathf.Min(1f, timeAlive / lifetimeDuration) : 1f;
	}

	private void KeepInBounds() {
		float pad = diameter * 0.5f;
		Vector3 pos = transform.localPosition;
		bool didMove = false;

		if (pos.x < bounds.xMin - pad) { pos.x += bounds.width + pad * 2; didMove = true; }
		else if (pos.x > bounds.xMax + pad) { pos.x -= bounds.width + pad * 2; didMove = true; }
		if (pos.y < bounds.yMin - pad) { pos.y += bounds.height + pad * 2; didMove = true; }
		else if (pos.y > bounds.yMax + pad) { pos.y -= bounds.height + pad * 2; didMove = true; }

		if (didMove) {
			transform.localPosition = pos;
			OnChangedPosToStayInBounds();
		}
	}

	protected virtual void OnChangedPosToStayInBounds() {
	}

	#endregion

	#region Alpha

	/// <summary>
	/// Triangle fade: 0 at spawn and death, 1 at half life.
	/// </summary>
	protected virtual void UpdateAlpha() {
		spriteAlpha = 1 - Mathf.Abs(0.5f - lifetimePercent) * 2;
	}

	protected void ApplyAlpha() {
		float alpha = baseColor.a * spriteAlpha * masterAlpha * backgroundAlpha;
		spriteRenderer.color = new Color(baseColor.r, baseColor.g, baseColor.b, alpha);
		spriteRenderer.enabled = alpha > 0f;
	}

	protected void SetMasterAlpha(float _masterAlpha) {
		masterAlpha = _masterAlpha;
		ApplyAlpha();
	}

	/// <summary>
	/// The background's own fade, on top of the zoom-driven master alpha.
	/// </summary>
	public void SetBackgroundAlpha(float _backgroundAlpha) {
		backgroundAlpha = _backgroundAlpha;
		ApplyAlpha();
	}

	#endregion
}
