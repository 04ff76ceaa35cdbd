/*
 * Moves a cart freely in the plane. Initialize places it just ahead of a Cart's head, facing the
 * street angle at the cart's speed, and creates a FreeCartBody. Each physics step runs a fixed
 * chain: subclass input force, friction, a possible turn-around, steering and thrust, speed clamp
 * and movement. It then updates the five head-trail points that the body draws as lines, and
 * finally applies an optional bounding box. Angle is kept in radians and forward speed is signed.
 */
using UnityEngine;

public class FreeCart : MonoBehaviour
{
    public const int NUM_HEAD_LINES = 4;

    protected float fVelMax = 12f;
    protected float frictionFVel = 1f;
    protected float frictionAngle = 1f;

    protected float angle;
    protected float angleVel;
    protected float fVel;

    protected float movementSensitivity;
    protected float movementSensitivityAngle;

    private Rect posBounds;
    protected Vector2 inputForce;

    private Vector2[] headTrailPoses;

    protected Level levelRef;
    protected FreeCartBody body;

    protected virtual float frameTimeScaleFixed { get { return Mathf.Min(4, Time.deltaTime * GameVisualProperties.WorldTimeScaleFixed); } }  //4 for 15fps

    public virtual Color GetPrimaryColor () { return new Color(1, 1, 1); }
    public float Angle { get { return angle; } }
    public float FVel { get { return fVel; } }
    public Vector2 PosLocal () { return transform.localPosition; }
    public Vector2 PosGlobal () { return levelRef.AbsolutePos + new Vector2(transform.localPosition.x, transform.localPosition.y); }
    public Vector2[] HeadTrailPoses { get { return headTrailPoses; } }



