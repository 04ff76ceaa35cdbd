/*
 * Draws a street as one sprite stretched between two display endpoints and animates that sprite
 * lighting up outward from a source location. Locations run from 0 at the street's start to 1 at
 * its end and are turned into positions by streetRef.GetPosFromLoc. Initialize attaches the body
 * to a Street, builds, colours and sizes the sprite, picks a first light-up state and only then
 * subscribes to street and camera events; OnDestroy unsubscribes. Lighting is a small state
 * machine: LightUpWithDelay arms a countdown and spawns two particle systems, FixedUpdate counts
 * down, BeginLightingUp starts the spread, and each fixed step widens the lit span until it covers
 * 0 to 1 and the state becomes LIT_FULL. Other code can cap the span with SetMinLightEndLoc and
 * SetMaxLightEndLoc.
 */
using UnityEngine;
using System.Collections;

public class StreetBody : MonoBehaviour
{
    /// <summary>
    /// UpdateLinePoints centres and rotates this sprite, and ApplyLineThickness stretches it to the
    /// distance between the display endpoints.
    /// </summary>
    [SerializeField] protected SpriteRenderer bodyLineSprite;

    protected Street streetRef;
    protected Transform streetsLayerTF;
    /// <summary>
    /// Created only when SetDebugDrawerVisibility first shows it.
    /// </summary>
    private StreetDebugDrawer streetDebugDrawer;

    /// <summary>
    /// These particle systems ride the two moving edges of the lit span. They are parented to this
    /// body's parent rather than to the body itself, and both fields are set back to null whenever
    /// they are destroyed.
    /// </summary>
    private ParticleSystem lightUpGrindParticlesStart;
    private ParticleSystem lightUpGrindParticlesEnd;

    /// <summary>
    /// Stored so that the delayed countdown in UpdateLightingUp can hand it on to BeginLightingUp.
    /// </summary>
    private bool doLightConnectingStreets;

    // lightUpState: 0(Off), 1(waiting to light up, but not lit yet), 2(Lit partially), 3(Lit fully)
    private int lightUpState = -1;
    /// <summary>
    /// Location where the light starts. The lit span runs from lightingUpSourceLoc -
    /// lightingUpSpreadS to lightingUpSourceLoc + lightingUpSpreadE.
    /// </summary>
    private float lightingUpSourceLoc;
    /// <summary>
    /// The backward (S) and forward (E) reach of the lit span. LightUpWithDelay resets both to 0,
    /// so the span begins as a single point at the source.
    /// </summary>
    private float lightingUpSpreadS = 1;
    private float lightingUpSpreadE = 1;
    /// <summary>
    /// These bounds cap the spreads in UpdateLightingUp. While min is above 0 or max is below 1,
    /// the span can never reach LIT_FULL.
    /// </summary>
    protected float minLightEndLoc = 0;
    protected float maxLightEndLoc = 1;
    protected Color bodyLineColor;

    protected float thicknessScale = 1;

    /// <summary>
    /// Held in the same coordinates as streetRef.StartPos and EndPos. They are the street's own
    /// ends when LIT_FULL, and the lit-span edges otherwise.
    /// </summary>
    protected Vector2 startPosDisplay;
    protected Vector2 endPosDisplay;
    /// <summary>
    /// A value below 0 means no countdown is running, because UpdateLightingUp only counts down
    /// while this is at least 0.
    /// </summary>
    private float timeUntilBeginLightingUp = -1;

    /// <summary>
    /// True only while lighting up with a capped bound. For example, with maxLightEndLoc at 0.6 the
    /// body stays partial even after the spread has stopped growing.
    /// </summary>
    public bool IsPartiallyLit() { return lightUpState == LightUpStates.LIGHTING_UP && (maxLightEndLoc < 1 || minLightEndLoc > 0); }

    public Color BodyLineColor { get { return bodyLineColor; } }
    public int LightUpState { get { return lightUpState; } }
    public float LightingUpSourceLoc { get { return lightingUpSourceLoc; } }
    public float TimeUntilBeginLightingUp { get { return timeUntilBeginLightingUp; } }


