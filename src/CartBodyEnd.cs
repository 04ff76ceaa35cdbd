/*
 * Draws one end of a cart, head or tail, as up to five short line sprites, and carries a kinematic
 * trigger collider that passes contacts to the cart. Initialize must run first: it parents the end
 * under the cart body, builds the collider and lines, and subscribes to camera zoom events, which
 * OnDestroy unsubscribes. CartBody calls UpdateSpriteLines on each visual update; two lines run
 * both ways along the joint's street and the rest spill onto connected streets within reach.
 * Awakeness eases toward the awake flag every frame and shortens the lines, and a sleeping
 * particle effect exists only while asleep.
 */
using UnityEngine;

public class CartBodyEnd : MonoBehaviour {

	private const int NUM_LINES = 5;
	/// <summary>
	/// How far the applied input force displaces the head's starting point; larger on mobile.
	/// </summary>
	private readonly float INPUT_FORCE_HUMP_OFFSET_SIZE =
		PlatformManager.IsPlatformMobile() ? 3f : 2.5f;

	private CircleCollider2D circleCollider;
	private ParticleSystem sleepingParticleSystem;
	private SpriteLine[] lineSprites;

	private bool isAwake = true;
	private bool isShowing = true;

	private bool isHeadEnd;
	/// <summary>
	/// Number of lines shown by the last update; SetLinesActive uses it so showing again restores
	/// only lines that were in use.
	/// </summary>
	private int previousNumLinesActive;

	/// <summary>
	/// Sleep blend from 0 to 1; it scales the end lengths and, through CartBody, the head aura
	/// alpha.
	/// </summary>
	private float awakeness = 1f;

	private Vector2 inputForceHumpOffset;

	private Cart cartRef;
	private CartBody cartBodyRef;

	public bool IsHeadEnd { get { return isHeadEnd; } }
	public Cart CartRef { get { return cartRef; } }
	public float Awakeness { get { return awakeness; } }

	private float frameTimeScale {
		get {
			return Time.deltaTime * GameVisualProperties.WorldTimeScale;
		}
	}

	public void Initialize(Cart _cartRef, CartBody _cartBodyRef, bool _isHeadEnd, Transform _bodyLineParentTF) {

		cartRef = _cartRef;
		cartBodyRef = _cartBodyRef;
		isHeadEnd = _isHeadEnd;
		
		transform.SetParent(cartBodyRef.transform);
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		gameObject.name = "CartBody" + ((isHeadEnd) ? "Head" : "Tail");

		circleCollider = gameObject.AddComponent<CircleCollider2D>();
		circleCollider.isTrigger = true;
		// Half the joint radius, divided by the scale just set to one so the world radius holds.
		circleCollider.radius = cartRef.JointRadius * .5f / transform.localScale.x;

		Rigidbody2D rigidbodyComponent = gameObject.AddComponent<Rigidbody2D>();
		rigidbodyComponent.isKinematic = true;
		// Kinematic and never sleeping, so trigger callbacks keep firing while the cart stands
		// still.
		rigidbodyComponent.sleepMode = RigidbodySleepMode2D.NeverSleep;

		inputForceHumpOffset = Vector2.zero;
		
		lineSprites = new SpriteLine[NUM_LINES];
		
		for (int i=0; i<NUM_LINES; i++) {
			lineSprites[i] = new GameObject().AddComponent<SpriteLine>();
			lineSprites[i].gameObject.name = "CartBody" + ((isHeadEnd) ? "Head" : "Tail") + "Line";
			// Lines hang under the shared body-line parent, not this end; their positions are set
			// in world space.
			lineSprites[i].transform.SetParent(_bodyLineParentTF);
			lineSprites[i].Initialize();
			lineSprites[i].SetThickness(GameVisualProperties.CartBodyEndThickness);
			lineSprites[i].SetSortingOrder(10);
		}
		
		previousNumLinesActive = 0;

		GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
	}

	private void CreateSleepingParticleSystem() {

		DestroySleepingParticleSystem();

		// Loaded each time the end falls asleep and destroyed when it wakes.
		GameObject sleepingParticleSystemPrefab = Resources.Load("Prefabs/Effects/CartSleepingParticleSystem") as GameObject;
		sleepingParticleSystem = (Instantiate(sleepingParticleSystemPrefab) as GameObject).GetComponent<ParticleSystem>();
		sleepingParticleSystem.transform.SetParent(transform);
		sleepingParticleSystem.transform.localPosition = Vector3.zero;
		sleepingParticleSystem.transform.localScale = Vector3.one;
	}

