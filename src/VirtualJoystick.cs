/*
 * Turns a single finger or mouse press into joystick axes for one cart, and decides which street
 * connection the cart should take. Each frame, Update reads the pointer and checks it against the
 * touch zones, then calls OnTouchDown, OnTouchHeld or OnTouchUp. While the press is held, the
 * center follows the finger, raw axes are computed, and triggers near the cart's head are
 * refreshed. The axes may then snap to the street's angle, and a trigger under the finger becomes
 * the cart's connection override. A press on the cart, or a quick second press, keeps the axes at
 * zero until the finger moves past a threshold.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class VirtualJoystick
{
    /// <summary>
    /// Shared by all instances and set when the class first loads. When it is false, Update still
    /// tracks the pointer and the inhibition threshold, but never reacts to presses.
    /// </summary>
    static bool isEnabled = PlatformManager.IsPlatformMobile() || Application.isEditor;

    /// <summary>
    /// Distances in screen pixels that the finger must travel from the press point before axes are
    /// let through. The larger one applies to a press that began over the cart, the smaller one
    /// after a double tap.
    /// </summary>
    const float AXES_INHIBITION_THRESHOLD_OBEDIENT_PULLING = 52.0f;
    const float AXES_INHIBITION_THRESHOLD_LOCKSTEP_ADVANCING = 12.0f;
    const float JOYSTICK_RADIUS = 70.0f;
    /// <summary>
    /// Scales the radius for each saved sensitivity (low, medium, high): the higher the sensitivity,
    /// the shorter the drag that gives full axes.
    /// </summary>
    static readonly float[] SENSITIVITY_RADIUS_SCALES = { 1.5f, 1.0f, 0.5f };
    /// <summary>
    /// The widest angle in degrees between the stick and the street, in either direction along it,
    /// at which GetAxisOverride snaps the stick onto the street.
    /// </summary>
    const float STREET_SNAP_ANGLE_THRESHOLD = 40.0f;

    bool isDown = false;
    bool isLockstepAdvanceDown = false;
    bool isObedientPullDown = false;
    bool isDTHold = false;
    /// <summary>
    /// Nonzero while a press holds the axes at zero. Update sets it back to 0 once the finger
    /// leaves this radius around touchPosDown.
    /// </summary>
    float axesInhibitionThreshold = 0;
    /// <summary>
    /// Time of the previous press, used to find a second press within 0.3 seconds.
    /// </summary>
    float doubleTapTimeD;

    /// <summary>
    /// A new press must start inside r_touchZoneDown, and a held finger must stay inside
    /// r_touchZone. Both are in screen pixels from the bottom-left, and a zero-width rect means no
    /// limit.
    /// </summary>
    Rect r_touchZone;
    Rect r_touchZoneDown;

    Vector2    joystickAxes;
    Vector2    joystickAxesRaw;
    Vector2    joystickCenter;
    Vector2    touchPos;
    Vector2    touchPosDown;

    /// <summary>
    /// Keyed by GetTriggerKey, so each connection and direction has at most one trigger.
    /// </summary>
    Dictionary<string, VirtualJoystickStreetSwitchTrigger> triggers;
    
    Cart myCart;

    /// <summary>
    /// Optional debug images. Slot 0 marks the center, slot 1 the radius circle, slot 2 the finger,
    /// and each later slot one trigger.
    /// </summary>
    public Image[] is_triggerIcons;

    public VirtualJoystick(Cart _myCart)
    {
        myCart = _myCart;

        ResetTriggers();
    }

    public bool IsDown { get { return isDown; } }
    public bool IsObedientPullDown { get { return isObedientPullDown; } }
    public static bool IsEnabled { get { return isEnabled; } }
    public float JoystickRadius { get { return JOYSTICK_RADIUS * SENSITIVITY_RADIUS_SCALES[PlayerPrefs.GetInt(SaveKeys.VIRTUAL_JOYSTICK_SENSITIVITY, GameProperties.DEFAULT_VIRTUAL_JOYSTICK_SENSITIVITY)]; } }
    public Vector2 JoystickAxes { get { return joystickAxes; } }
    public Vector2 JoystickAxesRaw { get { return joystickAxesRaw; } }
    /// <summary>
    /// Center and touch positions are kept in screen pixels. These properties divide them by the
    /// screen scale for display.
    /// </summary>
    public Vector2 DisplayJoystickCenter { get { return joystickCenter / GameVisualProperties.ScreenScale; } }
    public Vector2 DisplayTouchPos { get { return touchPos / GameVisualProperties.ScreenScale; } }

    /// <summary>
    /// Joins both street names, both connection locations and the direction with underscores. One
    /// connection therefore gives two keys, one for dir -1 and one for dir 1.
    /// </summary>
    string GetTriggerKey(StreetConnection connection, int dir)
    {
        return connection.Street.streetName + '_' + 
            connection.OtherStreet.streetName + '_' + 
            connection.Loc + '_' + 
            connection.OtherLoc + '_' + 
            dir;
    }

    /// <summary>
    /// The first touch wins when any touch exists. Otherwise the mouse position is used.
    /// </summary>
    Vector2 GetTouchPos()
    {
        if (Input.touchSupported && Input.touchCount > 0)
        {
            return Input.touches[0].position;
        }
        else
        {
            return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
    }

    /// <summary>
    /// Measured in the input manager's relative mouse position, not in raw screen pixels. A missing
    /// or dead cart never counts.
    /// </summary>
    bool IsTouchOverMyCart()
    {
        if (myCart == null || myCart.IsDead)
        {
            return false;
        }

        Vector2 mousePos = GameManagers.Instance.InputManager.MousePosRelative;

        return Vector2.Distance(myCart.Head.Pos(), mousePos) < 90.0f;
    }

    bool IsTouch()
    {
        return Input.touchCount > 0 || Input.GetMouseButton(0);
    }

    public bool IsLockstepAdvancing { get { return isDTHold; } }

    /// <summary>
    /// With no down zone set, the rect is empty, so this returns false.
    /// </summary>
    public bool IsTouchPosInTouchZoneDown()
    {
        return isDown && r_touchZoneDown.Contains(touchPos);
    }

    /// <summary>
    /// The parent is shifted by half the screen so that positions measured from the bottom-left can
    /// be set directly as local positions. Trigger alpha is 0.7 when the trigger is on and under
    /// the finger, 0.2 when it is only on, and 0.04 otherwise.
    /// </summary>
    void Debug_DrawTriggerImages()
    {
        if (is_triggerIcons == null)
        {
            return;
        }

        is_triggerIcons[0].transform.parent.localPosition = new Vector3(
            -Screen.width * 0.5f,
            -Screen.height * 0.5f);

        int index = 0;
        is_triggerIcons[index++].transform.localPosition = joystickCenter;
        is_triggerIcons[index].transform.localPosition = joystickCenter;
        is_triggerIcons[index++].rectTransform.sizeDelta = new Vector2(JoystickRadius * 2, JoystickRadius * 2);
        is_triggerIcons[index++].transform.localPosition = touchPos;

        // Triggers beyond the image array are not drawn, and leftover images are hidden below.
        foreach (VirtualJoystickStreetSwitchTrigger trigger in triggers.Values)
        {
            if (index >= is_triggerIcons.Length)
            {
                break;
            }

            is_triggerIcons[index].enabled = true;

            float alpha;
            if (trigger.IsOnAndIsOver(myCart, touchPos))
            {
                alpha = 0.7f;
            }
            else if (trigger.IsOn(myCart))
            {
                alpha = 0.2f;
            }
            else
            {
                alpha = 0.04f;
            }

            GameUtils.SetUIGraphicAlpha(is_triggerIcons[index], alpha);
            is_triggerIcons[index].transform.localPosition = trigger.PosScreen;
            GameUtils.SizeUIGraphic(is_triggerIcons[index], trigger.Radius * 2, trigger.Radius * 2);
            index++;
        }

        for (int i = index; i < is_triggerIcons.Length; i++)
        {
            is_triggerIcons[i].enabled = false;
        }
    }

    void ResetTriggers()
    {
        triggers = new Dictionary<string, VirtualJoystickStreetSwitchTrigger>();
    }

    /// <summary>
    /// Moves the center under the finger, so the axes start again from zero.
    /// </summary>
    public void ResetCenter()
    {
        joystickCenter = touchPos;
    }

    /// <summary>
    /// With the limit on, a press must start in the bottom 40% of the screen and may move up to 55%
    /// before it counts as a release. With the limit off, both rects are empty, which Update reads
    /// as no limit.
    /// </summary>
    public void SetTouchZoneRect(bool isLimitedToBottomOfScreen)
    {
        if (isLimitedToBottomOfScreen)
        {
            r_touchZone = new Rect(
                0,
                0,
                Screen.width,
                Screen.height * 0.55f);

            r_touchZoneDown = new Rect(
                0,
                0,
                Screen.width,
                Screen.height * 0.4f);
        }
        else
        {
            r_touchZone = new Rect();
            r_touchZoneDown = new Rect();
        }
    }

    public void Update()
    {
        // Reset each frame, so the axes are nonzero only on frames where a held finger is
        // processed.
        joystickAxes = Vector2.zero;
        touchPos = GetTouchPos();

        if (isEnabled)
        {
            bool hasTouch = IsTouch();
            // Press edges come from comparing this frame's press with isDown from the previous
            // frame.
            bool isTouchDown = hasTouch && !isDown;
            bool isTouchUp = !hasTouch && isDown;
            bool isTouchHold = hasTouch;

            if (isTouchDown)
            {
                // A press that starts outside the down zone is dropped. isDown stays false, so
                // every later frame of that press is checked again as a new press.
                if (r_touchZoneDown.size.x != 0 && !r_touchZoneDown.Contains(touchPos))
                {
                    isTouchDown = false;
                    isTouchUp = false;
                    isTouchHold = false;

                    GameManagers.Instance.EventManager.OnUserFingerOutsideVJTouchZone(touchPos);
                }
            }

            if (isTouchHold)
            {
                // Dragging out of the wider zone acts as a release. On later frames, the same
                // finger must come back inside the down zone to start a new press.
                if (r_touchZone.size.x != 0 && !r_touchZone.Contains(touchPos))
                {
                    isTouchDown = false;
                    isTouchUp = true;
                    isTouchHold = false;

                    GameManagers.Instance.EventManager.OnUserFingerOutsideVJTouchZone(touchPos);
                }
            }

            if (isTouchDown)
            {
                OnTouchDown();
            }
            else if (isTouchUp)
            {
                OnTouchUp();
            }
            else if (isTouchHold)
            {
                OnTouchHeld();
            }
        }

        // This runs after OnTouchHeld, so the zeroing overrides axes already computed. With the 52
        // threshold, a 30 px drag stays at zero; at 53 px the center jumps under the finger and
        // the axes grow from rest.
        if (axesInhibitionThreshold != 0)
        {
            if (Vector2.Distance(touchPos, touchPosDown) < axesInhibitionThreshold)
            {
                joystickAxes = Vector2.zero;
            }
            else
            {
                axesInhibitionThreshold = 0;
                ResetCenter();
                joystickAxes = Vector2.zero;
            }
        }
    }

    void OnTouchHeld()
    {
        KeepCenterTetheredToTouch();

        // The y offset is center minus touch. For example, center (100,100) and touch (135,100)
        // give raw axes (0.5, 0) at medium sensitivity.
        joystickAxesRaw = new Vector2(
            touchPos.x - joystickCenter.x,
            joystickCenter.y - touchPos.y) / JoystickRadius;

        // Triggers are refreshed before UpdateHeadBestFitConnectionOverride reads them later in
        // this method.
        UpdateTriggers();

        Vector2 joystickAxesOverride = GetAxisOverride(joystickAxesRaw);
        joystickAxes = joystickAxesRaw;

        // A zero override means no snap, so the raw axes are kept.
        if (joystickAxesOverride != Vector2.zero)
        {
            joystickAxes = joystickAxesOverride;
        }

        joystickAxes = Vector2.ClampMagnitude(joystickAxes, 1);

        UpdateHeadBestFitConnectionOverride();

        Debug_DrawTriggerImages();
    }

    /// <summary>
    /// When the finger is farther than the radius, the center is pulled along the line toward the
    /// finger until it sits exactly JoystickRadius behind it. For example, center (0,0) and touch
    /// (140,0) move the center to (70,0) at medium sensitivity.
    /// </summary>
    void KeepCenterTetheredToTouch()
    {
        float dist = Vector2.Distance(touchPos, joystickCenter);
        if (dist > JoystickRadius)
        {
            float radians = Mathf.Atan2(
                touchPos.y - joystickCenter.y, 
                touchPos.x - joystickCenter.x);

            joystickCenter = touchPos - new Vector2(
                Mathf.Cos(radians) * JoystickRadius,
                Mathf.Sin(radians) * JoystickRadius);
        }
    }

    /// <summary>
    /// A cart without a head, or a dead cart, drops every trigger. Otherwise removal runs first, so
    /// a connection whose trigger was dropped can be added again in the same frame at the current
    /// finger position.
    /// </summary>
    void UpdateTriggers()
    {
        if (myCart.Head == null || myCart.IsDead)
        {
            if (triggers.Values.Count > 0)
            {
                ResetTriggers();
            }

            return;
        }

        RemoveMootTriggers();
        AddNewTriggers();
    }

    void RemoveMootTriggers()
    {
        // Keys are gathered first because the dictionary can't be changed while it is being
        // enumerated. The list is created only when something is moot.
        List<VirtualJoystickStreetSwitchTrigger> removeList = null;

        foreach (VirtualJoystickStreetSwitchTrigger trigger in triggers.Values)
        {
            if (trigger.IsMoot(myCart))
            {
                if (removeList == null)
                {
                    removeList = new List<VirtualJoystickStreetSwitchTrigger>();
                }

                removeList.Add(trigger);
            }
        }

        if (removeList != null)
        {
            for (int i = 0; i < removeList.Count; i++)
            {
                triggers.Remove(removeList[i].DictionaryKey);
            }
        }
    }

    /// <summary>
    /// Each connection of the head's street is tried in both directions. A new trigger is placed
    /// around the current touch position, so it stays where the finger was when the connection came
    /// into range.
    /// </summary>
    void AddNewTriggers()
    {
        foreach (StreetConnection connection in myCart.Head.Street.connections)
        {
            int dir = -1;
            if (CanAddTrigger(connection, dir))
            {
                string key = GetTriggerKey(connection, dir);
                triggers.Add(
                    key,
                    new VirtualJoystickStreetSwitchTrigger(
                        connection, 
                        dir, 
                        key,
                        touchPos));
            }

            dir = 1;
            if (CanAddTrigger(connection, dir))
            {
                string key = GetTriggerKey(connection, dir);
                triggers.Add(
                    key,
                    new VirtualJoystickStreetSwitchTrigger(
                        connection, 
                        dir, 
                        key,
                        touchPos));
            }
        }
    }

    bool AlreadyHaveTrigger(StreetConnection connection, int dir)
    {
        return triggers.ContainsKey(GetTriggerKey(connection, dir));
    }

    /// <summary>
    /// Rejects duplicates, connections flagged IsSelfSame, connections beyond the cart's
    /// ConnectionDesireRadius, streets the cart may not enter, and directions that would run off
    /// the far street's end.
    /// </summary>
    bool CanAddTrigger(StreetConnection connection, int dir)
    {
        if (AlreadyHaveTrigger(connection, dir))
        {
            return false;
        }

        if (connection.IsSelfSame)
        {
            return false;
        }

        float dist = Vector2.Distance(connection.PosWorld(), myCart.Head.PosWorld());
        if (dist > myCart.ConnectionDesireRadius)
        {
            return false;
        }

        if (!connection.OtherStreet.IsCartAllowedOnMe(myCart))
        {
            return false;
        }

        // Other end of connection is a dead - end
        if ((dir == -1 && connection.OtherLoc <= 0.01f) ||
            (dir == 1 && connection.OtherLoc >= 0.99f))
        {
            // For example, dir 1 at OtherLoc 0.995 is rejected, while 0.98 is kept.
            return false;
        }

        // Endlocation is a one - way leading elsewhere
        if (connection.OtherStreet is OneWayStreet && !(connection.OtherStreet as OneWayStreet).CanCartEnterFromLoc(connection.OtherLoc))
        {
            // One-way streets are checked only for whether the cart can enter at the connection's
            // location on that street.
            return false;
        }

        return true;
    }

    /// <summary>
    /// If several triggers are under the finger, the last one enumerated wins. With none, null and
    /// 0 are sent, which leaves the cart with no override.
    /// </summary>
    void UpdateHeadBestFitConnectionOverride()
    {
        StreetConnection bestConnection = null;
        int bestDir = 0;

        foreach (VirtualJoystickStreetSwitchTrigger trigger in triggers.Values)
        {
            if (trigger.IsOnAndIsOver(myCart, touchPos))
            {
                bestConnection = trigger.MyConnection;
                bestDir = trigger.Dir;
            }
        }

        myCart.SetHeadBestFitConnectionOverride(bestConnection, bestDir);
    }

    /// <summary>
    /// Snaps only when the cart is alive and has no best-fit connection. The direction-insensitive
    /// difference decides whether to snap, and the signed difference picks which way along the
    /// street. For example, street 0 and stick 150 differ by 30, so the stick snaps to 180 and
    /// keeps its length.
    /// </summary>
    Vector2 GetAxisOverride(Vector2 literalJoystickAxes)
    {
        // Snap to the current street's direction if it's near enough
        //
        if (!myCart.IsDead && 
            myCart.HeadBestFitConnection == null)
        {
            float streetAngle = myCart.Head.Street.Angle;
            float angle = LineUtils.GetAngle_Degrees(literalJoystickAxes);
            float diff = Mathf.Abs(GameMathUtils.GetDifferenceBetweenAngles180Insensitive(angle, streetAngle));

            if (diff < STREET_SNAP_ANGLE_THRESHOLD)
            {
                bool flip = Mathf.Abs(GameMathUtils.GetDifferenceBetweenAngles(angle, streetAngle)) > 90;
                float angleOverride = streetAngle + (flip ? 180 : 0);

                return LineUtils.GetVector2FromAngle_Radians(angleOverride * Mathf.Deg2Rad) * literalJoystickAxes.magnitude;
            }
        }

        return Vector2.zero;
    }

    void OnTouchDown()
    {
        isDown = true;
        axesInhibitionThreshold = 0;
        // The center and touchPosDown both start at the press point, and any earlier inhibition is
        // cleared.
        joystickCenter = touchPosDown = GetTouchPos();
        
        // Deal with tap
        //
        if (Time.time < doubleTapTimeD + 0.3f)
        {
            // Two presses less than 0.3 seconds apart count as a double tap.
            OnDoubleTap();
        }
        // Recorded after the check, so each press is compared with the one before it.
        doubleTapTimeD = Time.time;

        // A press on the cart replaces the threshold with the larger pulling one. It also clears
        // the tap time, so the next press is not taken as a double tap.
        if (IsTouchOverMyCart())
        {
            isObedientPullDown = true;
            axesInhibitionThreshold = AXES_INHIBITION_THRESHOLD_OBEDIENT_PULLING;
            doubleTapTimeD = 0;
        }
    }

    /// <summary>
    /// Release clears both hold flags and the axes and drops every trigger. With no trigger left,
    /// the override sent to the cart is null.
    /// </summary>
    void OnTouchUp()
    {
        isDown = false;

        isDTHold = false;
        isObedientPullDown = false;

        joystickAxes = joystickAxesRaw = Vector2.zero;

        ResetTriggers();

        UpdateHeadBestFitConnectionOverride();
    }

    /// <summary>
    /// isDTHold stays set until release and is what IsLockstepAdvancing reports.
    /// </summary>
    void OnDoubleTap()
    {
        isDTHold = true;
        axesInhibitionThreshold = AXES_INHIBITION_THRESHOLD_LOCKSTEP_ADVANCING;
    }
}
