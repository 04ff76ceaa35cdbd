/*
 * Draws a free cart as two aura sprites, which fade with speed and a breathing cycle, plus four
 * lines joined along the cart's head trail. Initialize needs the FreeCart's trail array already
 * filled, because it builds the lines and positions them at once. After that, each frame advances
 * the breath, then the aura, then the lines. The line spacing computed here is read back by
 * FreeCart when it rebuilds the trail.
 */
using UnityEngine;

public class FreeCartBody : MonoBehaviour
{
    private const float BREATH_FAST = 0.018f;
    private const float BREATH_SPEED_VEL_MULTIPLIER = 0.024f;
    private const float BREATH_BASE_SPEED_MULTIPLIER = 2.2f;
    private const float BREATH_INCREASE_CYCLE_VEL = 0.0005f;
    private const float BREATH_DEINCREASE_CYCLE_VEL = 0.00025f;

    [SerializeField] private SpriteRenderer headAuraLargeSprite;
    [SerializeField] private SpriteRenderer headAuraSmallSprite;

    private SpriteLine[] headLines;

    /// <summary>
    /// Chosen once in Initialize from the cart's type, so the per-frame aura update does not test
    /// the type again.
    /// </summary>
    private NoParamFunction UpdateHeadAuraSpriteAlphaValues;

    private bool isHoldingBreath;
    private float breathCycle;
    private float breathCycleVel;
    private float breathCycleEffect;

    private Color primaryColor;

    private float auraAlphaSmall;
    private float auraAlphaLarge;
    private float auraDiameterSmall;
    private float auraDiameterLarge;

    private float headLineSpacing;

    private FreeCart freeCartRef;


    private Vector2[] TrailPoses { get { return freeCartRef.HeadTrailPoses; } }

    public bool IsHoldingBreath { get { return isHoldingBreath; } set { isHoldingBreath = value; } }
    public FreeCart FreeCartRef { get { return freeCartRef; } }
    public float HeadLineSpacing { get { return headLineSpacing; } }


    public void Initialize (FreeCart _freeCartRef)
    {
        freeCartRef = _freeCartRef;
        // A FreePlayer gets the breath-driven player alphas; every other free cart uses the
        // speed-driven enemy alphas.
        if(freeCartRef is FreePlayer)
        {
            UpdateHeadAuraSpriteAlphaValues = UpdateHeadAuraSpriteAlphaValues_Player;
        }
        else
        {
            UpdateHeadAuraSpriteAlphaValues = UpdateHeadAuraSpriteAlphaValues_Enemy;
        }

        primaryColor = freeCartRef.GetPrimaryColor();
        headAuraSmallSprite.color = primaryColor;
        headAuraLargeSprite.color = primaryColor;

        CreateHeadLines();
    }

    private void CreateHeadLines ()
    {
        headLines = new SpriteLine[FreeCart.NUM_HEAD_LINES];
        for (int i = 0; i < headLines.Length; i++)
        {
            // Each line is a new GameObject parented under this body, and its end points are later
            // set relative to the cart's position.
            headLines[i] = new GameObject().AddComponent<SpriteLine>();
            headLines[i].Initialize();
            headLines[i].transform.SetParent(transform);
            headLines[i].SetColor(primaryColor);
            headLines[i].SetThickness(GameVisualProperties.CartBodyThickness + 0.25f);
        }
        UpdateHeadLines();
    }


    private void Update ()
    {
        if(Time.timeScale == 0) { return; }

        UpdateBreath();
        UpdateHeadAura();
        UpdateHeadLines();
    }

