/*
 * Drives an enemy cart by picking one movement mode from its build data: lockstep, chasing the
 * player, obeying pulling carts, mixing in player input, or a music-timed default. That mode then
 * decides its speed, steering force, bounce behaviour and head colour. Initialize copies the
 * EnemyData fields before it calls the base Cart initializer. The speed range is rebuilt from
 * baseSpeed on every physics step, and SerializeAsData writes the same fields back into an
 * EnemyData so the cart can be rebuilt from it.
 */
using UnityEngine;

public class Enemy : Cart, ISerializableData<CartData>
{
    private const float MAX_SPEED_OBEDIENT = 14f;

    private bool doChasePlayer;
    private bool isLockstep;
    private bool usesPlayerInput;
    private float angleToPlayer;

    private float speedMax;
    private float speedMin;

    private float obedience;

    private float playerInputUsageXtoX;
    private float playerInputUsageXtoY;
    private float playerInputUsageYtoX;
    private float playerInputUsageYtoY;

    private ObedientController obedientControllerRef;


    public override bool AlwaysDefaultPushingAngleToStreetAngle { get { return true; } }
    public override bool CanHoldPadkeys { get { return false; } }
    /// <summary>
    /// A finale friend with zero length does not bounce off other cart ends; every other enemy
    /// does.
    /// </summary>
    public override bool DoesBounceOffOtherCartEnds { get { return !IsFinaleFriend || length > 0f; } }
    public override bool DoesTYBounce { get { return !usesPlayerInput && !doChasePlayer && !IsObedient; } }
    public override bool DoesTYHalt { get { return usesPlayerInput || IsObedient; } }
    protected override bool IsAffectedByOneWayStreets { get { return !isLockstep; } }

    /// <summary>
    /// Only a finale friend hit by the Player counts as vulnerable; every other pairing returns
    /// false.
    /// </summary>
    public override bool IsVulnerable (Cart otherCart)
    {
        if(IsFinaleFriend && otherCart is Player) { return true; }
        return false;
    }


    //BuildVariables

    public bool DoChasePlayer { get { return doChasePlayer; } }
    public bool IsLockstep { get { return isLockstep; } }
    /// <summary>
    /// Any nonzero obedience, positive or negative, makes the enemy obedient; the sign only chooses
    /// between moving toward pulling carts or away from them.
    /// </summary>
    public bool IsObedient { get { return obedience != 0; } }
    public bool UsesPlayerInput { get { return usesPlayerInput; } }
    public float Obedience { get { return obedience; } }

    public float PlayerInputUsageXtoX { get { return playerInputUsageXtoX; } }
    public float PlayerInputUsageXtoY { get { return playerInputUsageXtoY; } }
    public float PlayerInputUsageYtoX { get { return playerInputUsageYtoX; } }
    public float PlayerInputUsageYtoY { get { return playerInputUsageYtoY; } }


    private Vector2 PlayerGlobalPos ()
    {
        return GameManagers.Instance.DataManager.playerGlobalPos;
    }

    /// <summary>
    /// Modes are tried in a fixed order, so lockstep wins over obedience and obedience wins over
    /// player input. The street's CartSpeedScale is only read once joints and a head exist; before
    /// that the scale stays 1.
    /// </summary>
    public override float Speed
    {
        get
        {
            float speedScale = 1f;
            if(joints != null && Head != null)
            {
                speedScale = Head.Street.CartSpeedScale;
            }

            if(isLockstep)
            {
                return LockstepController.LockstepSpeed * baseSpeed * speedScale;
            }
            else if(IsObedient)
            {
                return baseSpeed * speedScale;
            }
            else if(usesPlayerInput)
            {
                return baseSpeed * speedScale;
            }
            else if(oneWayStreetOn != null)
            {
                return baseSpeed * speedScale;
            }
            else
            {
                // Mathf.Lerp clamps its third argument to 0..1, so the speed falls from speedMax
                // toward speedMin as quarterNoteCount grows. With baseSpeed 3 and quarterNoteCount
                // 0.25, Lerp(6, 0, 0.25) = 4.5; it then takes baseSpeed's sign through
                // GameMathUtils.Sign and is scaled by the street.
                return Mathf.Lerp(speedMax, speedMin, MusicController.quarterNoteCount) * GameMathUtils.Sign(baseSpeed, true) * speedScale;
            }
        }
    }



