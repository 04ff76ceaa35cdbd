/*
 * Draws and animates a cart's body: a head end, a tail end once the cart has two or more joints, a
 * line through every joint, and pooled vertex markers at street connections. Initialize must run
 * first; it stores the cart and the parent transform that each created line hangs under, builds
 * the head, and creates the body line only when the cart has length. Each frame Update advances a
 * breathing phase that scales the head aura and, through BreathCycleEffect and BreathCycleVel, the
 * head end's length. The cart calls UpdateVisuals and the On... hooks to keep line shapes in step
 * with its joints, while colors flow from SetColors or echo tinting through UpdateComponentColors
 * to every child line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CartBody : MonoBehaviour {
	
	/// <summary>
	/// Phase speed, in radians per time-scaled frame unit, for a cart standing still; cart speed
	/// raises the target above this.
	/// </summary>
	public const float BREATH_CYCLE_VEL_RESTING = 0.018f;

	protected Cart cartRef;

	[SerializeField] private ObedientWhistleEffect obedientWhistleEffect;
	[SerializeField] private ParticleSystem bodyBurstParticleSystem;
	[SerializeField] private ParticleSystem headBurstParticleSystem;
	[SerializeField] private SpriteRenderer headAuraSmallSprite;
	[SerializeField] private SpriteRenderer headAuraLargeSprite;

	protected CartBodyEnd cartBodyHead;
	protected CartBodyEnd cartBodyTail;
	private List<CartBodyVertex> cartBodyVertices;
	protected Transform bodyLineParentTF;
	private SpriteLines bodyLine;

	private float breathCycle; // radians
	/// <summary>
	/// Eases toward a speed-dependent target in UpdateBreath rather than jumping to it.
	/// </summary>
	private float breathCycleVel;
	/// <summary>
	/// Derived each frame from breathCycle and kept in 0..1; CartBodyEnd reads it to pulse the head
	/// length.
	/// </summary>
	private float breathCycleEffect;
	private Color endsColor;
	private Color bodyLineColor;
	/// <summary>
	/// Colors actually sent to children after echo tinting; endsColor and bodyLineColor stay the
	/// untinted base.
	/// </summary>
	protected Color appliedEndColor;
	private Color appliedBodyLineColor;
	private Color echoRecordingMeHeadColor;
	private Color echoRecordingMeBodyColor;
	protected float auraAlphaSmall;
	protected float auraAlphaLarge;
	protected float auraDiameterSmall;
	protected float auraDiameterLarge;
	/// <summary>
	/// Weight for lerping toward the echo colors; zero leaves the base colors untouched.
	/// </summary>
	private float echoColorVolume;

	/// <summary>
	/// Countdown in seconds, only consulted while lightUpState is DELAYED_LIGHT_UP.
	/// </summary>
	private float timeUntilBeginLightingUp;
	private int lightUpState;

	public bool IsHoldingBreath {
		get;
		set;
	}

	public Cart MyCart { get { return cartRef; } }
	public Color HeadColor { get { return endsColor; } }
	public Color BodyLineColor { get { return bodyLineColor; } }
	public float BreathCycleEffect { get { return breathCycleEffect; } }
	public float BreathCycleVel { get { return breathCycleVel; } }
	public int LightUpState { get { return lightUpState; } }

	/// <summary>
	/// Per-frame step in game world time, so a world time scale of zero freezes the breathing.
	/// </summary>
	private float frameTimeScale {
		get {
			return Time.deltaTime * GameVisualProperties.WorldTimeScale;
		}
	}
	
	/// <summary>
	/// Order matters: the head must exist before UpdateHeadAura reads its Awakeness, and the vertex
	/// list must be allocated before UpdateComponentColors walks it.
	/// </summary>
	public virtual void Initialize(Cart _cartRef, Transform _bodyLineParentTF) {
		cartRef = _cartRef;
		bodyLineParentTF = _bodyLineParentTF;
		breathCycle = 0f;
		breathCycleVel = BREATH_CYCLE_VEL_RESTING;
		echoColorVolume = 0f;
		lightUpState = LightUpStates.LIT_FULL;
		IsHoldingBreath = false;

		CreateCartBodyHead();
		cartBodyVertices = new List<CartBodyVertex>();
		// Zero-length carts start without a body line; UpdateBodyLine creates it later once the
		// cart has more than one joint.
		if (cartRef.Length > 0f) { CreateBodyLine(); }
		if (obedientWhistleEffect != null) { obedientWhistleEffect.SetCartRef(cartRef); }

		// Parenting to the cart with zero offset makes the body move with the cart, which
		// UpdateDisplayPosition places at the head.
		transform.SetParent(cartRef.transform);
		transform.localPosition = Vector3.zero;
		
		UpdateComponentColors();
		UpdateHeadAura();
	}

	private void CreateCartBodyHead() {
		// Removes any existing head first so a repeat call never leaves two heads.
		DestroyCartBodyHead();
		cartBodyHead = new GameObject().AddComponent<CartBodyEnd>();
		cartBodyHead.Initialize(cartRef, this, true, bodyLineParentTF);
	}
	
	protected void CreateCartBodyTail() {
		DestroyCartBodyTail();
		cartBodyTail = new GameObject().AddComponent<CartBodyEnd>();
		cartBodyTail.Initialize(cartRef, this, false, bodyLineParentTF);
		// The tail gets the current applied color at once because it can be created after the last
		// UpdateComponentColors ran.
		cartBodyTail.SetLineColor(appliedEndColor);
	}

	private void DestroyBodyLine() {
		if (bodyLine == null) { return; }
		Destroy(bodyLine.gameObject);
		bodyLine = null;
	}

	private void DestroyCartBodyHead() {
		if (cartBodyHead != null) {
			Destroy(cartBodyHead.gameObject);
			cartBodyHead = null;
		}
	}
	
	protected void DestroyCartBodyTail() {
		if (cartBodyTail != null) {
			Destroy(cartBodyTail.gameObject);
			cartBodyTail = null;
		}
	}

	public void SpawnCartBodyVertexAtNeck() {	// neck is waypoint interval dist from head
		
		StreetConnection connection = cartRef.Neck.MyConnection;
		float otherLocOfHead = connection.OtherStreet.GetLocFromPosWorld(cartRef.Head.PosWorld());
		float locOfNeck2 = connection.Street.GetLocFromPosWorld(cartRef.Neck2.PosWorld());
		// dir is +1 when the connection lies at a higher loc than Neck2 on the current street,
		// else -1; otherDir compares the connection's loc on the other street with the head's loc
		// there. Example: connection.Loc 0.8 and Neck2 at 0.6 give dir 1.
		int dir = (connection.Loc > locOfNeck2) ? 1 : -1;
		int otherDir = (connection.OtherLoc > otherLocOfHead) ? 1 : -1;
		
		CartBodyVertex cartBodyVertex = null;
		// Reuses the most recently added unspawned vertex before allocating, so the list only
		// grows to the peak number spawned at once.
		for (int i=cartBodyVertices.Count-1; i>=0; i--) {
			if (!cartBodyVertices[i].IsSpawned) {
				cartBodyVertex = cartBodyVertices[i];
				break;
			}
		}
		
		if (cartBodyVertex == null) {
			cartBodyVertex = new GameObject().AddComponent<CartBodyVertex>();
			cartBodyVertex.Initialize(cartRef, this, bodyLineParentTF);
			cartBodyVertices.Add(cartBodyVertex);
		}
		
		cartBodyVertex.Spawn(connection, dir, otherDir);
		// Applying the color here lets a reused vertex match any tint change made while it was
		// idle.
		cartBodyVertex.SetLineColor(appliedEndColor);
	}
	
	/// <summary>
	/// Unspawns only the newest spawned vertex whose connection belongs to the intersection; the
	/// object stays in the pool.
	/// </summary>
	public void UnspawnCartBodyVertexAtIntersection(StreetIntersection intersection) {
		for (int i=cartBodyVertices.Count-1; i>=0; i--) {
			if (cartBodyVertices[i].IsSpawned && cartBodyVertices[i].MyConnection.MyIntersection == intersection) {
				cartBodyVertices[i].Unspawn();
				break;
			}
		}
	}
	
	private void UnspawnAllCartBodyVertices() {
		for (int i=cartBodyVertices.Count-1; i>=0; i--) {
			cartBodyVertices[i].Unspawn();
		}
	}
	
	public void SetColors(Color _headColor) {
		endsColor = _headColor;
		// The body line is the head color darkened to 70% with alpha at 40%; for example (1, 0.5,
		// 0, 1) gives (0.7, 0.35, 0, 0.4).
		bodyLineColor = new Color(_headColor.r*.7f, _headColor.g*.7f, _headColor.b*.7f, _headColor.a*.4f);
		UpdateComponentColors();
	}

	public virtual void UpdateComponentColors() {
		
		// Applied colors restart from the base on every call so echo tinting never compounds.
		appliedEndColor = endsColor;
		appliedBodyLineColor = bodyLineColor;
		
		// Before Initialize only the applied colors are stored; no children exist to color yet.
		if (cartRef == null) { return; }
		if (echoColorVolume > 0f) {
			appliedEndColor = Color.Lerp(endsColor, echoRecordingMeHeadColor, echoColorVolume);
			appliedBodyLineColor = Color.Lerp(bodyLineColor, echoRecordingMeBodyColor, echoColorVolume);
		}
		
		// Aura alpha is the end color's alpha times the aura factor computed by the last
		// UpdateHeadAura.
		headAuraSmallSprite.color = new Color(appliedEndColor.r, appliedEndColor.g, appliedEndColor.b, appliedEndColor.a * auraAlphaSmall); 
		headAuraLargeSprite.color = new Color(appliedEndColor.r, appliedEndColor.g, appliedEndColor.b, appliedEndColor.a * auraAlphaLarge); 
		
		if (bodyLine != null) { bodyLine.SetColor(appliedBodyLineColor); }
		if (cartBodyHead != null) { cartBodyHead.SetLineColor(appliedEndColor); }
		if (cartBodyTail != null) { cartBodyTail.SetLineColor(appliedEndColor); }

		for (int i=0; i<cartBodyVertices.Count; i++) {
			cartBodyVertices[i].SetLineColor(appliedEndColor);
		}
	}

	public void UpdateVisualsFromEchoRecordingMe(Color _echoHeadColor, Color _echoBodyColor, float echoRecordingTimeLeft) {
		// A dead cart keeps its last colors.
		if (cartRef.IsDead) { return; }
		echoRecordingMeHeadColor = _echoHeadColor;
		echoRecordingMeBodyColor = _echoBodyColor;
		echoColorVolume = Colors.GetEchoColorVolume(echoRecordingTimeLeft, true);
		UpdateComponentColors();
	}

	protected virtual void Update() {
		// Skipped while the game is paused, which also freezes the delayed light-up countdown.
		if (Time.timeScale == 0f) { return; }
		UpdateBreath();
		UpdateHeadAura();
		UpdateLightingUp();
	}

	private void UpdateBreath() {
		
		if (IsHoldingBreath) {
			
			// Holding breath pins the phase at 0, where the effect is 1, and resets the speed so
			// breathing restarts from rest.
			breathCycle = 0f;
			breathCycleVel = BREATH_CYCLE_VEL_RESTING;
			
		} else {

			breathCycle += breathCycleVel * frameTimeScale;
			if (breathCycle > Mathf.PI*2.0f) {
				breathCycle -= Mathf.PI*2.0f;
			}

			// Target grows by 0.024 per unit of cart speed in either direction; speed 2 gives
			// 0.018 + 0.048 = 0.066.
			float targetBreathCycleVel = BREATH_CYCLE_VEL_RESTING + Mathf.Abs(cartRef.Speed)*.024f;

			// Speeds up at twice the rate it slows down (0.0005 against 0.00025 per unit) and
			// clamps so it never overshoots the target.
			if (breathCycleVel < targetBreathCycleVel) {
				breathCycleVel += .0005f * frameTimeScale;
				if (breathCycleVel > targetBreathCycleVel) {
					breathCycleVel = targetBreathCycleVel;
				}
			} else if (breathCycleVel > targetBreathCycleVel) {
				breathCycleVel -= .00025f * frameTimeScale;
				if (breathCycleVel < targetBreathCycleVel) {
					breathCycleVel = targetBreathCycleVel;
				}
			}
		}

		// Maps cosine into 0..1: 1 at phase 0, 0 at pi, back to 1 at two pi.
		breathCycleEffect = (Mathf.Cos(breathCycle) + 1f) * .5f;

		// In the first half-cycle the value is raised to the power 1.7, so it drops sooner; 0.5
		// becomes about 0.31.
		float exp = (breathCycle < Mathf.PI) ? 1.7f : 1f;
		breathCycleEffect = Mathf.Pow(breathCycleEffect, exp);
	}

	private void UpdateHeadAura() {
		
		UpdateHeadAuraSpriteAlphaValues();
		UpdateHeadAuraSpriteDiameterValue();

		GameUtils.SetSpriteAlpha(headAuraSmallSprite, auraAlphaSmall);
		GameUtils.SetSpriteAlpha(headAuraLargeSprite, auraAlphaLarge);

		GameUtils.SizeSprite(headAuraSmallSprite, auraDiameterSmall, auraDiameterSmall, false);
		GameUtils.SizeSprite(headAuraLargeSprite, auraDiameterLarge, auraDiameterLarge, false);
	}

	protected virtual void UpdateHeadAuraSpriteAlphaValues() {
		
		auraAlphaSmall = .10f * endsColor.a * cartBodyHead.Awakeness;
		// Both auras fade with head awakeness; only the large one pulses, between 0.10 and 0.12 of
		// the end alpha.
		auraAlphaLarge = (.10f + breathCycleEffect*.02f) * endsColor.a * cartBodyHead.Awakeness;
	}

	private void UpdateHeadAuraSpriteDiameterValue() {
		
		// As breath rises the small aura grows from 70 to 73 while the large one shrinks from 460
		// to 450.
		auraDiameterSmall = 70f + breathCycleEffect*3f;
		auraDiameterLarge = 460f - breathCycleEffect*10f;
	}

	public void UpdateVisuals() {

		// The cart is moved first, then the body line and end lines are rebuilt from current joint
		// positions.
		UpdateDisplayPosition();
		UpdateBodyLine();

		cartBodyHead.UpdateSpriteLines();
		if (cartBodyTail != null) { cartBodyTail.UpdateSpriteLines(); }
	}

	protected virtual void UpdateDisplayPosition() {
		cartRef.transform.localPosition = cartRef.HeadPos();
	}

	private void CreateBodyLine() {

		bodyLine = new GameObject().AddComponent<SpriteLines>();
		bodyLine.Initialize(bodyLineParentTF);
		bodyLine.gameObject.name = "CartLine";
		bodyLine.SetThickness(GameVisualProperties.CartBodyThickness);
	}

	private void UpdateBodyLine() {
		
		// A line needs at least two joints, so it is created or destroyed as the joint count
		// crosses that threshold.
		if (cartRef.joints.Count > 1 && bodyLine == null) {
			CreateBodyLine();
		} else if (cartRef.joints.Count <= 1 && bodyLine != null) {
			DestroyBodyLine();
		}

		if (bodyLine != null) {
			
			int newNumPointsOnLine = cartRef.joints.Count;

			// Points are added or removed one at a time to match the joint count; every point is
			// then overwritten, so the zero placeholders never show.
			while (bodyLine.NumPoints != newNumPointsOnLine) {
				if (bodyLine.NumPoints < newNumPointsOnLine) {
					bodyLine.AddPoint(new Vector2(0f, 0f));
				} else {
					bodyLine.RemovePoint();
				}
			}

			for (int i=0; i<newNumPointsOnLine; i++) {
				bodyLine.SetPoint(i, cartRef.joints[i].PosWorld());
			}

			// Reapplied so a freshly created line picks up the current tint.
			bodyLine.SetColor(appliedBodyLineColor);
		}
	}

	public virtual void OnFinishedInitializingJoints() {
		UpdateVisuals();
	}

	public virtual void OnNumJointsChanged() {

		// Keeps the tail in step with the joint count: it exists only with two or more joints.
		if (cartBodyTail != null && cartRef.joints.Count < 2) {
			DestroyCartBodyTail();
		}
		
		if (cartBodyTail == null && cartRef != null && cartRef.joints.Count > 1) {
			CreateCartBodyTail();
		}

		// Fewer than three joints unspawns every vertex.
		if (cartRef.joints.Count < 3) {
			UnspawnAllCartBodyVertices();
		}
	}

	public virtual void OnHeadBounceOffLoc(float loc) {}

	public virtual void OnTailBounceOffLoc(float loc) {}

	public void OnSetLengtherExchangingWithHead() {
		cartBodyHead.Hide();
	}

	public void OnNullifyLengtherExchangingWithHead() {
		cartBodyHead.Show();
	}

	public void OnSetLengtherExchangingWithTail() {
		cartBodyTail.Hide();
	}

	public void OnNullifyLengtherExchangingWithTail() {
		if (cartBodyTail == null) { return; }
		cartBodyTail.Show();
	}

	public virtual void OnFinishHeadSwitchStreet() {}

	public virtual void OnFinishAddingTail() {}

	public virtual void OnFinishRemovingTail() {}

	public virtual void OnTeleportedToStreet() {
		UpdateVisuals();
	}

	public void OnMyCartDied() {

		// Hides every sprite under this object, including the aura sprites, and removes the body
		// line; ends and vertices handle their own teardown.
		SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		for (int i=0; i<spriteRenderers.Length; i++) {
			spriteRenderers[i].enabled = false;
		}

		DestroyBodyLine();

		cartBodyHead.OnMyCartDied();
		if (cartBodyTail != null) {
			cartBodyTail.OnMyCartDied();
		}

		for (int i=0; i<cartBodyVertices.Count; i++) {
			cartBodyVertices[i].OnMyCartDied();
		}
	}

	public void OnMyCartBlowUp(bool isSilentBlowUp) {
		if (!isSilentBlowUp) {
			BlowUpParticleBurst();
		}
	}

	private void BlowUpParticleBurst() {
		
		if (headBurstParticleSystem != null) {
			
			headBurstParticleSystem.transform.localPosition = Vector3.zero;
			// The head burst is a one-off emit of 14 particles with continuous emission switched
			// off.
			headBurstParticleSystem.Emit(14);
			GameUtils.SetParticleSystemEmissionEnabled(headBurstParticleSystem, false);
		}
		
		// The body trail only runs when there is a body to trace.
		if (cartRef.joints.Count > 1) {
			StartCoroutine(WholeBodyParticleBurstCoroutine());
		}
	}
	
	/// <summary>
	/// Joint offsets from the head are captured before the first yield, so the trail traces the
	/// body as it was at blow-up. The first frame clears with emission off, emission turns on the
	/// next frame, then the emitter steps one joint per frame and is switched off a frame after the
	/// last.
	/// </summary>
	private IEnumerator WholeBodyParticleBurstCoroutine() {
		
		if (bodyBurstParticleSystem != null) {

			Vector3[] jointPosesWorld = new Vector3[cartRef.joints.Count];
			for (int i=0; i<jointPosesWorld.Length; i++) {
				jointPosesWorld[i] = -cartRef.Head.PosWorld() + cartRef.joints[i].PosWorld();
			}
	
			GameUtils.SetParticleSystemEmissionEnabled(bodyBurstParticleSystem, false);
			bodyBurstParticleSystem.Play();
			bodyBurstParticleSystem.transform.localPosition = Vector3.zero;
			bodyBurstParticleSystem.Clear();
	
			yield return null;
	
			GameUtils.SetParticleSystemEmissionEnabled(bodyBurstParticleSystem, true);
			
			bodyBurstParticleSystem.Play();
			
			yield return null;
			
			for (int i=0; i<jointPosesWorld.Length-1; i++) {
				bodyBurstParticleSystem.transform.localPosition = jointPosesWorld[i];
				bodyBurstParticleSystem.transform.localPosition = jointPosesWorld[i+1];
				yield return null;
			}
			yield return null;
			
			GameUtils.SetParticleSystemEmissionEnabled(bodyBurstParticleSystem, false);
		}
	}

	public void SetIsAwake(bool _isAwake, bool _doAnimate) {
		cartBodyHead.SetIsAwake(_isAwake, _doAnimate);
	}

	public virtual void LightOff() {
		lightUpState = LightUpStates.OFF;
		// A z of -100 moves the body off its lit depth; LightUp restores 0.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -100);
		if (bodyLine != null) {
			bodyLine.SetActive(false);
		}
		cartBodyHead.OnLightOff();
		if (cartBodyTail != null) { cartBodyTail.OnLightOff(); }
	}
	
	protected virtual void LightUp() {
		lightUpState = LightUpStates.LIT_FULL;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
		if (bodyLine != null) {
			bodyLine.SetActive(true);
		}
		// Reaches OnLightUp on components of this object and its children, which include the cart
		// ends.
		BroadcastMessage("OnLightUp");
	}

	public void LightUpWithDelay(float delay) {
		// Starts a countdown from OFF, or shortens a pending one; a longer delay never postpones
		// it. Waiting 0.5 and then calling with 2 keeps 0.5.
		if (timeUntilBeginLightingUp > delay || lightUpState == LightUpStates.OFF) {
			timeUntilBeginLightingUp = delay;
			lightUpState = LightUpStates.DELAYED_LIGHT_UP;
		}
	}

	private void UpdateLightingUp() {
		if (lightUpState == LightUpStates.DELAYED_LIGHT_UP && timeUntilBeginLightingUp >= 0) {
			// Counts Unity-scaled seconds without the world time scale; LightUp sets LIT_FULL,
			// which ends the countdown.
			timeUntilBeginLightingUp -= Time.deltaTime;
			if (timeUntilBeginLightingUp <= 0) {
				LightUp();
			}
		}
	}

	public void OnEditModeEnabledOrDisabled(bool isEditMode) {
		// Entering edit mode forces full light; leaving it changes nothing.
		if (isEditMode && lightUpState != LightUpStates.LIT_FULL) {
			LightUp();
		}
	}
}
