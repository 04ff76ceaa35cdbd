/*
 * Tints two camera-sized gradient sprites and the game background with a theme's colours, and
 * fades them out as the view moves toward world select. Activate loads a theme's colour pairs
 * once. Each Update then advances a 0..1 colour position, pushes a blended background colour to
 * the GameBackground passed to Initialize, and recolours the sprites. LateUpdate keeps the sprites
 * sized, placed and rotated with the camera. A master alpha eases toward a target that the camera
 * view-state event recomputes, so Initialize must run before the first active Update.
 */
using UnityEngine;

public class BGWallpaperGradients : MonoBehaviour {
    [SerializeField] private SpriteRenderer fullGradientA;
    [SerializeField] private SpriteRenderer fullGradientB;

    private bool isActive = false;
    private bool isRainbowCycle = false;

    /// <summary>
    /// The _gp colours are shown in gameplay view, and the _aw colours are blended in by the
    /// camera's world-select view amount; A and B feed the two sprites, BG feeds the background.
    /// </summary>
    private Color colorA_gp;
    private Color colorA_aw;
    private Color colorB_gp;
    private Color colorB_aw;

    /// <summary>
    /// Endpoint pairs that colorLoc blends between for non-rainbow themes.
    /// </summary>
    private Color colorA1_gp;
    private Color colorA2_gp;
    private Color colorB1_gp;
    private Color colorB2_gp;

    private Color colorBG1_gp;
    private Color colorBG2_gp;
    private Color colorBG_aw;
    
    private BGTheme bgTheme;

    /// <summary>
    /// Runs from 0 to 1: it is the blend position for fixed themes, or the hue itself in the
    /// rainbow cycle.
    /// </summary>
    private float colorLoc = 0f;

    private float masterAlpha = 0f;
    private float masterAlphaTarget = 0f;
    private float cachedWorldSelectViewAmount = 0f;

    private GameBackground gameBackgroundRef = null;

    [SerializeField] private GameCameraController cameraControllerRef = null;


    /// <summary>
    /// Without a camera controller, falls back to the relative screen size padded by 50 units on
    /// each axis.
    /// </summary>
    private Rect GetViewRectActual() {
        if (cameraControllerRef == null) {
            return new Rect(0, 0, GameVisualProperties.RelativeScreenSize.x + 50, GameVisualProperties.RelativeScreenSize.y + 50);
        } else {
            return cameraControllerRef.ViewRect_Actual;
        }
    }

    private float GetHue(Color color) {
        return new HSBColor(color).h;
    }

    public void Initialize(GameBackground _gameBackgroundRef) {
        gameBackgroundRef = _gameBackgroundRef;
    }

    void Start() {
        GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent += OnCameraViewStateLocChanged;
    }

    private void OnDestroy() {
        GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent -= OnCameraViewStateLocChanged;
        GameManagers.Instance.EventManager.ScreenSizeChangedEvent -= OnScreenSizeChanged;
    }

