/*
 * Obedient finale friend that, until it collects the friends star, is steered by every cart in
 * ObedientController.CartsPullingObedients, each adding a unit pull toward its own position. On
 * the "friendsHelp" level it instead follows its path from initialization and is removed at the
 * path's end. Collecting the star turns pulling off, reports the change to
 * FriendVictoriesController through SetDoAcceptObedientPulling, and sends the friend down its path
 * at speed 4. InitializeObedient stores both controller references, so it must run before any of
 * this.
 */
using UnityEngine;

public class FreeFinaleFriend_Obedient : FreeFinaleFriend {

    /// <summary>
    /// True from creation; only SetDoAcceptObedientPulling changes it.
    /// </summary>
    bool doAcceptObedientPulling = true;
    public bool DoAcceptObedientPulling {
        get {
            return doAcceptObedientPulling;
        }
    }

    FriendVictoriesController friendVictoriesControllerRef;
    ObedientController obedientControllerRef;

    protected override void DefineMyPathPoints() {
        if (levelRef.LevelKey == "friendsHelp") {
            // Added to each point before the pathRotationOffset rotation.
            pathPosOffset = new Vector2(-220, 80);
            pathPoints = new Vector2[] {
                new Vector2(980, 160),
                new Vector2(1060, 160),
                new Vector2(1260, 160),
                new Vector2(1300, 160),
                new Vector2(1323, 172),
                new Vector2(1340, 200),
                new Vector2(1340, 240),
                new Vector2(1317, 257),
                new Vector2(1287, 254),
                new Vector2(1273, 230),
                new Vector2(1287, 199),
                new Vector2(1316, 191),
                new Vector2(1362, 204),
                new Vector2(1406, 241),
                new Vector2(1436, 293),
                new Vector2(1440, 360),
                new Vector2(1429, 430),
                new Vector2(1400, 500),
                new Vector2(1300, 660),
                new Vector2(1220, 820),
                new Vector2(1200, 960),
                new Vector2(1220, 1160),
            };
        } else {
            pathPosOffset = new Vector2(0, 0);
            pathPoints = new Vector2[] {
                new Vector2(-80, 240),
                new Vector2(-40, 240),
                new Vector2(0, 240),
                new Vector2(34, 241),
                new Vector2(56, 259),
                new Vector2(55, 284),
                new Vector2(34, 303),
                new Vector2(6, 306),
                new Vector2(-16, 289),
                new Vector2(-24, 261),
                new Vector2(-15, 212),
                new Vector2(13, 192),
                new Vector2(56, 190),
                new Vector2(94, 213),
                new Vector2(113, 258),
                new Vector2(104, 334),
                new Vector2(50, 398),
                new Vector2(-44, 414),
                new Vector2(-140, 380),
                new Vector2(-180, 320),
                new Vector2(-200, 180),
                new Vector2(-160, 60),
                new Vector2(-80, 0),
                new Vector2(60, -20),
                new Vector2(180, 20),
                new Vector2(240, 80),
                new Vector2(280, 160),
                new Vector2(300, 260),
                new Vector2(280, 360),
                new Vector2(220, 440),
                new Vector2(140, 480),
                new Vector2(60, 500),
                new Vector2(-20, 540),
                new Vector2(-60, 580),
                new Vector2(-80, 620),
                new Vector2(-100, 680),
                new Vector2(-120, 780),
                new Vector2(-100, 900),
                new Vector2(-60, 1000),
                new Vector2(60, 1160),
                new Vector2(160, 1360),
            };
        }
    }

    public override Color GetPrimaryColor() {
        return Colors.GetFinaleFriendVersionOfColor(Colors.ENEMY_HEAD_LINE_COLOR_OBEDIENT);
    }

    void SetDoAcceptObedientPulling(bool _doAcceptObedientPulling) {
        doAcceptObedientPulling = _doAcceptObedientPulling;
        // The controller is told after the flag changes, so its recomputation sees the new value.
        friendVictoriesControllerRef.UpdateWorldAreAnyObedientsAround();
    }

    public void InitializeObedient(Cart _cartRef, FriendVictoriesController _friendVictoriesController, ObedientController _obedientControllerRef) {
        // Stored before base.Initialize, so both references are in place by the time setup
        // finishes and UpdateInputForce can run.
        friendVictoriesControllerRef = _friendVictoriesController;
        obedientControllerRef = _obedientControllerRef;
        base.Initialize(_cartRef);
        if (levelRef.LevelKey == "friendsHelp") {
            // fVel is not set here, so the path starts at the absolute value of whatever fVel
            // holds after base setup.
            StartUsingPath();
            doDestroySelfWhenHitEndOfPathPoints = true;
        } else {
            // Free movement, driven only by the pulls gathered in UpdateInputForce.
            doUsePath = false;
        }
    }
    protected override void SetMovementProperties() {
        frictionAngle = 0.1f;
        frictionFVel = 0.995f;
        movementSensitivity = 0.14f;
        movementSensitivityAngle = 0.08f;
        // The bounds rect, x from -1100 to 1100 and y from -440 to 760, is rotated by
        // pathRotationOffset so it matches the turned layout on mobile levels.
        SetPosBounds(GameMathUtils.GetRotatedRect(new Rect(-1100, -440, 2200, 1200), pathRotationOffset));
    }

    #region Virtual
    public override void OnCollectFriendsStar() {
        // Pulling is switched off first, so the controller is updated before the friend leaves on
        // the path.
        SetDoAcceptObedientPulling(false);
        fVel = 4;
        StartUsingPath();
        doDestroySelfWhenHitEndOfPathPoints = true;
    }
    #endregion

    protected override void UpdateInputForce() {
        // Reset on each update so forces do not pile up across steps; with no pulling carts it
        // stays zero.
        inputForce = Vector2.zero;
        if (doAcceptObedientPulling) {
            for (int i = 0; i < obedientControllerRef.CartsPullingObedients.Count; ++i) {
                Vector2 p = obedientControllerRef.CartsPullingObedients[i].GlobalPos;
                // Angle from this friend's global position to the puller; its cosine and sine form
                // a unit vector, so every puller counts equally whatever its distance.
                float a = Mathf.Atan2(p.y - GlobalPos().y, p.x - GlobalPos().x);
                // Pulls add up: one puller in the +x direction gives (1, 0), a second in +y makes
                // it (1, 1), and two on exactly opposite sides cancel out.
                inputForce.x += Mathf.Cos(a);
                inputForce.y += Mathf.Sin(a);
            }
        }
    }
}