    /// <summary>
    /// A new delayed request is accepted when the body is off, partially lit, or still waiting with
    /// a longer delay. For example, if 2 s remain, a 0.5 s request is accepted and replaces the
    /// wait, but a 3 s request is refused. A fully lit body is refused, and so is one lighting up
    /// with no cap.
    /// </summary>
    public bool CanLightUpWithDelay(float delay)
    {
        if (LightUpState == LightUpStates.OFF) return true;
        if (IsPartiallyLit()) return true;
        if (LightUpState == LightUpStates.DELAYED_LIGHT_UP && delay < timeUntilBeginLightingUp) return true;
        return false;
    }

    /// <summary>
    /// Example: with the source at 0.4 and spreadS at 0.1, the start edge is at 0.3. The value may
    /// fall below 0 until the spread is clamped.
    /// </summary>
    public float GetLightingUpLocStart() { return lightingUpSourceLoc - lightingUpSpreadS; }
    protected float GetLightingUpLocEnd() { return lightingUpSourceLoc + lightingUpSpreadE; }


    #region Initialization

    /// <summary>
    /// streetRef has to be set first because everything after it reads the street. Listeners are
    /// attached last, so no street or camera event reaches the body before its sprite, colour and
    /// state exist.
    /// </summary>
    public virtual void Initialize(Street _streetRef, Transform _streetsLayerTF)
    {
        streetsLayerTF = _streetsLayerTF;
        SetStreetRef(_streetRef);

        UpdateStartPosDisplay();
        UpdateEndPosDisplay();

        CreateBodyLines();
        UpdateLineColors();
        SetLineThicknessScale(1);

        // Virgin secret streets start hidden. Every other street starts fully lit, which also
        // snaps the sprite to the street ends and calls streetRef.OnBodyLitFull.
        if (streetRef.IsVirginSecretStreet())
        {
            SetLightUpState(LightUpStates.OFF);
        }
        else
        {
            SetLightUpState(LightUpStates.LIT_FULL);
        }

        AddEventListeners();
    }
    /// <summary>
    /// Overridable hook that Initialize calls before anything reads streetRef.
    /// </summary>
    protected virtual void SetStreetRef(Street _streetRef)
    {
        streetRef = _streetRef;
    }
    /// <summary>
    /// When DoFadeOutToEnd is set, the serialized sprite is replaced by a gradient loaded from
    /// Resources. If that load fails, the code logs an error and keeps the original sprite. In
    /// either case it then positions the sprite.
    /// </summary>
    protected virtual void CreateBodyLines()
    {
        //Sprite whole streets with a gradient towards their end knob, for levels that manual streets are drawn for in Inspector
        if (streetRef.DoFadeOutToEnd)
        {
            Sprite gradientSprite = Resources.Load<Sprite>("Images/Common/whiteGradient64x2");
            if (gradientSprite == null)
            {
                Debug.LogError("Erpaderp! Can't find the white gradient sprite for a StreetBody that's supposed to fade out!");
            }
            else
            {
                bodyLineSprite.sprite = gradientSprite;
            }
        }

        UpdateLinePoints();
    }

    /// <summary>
    /// Instantiates the debug prefab and binds it to this street. The only caller is
    /// SetDebugDrawerVisibility.
    /// </summary>
    private void AddDebugDrawer()
    {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/Debug/StreetDebugDrawer");
        streetDebugDrawer = ((GameObject)Instantiate(prefab)).GetComponent<StreetDebugDrawer>();
        streetDebugDrawer.Initialize(streetRef);
    }

