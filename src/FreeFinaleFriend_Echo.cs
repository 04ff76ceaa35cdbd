/*
 * Echo finale friend that either drives off the path with a constant push or follows one of two
 * fixed point lists, chosen by whether the level key is "friendsHelp". While a source cart is set,
 * each fixed step takes its time from that cart's recorded input snapshot at inputSnapshotIndex,
 * which FixedUpdate advances, so the echo moves on the recorded frame timings. StartUsingPath
 * drops the source cart, and from then on live Time.deltaTime is used. Collecting the friends star
 * hands the source cart back to its recording logic and sends the echo down the path until it is
 * destroyed at the end.
 */
using UnityEngine;

public class FreeFinaleFriend_Echo : FreeFinaleFriend {

    #region Movement Setup
    protected override void DefineMyPathPoints() {
        if (levelRef.LevelKey == "friendsHelp") {
            // Added to every point before the rotation by pathRotationOffset.
            pathPosOffset = new Vector2(-220, -80);
            pathPoints = new Vector2[] {
                new Vector2(980, -160),
                new Vector2(1060, -160),
                new Vector2(1240, -160),
                new Vector2(1280, -168),
                new Vector2(1321, -186),
                
                new Vector2(1365, -212),
                new Vector2(1440, -220),
                new Vector2(1502, -208),
                new Vector2(1534, -169),
                new Vector2(1548, -106),
                
                new Vector2(1580, -40),
                new Vector2(1627, -7),
                new Vector2(1680, -2),
                new Vector2(1732, -19),
                new Vector2(1770, -65),
                
                new Vector2(1778, -138),
                new Vector2(1753, -193),
                new Vector2(1702, -251),
                new Vector2(1600, -288),
                new Vector2(1383, -319),
                
                new Vector2(1185, -332),
                new Vector2(1081, -351),
                new Vector2(1020, -394),
                new Vector2(997, -452),
                new Vector2(1010, -532),
                
                new Vector2(1068, -611),
                new Vector2(1174, -684),
                new Vector2(1310, -775),
                new Vector2(1462, -909),
                new Vector2(1620, -1080),
                
                new Vector2(1680, -1160)
                
            };
        } else {
            pathPosOffset = new Vector2(0, 0);
            pathPoints = new Vector2[] {
                new Vector2(-80, 200),
                new Vector2(-40, 200),
                new Vector2(0, 200),
                new Vector2(33, 202),
                new Vector2(55, 224),
                new Vector2(58, 254),
                new Vector2(40, 280),
                new Vector2(11, 299),
                new Vector2(-27, 298),
                new Vector2(-63, 281),
                new Vector2(-100, 240),
                new Vector2(-180, 60),
                new Vector2(-200, -40),
                new Vector2(-200, -100),
                new Vector2(-160, -180),
                new Vector2(-100, -220),
                new Vector2(20, -234),
                new Vector2(140, -220),
                new Vector2(216, -175),
                new Vector2(260, -120),
                new Vector2(275, -19),
                new Vector2(260, 80),
                new Vector2(220, 160),   
                new Vector2(204, 260),
                new Vector2(220, 380),
                new Vector2(260, 500),   
                new Vector2(300, 620),
                 new Vector2(360, 760),
                 new Vector2(440, 860),
                 new Vector2(480, 960)
            };
        }
    }

    public override Color GetPrimaryColor() {
        return Colors.GetFinaleFriendVersionOfColor(Colors.GetCartEchoHeadColor(null));
    }

    /// <summary>
    /// False once StartUsingPath has cleared sourceCartRef, or when the index is negative or past
    /// the last recorded snapshot.
    /// </summary>
    bool IsInputSnapshotIndexInRange {
        get {
            return sourceCartRef != null && inputSnapshotIndex >= 0 && inputSnapshotIndex < sourceCartRef.InputSnapshots.Count;
        }
    }

    public bool IsUsingSourceCartRefInputSnapshots() {
        return (sourceCartRef != null);
    }

    /// <summary>
    /// Uses the current snapshot's recorded delta time when there is one, otherwise Time.deltaTime,
    /// then scales it by the world time scale.
    /// </summary>
    protected override float frameTimeScaleFixed {
        get {
            float t = Time.deltaTime;
            if (IsInputSnapshotIndexInRange) {
                t = sourceCartRef.InputSnapshots[inputSnapshotIndex].deltaTime;
            }
            return t * GameVisualProperties.WorldTimeScaleFixed;
        }
    }
    /// <summary>
    /// Starts from the CartEcho's own snapshot index and goes up by one for each unpaused fixed
    /// step.
    /// </summary>
    int inputSnapshotIndex;

    public void InitializeEcho(Cart _cartRef, Cart _sourceCartRef) {
        base.Initialize(_cartRef);
        SetSourceCartRef(_sourceCartRef);
        // The as cast gives null for any cart that is not a CartEcho, so _cartRef must be one.
        inputSnapshotIndex = (_cartRef as CartEcho).GetInputSnapshotIndex();
        // On "friendsHelp" the echo goes straight onto the path, which also clears the source cart
        // just set; on other levels it moves freely at fVel 5.
        if (levelRef.LevelKey == "friendsHelp") {
            fVel = 4;
            StartUsingPath();
            doDestroySelfWhenHitEndOfPathPoints = true;
        } else {
            fVel = 5;
            doUsePath = false;
        }
    }

    #endregion
    #region Movement Update
    
    protected override void SetMovementProperties() {
        frictionAngle = 0.1f;
        frictionFVel = 0.94f;
        movementSensitivity = 0.3f;
        movementSensitivityAngle = 0.08f;
        // Free movement is confined to x from -1000 to 1000 and y from -400 to 600.
        SetPosBounds(new Rect(-1000, -400, 2000, 1000));
    }
    
    void SetSourceCartRef(Cart _cart) {
        sourceCartRef = _cart;
        // Recording starts as soon as the source is assigned; the 5.0f argument is passed through
        // unchanged.
        sourceCartRef.StartRecordingInputSnapshots(5.0f);
    }
    protected override void StartUsingPath() {
        // Clearing the source switches frameTimeScaleFixed back to live frame time and makes
        // IsUsingSourceCartRefInputSnapshots return false.
        sourceCartRef = null;
        inputForce = Vector2.zero;
        base.StartUsingPath();
    }

    Cart sourceCartRef;
    #endregion

    public override void OnCollectFriendsStar() {
        // Must run before StartUsingPath, which sets sourceCartRef to null.
        sourceCartRef.ReconsiderRecordingInputSnapshots();

        fVel = 3.5f;
        StartUsingPath();
        doDestroySelfWhenHitEndOfPathPoints = true;
    }

    protected override void FixedUpdate () {
        base.FixedUpdate();
        // Paused frames leave the index unchanged, so no snapshot is skipped; the increment comes
        // after base.FixedUpdate, so this step moved using the current snapshot.
        if (Time.timeScale == 0) {
            return;
        }
        ++inputSnapshotIndex;
    }

    protected override void UpdateInputForce() {
        if (doUsePath) {
            // nada...
        } else {
            // Off the path the push is a unit vector along +x, turned 90 degrees on mobile levels;
            // on the path, inputForce stays at the zero that StartUsingPath set.
            inputForce = GameMathUtils.GetRotatedVector3(new Vector2(1, 0), pathRotationOffset);
        }
    }
}
