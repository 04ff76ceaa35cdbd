/*
 * Moves a finale friend cart either by its inherited free-cart physics or along a list of
 * pathPoints, switching to the path when StartUsingPath sets doUsePath. On the path, the position
 * is a curve point built from a four-point window that starts at indexInPath, with loc as the 0 to
 * 1 parameter inside that window. ApplyVel converts fVel into parameter units, advances loc, and
 * slides the window one point forward when loc passes 1. Subclasses supply the points and movement
 * tuning through the abstract hooks, which Initialize calls after base setup. A subclass can also
 * have FixedUpdate destroy the object once the window runs off the end.
 */
using UnityEngine;

public abstract class FreeFinaleFriend : FreeCart {

    /// <summary>
    /// 90 degrees on mobile levels and 0 otherwise; GetPosInPathFromLoc rotates every path position
    /// by this angle after adding pathPosOffset.
    /// </summary>
    protected float pathRotationOffset = GameProperties.UseMobileLevels() ? 90 : 0;
    protected Vector2 pathPosOffset = Vector2.zero;

    protected bool doDestroySelfWhenHitEndOfPathPoints;
    protected bool doUsePath;
    protected int indexInPath;
    /// <summary>
    /// Summed length of the three segments in the current window; SetIndexInPath and ApplyVel use
    /// it to convert between distance and loc.
    /// </summary>
    float currentSegmentsLength;
    float loc;
    protected Vector2[] pathPoints;

    protected abstract void DefineMyPathPoints();
    protected abstract void SetMovementProperties();
    public abstract void OnCollectFriendsStar();

    #region Path Controls
    /// <summary>
    /// True while a full four-point window fits: with 31 points, indexes 0 to 27 pass, since 28 + 3
    /// is not below 31.
    /// </summary>
    protected bool IsIndexInPathInBounds() {
        return indexInPath + 3 < pathPoints.Length;
    }
    float GetSegmentsLength(int _index) {
        // Indexes are clamped, so a window near the end repeats the last point and those repeated
        // segments add zero length.
        int i1 = Mathf.Clamp(_index, 0, pathPoints.Length - 1);
        int i2 = Mathf.Clamp(_index + 1, 0, pathPoints.Length - 1);
        int i3 = Mathf.Clamp(_index + 2, 0, pathPoints.Length - 1);
        int i4 = Mathf.Clamp(_index + 3, 0, pathPoints.Length - 1);
        float compiledDist = 0;
        compiledDist += Vector2.Distance(pathPoints[i1], pathPoints[i2]);
        compiledDist += Vector2.Distance(pathPoints[i2], pathPoints[i3]);
        compiledDist += Vector2.Distance(pathPoints[i3], pathPoints[i4]);
        return compiledDist;
    }
    Vector2 GetPosInPathFromLoc(float _loc) {
        int i1 = Mathf.Clamp(indexInPath, 0, pathPoints.Length - 1);
        int i2 = Mathf.Clamp(indexInPath + 1, 0, pathPoints.Length - 1);
        int i3 = Mathf.Clamp(indexInPath + 2, 0, pathPoints.Length - 1);
        int i4 = Mathf.Clamp(indexInPath + 3, 0, pathPoints.Length - 1);
        // The offset is added before rotating, so on mobile levels the offset turns with the path.
        return GameMathUtils.GetRotatedVector3(GameMathUtils.PointOnCurve(pathPoints[i1], pathPoints[i2], pathPoints[i3], pathPoints[i4], _loc) + pathPosOffset, pathRotationOffset);
    }
    protected Vector2 GlobalPos() {
        return levelRef.AbsolutePos + new Vector2(transform.localPosition.x, transform.localPosition.y);
    }
    #endregion

    public override void Initialize(Cart _cartRef) {
        // Flips the sign of the cart's base speed before the FreeCart setup runs with it.
        _cartRef.BaseSpeed *= -1;
        base.Initialize(_cartRef);
        // Points and movement settings are defined after base.Initialize; the points must exist
        // before StartUsingPath, which reads them.
        DefineMyPathPoints();
        SetMovementProperties();
    }

    #region Path Movement
    protected virtual void StartUsingPath() {
        doUsePath = true;
        // Starts at the first window with loc 0; fVel is made positive because loc only moves
        // forward and the window only advances.
        SetIndexInPath(0, 0);
        fVel = Mathf.Abs(fVel);
        SetPosBounds(new Rect());
    }
    protected virtual void SetIndexInPath(int _index, float distPastStartTraveled) {
        indexInPath = _index;
        currentSegmentsLength = GetSegmentsLength(indexInPath);
        // Converts a distance carried past the previous window into a parameter for the new one:
        // 30 units over a 250-unit window gives loc 0.12.
        loc = distPastStartTraveled / currentSegmentsLength;
    }
    #endregion

    #region Update Stuff
    void DestroySelf() {
        Destroy(gameObject);
    }
    protected override void FixedUpdate () {
        base.FixedUpdate();
        if (doDestroySelfWhenHitEndOfPathPoints && !IsIndexInPathInBounds()) {
            DestroySelf();
        }
    }
    protected override void ApplyVel() {
        if (doUsePath && IsIndexInPathInBounds()) {
            // Estimates how many world units one unit of loc covers at this spot by measuring the
            // chord across a 0.2 parameter span around loc.
            float s = Vector2.Distance(GetPosInPathFromLoc(loc - 0.1f), GetPosInPathFromLoc(loc + 0.1f));
            // Dividing by s turns world speed into parameter speed: with a 40-unit chord, fVel 4
            // and a time scale of 1, loc += 4 / 40 * 0.2 = 0.02.
            loc += fVel / s * 0.2f * frameTimeScaleFixed;
            // The overshoot is turned into distance using the old window's length; the window
            // advances by at most one point per step.
            if (loc > 1) {
                float distPastStartTraveled = (loc - 1) * currentSegmentsLength;
                SetIndexInPath(indexInPath + 1, distPastStartTraveled);
            }
            // Once the index passes the last full window, the position stays where it was.
            if (IsIndexInPathInBounds()) {
                transform.localPosition = GetPosInPathFromLoc(loc);
            }
        } else {
            base.ApplyVel();
        }
    }
    protected override void ApplyFriction() {
        // Friction is skipped on the path, so fVel stays as set.
        if (doUsePath && IsIndexInPathInBounds()) {
            // nada...
        } else {
            base.ApplyFriction();
        }
    }
    #endregion
}