	private void DestroySleepingParticleSystem() {
		
		if (sleepingParticleSystem != null) {
			Destroy(sleepingParticleSystem.gameObject);
			sleepingParticleSystem = null;
		}
	}
	
	public void SetLineColor(Color _color) {
		
		Color colorMiddleLine = _color;
		Color colorOtherLines = _color;
		
		for (int i=0; i<NUM_LINES; i++) {
			lineSprites[i].SetColor((i == 1) ? colorMiddleLine : colorOtherLines);
		}
	}
	
	private void Update() {
		if (Time.timeScale == 0f) { return; }
		UpdateAwakeness();
		UpdateSleepingParticleSystem();
	}

	private void UpdateAwakeness() {
		
		if (isAwake && awakeness != 1f) {
			// Closes one sixth of the gap per frame unit; from 0 it reaches about 0.17, then 0.31.
			awakeness += (1f - awakeness)/6f * frameTimeScale;
		} else if (!isAwake && awakeness != 0f) {
			awakeness += (0f - awakeness)/6f * frameTimeScale;
		}
	}
	
	private void UpdateSleepingParticleSystem() {
		
		if (isAwake) {
			if (sleepingParticleSystem != null) {
				DestroySleepingParticleSystem();
			}
		} else {
			if (sleepingParticleSystem == null) {
				CreateSleepingParticleSystem();
			}
		}
	}
	
	public void UpdateSpriteLines() {
		
		if (cartRef.IsDead) { return; }

		if (!isHeadEnd) {
			// The parent body sits at the head, so the tail is placed at the tail joint's offset
			// from the head.
			transform.localPosition = new Vector3(cartRef.Tail.PosWorld().x-cartRef.Head.PosWorld().x, cartRef.Tail.PosWorld().y-cartRef.Head.PosWorld().y, 0f);
		} else {
			transform.localPosition = Vector3.zero;
		}

		if (!isShowing) { return; }

		// Lines are only recomputed while lighting up or fully lit.
		if (cartBodyRef.LightUpState != LightUpStates.LIGHTING_UP && cartBodyRef.LightUpState != LightUpStates.LIT_FULL) { return; }
		
		Joint joint = (isHeadEnd) ? cartRef.Head : cartRef.Tail;
		if (joint.Street == null) {
			Debug.LogError("Hmms. A joint's street is null! The joint can't update its visuals.");
			return;
		}

		Vector2 inputForceHumpOffsetTarget = Vector2.zero;
		if (isHeadEnd) {
			float interceptTimeDivisor = 4;
			// While input is held the offset moves a tenth of the way toward the force-scaled
			// target each update, with y negated; without input it returns toward zero a quarter
			// at a time.
			if (cartRef.InputForce != Vector2.zero) {
				interceptTimeDivisor = 10;
				inputForceHumpOffsetTarget = new Vector2(cartRef.AppliedInputForce.x, -cartRef.AppliedInputForce.y) * INPUT_FORCE_HUMP_OFFSET_SIZE;
			}
			inputForceHumpOffset += new Vector2(inputForceHumpOffsetTarget.x - inputForceHumpOffset.x, inputForceHumpOffsetTarget.y - inputForceHumpOffset.y) / interceptTimeDivisor;
		}
		
		Vector2 endStartPos = joint.PosWorld() + inputForceHumpOffset;
		
		float endLength;
		if (isHeadEnd) {
			// Head length is at least 5, grows with speed and pulses with breath: the sine of the
			// 0..1 effect adds up to about 0.84 times (1 + 9 × breath speed), about 0.98 at rest.
			endLength = Mathf.Max(5f, cartRef.JointRadius * .9f + Mathf.Abs(cartRef.Speed*1.3f));
			float breathEffectAmount = 1 + cartBodyRef.BreathCycleVel*9f;
			endLength += Mathf.Sin(cartBodyRef.BreathCycleEffect) * breathEffectAmount;
		} else {
			endLength = cartRef.JointRadius * .6f;
		}
		
		// Converts length into a fraction of the street's 0..1 loc range, shrunk by awakeness;
		// length 10 on a street of length 200 at full awakeness gives 0.05.
		float endLengthLocSegment = endLength / joint.Street.Length * awakeness;
		
		lineSprites[0].StartPos = endStartPos;
		lineSprites[1].StartPos = endStartPos;

		lineSprites[0].EndPos = joint.Street.GetPosWorldFromLoc(Mathf.Min(1f, Mathf.Max(0f, joint.LocCenter - endLengthLocSegment*joint.DirFacing)));
		lineSprites[1].EndPos = joint.Street.GetPosWorldFromLoc(Mathf.Min(1f, Mathf.Max(0f, joint.LocCenter + endLengthLocSegment*joint.DirFacing)));
		
		int lineSpriteIndex = 2;
		
		for (int i=0; i<joint.Street.NumConnections; i++) {
			
			StreetConnection connection = joint.Street.connections[i];
			
			// Skips connections back to the same street, streets that refuse this cart, and
			// one-way streets joined at loc 1.
			if (connection.OtherStreet == joint.Street) { continue; }
			if (!connection.OtherStreet.IsCartAllowedOnMe(cartRef)) { continue; }
			if (connection.OtherStreet is OneWayStreet) {
				if (connection.OtherLoc == 1) {
					continue;
				}
			}
			
			float distToConnectionIntersection = Mathf.Abs(connection.Loc - joint.LocCenter) * joint.Street.Length;
			// Length left after reaching the intersection carries onto the other street in both
			// directions, except toward an end the connection sits within 0.001 of.
			float remainingLineSprtieLengthAvailableAfterIntersectionNeck = endLength - distToConnectionIntersection;
			if (remainingLineSprtieLengthAvailableAfterIntersectionNeck > 0) {
				
				float remainingLineSpriteOtherLocSegment = remainingLineSprtieLengthAvailableAfterIntersectionNeck / connection.OtherStreet.Length;
				
				Vector2 otherLineSpriteStartPos = connection.MyIntersection.PosWorld;
				
				if (connection.OtherLoc > 0.001f) {
					
					lineSprites[lineSpriteIndex].StartPos = otherLineSpriteStartPos;
					lineSprites[lineSpriteIndex].EndPos = connection.OtherStreet.GetPosWorldFromLoc(Mathf.Min(1f, Mathf.Max(0f, connection.OtherLoc - remainingLineSpriteOtherLocSegment)));
					lineSpriteIndex++;

					// Stops once all five sprites are used.
					if (lineSpriteIndex >= NUM_LINES) { break; }
				}
				
				if (connection.OtherLoc < 0.999f) {
					
					lineSprites[lineSpriteIndex].StartPos = otherLineSpriteStartPos;
					lineSprites[lineSpriteIndex].EndPos = connection.OtherStreet.GetPosWorldFromLoc(Mathf.Min(1f, Mathf.Max(0f, connection.OtherLoc + remainingLineSpriteOtherLocSegment)));
					lineSpriteIndex++;
					
					if (lineSpriteIndex >= NUM_LINES) { break; }
				}
			}
		}
		
		// Visibility is only rewritten when the active count changes.
		if (lineSpriteIndex != previousNumLinesActive) {
			for (int i=0; i<NUM_LINES; i++) {
				lineSprites[i].IsVisible = (i < lineSpriteIndex);
			}
			previousNumLinesActive = lineSpriteIndex;
		}
	}
	