    private void UpdateBreath ()
    {
        if(isHoldingBreath)
        {
            // Holding the breath pins the cycle at 0, where the effect peaks at 1. On release the
            // cycle restarts from the slow rate.
            breathCycle = 0;
            breathCycleVel = BREATH_FAST;
        }
        else
        {
            breathCycle += breathCycleVel;
            if(breathCycle > Mathf.PI * 2) { breathCycle -= Mathf.PI * 2; }
            // The speed term is multiplied by 0, so the target rate always comes out as 0.018 ×
            // 2.2 = 0.0396 per frame.
            float baseSpeed = BREATH_FAST + Mathf.Abs(freeCartRef.FVel) * BREATH_SPEED_VEL_MULTIPLIER * 0;
            baseSpeed *= BREATH_BASE_SPEED_MULTIPLIER;
            // The rate eases toward that target, up by 0.0005 or down by 0.00025 per frame;
            // starting from 0.018 it takes 44 frames to reach 0.0396. The cycle advances once per
            // rendered frame, not by elapsed time.
            if(breathCycleVel < baseSpeed)
            {
                breathCycleVel += BREATH_INCREASE_CYCLE_VEL;
                if(breathCycleVel > baseSpeed) { breathCycleVel = baseSpeed; }   //clamp
            }
            else if(breathCycleVel > baseSpeed)
            {
                breathCycleVel -= BREATH_DEINCREASE_CYCLE_VEL;
                if(breathCycleVel < baseSpeed) { breathCycleVel = baseSpeed;  }   //clamp
            }
        }

        // Maps the cycle to 0..1, with 1 at the start of the cycle and 0 halfway through.
        breathCycleEffect = (Mathf.Cos(breathCycle) + 1) * .5f;

        // In the first half the value is raised to the power 1.7, so it falls faster: at a quarter
        // cycle, 0.5 becomes about 0.31. The second half is left as it is.
        float asymmetry = breathCycle < Mathf.PI ? 1.7f : 1;
        breathCycleEffect = Mathf.Pow(breathCycleEffect, asymmetry);
    }
    private void UpdateHeadAura ()
    {
        Vector2 averageTrailPos = Vector2.zero;
        // Averages the trail points relative to the cart so both auras sit at the trail's centre
        // rather than at the head.
        for (int i = 0; i < freeCartRef.HeadTrailPoses.Length; i++)
        {
            averageTrailPos += freeCartRef.HeadTrailPoses[i] - freeCartRef.PosLocal();
        }
        averageTrailPos /= freeCartRef.HeadTrailPoses.Length;

        headAuraSmallSprite.transform.localPosition = averageTrailPos;
        headAuraLargeSprite.transform.localPosition = averageTrailPos;

        UpdateHeadAuraSpriteAlphaValues();
        UpdateHeadAuraSpriteDiameterValue();

        GameUtils.SetSpriteAlpha(headAuraSmallSprite, auraAlphaSmall);
        GameUtils.SetSpriteAlpha(headAuraLargeSprite, auraAlphaLarge);
        GameUtils.SizeSprite(headAuraSmallSprite, auraDiameterSmall, auraDiameterSmall, false);
        GameUtils.SizeSprite(headAuraLargeSprite, auraDiameterLarge, auraDiameterLarge, false);
    }
    protected virtual void UpdateHeadAuraSpriteAlphaValues_Player ()
    {
        auraAlphaSmall = 0.1f * primaryColor.a;
        auraAlphaLarge = (0.1f + breathCycleEffect * 0.02f) * primaryColor.a;
    }
    protected virtual void UpdateHeadAuraSpriteAlphaValues_Enemy ()
    {
        // At fVel 12 the small aura is 0.32 and the large one 0.062. A FreeFinaleFriend then
        // multiplies both by 1.4 and adds 0.05 and 0.18 respectively.
        auraAlphaSmall = 0.08f + 0.02f * Mathf.Abs(freeCartRef.FVel);

        auraAlphaLarge = 0.014f + 0.004f * Mathf.Abs(freeCartRef.FVel);

        if(freeCartRef is FreeFinaleFriend)
        {
            auraAlphaSmall = auraAlphaSmall * 1.4f + 0.05f;
            auraAlphaLarge = auraAlphaLarge * 1.4f + 0.18f;
        }
    }
    private void UpdateHeadAuraSpriteDiameterValue ()
    {
        // The small aura grows by up to 3 as the breath effect rises while the large one shrinks
        // by up to 10, so they pulse in opposite phase.
        auraDiameterSmall = 70 + breathCycleEffect * 3;
        auraDiameterLarge = 460 - breathCycleEffect * 10;
    }

    private void UpdateHeadLines ()
    {
        // Spacing is 3.5, plus up to about 0.76 from breath (0.9 times the sine of a 0..1 value),
        // plus 0.6 per unit of speed. At rest with the breath effect at 0 it is 3.5; at fVel 12 it
        // is 10.7 before the breath term.
        headLineSpacing = 3.5f + Mathf.Sin(breathCycleEffect) * 0.9f;
        headLineSpacing += Mathf.Abs(freeCartRef.FVel) * 0.6f;
        for (int i = 0; i < headLines.Length; i++)
        {
            // Line i joins trail points i and i + 1, so TrailPoses needs at least NUM_HEAD_LINES +
            // 1 entries. Both ends are taken relative to the cart's position.
            headLines[i].StartPos = TrailPoses[i]      - freeCartRef.PosLocal();
            headLines[i].EndPos   = TrailPoses[i + 1]  - freeCartRef.PosLocal();
        }
    }



    private delegate void NoParamFunction ();
}