    /// <summary>
    /// Must match RemoveEventListeners handler for handler, so that OnDestroy detaches everything
    /// this method attaches.
    /// </summary>
    protected virtual void AddEventListeners()
    {
        streetRef.OnStartPosChangedEvent += OnStartPosChanged;
        streetRef.OnEndPosChangedEvent += OnEndPosChanged;
        streetRef.OnMainHandleColorChangedEvent += OnMainHandleColorChanged;
        streetRef.UpdateLineColorsEvent += UpdateLineColors;
        streetRef.UpdateAngleLengthPositionEvent += UpdateLinePoints;

        GameManagers.Instance.EventManager.CameraChangedStreetDisplayPropertiesEvent += OnCameraChangedStreetDisplayProperties;
    }
    protected virtual void RemoveEventListeners()
    {
        streetRef.OnStartPosChangedEvent -= OnStartPosChanged;
        streetRef.OnEndPosChangedEvent -= OnEndPosChanged;
        streetRef.OnMainHandleColorChangedEvent -= OnMainHandleColorChanged;
        streetRef.UpdateLineColorsEvent -= UpdateLineColors;
        streetRef.UpdateAngleLengthPositionEvent -= UpdateLinePoints;

        GameManagers.Instance.EventManager.CameraChangedStreetDisplayPropertiesEvent -= OnCameraChangedStreetDisplayProperties;
    }

    #endregion


    #region Core