    /// <summary>
    /// Takes effect only when inactive and the theme differs from the stored one; Deactivate resets
    /// the stored theme to SolidBackground so the same theme can be activated again. Themes other
    /// than these three keep whatever colours were set earlier. Every update step runs once at the
    /// end so the sprites are correct before the next frame.
    /// </summary>
    public void Activate(BGTheme _bgTheme) {
        if (!isActive && bgTheme != _bgTheme) {
            bgTheme = _bgTheme;
            isActive = true;
            isRainbowCycle = false;

            if (bgTheme == BGTheme.CoolAbyss) {
                colorA1_gp = new Color(32f / 255, 0f, 20f / 255, 0.9f);
                colorA2_gp = new Color(0f, 42f / 255, 69f / 255, 0.9f);
                colorB1_gp = new Color(52f / 255, 0f, 36f / 255, 0.9f);
                colorB2_gp = new Color(32f / 255, 10f / 255, 58f / 255, 0.9f);

                colorBG1_gp = new Color(0f, 42f / 255, 69f / 255);
                colorBG2_gp = new Color(74f / 255, 21f / 255, 41f / 255);
            } else if (bgTheme == BGTheme.RainbowRide) {
                // isRainbowCycle was just cleared, so this always runs. RainbowRide loads no
                // endpoint colours and starts its hue at 0.5.
                if (!isRainbowCycle) {
                    isRainbowCycle = true;
                    colorLoc = 0.5f;
                }
            } else if (bgTheme == BGTheme.SeacrestSlide) {
                colorA1_gp = new HSBColor(0.5138889f, 0.75f, 0.27f, 0.9f).ToColor();
                colorA2_gp = new HSBColor(0.6388889f, 0.9f, 0.23f, 0.9f).ToColor();
                colorB1_gp = new HSBColor(0.6944444f, 1, 0.24f, 0.6f).ToColor();
                colorB2_gp = new HSBColor(0.5555556f, 0.8f, 0.3f, 0.9f).ToColor();

                colorBG1_gp = new HSBColor(0.5277778f, 0.62f, 0.22f, 0.9f).ToColor();
                colorBG2_gp = new HSBColor(0.5638889f, 0.8f, 0.22f, 0.9f).ToColor();
            }

            // World-select colours keep each colour's hue but use fixed saturation 0.45 and
            // brightness 0.4; for RainbowRide the hues come from whatever A1, B1 and BG1 values
            // remain.
            colorA_aw = new HSBColor(GetHue(colorA1_gp), 0.45f, 0.4f).ToColor();
            colorB_aw = new HSBColor(GetHue(colorB1_gp), 0.45f, 0.4f).ToColor();
            colorBG_aw = new HSBColor(GetHue(colorBG1_gp), 0.45f, 0.4f).ToColor();

            UpdateMasterAlphaTargetValue();
            UpdatePos();
            UpdateRotation();
            UpdateGradientsSize();

            UpdateColorLoc();
            ApplyGradientsColor();
        }
    }

    /// <summary>
    /// The sprites stay visible here; Update keeps easing masterAlpha toward the zero target.
    /// </summary>
    public void Deactivate() {
        bgTheme = BGTheme.SolidBackground;
        isActive = false;
        masterAlphaTarget = 0f;
    }

    /// <summary>
    /// Only the world-select amount is used, lowering the alpha target as world select comes into
    /// view.
    /// </summary>
    private void OnCameraViewStateLocChanged(int pviewState, int viewState, float viewStateLoc, float viewAmountGameplay, float viewAmountWorldAndBeyond, float viewAmountWorldSelect) {
        cachedWorldSelectViewAmount = viewAmountWorldSelect;
        UpdateMasterAlphaTargetValue();
    }

    private void OnScreenSizeChanged() {
        UpdateGradientsSize();
    }

    void Update () {
        // Skips all work once inactive and fully faded out.
        if (!isActive && masterAlpha == 0f) {
            return;
        }

        UpdateMasterAlpha();

        // Background targets are pushed only while active; during a fade-out the sprites keep
        // recolouring with the last colorLoc.
        if (isActive) {
            UpdateColorLoc();

            ApplyBackgroundColor();
        }

        ApplyGradientsColor();
    }

    /// <summary>
    /// Running in LateUpdate places the sprites from the camera transform after every Update of the
    /// frame.
    /// </summary>
    void LateUpdate() {
        UpdateGradientsSize();
        UpdatePos();
        UpdateRotation();
    }

    /// <summary>
    /// Copies only x and y, so z stays 0.
    /// </summary>
    private void UpdatePos() {
        if (cameraControllerRef != null) {
            transform.localPosition = new Vector3(cameraControllerRef.transform.localPosition.x, cameraControllerRef.transform.localPosition.y, 0);
        }
    }

