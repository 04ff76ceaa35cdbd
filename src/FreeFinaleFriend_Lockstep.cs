/*
 * Lockstep finale friend that runs on a fixed point path from the moment it is initialized and is
 * destroyed when the path ends. The point list is chosen by whether the level key is
 * "friendsHelp". Each update replaces the speed with LockstepController.LockstepSpeed, and the
 * input force is always zero. Collecting the friends star has no effect on it.
 */
using UnityEngine;

public class FreeFinaleFriend_Lockstep : FreeFinaleFriend {

    protected override void DefineMyPathPoints() {
        if (levelRef.LevelKey == "friendsHelp") {
            // Added to each point before the pathRotationOffset rotation.
            pathPosOffset = new Vector2(-220, -80);
            // Twenty-six points, so full four-point windows exist for indexes 0 to 22.
            pathPoints = new Vector2[] {
                new Vector2(980, -120),
                new Vector2(1060, -120),
                new Vector2(1240, -120),
                new Vector2(1276, -110),
                new Vector2(1306, -83),
                new Vector2(1339, -56),
                new Vector2(1380, -40),
                new Vector2(1442, -34),
                new Vector2(1514, -44),
                new Vector2(1568, -74),
                new Vector2(1588, -106),
                new Vector2(1585, -138),
                new Vector2(1559, -148),
                new Vector2(1526, -135),
                new Vector2(1497, -106),
                new Vector2(1453, -92),
                new Vector2(1414, -100),
                new Vector2(1387, -129),
                new Vector2(1378, -179),
                new Vector2(1401, -262),
                new Vector2(1436, -314),
                new Vector2(1485, -423),
                new Vector2(1500, -560),
                new Vector2(1480, -720),
                new Vector2(1440, -860),
                new Vector2(1400, -1000),
            };
        } else {
            pathPosOffset = new Vector2(0, 0);
            // The point list used on every level other than "friendsHelp".
            pathPoints = new Vector2[] {
                new Vector2(-160, -240),
                new Vector2(-160, -280),
                new Vector2(-160, -360),
                new Vector2(-140, -440),
                new Vector2(-100, -520),
                new Vector2(-72, -566),
                new Vector2(-65, -603),
                new Vector2(-80, -641),
                new Vector2(-128, -663),
                new Vector2(-200, -653),
                new Vector2(-300, -600),
                new Vector2(-340, -520),
                new Vector2(-335, -446),
                new Vector2(-300, -400),
                new Vector2(-228, -383),
                new Vector2(-120, -400),
                new Vector2(-40, -420),
                new Vector2(40, -440),
                new Vector2(100, -440),
                new Vector2(140, -420),
                new Vector2(180, -360),
                new Vector2(200, -220),
                new Vector2(180, -80),
                new Vector2(137, -8),
                new Vector2(80, 20),
                new Vector2(1, 15),
                new Vector2(-57, -14),
                new Vector2(-84, -79),
                new Vector2(-72, -151),
                new Vector2(-20, -200),
                new Vector2(75, -235),
                new Vector2(180, -240),
                new Vector2(320, -240),
                new Vector2(349, -241),
                new Vector2(369, -220),
                new Vector2(367, -190),
                new Vector2(341, -180),
                new Vector2(312, -186),
                new Vector2(291, -208),
                new Vector2(285, -236),
                new Vector2(299, -265),
                new Vector2(324, -283),
                new Vector2(364, -280),
                new Vector2(392, -256),
                new Vector2(400, -220),
                new Vector2(400, -176),
                new Vector2(368, -145),
                new Vector2(324, -144),
                new Vector2(281, -167),
                new Vector2(256, -204),
                new Vector2(251, -263),
                new Vector2(276, -303),
                new Vector2(328, -325),
                new Vector2(393, -320),
                new Vector2(439, -290),
                new Vector2(473, -219),
                new Vector2(483, -161),
                new Vector2(476, -99),
                new Vector2(449, -37),
                new Vector2(442, 18),
                new Vector2(454, 70),
                new Vector2(482, 124),
                new Vector2(489, 188),
                new Vector2(474, 258),
                new Vector2(464, 319),
                new Vector2(471, 378),
                new Vector2(482, 417),
                new Vector2(521, 467),
                new Vector2(540, 500),
                new Vector2(559, 552),
                new Vector2(560, 600),
                new Vector2(540, 640),
                new Vector2(521, 671),
            };
        }
    }

    public override Color GetPrimaryColor() {
        return Colors.GetFinaleFriendVersionOfColor(Colors.ENEMY_HEAD_LINE_COLOR_LOCKSTEP);
    }

    /// <summary>
    /// Unlike the other friends, there is no level check: path use starts immediately and the
    /// object removes itself at the end on every level.
    /// </summary>
    public void InitializeLockstep(Cart _cartRef) {
        base.Initialize(_cartRef);
        StartUsingPath();
        doDestroySelfWhenHitEndOfPathPoints = true;
    }
    protected override void SetMovementProperties() {
        // These values are stored, but path movement skips friction, and UpdateVel and
        // UpdateInputForce override speed and input; the empty bounds rect matches the one
        // StartUsingPath sets.
        frictionAngle = 1.0f;
        frictionFVel = 1.0f;
        movementSensitivity = 0.0f;
        movementSensitivityAngle = 0.0f;
        SetPosBounds(new Rect());
    }

    #region Virtual
    public override void OnCollectFriendsStar() {
        // nada...
    }
    #endregion

    protected override void FixedUpdate () {
        base.FixedUpdate();
        // Logs the input manager's relative mouse position whenever a left-button press is
        // detected during a fixed step.
        if (Input.GetMouseButtonDown(0)) {
            Debug.Log("Mouse pos local: " + GameManagers.Instance.InputManager.MousePosRelative);
        }
    }

    protected override void UpdateVel() {
        // Overwrites fVel on every update, including the absolute value StartUsingPath set, so the
        // speed always comes from LockstepController rather than from this instance.
        fVel = LockstepController.LockstepSpeed;
    }
    protected override void UpdateInputForce() {
        // Input is always zero, so only the path and the lockstep speed decide movement.
        inputForce = Vector2.zero;
    }
}