    //----------------------------
    // INIT & CUSTOM PROPS
    //----------------------------
    public void Initialize (ObedientController _obedientControllerRef, Level _levelRef, EnemyData data)
    {
        obedientControllerRef = _obedientControllerRef;

        doChasePlayer = data.doChasePlayer;
        isLockstep = data.isLockstep;
        obedience = data.obedience;
        playerInputUsageXtoX = data.playerInputUsageXtoX;
        playerInputUsageXtoY = data.playerInputUsageXtoY;
        playerInputUsageYtoX = data.playerInputUsageYtoX;
        playerInputUsageYtoY = data.playerInputUsageYtoY;
        // This runs before base.Initialize so that usesPlayerInput, friction and
        // movementSensitivity are already set if base code consults overrides such as DoesTYBounce
        // or DoesTYHalt.
        UpdateUsesPlayerInput();

        base.Initialize(_levelRef, data);   //so it can call UpdateBaseSpeed() which expects doChasePlayer to be initialized.(needed for when base.Initialize calls Head.AddTail)

        //it gets data.baseSpeed from the base lines which use UpdateBaseSpeed() when reconstructing a cart from serialized data
        SetSpeedMinAndMaxFromBaseSpeed();

        if(!isDead)
        {
            UpdateSpriteColors();
        }

        // This is done last so the obedient tuning replaces the movementSensitivity set by
        // UpdateUsesPlayerInput; for obedience -2 the sensitivity becomes 1.
        if(IsObedient)
        {
            movementSensitivity = Mathf.Abs(obedience) * 0.5f;
            maxAngleDifferenceToDesiredConnection = 90f;
        }
    }

    /// <summary>
    /// speedMax is twice the magnitude of baseSpeed and speedMin always comes out as 0, so the
    /// music-timed speed runs from double baseSpeed down to a stop. Both values are non-negative,
    /// and Speed supplies the direction.
    /// </summary>
    private void SetSpeedMinAndMaxFromBaseSpeed ()
    {
        speedMax = Mathf.Abs(baseSpeed) * 2f;
        speedMin = Mathf.Abs(baseSpeed) * 0f;
    }

    private void UpdateUsesPlayerInput ()
    {
        // Any single nonzero mixing weight counts as using player input. The friction 0.82 and
        // sensitivity 1.2 tuning is written only when the flag comes out true.
        usesPlayerInput = playerInputUsageXtoX != 0f || playerInputUsageXtoY != 0f || playerInputUsageYtoX != 0f || playerInputUsageYtoY != 0f;
        if(usesPlayerInput)
        {
            friction = 0.82f;
            movementSensitivity = 1.2f;
        }
    }

    private void UpdateSpriteColors ()
    {
        // Picks one head colour by mode priority: obedient, then chase, then lockstep, then player
        // input, then default. For a finale friend the chosen colour is then converted by
        // Colors.GetFinaleFriendVersionOfColor.
        if(cartBody != null)
        {
            if(IsObedient)
            {
                cartBody.SetColors(Colors.ENEMY_HEAD_LINE_COLOR_OBEDIENT);
            }
            else if(doChasePlayer)
            {
                cartBody.SetColors(Colors.ENEMY_HEAD_LINE_COLOR_CHASE);
            }
            else if(isLockstep)
            {
                cartBody.SetColors(Colors.ENEMY_HEAD_LINE_COLOR_LOCKSTEP);
            }
            else if(usesPlayerInput)
            {
                cartBody.SetColors(Colors.ENEMY_HEAD_LINE_COLOR_USES_PLAYER_INPUT);
            }
            else
            {
                cartBody.SetColors(Colors.ENEMY_HEAD_LINE_COLOR);
            }

            if(IsFinaleFriend)
            {
                cartBody.SetColors(Colors.GetFinaleFriendVersionOfColor(cartBody.HeadColor));
            }
        }
    }

    /// <summary>
    /// UpdateSpriteColors runs before UpdateUsesPlayerInput, so the colour picked here uses the
    /// usesPlayerInput value from before this change.
    /// </summary>
    public override void OnPropertyChanged ()
    {
        SetSpeedMinAndMaxFromBaseSpeed();
        UpdateSpriteColors();
        UpdateUsesPlayerInput();

        base.OnPropertyChanged();
    }