	private void OnTriggerEnter2D(Collider2D col) {
		if (cartRef != null) {
			CartCollisionUtils.OnCartEndTriggerEnter(cartRef, col);
		}
	}

	private void OnTriggerStay2D(Collider2D col) {
		cartRef.OnTriggerStay2D(col);
	}

	public void Hide() {
		isShowing = false;
		SetLinesActive(false);
	}

	public void Show() {
		isShowing = true;
		SetLinesActive(true);
	}
	
	private void OnEnable() {
		SetLinesActive(true && isShowing);
	}
	
	private void OnDisable() {
		SetLinesActive(false);
	}

	public void OnLightOff() {
		SetLinesActive(false);
		// Reset so a later Show or enable displays nothing until UpdateSpriteLines counts the
		// lines again.
		previousNumLinesActive = 0;
	}
	
	public void OnLightUp() {
	}

	private void OnCameraZoomChanged(float zoomAmount) {
		if (lineSprites == null) { return; }
	}
	
	public void OnMyCartDied() {
		gameObject.SetActive(false);
	}
	
	private void SetLinesActive(bool _isActive) {
		if (lineSprites == null) { return; }
		
		// Being off or dead overrides any request to show.
		if (cartBodyRef.LightUpState == LightUpStates.OFF) { _isActive = false; }
		if (cartBodyRef.MyCart.IsDead) { _isActive = false; }

		for (int i=0; i<lineSprites.Length; i++) {
			var isLineActive = (_isActive && i < previousNumLinesActive);
			lineSprites[i].IsVisible = isLineActive;
		}
	}

	public void SetIsAwake(bool _isAwake, bool _doAnimate) {
		isAwake = _isAwake;
		// Without animation awakeness jumps straight to its end value instead of easing.
		if (!_doAnimate) {
			awakeness = (isAwake) ? 1 : 0;
		}
	}

	private void OnDestroy() {
		GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
	}
}