    private void OnDrawGizmos ()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube((levelRef.AbsolutePos + posBounds.center) * .05f, new Vector3(posBounds.size.x, posBounds.size.y, 10f) * .05f);
    }

    public virtual void Initialize (Cart myCart)
    {
        // An empty Rect has width 0, which keeps bounds checks off until SetPosBounds is called
        // with a real area.
        SetPosBounds(new Rect());
        gameObject.name = GetType().ToString();

        levelRef = myCart.Head.Street.GetLevelRef();
        transform.SetParent(levelRef.transform);
        transform.localScale = Vector3.one;

        float streetAngle = myCart.Head.Street.Angle;
        fVel = myCart.Speed;
        angle = streetAngle * Mathf.Deg2Rad;

        transform.localPosition = myCart.transform.localPosition;
        // Starts one joint radius ahead of the cart's position, along the street's direction.
        transform.localPosition += new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * myCart.JointRadius;

        // Five trail points are spaced 5 units back along the heading. FreeCartBody draws
        // NUM_HEAD_LINES (4) lines between neighbouring points, so the length must be
        // NUM_HEAD_LINES + 1. The array is built before AddBody because the body draws the lines
        // during its own Initialize.
        headTrailPoses = new Vector2[5];
        for (int i = 0; i < headTrailPoses.Length; i++)
        {
            headTrailPoses[i] = PosLocal() - (float)i * 5 * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        }

        AddBody();
    }

    private void AddBody ()
    {
        GameObject bodyGO = Instantiate(Resources.Load<GameObject>("Prefabs/Props/FreeCartBody"));
        bodyGO.transform.SetParent(transform);
        bodyGO.transform.localPosition = Vector3.zero;
        bodyGO.transform.localScale = Vector3.one;

        body = bodyGO.GetComponent<FreeCartBody>();
        body.Initialize(this);
    }


    protected virtual void FixedUpdate ()
    {
        // Nothing moves while the game is paused.
        if(Time.timeScale == 0) { return; }

        UpdateInputForce();
        ApplyFriction();
        MaybeFlipAround();
        UpdateVel();
        ClampFVel();
        ApplyVel();

        UpdateHeadTrailPoses();
        ApplyPosBounds();
    }

    protected virtual void UpdateInputForce () { }


    protected virtual void ApplyFriction ()
    {
        // Raising friction to the frame scale makes the decay independent of frame length: with
        // friction 0.9 and scale 2, the speed is multiplied by 0.81. At the default of 1 nothing
        // decays.
        fVel *= Mathf.Pow(frictionFVel, frameTimeScaleFixed);
        angleVel *= Mathf.Pow(frictionAngle, frameTimeScaleFixed);
    }

    private void MaybeFlipAround ()
    {
        if(inputForce.magnitude > 0.1f)
        {
            float angleToInput = Mathf.Atan2(inputForce.y, inputForce.x);
            float angleDif = GameMathUtils.GetDifferenceBetweenAngles_Radians(angleToInput, angle);

            // Input more than 135 degrees (0.75π) away from the heading flips the cart instead of
            // steering it round. Inputs of magnitude 0.1 or less are ignored.
            if(Mathf.Abs(angleDif) > Mathf.PI * .75f)
            {
                FlipAround();
            }
        }
    }

    protected virtual void UpdateVel ()
    {
        if(inputForce.magnitude > 0.1f)
        {
            float angleToInput = Mathf.Atan2(inputForce.y, inputForce.x);
            float angleDif = GameMathUtils.GetDifferenceBetweenAngles_Radians(angleToInput, angle);

            // Turn rate grows with the angle difference and thrust grows with the input's
            // magnitude. Thrust only adds forward speed, since reversing is handled by FlipAround.
            angleVel += angleDif * movementSensitivityAngle * frameTimeScaleFixed;
            fVel += inputForce.magnitude * movementSensitivity * frameTimeScaleFixed;
        }
    }

    private void ClampFVel ()
    {
        // With the default fVelMax of 12, a speed of 15 becomes 12 and -15 becomes -12.
        fVel = Mathf.Max(-fVelMax, Mathf.Min(fVelMax, fVel));
    }


    protected virtual void ApplyVel ()
    {
        angle += angleVel;

        transform.localPosition += new Vector3(Mathf.Cos(angle) * fVel, Mathf.Sin(angle) * fVel, 0f) * frameTimeScaleFixed;

        // A single wrap keeps the angle within -π..π as long as one step changes it by less than a
        // full turn; it also absorbs the +π added by FlipAround.
        if(angle < -Mathf.PI) { angle += Mathf.PI * 2; }
        else if(angle > Mathf.PI) { angle -= Mathf.PI * 2; }
    }

    private void UpdateHeadTrailPoses ()
    {
        headTrailPoses[0] = PosLocal();

        for (int i = 1; i < headTrailPoses.Length; i++)
        {
            // Each point is placed exactly HeadLineSpacing from the one before it, along the line
            // through the pair. The trail therefore follows the head like a chain whose link
            // length is set by the body.
            float traveledAngle = LineUtils.GetAngle(headTrailPoses[i - 1], headTrailPoses[i]) * Mathf.Deg2Rad;
            headTrailPoses[i] = headTrailPoses[i-1] + new Vector2(Mathf.Cos(traveledAngle) * body.HeadLineSpacing, Mathf.Sin(traveledAngle) * body.HeadLineSpacing);
        }
    }


    private void ApplyPosBounds ()
    {
        // A width of 0 means no bounds.
        if (posBounds.width == 0) { return; }

        if (transform.localPosition.x < posBounds.xMin)
        {
            fVel = 0;
            transform.localPosition = new Vector3(posBounds.xMin, transform.localPosition.y, transform.localPosition.z);
        }
        else if (transform.localPosition.x > posBounds.xMax)
        {
            transform.localPosition = new Vector3(posBounds.xMax, transform.localPosition.y, transform.localPosition.z);
        }

        if (transform.localPosition.y < posBounds.yMin)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, posBounds.yMin, transform.localPosition.z);
        }
        else if(transform.localPosition.y > posBounds.yMax)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, posBounds.yMax, transform.localPosition.z);
        }
    }

    public void SetPosBounds ()
    {
        // Bounds of ±1,000,000 on both axes turn the check on with a practically unlimited box.
        SetPosBounds(new Rect(-1000000, -1000000, 2 * 1000000f, 2 * 1000000f));
    }
    public void SetPosBounds (Rect _posBounds)
    {
        posBounds = _posBounds;
    }


    private void FlipAround ()
    {
        angle += Mathf.PI;
        fVel = -fVel;

        // Reversing the trail makes the last trail point the new head and moves the cart there, so
        // the drawn lines keep their shape while the cart heads the other way.
        Vector2[] reversedHeadTrailPoses = new Vector2[headTrailPoses.Length];
        for (int i = 0; i < headTrailPoses.Length; i++)
        {
            reversedHeadTrailPoses[headTrailPoses.Length - i - 1] = headTrailPoses[i];
        }
        headTrailPoses = reversedHeadTrailPoses;
        transform.localPosition = headTrailPoses[0];
    }
}