    //----------------------------
    // INPUT & VEL
    //----------------------------
    protected override void FixedUpdate ()
    {
        // Rebuilt every step so speedMax and speedMin follow any change baseSpeed received since
        // the last step.
        SetSpeedMinAndMaxFromBaseSpeed();
        base.FixedUpdate();
    }

    protected override void UpdateBaseSpeed ()
    {
        base.UpdateBaseSpeed();

        if(IsObedient)
        {
            // Obedient enemies are capped at ±14: a base speed of 20 becomes 14, and -20 becomes
            // -14.
            if(baseSpeed > MAX_SPEED_OBEDIENT) { baseSpeed = MAX_SPEED_OBEDIENT; }
            else if(baseSpeed < -MAX_SPEED_OBEDIENT) { baseSpeed = -MAX_SPEED_OBEDIENT; }
        }
    }


    protected override void UpdateInputForce ()
    {
        if(Head == null) { return; }

        // Computed every step in every mode, but only the chase branch reads it.
        angleToPlayer = Mathf.Atan2(PlayerGlobalPos().y - Head.GlobalPos().y, PlayerGlobalPos().x - Head.GlobalPos().x);

        // A lockstep enemy leaves inputForce as it was, and so does an enemy that matches none of
        // the branches.
        if(IsLockstep && Head != null && levelRef.PlayerRef != null && levelRef.PlayerRef.Head != null)
        {
        }
        else if(doChasePlayer)
        {
            inputForce.x = Mathf.Cos(angleToPlayer);
            // The y component is the negated sine, so the force's y axis points opposite to the
            // global-position y used to compute the angle.
            inputForce.y = -Mathf.Sin(angleToPlayer);
        }
        else if(IsObedient && Head != null && Head.Street.Body.LightUpState != LightUpStates.OFF)
        {
            inputForce = Vector2.zero;

            // Adds one unit vector per pulling cart. Carts in the same direction add up (two give
            // magnitude 2), carts in opposite directions cancel, and with no pulling carts the
            // force stays zero.
            for (int i = 0; i < obedientControllerRef.CartsPullingObedients.Count; i ++)
            {
                Vector2 pullingObedientPos = obedientControllerRef.CartsPullingObedients[i].GlobalPos;
                float angleToA = Mathf.Atan2(pullingObedientPos.y - Head.GlobalPos().y, pullingObedientPos.x - Head.GlobalPos().x);
                inputForce.x += Mathf.Cos(angleToA);
                inputForce.y += -Mathf.Sin(angleToA);
            }

            if(obedience < 0f)
            {
                // Negative obedience turns the pull into a push away from the pulling carts.
                inputForce *= -1;
            }
        }
    }


    /// <summary>
    /// Copies the base fields one by one into a new EnemyData, then appends the enemy's own fields.
    /// Any CartData field not listed here stays at its default in the result.
    /// </summary>
    public override CartData SerializeAsData ()
    {
        EnemyData cartData = new EnemyData();

        CartData baseData = base.SerializeAsData();

        cartData.baseSpeed = baseData.baseSpeed;
        cartData.camFocusType = baseData.camFocusType;
        cartData.friction = baseData.friction;
        cartData.isDead = baseData.isDead;
        cartData.isFinaleFriend = baseData.isFinaleFriend;
        cartData.inputSnapshots = baseData.inputSnapshots;
        cartData.jointDatas = baseData.jointDatas;
        cartData.length = baseData.length;
        cartData.levelRefKey = baseData.levelRefKey;
        cartData.myGuid = baseData.myGuid;
        cartData.numInputSnapshotsToTruncateFrom = baseData.numInputSnapshotsToTruncateFrom;
        cartData.numInputSnapshotsToTruncateTo = baseData.numInputSnapshotsToTruncateTo;

        cartData.doChasePlayer = doChasePlayer;
        cartData.isLockstep = isLockstep;
        cartData.obedience = obedience;
        cartData.playerInputUsageXtoX = playerInputUsageXtoX;
        cartData.playerInputUsageXtoY = playerInputUsageXtoY;
        cartData.playerInputUsageYtoX = playerInputUsageYtoX;
        cartData.playerInputUsageYtoY = playerInputUsageYtoY;

        return cartData;
    }
    protected override void OnDestroy ()
    {
        base.OnDestroy();
    }
}