    private void UpdateRotation() {
        if (cameraControllerRef != null) {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, cameraControllerRef.transform.localEulerAngles.z);
        }
    }

    private void UpdateGradientsSize() {
        Rect viewRectActual = GetViewRectActual();

        // Sizing is skipped for a zero-size rect.
        if (viewRectActual.size != Vector2.zero) {
            GameUtils.SizeSprite(fullGradientA, viewRectActual.width, viewRectActual.height);
            GameUtils.SizeSprite(fullGradientB, viewRectActual.width, viewRectActual.height);
        }
    }

    private void UpdateMasterAlphaTargetValue() {
        if (isActive) {
            // Example: a world-select amount of 0.25 gives a target of 0.75; the Min only matters
            // if the amount is negative.
            masterAlphaTarget = Mathf.Min(1f - cachedWorldSelectViewAmount, 1f);
        } else {
            masterAlphaTarget = 0f;
        }
    }

    private void UpdateMasterAlpha() {
        if (masterAlpha != masterAlphaTarget) {
            // Moves a sixteenth of the remaining gap each frame, so the fade depends on frame
            // rate: from 0 toward 1 it reaches about 0.06 after one frame and 0.12 after two.
            float nextAlpha = masterAlpha + (masterAlphaTarget - masterAlpha) / 16;
            // Once a step no longer changes the value, land exactly on the target.
            masterAlpha = (nextAlpha == masterAlpha) ? masterAlphaTarget : nextAlpha;
        }
    }

    private void UpdateColorLoc() {
        if (isRainbowCycle) {
            // The rainbow hue advances with world-scaled time and wraps past 1.
            colorLoc += 0.0005f * (Time.deltaTime * GameVisualProperties.WorldTimeScale);
            if (colorLoc > 1f) {
                colorLoc -= 1f;
            }
        } else {
            // Fixed themes swing colorLoc between 0 and 1 along a sine with a period of 10π
            // seconds, about 31 s.
            colorLoc = (1f + Mathf.Sin(Time.time * 0.2f)) * 0.5f;
        }
    }

    private void ApplyBackgroundColor() {
        if (isRainbowCycle) {
            float hue = colorLoc;
            gameBackgroundRef.SetBGColorGPTarget(new HSBColor(hue, 0.9f, 0.1f).ToColor(), false);
        } else {
            // The flag is true only once masterAlpha has reached 1.
            gameBackgroundRef.SetBGColorGPTarget(Color.Lerp(colorBG1_gp, colorBG2_gp, colorLoc), (masterAlpha >= 1f));
        }

        gameBackgroundRef.SetBGColorAWTarget(colorBG_aw, false);
    }

    private void ApplyGradientsColor() {
        // Runs while active, or while the sprites are still enabled during a fade-out, so they get
        // their final alpha and are disabled once masterAlpha is not above 0.
        if (fullGradientA.enabled || isActive) {
            float viewAmountOverWorld = cameraControllerRef == null ? 0f : cameraControllerRef.GetViewAmountWorldSelect();

            if (isRainbowCycle) {
                float hue = colorLoc;

                // Sprite hues sit 0.1 either side of the current hue; for example, colorLoc 0.5
                // gives 0.4 and 0.6.
                float hueA = (hue - 0.1f) % 1f;
                float hueB = (hue + 0.1f) % 1f;

                colorA_gp = new HSBColor(hueA, 0.8f, 0.32f).ToColor();
                colorB_gp = new HSBColor(hueB, 0.8f, 0.32f).ToColor();

                // The rainbow world-select colours are rebuilt only while world select is partly
                // shown; at an amount of 0 the lerp below uses the gameplay colour alone.
                if (viewAmountOverWorld > 0) {
                    colorA_aw = new HSBColor(hueA, 0.35f, 0.40f).ToColor();
                    colorB_aw = new HSBColor(hueB, 0.35f, 0.40f).ToColor();
                }
            } else {
                colorA_gp = Color.Lerp(colorA1_gp, colorA2_gp, colorLoc);
                colorB_gp = Color.Lerp(colorB1_gp, colorB2_gp, colorLoc);
            }

            fullGradientA.color = Color.Lerp(colorA_gp, colorA_aw, viewAmountOverWorld);
            fullGradientB.color = Color.Lerp(colorB_gp, colorB_aw, viewAmountOverWorld);

            // Placed after the colour assignment, which replaces alpha with the theme colour's own
            // value.
            GameUtils.SetSpriteAlpha(fullGradientA, masterAlpha);
            GameUtils.SetSpriteAlpha(fullGradientB, masterAlpha);

            fullGradientA.enabled = (masterAlpha > 0);
            fullGradientB.enabled = (masterAlpha > 0);
        }
    }

}