    /// <summary>
    /// Nothing advances while the game is paused at timeScale 0, neither the delay countdown nor
    /// the spread.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (Time.timeScale == 0) return;
        UpdateLightingUp();
    }

    private void UpdateLightingUp()
    {
        // Both edges move by the same loc amount each step, so the span grows symmetrically until
        // one side hits its bound.
        if (lightUpState == LightUpStates.LIGHTING_UP)
        {
            float lightingUpLocStart = GetLightingUpLocStart();
            float lightingUpLocEnd = GetLightingUpLocEnd();

            float worldDeltaTime = GameVisualProperties.WorldTimeScaleFixed * Time.deltaTime;
            // World speed becomes a fraction of the street by dividing by its length. For example,
            // a speed of 100, a length of 200 and a world delta of 0.02 give 0.01 loc per step.
            float locDeltaSpeed = GameProperties.LevelLightUpSpeed / streetRef.Length * worldDeltaTime;

            lightingUpSpreadS += locDeltaSpeed;
            lightingUpSpreadE += locDeltaSpeed;

            // These limits keep the span inside the min and max bounds. For example, a source of
            // 0.5 with bounds 0 and 0.7 allows spreadS up to 0.5 but spreadE only up to 0.2.
            float maxSpreadS = lightingUpSourceLoc - minLightEndLoc;
            float maxSpreadE = maxLightEndLoc - lightingUpSourceLoc;

            if (lightingUpSpreadS > maxSpreadS) lightingUpSpreadS = maxSpreadS;
            if (lightingUpSpreadE > maxSpreadE) lightingUpSpreadE = maxSpreadE;

            // Only the slices lit during this step are reported to the street: from the new start
            // to the old start, and from the old end to the new end.
            float locLitS = GetLightingUpLocStart();
            float locLitE = GetLightingUpLocEnd();
            streetRef.OnStreetBodyLitUpPortion(locLitS, lightingUpLocStart);
            streetRef.OnStreetBodyLitUpPortion(lightingUpLocEnd, locLitE);

            // Moves the display endpoints to the new edges; the sprite is refit only if they
            // actually moved.
            UpdateStartEndPointsAndVectorLine();

            if (lightUpGrindParticlesStart != null) lightUpGrindParticlesStart.transform.localPosition = startPosDisplay;
            if (lightUpGrindParticlesEnd != null) lightUpGrindParticlesEnd.transform.localPosition = endPosDisplay;

            // The body switches to LIT_FULL only when both edges have reached the street ends.
            if (GetLightingUpLocStart() <= 0 && GetLightingUpLocEnd() >= 1) SetLightUpState(LightUpStates.LIT_FULL);
        }
        else if (lightUpState == LightUpStates.DELAYED_LIGHT_UP)
        {
            // This countdown uses plain Time.deltaTime, whereas the spread is also scaled by
            // WorldTimeScaleFixed. BeginLightingUp sets the timer back to -1, so the countdown
            // fires once.
            if (timeUntilBeginLightingUp >= 0)
            {
                timeUntilBeginLightingUp -= Time.deltaTime;
                if (timeUntilBeginLightingUp <= 0) BeginLightingUp(lightingUpSourceLoc, doLightConnectingStreets);
            }
        }
    }

    /// <summary>
    /// Values above 0.99 snap to 1, so a nearly full bound counts as full. Lowering the bound on a
    /// fully lit body returns it to LIGHTING_UP, and the next fixed step clamps spreadE to the new
    /// bound.
    /// </summary>
    public void SetMaxLightEndLoc(float _maxLightEndLoc)
    {
        if (_maxLightEndLoc > 0.99f) _maxLightEndLoc = 1;

        maxLightEndLoc = _maxLightEndLoc;

        if (maxLightEndLoc < 1 && lightUpState == LightUpStates.LIT_FULL) SetLightUpState(LightUpStates.LIGHTING_UP);

        UpdateStartEndPointsAndVectorLine();
    }
    /// <summary>
    /// Mirrors SetMaxLightEndLoc: values below 0.01 snap to 0, and raising the bound on a fully lit
    /// body returns it to LIGHTING_UP.
    /// </summary>
    public void SetMinLightEndLoc(float _minLightEndLoc)
    {
        if (_minLightEndLoc < 0.01f) _minLightEndLoc = 0;
      
        minLightEndLoc = _minLightEndLoc;

        if (minLightEndLoc > 0 && lightUpState == LightUpStates.LIT_FULL) SetLightUpState(LightUpStates.LIGHTING_UP);

        UpdateStartEndPointsAndVectorLine();
    }

    /// <summary>
    /// A refused request changes nothing. An accepted one resets the span to a point at the source,
    /// enters DELAYED_LIGHT_UP (which hides the sprite), and creates a fresh particle pair with
    /// emission off.
    /// </summary>
    public void LightUpWithDelay(float delay, float _lightingUpSourceLoc, bool _doLightConnectingStreets)
    {
        if (CanLightUpWithDelay(delay))
        {
            timeUntilBeginLightingUp = delay;
            lightingUpSourceLoc = _lightingUpSourceLoc;
            lightingUpSpreadS = 0;
            lightingUpSpreadE = 0;
            doLightConnectingStreets = _doLightConnectingStreets;
            SetLightUpState(LightUpStates.DELAYED_LIGHT_UP);

            CreateLightUpGrindParticleSystems();
        }
    }

    /// <summary>
    /// The sprite becomes visible once the state is LIGHTING_UP. Particle emission is switched on
    /// one frame later by the coroutine.
    /// </summary>
    protected virtual void BeginLightingUp(float _lightingUpSourceLoc, bool _doLightConnectingStreets)
    {
        lightingUpSourceLoc = _lightingUpSourceLoc;
        timeUntilBeginLightingUp = -1;
        doLightConnectingStreets = _doLightConnectingStreets;
        SetLightUpState(LightUpStates.LIGHTING_UP);

        UpdateStartEndPointsAndVectorLine();

        StartCoroutine(EnableLightUpGrindParticlesEmissionCoroutine());
    }

    /// <summary>
    /// Each state sets sprite visibility. OFF also cancels any countdown and destroys the particles
    /// at once. LIT_FULL destroys them after one second, snaps the display to the street ends and
    /// notifies streetRef. Any other value is stored with no side effects.
    /// </summary>
    protected virtual void SetLightUpState(int _lightUpState)
    {
        lightUpState = _lightUpState;

        if (lightUpState == LightUpStates.OFF)
        {
            SetAllLinesActive(false);
            timeUntilBeginLightingUp = -1;
            DestroyLightUpGrindParticleSystems(0);
        }
        else if (lightUpState == LightUpStates.DELAYED_LIGHT_UP)
        {
            SetAllLinesActive(false);
        }
        else if (lightUpState == LightUpStates.LIGHTING_UP)
        {
            SetAllLinesActive(true);
        }
        else if (lightUpState == LightUpStates.LIT_FULL)
        {
            DestroyLightUpGrindParticleSystems(1);

            UpdateStartEndPointsAndVectorLine();

            SetAllLinesActive(true);
            streetRef.OnBodyLitFull();
        }
    }

    public void SetLightUpStateToOff()
    {
        SetLightUpState(LightUpStates.OFF);
    }

    /// <summary>
    /// The particle systems may have been destroyed and set to null during the yielded frame, which
    /// is why each one is checked before use.
    /// </summary>
    private IEnumerator EnableLightUpGrindParticlesEmissionCoroutine()
    {
        // Wait a sec so that the particles aren't burst emitted
        yield return null;

        if (lightUpGrindParticlesStart != null) GameUtils.SetParticleSystemEmissionEnabled(lightUpGrindParticlesStart, true);
        if (lightUpGrindParticlesEnd != null) GameUtils.SetParticleSystemEmissionEnabled(lightUpGrindParticlesEnd, true);

        yield return null;
    }

    /// <summary>
    /// Any existing pair is destroyed first, so repeated requests do not pile up particle systems.
    /// Secret streets load the prefab variant with the "Secret" suffix. Both systems take the body
    /// colour at full alpha and start at the span edges, which are both at the source because the
    /// spreads were just reset.
    /// </summary>
    private void CreateLightUpGrindParticleSystems()
    {
        DestroyLightUpGrindParticleSystems(0);

        GameObject prefab = (GameObject)Resources.Load("Prefabs/Effects/StreetLightUpParticleGrind" + (streetRef.IsSecretStreet ? "Secret" : string.Empty));

        lightUpGrindParticlesStart = ((GameObject)Instantiate(prefab)).GetComponent<ParticleSystem>();
        lightUpGrindParticlesEnd = ((GameObject)Instantiate(prefab)).GetComponent<ParticleSystem>();

        GameUtils.SetParticleSystemStartColor(lightUpGrindParticlesStart, new Color(bodyLineColor.r, bodyLineColor.g, bodyLineColor.b, 1));
        GameUtils.SetParticleSystemStartColor(lightUpGrindParticlesEnd, new Color(bodyLineColor.r, bodyLineColor.g, bodyLineColor.b, 1));

        GameUtils.SetParticleSystemEmissionEnabled(lightUpGrindParticlesStart, false);
        GameUtils.SetParticleSystemEmissionEnabled(lightUpGrindParticlesEnd, false);

        lightUpGrindParticlesStart.transform.SetParent(this.transform.parent);
        lightUpGrindParticlesEnd.transform.SetParent(this.transform.parent);

        lightUpGrindParticlesStart.transform.localPosition = streetRef.GetPosFromLoc(GetLightingUpLocStart());
        lightUpGrindParticlesEnd.transform.localPosition = streetRef.GetPosFromLoc(GetLightingUpLocEnd());
    }

    /// <summary>
    /// A delay of 0 removes the objects within this call; any other delay lets Unity destroy them
    /// after that many seconds. The fields are cleared either way.
    /// </summary>
    private void DestroyLightUpGrindParticleSystems(float delay)
    {
        DestroyParticleSystem(lightUpGrindParticlesStart, delay);
        DestroyParticleSystem(lightUpGrindParticlesEnd, delay);

        lightUpGrindParticlesStart = null;
        lightUpGrindParticlesEnd = null;
    }
    private void DestroyParticleSystem(ParticleSystem particleSystem, float delay)
    {
        if (particleSystem != null)
        {
            // Disabling emission doesn't set to 0 for some reason!! :'(
            if (delay == 0)
            {
                DestroyImmediate(particleSystem.gameObject);
            }
            else
            {
                Destroy(particleSystem.gameObject, delay);
            }
        }
    }

    #endregion


    #region Visuals

    /// <summary>
    /// Uses the street's true start when fully lit, and otherwise the current lit edge turned into
    /// a position.
    /// </summary>
    private void UpdateStartPosDisplay()
    {
        if (lightUpState != LightUpStates.LIT_FULL)
        {
            startPosDisplay = streetRef.GetPosFromLoc(GetLightingUpLocStart());
        }
        else
        {
            startPosDisplay = streetRef.StartPos;
        }
    }
    private void UpdateEndPosDisplay()
    {
        if (lightUpState != LightUpStates.LIT_FULL)
        {
            endPosDisplay = streetRef.GetPosFromLoc(GetLightingUpLocEnd());
        }
        else
        {
            endPosDisplay = streetRef.EndPos;
        }
    }

    /// <summary>
    /// Toggles only the renderer, not the GameObject; it is virtual so subclasses can toggle more
    /// lines.
    /// </summary>
    protected virtual void SetAllLinesActive(bool _isActive)
    {
        if (bodyLineSprite != null) bodyLineSprite.enabled = _isActive;
    }
    /// <summary>
    /// Showing the drawer creates it on first use; hiding it never creates one.
    /// </summary>
    public void SetDebugDrawerVisibility(bool _isVisible)
    {
        if (_isVisible && streetDebugDrawer == null) AddDebugDrawer();
        if (streetDebugDrawer != null) streetDebugDrawer.SetVisibility(_isVisible);
    }

    /// <summary>
    /// Refits the length first, then places the sprite at the midpoint of the display endpoints,
    /// converted into the street's local space. For example, endpoints (0,0) and (10,0) on a street
    /// at (2,0) give a sprite localPosition of (3,0). Only the z rotation is changed, to the angle
    /// from start to end.
    /// </summary>
    protected virtual void UpdateLinePoints()
    {
        ApplyLineThickness();

        // Center and angle the sprite
        Vector2 position = Vector2.Lerp(startPosDisplay, endPosDisplay, 0.5f) - new Vector2(streetRef.transform.localPosition.x, streetRef.transform.localPosition.y);

        float angle = LineUtils.GetAngle(startPosDisplay, endPosDisplay);

        bodyLineSprite.transform.localPosition = position;
        bodyLineSprite.transform.localEulerAngles = new Vector3(bodyLineSprite.transform.localEulerAngles.x, bodyLineSprite.transform.localEulerAngles.y, angle);

        // debug
        if (streetDebugDrawer != null) streetDebugDrawer.UpdateAngle();
    }
    /// <summary>
    /// The first matching rule wins, in this order: flourish, enemy excluded, player excluded,
    /// changed cart speed (except on the worldEnd level), secret, default. Writing to the sprite
    /// overwrites any handle tint or alpha bump.
    /// </summary>
    protected virtual void UpdateLineColors()
    {
        Level levelRef = streetRef.GetLevelRef();
        BGTheme bgTheme = Colors.GetBGTheme(levelRef.WorldIndex);

        if (streetRef.IsFlourishStreet)
        {
            bodyLineColor = Colors.GetStreetColorFlourish(bgTheme);
        }
        else if (!streetRef.DoAllowEnemy)
        {
            bodyLineColor = Colors.GetStreetColorExcludeEnemy(bgTheme);
        }
        else if (!streetRef.DoAllowPlayer)
        {
            bodyLineColor = Colors.GetStreetColorExcludePlayer(bgTheme);
        }
        else if (streetRef.CartSpeedScale != 1 && streetRef.GetLevelRef().LevelKey != "worldEnd")
        {
            // HACK: worldEnd is the only levelKey that streets can modify cart speed. This is guaranteed dangerous!!
            bodyLineColor = Colors.GetStreetColorCartSpeedScale(bgTheme);
        }
        else if (streetRef.IsSecretStreet)
        {
            bodyLineColor = Colors.GetStreetColorSecretStreet(bgTheme);
        }
        else
        {
            bodyLineColor = Colors.GetStreetColorDefault(bgTheme);
        }

        bodyLineSprite.color = bodyLineColor;
    }
    /// <summary>
    /// Stores the camera-driven scale, which later ApplyLineThickness calls reuse.
    /// </summary>
    private void SetLineThicknessScale(float _thicknessScale)
    {
        thicknessScale = _thicknessScale;
        ApplyLineThickness();
    }

    /// <summary>
    /// The sprite's length is the distance between the display endpoints, so a span still at its
    /// source point draws with zero length. Its thickness is the base thickness times
    /// thicknessScale.
    /// </summary>
    protected virtual void ApplyLineThickness()
    {
        float distScale = Vector2.Distance(startPosDisplay, endPosDisplay);
        GameUtils.SizeSprite(bodyLineSprite, distScale, GameVisualProperties.StreetBodyThickness * thicknessScale, false);
    }

    /// <summary>
    /// Recomputes both endpoints but refits the sprite only if one of them moved, which skips that
    /// work on steps where the span is clamped.
    /// </summary>
    private void UpdateStartEndPointsAndVectorLine()
    {
        Vector2 oldAppearanceStart = startPosDisplay;
        Vector2 oldAppearanceEnd = endPosDisplay;

        UpdateStartPosDisplay();
        UpdateEndPosDisplay();

        if (startPosDisplay != oldAppearanceStart || endPosDisplay != oldAppearanceEnd) UpdateLinePoints();
    }

    #endregion


    #region Event Handlers

    /// <summary>
    /// OFF and DELAYED_LIGHT_UP keep the sprite hidden, so re-enabling the body shows it only in
    /// the other states.
    /// </summary>
    void OnEnable()
    {
        if (lightUpState != LightUpStates.OFF && lightUpState != LightUpStates.DELAYED_LIGHT_UP)
        {
            SetAllLinesActive(true);
        }
    }
    /// <summary>
    /// Does nothing before Initialize or while the level is being torn down.
    /// </summary>
    void OnDisable()
    {
        if (streetRef == null || streetRef.GetLevelRef().IsLevelBeingDestroyed)
            return;

        // Bug fix for when CodeRush adds/removes manual streets while the game is playing
        SetAllLinesActive(false);
    }

    /// <summary>
    /// Entering edit mode removes the particles at once and forces the fully lit look; leaving edit
    /// mode changes nothing.
    /// </summary>
    public void OnEditModeEnabledOrDisabled(bool isEditMode)
    {
        if (isEditMode)
        {
            // Make sure vanilla streets look fine
            DestroyLightUpGrindParticleSystems(0);
            SetLightUpState(LightUpStates.LIT_FULL);
        }
    }

    /// <summary>
    /// These handlers only recompute a display endpoint. The sprite itself is refit when the street
    /// raises UpdateAngleLengthPositionEvent.
    /// </summary>
    void OnStartPosChanged()
    {
        UpdateStartPosDisplay();
    }
    void OnEndPosChanged()
    {
        UpdateEndPosDisplay();
    }
    /// <summary>
    /// The alpha is the body colour's alpha plus the bump, for example 0.5 + 0.2 = 0.7.
    /// </summary>
    void OnCameraChangedStreetDisplayProperties(float _thicknessScale, float _alphaBump)
    {
        SetLineThicknessScale(_thicknessScale);
        GameUtils.SetSpriteAlpha(bodyLineSprite, bodyLineColor.a + _alphaBump);
    }

    public void OnStreetOpacityChanged()
    {
        UpdateLineColors();
    }

    /// <summary>
    /// A default-colour notice restores the body colour; any other colour tints the sprite with the
    /// handle colour.
    /// </summary>
    void OnMainHandleColorChanged(Color handleColor, bool isDefaultColor)
    {
        if (isDefaultColor) handleColor = bodyLineColor;
        bodyLineSprite.color = handleColor;
    }

    public void OnNumStreetConnectionsChanged()
    {
    }

    /// <summary>
    /// Particles get one second to fade and the debug drawer is destroyed. Listeners are removed
    /// only if streetRef was set, which happens in Initialize.
    /// </summary>
    protected virtual void OnDestroy()
    {
        DestroyLightUpGrindParticleSystems(1);
        if (streetDebugDrawer != null) Destroy(streetDebugDrawer.gameObject);

        if (streetRef == null) return;

        RemoveEventListeners();
    }

    #endregion
}
