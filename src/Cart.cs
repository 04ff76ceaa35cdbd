using UnityEngine;
using System.Collections.Generic;

public class Cart : Prop, ISerializableData<CartData>
{
    private const float TIME_DELAY_TO_DEFAULT_PUSHING_ANGLE_TO_STREET_ANGLE = 0.5f;


//****PUBLIC VARIABLE DECLARATIONS****

    //Overridable Values
    public virtual float ConnectionDesireRadius { get { return 40.0f; } }
    public virtual bool AlwaysDefaultPushingAngleToStreetAngle { get { return false; } }
    public virtual bool CanCollectStars { get { return false; } }
    public virtual bool DoesBounceOffOtherCartEnds { get { return true; } }
    public virtual bool DoesTYBounce { get { return false; } }
    public virtual bool DoesTYHalt { get { return false; } }
    public virtual bool DoHaltSpeedWhenPushIntoBounce { get { return false; } }
    protected virtual float PushingAngleRaw { get { return pushingAngle; } }
    public virtual float JointRadius { get { return 8.0f; } }
    public virtual float MaxAngleDifferenceToDesiredConnection { get { return maxAngleDifferenceToDesiredConnection; } }
    protected virtual float TyHaltPerpThreshold { get { return 1.0f; } }
    protected virtual bool IsAffectedByOneWayStreets { get { return true; } }

    //Overridable Functions
    public virtual bool IsVulnerable(Cart otherCart) { return false; }

    //public properties
    public bool IsFinaleFriend { get { return isFinaleFriend; } }
    private bool isHeadLocLocked() { return lengtherExchangingWithHead != null; }
    private bool isTailLocLocked() { return lengtherExchangingWithTail != null; }
    public bool IsRecordingInputSnapshots { get { return isRecordingInputSnapshots; } }
    protected bool IsStandingStill()
    {
        return inputForce == Vector2.zero
            && Mathf.Abs(baseSpeed) < 0.0001f;
    }
    public bool IsObedientPulling { get { return isObedientPulling; } }
    public bool IsObedientPushing { get { return isObedientPushing; } }
    protected virtual bool HasVirtualJoystickAndItIsDown { get { return false; } }
    public List<CartData> MySnapshotDatasWhenExitedSegueStreets { get { return mySnapshotDatasWhenExitedSegueStreets; } }

    //public variables
    public float Friction { get { return friction; } }
    public virtual float MovementSensitivity { get { return movementSensitivity; } }

    public Vector2 HeadPos()
    {
        if (Head == null)
            return Pos;

        return Head.Pos();
    }
    public Vector2 AppliedInputForce { get { return appliedInputForce; } }
    public Vector2 InputForce { get { return inputForce; } }
    public bool IsDead { get { return isDead; } }
    public System.Guid MyGuid { get { return myGuid; } }
    public Joint Head { get { if (joints.Count == 0) { return null; } return joints[0]; } }
    public Joint Neck { get { if (joints.Count <= 1) { return null; } return joints[1]; } }
    public Joint Neck2 { get { if (joints.Count <= 2) { return null; } return joints[2]; } }
    public Joint Hip { get { return joints[joints.Count - 2]; } }
    public Joint Tail { get { return joints[joints.Count - 1]; } }
    public Color HeadColor { get { return cartBody.HeadColor; } }
    public Color BodyLineColor { get { return cartBody.BodyLineColor; } }
    public float Length { get { return length; } }
    public float PushingAngle { get { return pushingAngle; } }
    public float BaseSpeed { get { return baseSpeed; } set { baseSpeed = value; } }
    public float TimeSinceKilled { get { return timeSinceDied; } }
    protected virtual float fTSFixed { get { return Time.deltaTime * GameVisualProperties.WorldTimeScaleFixed; } }
    public List<CartInputSnapshot> InputSnapshots { get { return inputSnapshots; } }
    public Lengther LengtherExchangingWithHead { get { return lengtherExchangingWithHead; } }
    public Lengther LengtherExchangingWithTail { get { return lengtherExchangingWithTail; } }
    public Padkey PadkeyHolding { get { return padkeyHolding; } }
    public Prop PropThatKilledMe { get { return propThatKilledMe; } }
    public int PadkeyHoldingChannel { get { if (padkeyHolding == null) { return -1; } return padkeyHolding.Channel; } }
    public OneWayStreet OneWayStreetOn { get { return oneWayStreetOn; } }
    public StreetConnection HeadBestFitConnection { get { return headBestFitConnection; } }
    public virtual float Speed { get { return baseSpeed; } }
    public int SpeedSign { get { return GameMathUtils.Sign(Speed, true); } }
    public virtual bool CanHoldPadkeys { get { return false; } }
    public bool CanTakePadkey(Padkey thisPadkey) { return CanHoldPadkeys && padkeyHolding == null; }
    public bool IsPushingRawTowardsConnection(StreetConnection connection)
    {
        bool flippedTowardsHip = Mathf.Abs(GameMathUtils.GetDifferenceBetweenAngles(PushingAngleRaw, Head.Street.Angle)) > 90.0f;
        int pushSignFlipper = flippedTowardsHip ? -1 : 1;
        return GameMathUtils.Sign(connection.Loc - Head.LocCenter, true) == pushSignFlipper;
    }


//****PROTECTED AND PRIVATE VARIABLE DECLARATIONS****

    //SERIALIZED
    [SerializeField] protected CartBody cartBody;
    [SerializeField] private AudioClip blowUpSfx;

    //NON-SERIALIZED
    private bool didUseSpeedThisFrame = false;
    private bool didTailBounceOffLocThisFrame = false;
    private bool doBlowUpAfterUpdate = false;
    public List<Joint> joints;
    protected bool isDead = false;

    protected float friction = 1.0f;

    protected bool isFinaleFriend = false;
    protected bool isObedientPulling = false;
    protected bool isObedientPushing = false;
    private bool pisObedientPulling = false;
    private bool isRecordingInputSnapshots = false;
    protected List<CartData> mySnapshotDatasWhenExitedSegueStreets;

    protected float baseSpeed = 0.0f;
    protected float length;
    protected float maxAngleDifferenceToDesiredConnection = 90.0f;
    protected float movementSensitivity;
    protected float pushingAngle = 0.0f;
    private float timeSinceDied = 0.0f;
    private float timeWhenCanDefaultPushingAngleToStreetAngle = 0.0f;
    protected System.Guid myGuid = new System.Guid();
    protected int numInputSnapshotsToTruncateFrom;
    protected int numInputSnapshotsToTruncateTo;
    private int debug_numTimesCalledUpdateHeadSegmentIndexesThisFrame = 0;
    private int debug_numTimesCalledUpdateTailLocThisFrame = 0;

    protected Vector2 inputForce = new Vector2();
    protected Vector2 appliedInputForce = new Vector2();
    protected List<CartInputSnapshot> inputSnapshots;

    protected Lengther lengtherExchangingWithHead;
    protected Lengther lengtherExchangingWithTail;
    protected OneWayStreet oneWayStreetOn;
    protected Padkey padkeyHolding;
    private Prop propThatKilledMe;
 

//****CACHED COMPONENTS****

    //Other References
    private Street headBestFitStreet;
    private int headBestFitDirection;
    private int headBestFitDirectionOverride;
    private StreetConnection headBestFitConnection;
    private StreetConnection headBestFitConnectionOverride;


//****PUBLIC FUNCTIONS****

    private System.Guid GenerateMyDefaultGuid()
    {
        if (this is Player)
            return Player.HackGetPlayerADefaultGuid((this as Player).PlayerIndex);

        return System.Guid.NewGuid();
    }
    public virtual void Initialize(Level _levelRef, CartData data)
    {
        base.Initialize(_levelRef);
        baseSpeed = data.baseSpeed;
        friction = data.friction;
        length = data.length;
        isDead = data.isDead;
        SetCamFocusType(data.camFocusType);
        isFinaleFriend = data.isFinaleFriend;
        numInputSnapshotsToTruncateFrom = data.numInputSnapshotsToTruncateFrom;
        numInputSnapshotsToTruncateTo = data.numInputSnapshotsToTruncateTo;

        if (data.inputSnapshots != null)
            inputSnapshots = new List<CartInputSnapshot>(data.inputSnapshots);
        else
            inputSnapshots = new List<CartInputSnapshot>();

        if (data.myGuid == System.Guid.Empty)
            myGuid = GenerateMyDefaultGuid();
        else
            myGuid = data.myGuid;

        inputForce = new Vector2(0.0f, 0.0f);
        appliedInputForce = new Vector2(0.0f, 0.0f);

        StopRecordingInputSnapshots();

        lengtherExchangingWithHead = null;
        lengtherExchangingWithTail = null;
        timeSinceDied = -1.0f;
        if (!isDead)
        {
            cartBody.Initialize(this, levelRef.CartLinesParentTF);
            JointData[] datas = data.jointDatas;
            if (datas == null || datas.Length == 0)
            {
                datas = new JointData[1];
                Vector2 headPos = data.pos;
                Street headStreet = StreetUtils.GetStreetClosestToLocalPoint(levelRef, headPos);
                int headStreetIndex = levelRef.streets.IndexOf(headStreet);
                float locCenter = headStreet.GetLocFromPos(headPos);
                int initDirFacing = GameMathUtils.Sign(Speed, false);
                datas[0] = new JointData(headStreetIndex, locCenter, initDirFacing, headPos + levelRef.AbsolutePos);
            }

            InitializeJoints(datas);
        }

        GameManagers.Instance.EventManager.OnCartInitialized(this);
    }
    public void InitializeJoints(JointData[] jointDatas)
    {
        if (jointDatas == null || jointDatas.Length == 0)
            return;
        if (levelRef.streets.Count == 0)
        {
            Debug.LogError("Zoinks! " + levelRef.LevelKey + " has no streets in it! (So this cart can't initialize its joints!)");
            return;
        }

        Street initialOldHeadStreet = joints == null || Head == null ? null : Head.PStreet;
        RemoveAllJoints();
        joints = new List<Joint>();

        int headStreetIndex = jointDatas[0].streetIndex;
        if (headStreetIndex < 0 || headStreetIndex >= levelRef.streets.Count)
        {
            Debug.LogError("In InitializeJoints, jointDatas[0].streetIndex is out of bounds: " + jointDatas[0].streetIndex + ". " + levelRef.LevelKey + "  " + this);
            headStreetIndex = Mathf.Clamp(headStreetIndex, 0, levelRef.streets.Count - 1);
        }
        Street headStreet = levelRef.streets[headStreetIndex];
        float locCenter = jointDatas[0].loc;
        int dirFacing = jointDatas[0].dirFacing;
        CartUtils.AddJointAt(this, 0, null, locCenter, dirFacing);    //This will add it at Head.Street... just because SetHeadStreet(), invoked immediately after, isn't working from within AddJointAt.
        Head.SetStreet(initialOldHeadStreet, dirFacing);                                    //Don't comment this out while you set pStreet with the SetStreet.
        SetHeadStreet(headStreet);
        Head.LocCenter = locCenter;

        for (int j = 1; j < jointDatas.Length; j++)
        {
            Vector2 pos = jointDatas[j].globalPos - levelRef.WorldDataRef.CenterPos;
            Vector2 worldPos = jointDatas[j].globalPos;
            StreetIntersection atIntersection = (LevelUtils.GetStreetIntersectionAtPosWorld(levelRef.WorldRef, pos, false));

            //We might have to go add this level's streets, and then try again.
            if(atIntersection == null && j < jointDatas.Length - 1)
            {
                LevelUtils.AddAndConnectStreetsOfLevelsInPosGlobal(levelRef.WorldRef, worldPos);
                atIntersection = LevelUtils.GetStreetIntersectionAtPosWorld(levelRef.WorldRef, pos, false);
                if (atIntersection == null)
                    Debug.LogError("Yikes. We honestly can't find an intersection to put a cart's joint at. #momoneymoproblems");
            }

            if ((atIntersection == null || j == jointDatas.Length - 1))
            {
                //we're on a street
                
                //Find the street closest to this pos
                Street street;
                if (j == 1)
                    street = Head.Street;
                else
                {
                    List<Street> streetsInIntersection = LevelUtils.GetAllStreetsInIntersectionLevels(Tail.myIntersection);
                    street = StreetUtils.GetStreetClosestToPosWorld(streetsInIntersection, pos);
                }
                float strLocCenter = street.GetLocFromPosWorld(pos);
                int strDirFacing = CartUtils.GetTailDirTowardsHip(this);
                CartUtils.AddJointAt(this, joints.Count, street, strLocCenter, strDirFacing); 
            }
            else
            {
                //we're on an intersection
                if (atIntersection.JointOnMe != null)
                    CartCollisionUtils.OnCartCreatedIllegallyInsideAnotherCart(this, atIntersection.JointOnMe.CartRef);
                if (doBlowUpAfterUpdate)
                    break;

                List<Street> streetsInIntersection = LevelUtils.GetStreetsTouchingConnection(atIntersection);
                Vector2 connectionTarget = jointDatas[j + 1].globalPos - levelRef.WorldDataRef.CenterPos;
                Street initStreet = StreetUtils.GetStreetClosestToPosWorld(streetsInIntersection, connectionTarget);
                Street sourceStreet = joints[j - 1].MyConnection == null ? joints[j - 1].Street : joints[j - 1].MyConnection.Street;
                StreetConnection connection = atIntersection.GetStreetConnection(initStreet, sourceStreet, true);
                if (connection == null)
                    break;
                CartUtils.AddJointAt(this, joints.Count, connection);
            }
        }

        SetLength(length);
        ResetJointsLocerSegmentIndex();

        for (int i = 0; i < joints.Count; i++)
        {
            joints[i].PStreet = joints[i].Street;
        }

        OnNumJointsChanged();
        cartBody.OnFinishedInitializingJoints();
        NotifyStreetsOfMyJointsCreation();
    }
    public virtual void SetLength(float _length, float potentialNewTailLoc = -1f)
    {
        length = _length;

        int jointsAtStart = joints.Count;

        //make the tail
        if(length != 0f && joints.Count == 1)
        {
            if(potentialNewTailLoc == -1f)
            {
                int sign = baseSpeed >= 0 ? -1 : 1; //Slightly favoring the nonnegative dir, since that's what we do normally.
                potentialNewTailLoc = Head.LocCenter + sign * 0.001f;
            }
            int tailDir = GameMathUtils.Sign(Head.LocCenter - potentialNewTailLoc, true);
            Vector2 tailPos = Head.Street.GetPosFromLoc(potentialNewTailLoc);
            Street tailStreet = StreetUtils.GetStreetClosestToLocalPoint(levelRef, tailPos);
            float locCenter = tailStreet.GetLocFromPos(tailPos);
            CartUtils.AddJointAt(this, joints.Count, tailStreet, locCenter, tailDir);
        }
        else if(length < 0.001f && joints.Count > 1)
        {
            length = 0.0f;
            while(joints.Count > 1)
            {
                CartUtils.RemoveJoint(this, Tail);
            }
        }

        //adjust tail to make length correct
        int panicNumTimesCalled = 0;
        float lengthBetweenHeadAndTail = CartUtils.GetLengthBetweenHeadAndTail(this);
        while ((lengthBetweenHeadAndTail < length - 0.1f) && !isTailLocLocked())
        {
            UpdateTail();
            lengthBetweenHeadAndTail = CartUtils.GetLengthBetweenHeadAndTail(this);
            if (didTailBounceOffLocThisFrame)
                break;
            if (panicNumTimesCalled++ > 20)
            {
                Debug.LogError("Issue in trying to set a cart's length. " + this + "   " + levelRef.LevelKey);
                break;
            }
        }

        if(jointsAtStart != joints.Count)
            OnNumJointsChanged();
    }
    public void ResetJointsLocerSegmentIndex()
    {
        if (joints != null)
        {
            for (int i = 0; i < joints.Count; i++)
            {
                joints[i].ResetLocerSegmentIndexes();
            }
        }
    }
    public void SetLengtherExchangingWithHead(Lengther lengther)
    {
        if (lengtherExchangingWithHead == null)
        {
            lengtherExchangingWithHead = lengther;
            float locCenter = lengther.MyLocer.Loc - 0.0001f * (float)lengther.DirFacing;
            Head.LocCenter = locCenter;
            Head.UpdateLocerSegmentIndexValues();

            cartBody.OnSetLengtherExchangingWithHead();
        }
        else
            Debug.LogError("A cart's trying to set its Lengther (Head), but it's already EXCHANGING with one.");
    }
    public void SetLengtherExchangingWithTail(Lengther lengther)
    {
        if (lengtherExchangingWithTail == null)
        {
            lengtherExchangingWithTail = lengther;
            float locCenter = lengther.MyLocer.Loc - 0.0001f * (float)lengther.DirFacing;
            if (Length <= 0)
            {
                //We want a cart with a length of 0 to still have a nonzero length so we can exchange using it.
                float headTailDist = Mathf.Abs(Head.LocCenter - locCenter) * Head.Street.Length;
                lengther.CartInMeRequestLengthTransfer(headTailDist);
            }
            Tail.LocCenter = locCenter;

            cartBody.OnSetLengtherExchangingWithTail();
        }
        else
            Debug.LogError("A cart's trying to set its Lengther (Tail), but it's already EXCHANGING with one.");
    }
    public void NullifyALengtherExchangingWith(Lengther lengther)
    {
        if (lengtherExchangingWithHead == lengther)
        {
            lengtherExchangingWithHead = null;
            cartBody.OnNullifyLengtherExchangingWithHead();
        }
        else if (lengtherExchangingWithTail == lengther)
        {
            lengtherExchangingWithTail = null;
            cartBody.OnNullifyLengtherExchangingWithTail();
        }
        else
            Debug.LogError("A cart's trying to nullify a Lengther it's in, but has somehow been told to do so by... a DIFFERENT Lengther. (Crazy.)");
    }
    private void NotifyStreetsOfMyJointsCreation()
    {
        NotifyStreetsOfMyJointsCreationOrDestruction(true);
    }
    private void NotifyStreetsOfMyJointsDestruction()
    {
        NotifyStreetsOfMyJointsCreationOrDestruction(false);
    }
    private void NotifyStreetsOfMyJointsCreationOrDestruction(bool wereCreated)
    {
        if (joints == null)
            return;
        for (int i = 0; i < joints.Count - 1; i++)
        {
            Street street = null;
            if (joints[i].Street != null)
                street = joints[i].Street;
            else if (joints[i].MyConnection != null)
                street = joints[i].MyConnection.Street;

            if (street == null)
                continue;

            street.OnCartJointsCreatedOrDestroyed(joints[i], joints[i + 1], wereCreated);
        }
    }
    public void SetHeadBestFitConnectionOverride(StreetConnection _connection, int _dir)
    {
        headBestFitConnectionOverride = _connection;
        headBestFitDirectionOverride = _dir;
    }


//****PROTECTED AND PRIVATE FUNCTIONS****

    //Unity Functions
    void OnDrawGizmos()
    {
        if(joints != null)
        {
            for(int i = 0; i < joints.Count; i++)
            {
                Vector3 pos = new Vector3(joints[i].GlobalPos().x, joints[i].GlobalPos().y, 0.0f) * 0.05f;
                Gizmos.color = Color.green;
                if (joints[i].myIntersection != null)
                    Gizmos.color = Color.blue;
                Gizmos.DrawSphere(pos, 0.3f);
            }
        }
    }
    protected virtual void FixedUpdate()
    {
        if (Time.timeScale > 0.0f)
        {
            if (isDead)
            {
                timeSinceDied += Time.deltaTime;
                return;
            }

            if (Time.timeScale != 0)
            {
                debug_numTimesCalledUpdateHeadSegmentIndexesThisFrame = 0;
                debug_numTimesCalledUpdateTailLocThisFrame = 0;
                didTailBounceOffLocThisFrame = false;

                UpdateInputForce();
                CalculatePushingAngle();

                UpdateAppliedInputForceAndHeadBestFit();
                UpdateKeyDropFromInput();
                UpdateObedientPullFromInput();

                DispatchEventIfObedientPullChanged();

                MaybeAddInputSnapshot();
                MaybeTruncateInputSnapshots();

                UpdateBaseSpeed();
                UpdateHead();
                UpdateTail();
                if(doBlowUpAfterUpdate)
                    BlowUp(propThatKilledMe);
            }
        }

        cartBody.UpdateVisuals();
    }
    protected virtual void UpdateInputForce()  {}
    private void UpdateAppliedInputForceAndHeadBestFit()
    {
        if (headBestFitConnectionOverride != null)
        {
            headBestFitConnection = headBestFitConnectionOverride;
            headBestFitDirection = headBestFitDirectionOverride;
            headBestFitStreet = headBestFitConnectionOverride.OtherStreet;
        }
        else
        {
            //figure out what our new headBestFitDirection should be. Then, if it's a 0, make it the opposite of our street's already-set direction.
            headBestFitStreet = null;
            headBestFitConnection = null;
            headBestFitDirection = StreetUtils.GetDirectionFromAngle(pushingAngle, Head.Street.Angle);
            float closestAngleDifference;

            float closestAngleDistance = 99999;
            headBestFitStreet = Head.Street;
            closestAngleDifference = GameMathUtils.GetDifferenceBetweenAngles(pushingAngle, Head.Street.Angle + (headBestFitDirection < 0 ? 180 : 0));

            if ((Head.LocCenter <= 0.0f && headBestFitDirection == -1) || (Head.LocCenter >= 1.0f && headBestFitDirection == 1))
                closestAngleDifference = 99999;

            for (int i = 0; i < Head.Street.NumConnections; i++)
            {
                StreetConnection connection = Head.Street.connections[i];

                //the connection should be close enough to the head that it's in consideration for new streets it can hop onto:
                float distance = Mathf.Abs(Head.LocCenter - connection.Loc) * Head.Street.Length;
                if (distance > ConnectionDesireRadius)
                    continue;

                if (connection.MyIntersection.IsBlocked(Neck))
                    continue;

                Street newStreet = connection.OtherStreet;
                if (!newStreet.IsCartAllowedOnMe(this))
                    continue;

                //First, check if we're making the hop in either direction along this street possible.
                for (int j = -1; j <= 1; j += 2)
                {
                    bool isInvalidLoc = (j == -1 && connection.OtherLoc <= 0.01f)
                     || (j == 1 && connection.OtherLoc >= 0.99f);
                    if (isInvalidLoc)
                        continue;

                    float otherStreetAngleTowardsJ = newStreet.Angle + (j < 0 ? 180 : 0);
                    float angleDifference = GameMathUtils.GetDifferenceBetweenAngles(pushingAngle, otherStreetAngleTowardsJ);
                    if (Mathf.Abs(angleDifference) >= MaxAngleDifferenceToDesiredConnection)
                        continue;

                    bool metrics = false;
                    float distMetric = 10;

                    if (VirtualJoystick.IsEnabled && headBestFitStreet == Head.Street)
                    {
                        if (!IsPushingRawTowardsConnection(connection))
                        {
                            distMetric = 44.5f;
                        }
                    }

                    ///Sketchy Comparison
                    //Our first, "real" metric for whether we're to hop to this new street is whether it's worth switching to this street over our current one.
                    if (Mathf.Abs(closestAngleDifference) - Mathf.Abs(angleDifference) > distMetric)    
                        metrics = true;
                    //OR, we're switching back to ourselves, in which case we need to be smarter about deciding.
                    else if (Mathf.Abs(closestAngleDifference) >= Mathf.Abs(angleDifference) && distance < closestAngleDistance
                        && headBestFitStreet != Head.Street)
                        metrics = true;

                    //Lastly, if a connection has a OneWayStreet that is as of yet unconnected onto it.
                    if(connection.OtherStreet is OneWayStreet && !(connection.OtherStreet as OneWayStreet).CanCartEnterFromLoc(connection.OtherLoc))
                    {
                        metrics = false;
                    }

                    //if we pass our first two criterion--closest angle, and being close from our current street to the new street--then we're all setup to swap to this new street/connection!
                    else if (metrics)
                    {
                        headBestFitStreet = newStreet;
                        closestAngleDistance = distance;
                        headBestFitDirection = j;
                        headBestFitConnection = connection;
                        closestAngleDifference = angleDifference;
                    }
                }
            }
        }


        //Alright. Now that we have our headBestFitStreet and hopefully a new headBestFitDirection, we know what we need to do in order to calculate our applied input force.

        if (inputForce.x != 0 || inputForce.y != 0)
        {
            if (headBestFitStreet != Head.Street)
            {
                float trueLocCenter = Mathf.Max(0.00001f, 
                    Mathf.Min(0.99999f, Head.LocCenter));

                int dir = GameMathUtils.Sign(headBestFitConnection.Loc - trueLocCenter, true);
                float hipDirAngle = (Head.Street.Angle + (dir < 0 ? 180 : 0)) * LineUtils.RADS_PER_DEGREE;

                appliedInputForce = LineUtils.GetVector2FromAngle_Radians(hipDirAngle);
                appliedInputForce = Vector2.ClampMagnitude(appliedInputForce, 1.0f);
                appliedInputForce *= inputForce.magnitude;                                            //we add the magnitude separately to account for analog input
            }
            else
            {
            	//we made it! this is the street we wanted. Now, we're going to apply the input force.
                appliedInputForce = inputForce;
            }
        }
        else
        {
            appliedInputForce = inputForce;
        }
    }
    private void CalculatePushingAngle()
    {
        if(inputForce == Vector2.zero)
        {
            //If we don't have input this frame, and enough time has elapsed, we default our pushing angle to whatever direction we're facing.
            if (Time.unscaledTime >= timeWhenCanDefaultPushingAngleToStreetAngle)
                pushingAngle = Head.Street.Angle + (Speed < 0 ? 180 : 0);
        }
        else
        {
            pushingAngle = LineUtils.GetAngle_Degrees(inputForce);
            if (AlwaysDefaultPushingAngleToStreetAngle)
                timeWhenCanDefaultPushingAngleToStreetAngle = -1.0f;
            else
                timeWhenCanDefaultPushingAngleToStreetAngle = Time.unscaledTime + TIME_DELAY_TO_DEFAULT_PUSHING_ANGLE_TO_STREET_ANGLE;
        }
    }
    protected virtual void UpdateKeyDropFromInput()  {}
    protected virtual void UpdateObedientPullFromInput()  {}
    private void DispatchEventIfObedientPullChanged()
    {
        if(pisObedientPulling != isObedientPulling)
        {
            if(isObedientPulling)
            {
                GameManagers.Instance.EventManager.OnCartStartObedientPulling(this);
            }
        }
        pisObedientPulling = isObedientPulling;
    }
    private void MaybeAddInputSnapshot()
    {
        if(IsRecordingInputSnapshots)
        {
            inputSnapshots.Add(new CartInputSnapshot(inputForce, friction, ConnectionDesireRadius, 
                HasVirtualJoystickAndItIsDown, GameManagers.Instance.InputManager.GetButtonDown_DropKey(),
                isObedientPulling, levelRef.WorldRef.WorldTime, Time.deltaTime));
        }
    }
    private void MaybeTruncateInputSnapshots()
    {
        if(IsRecordingInputSnapshots)
        {
            if(inputSnapshots.Count >= numInputSnapshotsToTruncateFrom)
            {
                int truncationAmount = numInputSnapshotsToTruncateFrom - numInputSnapshotsToTruncateTo;
                inputSnapshots.RemoveRange(0, truncationAmount);

                for (int i = 0; i < mySnapshotDatasWhenExitedSegueStreets.Count; i++)
                {
                    mySnapshotDatasWhenExitedSegueStreets[i].inputSnapshots.RemoveRange(0, Mathf.Min(mySnapshotDatasWhenExitedSegueStreets[i].inputSnapshots.Count, truncationAmount));
                }

                GameManagers.Instance.EventManager.OnCartTruncatedInputSnapshots(this, truncationAmount);
            }
        }
    }
    private void UpdateHead()
    {
        didUseSpeedThisFrame = false;

        ApplyFriction();
        AdjustHeadIfNeeded();
        if (!didUseSpeedThisFrame)
            ApplySpeed();
        UpdateHeadSegmentIndexes(true, null);
        ApplyHeadFallbackStreetBounds();
    }
    protected virtual void UpdateBaseSpeed()
    {
        if (oneWayStreetOn != null && IsAffectedByOneWayStreets)
        {
            int multi = CartUtils.GetHeadStreetOWSStreetDirFlip(this, oneWayStreetOn);
            baseSpeed = oneWayStreetOn.Speed * multi;   //So, we take the OneWayStreet we're on, make us have its speed, then match its direction.
        }
        else
        {
            baseSpeed += (StreetUtils.GetForceFromInputOnStreet(Head.Street, appliedInputForce)
                * MovementSensitivity * Head.Street.CartSpeedScale * fTSFixed);
            if (HasVirtualJoystickAndItIsDown && joints.Count > 0)
            {
                baseSpeed = StreetUtils.GetForceFromInputOnStreet(Head.Street, appliedInputForce) 
                    * Head.Street.CartSpeedScale * 5.4f / Friction;
            }
        }
    }
    private void ApplySpeed()
    {
        if (!isHeadLocLocked())
            ApplySpeedToHeadLoc();
        else
            ApplySpeedToLength();
        didUseSpeedThisFrame = true;
    }
    private void ApplySpeedToHeadLoc()
    {
        float dTravelNormalized = Speed / Head.Street.Length * fTSFixed;
        Head.LocCenter += (dTravelNormalized);

        if (joints.Count == 1 && Speed != 0)
            Head.SetDirFacing(SpeedSign);

        if (lengtherExchangingWithHead != null)
            lengtherExchangingWithHead.OnCartInMeMovedHead();
        if (lengtherExchangingWithTail != null)
            lengtherExchangingWithTail.OnCartInMeMovedHead();
    }
    private void ApplySpeedToLength()
    {
        //This is a simplified version of it, but it accounts for loop-de-loop scenarios.
        float distHipTravels = Speed * CartUtils.GetHeadDirTowardsNeck(this) * fTSFixed;

        if(lengtherExchangingWithHead != null)
        {
            if (lengtherExchangingWithTail != null)
            {
                lengtherExchangingWithHead.ModifyLength(distHipTravels, false);
                lengtherExchangingWithTail.ModifyLength(-distHipTravels, false);
            }
            else
            {
                lengtherExchangingWithHead.CartInMeRequestLengthTransfer(distHipTravels);
            }
        }
        else
        {
            Debug.LogWarning("Dood, you can only call ApplySpeedToLength when our Head's in a Lengther!");
        }
    }
    private void ApplyFriction()
    {
        if (Friction != 1 && oneWayStreetOn == null)
        {
            float sketchyPow = Mathf.Pow(Friction, Mathf.Lerp(1, fTSFixed, 0.6f));
            baseSpeed *= sketchyPow;       //Make the friction less exagerrated based on our Time.timeScale.
        }
        if (Mathf.Abs(baseSpeed) < 0.0000001f)
            baseSpeed = 0;
    }
    private void AdjustHeadIfNeeded()
    {
        if (IsStandingStill())
            return;

        ApproachOrSwitchToDesiredStreet();
    }
    private void ApplyHeadFallbackStreetBounds()
    {
        if (Head.LocCenter < 0 || Head.LocCenter > 1)
        {
            if (Head.LocCenter < 0.5f)
            {
                Head.plocerSegmentIndexes[1] = Head.Street.GetLocerSegmentIndexFromLoc(0.00001f);
            }
            else
            {
                Head.plocerSegmentIndexes[1] = Head.Street.GetLocerSegmentIndexFromLoc(0.99999f);
            }
            UpdateHeadSegmentIndexes(true, null);
        }
    }
    private void ApproachOrSwitchToDesiredStreet()
    {
        if (Head == null)
            return;

        if (headBestFitStreet != Head.Street)
        {
            float distanceAway = (Head.LocCenter - headBestFitConnection.Loc) * Head.Street.Length;
            float distanceTraveling = Speed * fTSFixed;
            if (distanceAway == 0 || Mathf.Abs(distanceAway) < Mathf.Abs(distanceTraveling))    //Once we're close enough to the connection, unconditionally SNAP to the bestFitStreet.
                if (GameMathUtils.Sign(distanceAway, true) != SpeedSign)    //We don't allow going backwards onto different streets, though.
                    AttemptToMoveHeadToConnectionAndSwitchStreet(headBestFitConnection, headBestFitDirection, Mathf.Abs(distanceTraveling));
        }
    }
    private void AttemptToMoveHeadToConnectionAndSwitchStreet(StreetConnection connection, int switchDirection, float distanceToTravelTotal)
    {
        float distanceLeftToTravel = distanceToTravelTotal;                //We might take multiple steps to traverse a bunch of little streets. Every time we actually move, we should be sure to decrement this by what we moved.
        float distanceTraveling = connection.Loc - Head.LocCenter;


        if (distanceTraveling < 0) distanceTraveling -= 0.0001f;      //Make us guaranteed-switch over to the next street!
        else distanceTraveling += 0.0001f;
        Head.LocCenter += distanceTraveling;


        float locCenterBeforeUpdate = Head.LocCenter;
        UpdateHeadSegmentIndexes(false, null);

        //if we're still on the same street, attempt to switch onto the next street.
        if (Head.LocCenter == locCenterBeforeUpdate)
        {
            ////It's important to do this before the HeadSwitchStreet, because that function has the very important side effect of potentially messing with MyLocerSegmentIndex.

            distanceLeftToTravel -= Mathf.Abs(distanceTraveling) * Head.Street.Length;
            HeadSwitchStreet(connection, switchDirection);
            Head.LocCenter += distanceLeftToTravel / Head.Street.Length * SpeedSign;

            UpdateHeadSegmentIndexes(true, null);
            didUseSpeedThisFrame = true;
        }
    }
    protected virtual void HeadSwitchStreet(StreetConnection connection, int switchDirection)
    {
        bool switchedStreetIsPerpendicularTYStreet = false;

        if (DoesTYHalt)
        {
            bool oughtToSkipThisHypotheticalStreetSwitch = false;
            if (Head.LocCenter < 0.001f || Head.LocCenter > 0.999f)
            {
                if (connection.MyIntersection.NumWaysForCartHeadToExitStreet(this) > 1)
                {
                    float anglePushing = Mathf.Abs(pushingAngle - connection.OtherStreet.Angle);
                    bool isPerpendicular = Mathf.Abs(anglePushing - 90) < TyHaltPerpThreshold || Mathf.Abs(anglePushing - 270) < TyHaltPerpThreshold;
                    bool doesHalt = false;

                    if (connection.OtherLoc > 0.01f && connection.OtherLoc < 0.99f)
                        doesHalt = true;
                    else
                    {
                        if ((Head.LocCenter < 0.001f && connection.Street.AreTwoEqualBestFitConnectionsStart(this))
                            || (Head.LocCenter > 0.999f && connection.Street.AreTwoEqualBestFitConnectionsEnd(this)))
                        {
                            doesHalt = true;
                        }
                    }
                    if (doesHalt && isPerpendicular)
                    {
                        switchedStreetIsPerpendicularTYStreet = true;
                    }
                }
            }

            if (switchedStreetIsPerpendicularTYStreet)
            {
                if (connection.OtherStreet is OneWayStreet && !(Head.Street is OneWayStreet))
                    oughtToSkipThisHypotheticalStreetSwitch = true;
            }
            if (oughtToSkipThisHypotheticalStreetSwitch)
            {
                baseSpeed = 0;
                //we push our head loc to slightly before it would've switched streets as a buffer---but we must do a sanity check making sure we didn't immediately hop to the other end of the street
                if (Head.LocCenter < 0)
                    Head.LocCenter = 0;
                if (Head.LocCenter > 1)
                    Head.LocCenter = 1;
                return;
            }
        }

        Street newStreet = connection.OtherStreet;
        float distanceAway = Mathf.Abs(Head.LocCenter - connection.Loc) * Head.Street.Length;
        float switchDistanceApproxOnSameTimestep = distanceAway / newStreet.Length;            //Important for the scenario where we're immediately transitioning to the new street, 
                                                                                
        if (switchedStreetIsPerpendicularTYStreet)
        {
            switchDistanceApproxOnSameTimestep = 0.00001f;                                          //but doing so hasn't moved us past one frame's worth of overshoot.
        }

        Head.LocCenter = connection.Loc;
        UpdateHeadSegmentIndexes(false, null);      //We'll have to call UpdateHeadSegmentIndexes twice for each switch-stretes, because (we call things a little wonky to make sure Lengthers
                                                    //exchange correctly), so have to make sure we're AT that new intersection before we switch streets.
        Head.MyConnection = null;
        Head.LocCenter = connection.OtherLoc;
        SetHeadStreet(newStreet);

        //we need to double check--is our new guy switching the base speed's sign?
        if (SpeedSign != GameMathUtils.Sign(switchDirection, true))
        {
            FlipBaseSpeed(false);
        }


        //We need to make sure to avoid a premature locCenter flip, so we temporarily set the direction around the MyLocerSegmentIndexValues updates. A hairy line of code at first, but it's gotta be that way.
        float finalDesiredLocCenter = Head.LocCenter + (SpeedSign * switchDistanceApproxOnSameTimestep);
        float currLocCenter = Head.LocCenter - SpeedSign * 0.001f;
        Head.LocCenter = currLocCenter;
        Head.UpdateLocerSegmentIndexValues();
        Head.MirrorPlocerSegmentIndexValues();
        Head.LocCenter = finalDesiredLocCenter;
        if (switchedStreetIsPerpendicularTYStreet)
        {
            TYHalt();
        }

        timeWhenCanDefaultPushingAngleToStreetAngle = Time.unscaledTime;
        OnFinishHeadSwitchStreet(newStreet);                                //We MUST do this before calling updateHeadSegmentIndexes, because the INSTANT an obedient pull/push is resolved and the levelRef switches,
    }                                                                       //if we don't update our head Street's angle and stuff, we start checking a shirt-ton of stuff in the wrong REFERENCE FRAMES. *deep breath*
    protected virtual void TYHalt()
    {
        baseSpeed = 0;
    }
    protected virtual void OnFinishHeadSwitchStreet(Street street)
    {
        Head.Street.OnCartHeadEnterMe(this);
        cartBody.OnFinishHeadSwitchStreet();
    }
    protected void UpdateHeadSegmentIndexes(bool mayModifyJoints, StreetIntersection intersectionToIgnore)
    {
        if (Head == null)
            return;
        if (debug_numTimesCalledUpdateHeadSegmentIndexesThisFrame++ > 20)
        {
            Debug.LogError("Calling UpdateHeadSegmentIndexes WAY too many times in one frame! " + this);
            return;
        }

        Head.UpdateLocerSegmentIndexValues();
        for(int j = 0; j < 3; j++)
        {
            int currSegmentIndex = Head.GetLocerSegmentIndex(j);
            int prevSegmentIndex = Head.GetPlocerSegmentIndex(j);
            if(currSegmentIndex != prevSegmentIndex)
            {
                //If we crossed a bunch of locers/connections in one frame
                int thisManySegmentIndices = Mathf.Abs(currSegmentIndex - prevSegmentIndex);
                int dirTowards = GameMathUtils.Sign(currSegmentIndex - prevSegmentIndex, false);

                for (int k = 0; k < thisManySegmentIndices; k ++)
                {
                    int phantomIndex = prevSegmentIndex + k * dirTowards + (dirTowards < 0 ? -1 : 0);       //All this to handle both when we're moving down or up, no biggie!
                    Locer locer = Head.Street.GetLocer(phantomIndex);
                    if (locer == null)
                        continue;

                    if (locer is StreetConnection)
                    {
                        //If the thing we're running into is a StreetConnection, it's CRITICAL we start checking the whole adjacent intersection.
                        StreetConnection connection = locer as StreetConnection;
                        StreetIntersection intersection = connection.MyIntersection;

                        if (intersectionToIgnore == intersection)
                            continue;

                        bool doPass = !intersection.IsBlocked(Neck);

                        StreetConnection myConnectionUsed = null;
                        float headLoc = Head.GetLoc(j);
                        if (headLoc <= 0.0f && intersection.HasConnection(Head.Street, 0)
                                || headLoc >= 1.0f && intersection.HasConnection(Head.Street, 1))
                        {
                            //Below we're actually setting the ConnectionName field to whatever connection is applicable if we're at a bestfit for a street.
                            if (headLoc < 0.5f)
                            {
                                myConnectionUsed = Head.Street.GetBestFitConnectionStart(this);
                            }
                            else
                            {
                                myConnectionUsed = Head.Street.GetBestFitConnectionEnd(this);
                            }
                            if (myConnectionUsed == null)
                                doPass = false;
                        }
                        if (doPass)
                        {
                            Street oldStreet = Head.Street;
                            HeadUnitPassAcrossIntersection(j, intersection, myConnectionUsed, mayModifyJoints);

                            //If we're at at END of an intersection, we should retroactively check the intersection again, but only after we've sort of crossed the entire thing.
                            for (; k + 1 < thisManySegmentIndices; k++)
                            {
                                Locer locer2 = Head.Street.GetLocer(prevSegmentIndex + (k + 1) * dirTowards + (dirTowards < 0 ? -1 : 0));
                                if (locer2 == null)
                                    break;
                                if (!(locer2 is StreetConnection))
                                    break;
                                if ((locer2 as StreetConnection).MyIntersection != intersection)
                                    break;
                            }
                            if (oldStreet != Head.Street)
                            {
                                UpdateHeadSegmentIndexes(mayModifyJoints, intersection);
                                return;
                            }
                        }
                        else
                        {
                            //This means that we can't pass through the adjacent intersection we just found. We should be able to treat it as if it were a locer now.
                            //Furthermore, we should use the newly introduced bounceAfterReachingLoc for the loc we bounce off of.
                            HeadUnitBounceOffLocer(j, locer, -dirTowards);
                            break;
                        }
                    }
                    else if(locer.IsPassableInDir(dirTowards))
                    {
                        HeadUnitPassAcrossLocer(j, locer);
                    }
                    else
                    {
                        HeadUnitBounceOffLocer(j, locer, -dirTowards);
                        break;
                    }
                }
            }
        }

        Head.MirrorPlocerSegmentIndexValues();
        Head.Street.CheckAndResolveCollisionsWithJoint(Head);
    }
    private void HeadUnitPassAcrossIntersection(int unitIndex, StreetIntersection thisIntersection, StreetConnection bfc, bool mayModifyJoints)
    {		
        if (unitIndex == 1)		//Indices can only be 0, 1, and 2, so this weird "if" allows us to bail early in certain cases for Head and Tail. Kind of hacky code, but scalable if we ever choose to have more heck joints (like accommodating many more types of carts.)
        {
            if(mayModifyJoints)
            {
                if(bfc != null)
                {
                    HeadSwitchStreet(bfc, StreetUtils.GetBestFitDirection(bfc, pushingAngle));
                }
                if (joints.Count > 1)
                {
                    if (Neck.myIntersection == thisIntersection)
                    {
                        //This means that we're backing off of our little adventure onto a di'nary path, and we have ourselves in a position where we can remove our neck.
                        
                        bool passedIntersectionCompletely = false;
                        if (Head.Street == Neck2.Street || Head.Street.DoesHaveConnectionOfIntersection(Neck2.myIntersection))
                        {
                            float locCenter2 = Head.Street.GetLocFromPosWorld(Neck2.PosWorld());
                            float ourCurrLocCenter = Mathf.Clamp(Head.LocCenter, 0.00001f, 0.999999f);
                            if (SpeedSign == GameMathUtils.Sign(locCenter2 - ourCurrLocCenter, true) || SpeedSign == 0)
                            {
                                //This means that our hop is moving us towards the core of the street, which for all intents and purposes means that we're well past Neck.myConnection.
                                int lastOutDir = GameMathUtils.Sign(Neck.MyConnection.Loc - Head.LocCenter, false);
                                int nextInDir = GameMathUtils.Sign(locCenter2 - Neck.MyConnection.Loc, false);
                                if (lastOutDir != nextInDir)
                                    passedIntersectionCompletely = true;
                            }
                        }
                        if (passedIntersectionCompletely)
                        {
                            RemoveNeck();
                        }
                        else
                        {
                            //update neck
                            StreetConnection currConnection = Neck.MyConnection;
                            StreetConnection newConnection = Neck.myIntersection.GetStreetConnection(Neck.MyConnection.Street, Head.Street, true);

                            cartBody.UnspawnCartBodyVertexAtIntersection(currConnection.MyIntersection);

                            if (newConnection != null)
                            {
                                Neck.MyConnection = newConnection;

                                //update visuals
                                if(newConnection.IsAngledVertex())
                                    cartBody.SpawnCartBodyVertexAtNeck();
                            }
                        }
                    }
                    else
                    {
                        Street sourceStreet = Neck.Street == null ? Neck.MyConnection.OtherStreet : Neck.Street;
                        Street destinationStreet = Head.Street;
                        StreetConnection newConnectionForNeck = thisIntersection.GetStreetConnection(sourceStreet, destinationStreet, false);
                        if(newConnectionForNeck != null)
                        {
                            if (Head.PStreet != Head.Street || CartUtils.IsCartOverStreetLoc(this, newConnectionForNeck.Street, newConnectionForNeck.Loc))
                                AddNeck(newConnectionForNeck);
                        }
                    }
                }

                thisIntersection.connections[0].OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(this, true, unitIndex, true);
            }
        }
    }
    protected void HeadUnitBounceOffLocer(int unitIndex, Locer locer, int bounceDir)
    {
        HeadUnitBounceOffLoc(unitIndex, locer.Loc, bounceDir);
        locer.OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(this, true, unitIndex, false);
        Head.UpdateLocerSegmentIndexValues();
    }
    private void HeadUnitPassAcrossLocer(int unitIndex, Locer locer)
    {
        locer.OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(this, true, unitIndex, true);
    }
    private void HeadUnitBounceOffLoc(int unitIndex, float loc, int bounceDir)
    {
        //We always flip our speed... why? Because we're guaranteed to bounce off SOME loc whenever we're runnin' into it inherently. With TYs, for instance, "bounceDir" is the
        //direction the result of a mathematical comparison. The TYS don't know or care about our speedDir, and they definitely don't know or care about the direction of the loc
        //they're bouncing off of. However, they do know that they're bouncing off of something, and so we need to flip our speed that way.
        if (SpeedSign != bounceDir)
        {
            FlipBaseSpeed(true);
        }
        float ALMOST_ZERO = 0.000001f;
        float locCenter = loc + ALMOST_ZERO * (float)bounceDir;
        Head.SetLoc(unitIndex, locCenter);

        if (DoHaltSpeedWhenPushIntoBounce)
            HaltSpeedIfPushingIntoBounce();

        cartBody.OnHeadBounceOffLoc(loc);
    }
    private void HaltSpeedIfPushingIntoBounce()
    {
        if (Head.Street is MovingStreet && (Head.Street as MovingStreet).IsMoving)
        {
            baseSpeed = 0;
        }
        if (inputForce != Vector2.zero)
        {
            float dirAngle = Head.Street.Angle + (SpeedSign < 0 ? 0 : 180);
            float angleDif = GameMathUtils.GetDifferenceBetweenAngles(pushingAngle, dirAngle);
            if (angleDif < 50.0f)
            {
                baseSpeed = 0;
            }
        }
    }
    protected virtual void SetHeadStreet(Street _street)
    {
        Street oldStreet = Head.Street;
        Level oldLevelInHead = oldStreet == null || oldStreet == null ? null : oldStreet.GetLevelRef();
        Level newLevelInHead = _street.GetLevelRef();
        transform.SetParent(newLevelInHead.ContentsGO.transform);
        Head.SetStreet(_street, Head.DirFacing);

        if(newLevelInHead != oldLevelInHead)
        {
            if (oldLevelInHead != null)
                oldLevelInHead.OnCartExitThisLevel(this);

            levelRef = newLevelInHead;
            newLevelInHead.OnCartEnterThisLevel(this, _street, oldLevelInHead);

            if (padkeyHolding != null)
                padkeyHolding.OnCartHoldingMeChangeLevel(newLevelInHead);
        }

        if(oldStreet is SegueStreet && !(_street is SegueStreet))
        {
            OnExitedSegueStreetToNonSegueStreet();
        }
        UpdateOneWayStreetOn();
    }
    protected virtual void OnExitedSegueStreetToNonSegueStreet()
    {
        if(isRecordingInputSnapshots)
        {
            mySnapshotDatasWhenExitedSegueStreets.Add(SerializeAsData());
            Debug.Log(Time.frameCount + "   Source cart TOOOK snapshot! " + inputSnapshots.Count);
        }
    }
    public void OnEchoRecordingMeUseMySnapshotDataWhenExitedSegueStreet(int snapshotUsedIndex)
    {
        for(int i = 0; i <= snapshotUsedIndex; i++)
        {
            mySnapshotDatasWhenExitedSegueStreets.RemoveAt(0);
        }
    }
    private void UpdateOneWayStreetOn()
    {
        oneWayStreetOn = null;
        for (int i = 0; i < joints.Count; i++)
        {
            if (joints[i].Street != null && joints[i].Street is OneWayStreet)
                oneWayStreetOn = joints[i].Street as OneWayStreet;
            else if (joints[i].MyConnection != null && joints[i].MyConnection.Street is OneWayStreet)
                oneWayStreetOn = joints[i].MyConnection.Street as OneWayStreet;
        }
    }
    private void UpdateTail()
    {
        if (joints.Count < 2)
        {
            //Tail can't exist without at least two joints, so return NOW before we do any string-checking stuff. The goal of all this life is life.
            return;
        }

        if(Tail.MyConnection != null)
        {
            //Scrap this really dysfunctional tail, and just add one immediately. Don't decrement the locCenter this frame, though!
            CartUtils.RemoveJoint(this, Tail);
            OnNumJointsChanged();
            return;
        }
        if (!isTailLocLocked())
        {
            UpdateTailLoc();
            UpdateTailSegmentIndexes();
            ApplyTailFallbackStreetBounds();
        }
    }
    private void UpdateTailLoc()
    {
        //We have this whole suite of debug so we can avoid looping infinitely ever.
        if (debug_numTimesCalledUpdateTailLocThisFrame++ > 20)
        {
            Debug.LogError("Calling UpdateTailLoc WAY too many times in one frame! " + this);
            return;
        }
        if (joints.Count < 2)
            return;

        //we return right away if our current length dists are roughly accurate
        float distError = CartUtils.GetLengthBetweenHeadAndTail(this) - length;
        if (Mathf.Abs(distError) < 0.0001f)
            return;

        //If this if statement is false, our lengths are way off! We want to adjust our tail loc by the error so it fits in more.
        if (distError < 0)
        {
            //if we're too short, we should set our tail loc such that it's vertically aligned to our Hip's around the Tail's street's midpoint. (If we're not directly above/below it, grow tail towards the hip until we are.)
            float goalHipLoc = CartUtils.GetHipLocCenterOnTailStreet(this);
            if (Tail.LocCenter >= goalHipLoc || Tail.LocCenter <= 0) //(These conditions, as they are, are colloquially described as "weird and awkward." Really, we should check if _Tail's dir towards its hip is the _same as the dir from MyLengther to MyIntersection.)
            {
                Tail.LocCenter += (-distError / Tail.Street.Length);
            }
            else if (Tail.LocCenter <= goalHipLoc || Tail.LocCenter >= 1)
            {
                Tail.LocCenter -= (-distError / Tail.Street.Length);
            }
            else
            {
                Debug.LogError("Uh-oh! Unaccounted for scenario with a Cart's Tail! Cynotia-- get in here!");
                return;
            }
        }
        else if (distError > 0)
        {
            //if we're too long, we should set our tail loc such that we
            float tailHipDist = Vector2.Distance(Tail.PosWorld(), Hip.PosWorld());
            if(tailHipDist == 0)
            {
                RemoveTail();
                return;
            }
            if (Mathf.Abs(distError) > tailHipDist)
            {
                Tail.UpdateLocerSegmentIndexValues();
                Tail.MirrorPlocerSegmentIndexValues();
                MoveTailJustPastHip();
                UpdateTailSegmentIndexes();
                UpdateTailLoc();
                Tail.UpdateLocerSegmentIndexValues();
                Tail.MirrorPlocerSegmentIndexValues();
                return;
            }


            float goalHipLoc = CartUtils.GetHipLocCenterOnTailStreet(this);
            if (Tail.LocCenter > goalHipLoc)
            {
                Tail.LocCenter -= (distError / Tail.Street.Length);
            }
            else if (Tail.LocCenter < goalHipLoc)
            {
                Tail.LocCenter += (distError / Tail.Street.Length);
            }
        }
    }
    private void MoveTailJustPastHip()
    {
        float ALMOST_ZERO = 0.01f;
        float hipTailZeroPoint = CartUtils.GetHipLocCenterOnTailStreet(this);
        int tailDir = GameMathUtils.Sign(hipTailZeroPoint - Tail.LocCenter, true);
        float newTailLoc = hipTailZeroPoint + ALMOST_ZERO * tailDir;
        if (newTailLoc == hipTailZeroPoint)
        {
            if (hipTailZeroPoint <= 0)
                newTailLoc = 0 - ALMOST_ZERO;
            else if (hipTailZeroPoint >= 1)
                newTailLoc = 1 + ALMOST_ZERO;
            else
                Debug.LogError("Cynotia! Check out the tail code. A catch scenario has been called in an unexpected way.");
        }
        Tail.LocCenter = newTailLoc;
    }
    private void ApplyTailFallbackStreetBounds()
    {
        if (Tail.LocCenter < 0 || Tail.LocCenter > 1)
        {
            if (Tail.LocCenter < 0.5f)
            {
                Tail.plocerSegmentIndexes[1] = (Tail.Street.GetLocerSegmentIndexFromLoc(0.00001f));
            }
            else
            {
                Tail.plocerSegmentIndexes[1] = (Tail.Street.GetLocerSegmentIndexFromLoc(0.99999f));
            }
            UpdateTailSegmentIndexes();
        }
    }
    protected void UpdateTailSegmentIndexes()
    {
        if (Tail == null)
            return;

        Tail.UpdateLocerSegmentIndexValues();
        for (int j = 0; j < 3; j++)
        {
            int currSegmentIndex = Tail.GetLocerSegmentIndex(j);
            int prevSegmentIndex = Tail.GetPlocerSegmentIndex(j);
            if (currSegmentIndex != prevSegmentIndex)
            {
                //If we crossed a bunch of locers/connections in one frame
                int thisManySegmentIndices = Mathf.Abs(currSegmentIndex - prevSegmentIndex);
                int dirTowards = GameMathUtils.Sign(currSegmentIndex - prevSegmentIndex, false);

                for (int k = 0; k < thisManySegmentIndices; k++)
                {
                    int phantomIndex = prevSegmentIndex + k * dirTowards + (dirTowards < 0 ? -1 : 0);       //All this to handle both when we're moving down or up, no biggie!
                    Locer locer = Tail.Street.GetLocer(phantomIndex);
                    if (locer == null)
                        continue;

                    if (locer is StreetConnection)
                    {
                        //If the thing we're running into is a StreetConnection, it's CRITICAL we start checking the whole adjacent intersection.
                        StreetConnection connection = locer as StreetConnection;
                        StreetIntersection intersection = connection.MyIntersection;

                        bool doPass = !intersection.IsBlocked(Hip);

                        StreetConnection myConnectionUsed = null;
                        float tailLoc = Tail.GetLoc(j);
                        if (tailLoc <= 0.0f || tailLoc >= 1.0f)
                        {
                            //Below we're actually setting the ConnectionName field to whatever connection is applicable if we're at a bestfit for a street.
                            if (tailLoc < 0.5f)
                            {
                                myConnectionUsed = Tail.Street.GetBestFitConnectionStart(this);
                            }
                            else
                            {
                                myConnectionUsed = Tail.Street.GetBestFitConnectionEnd(this);
                            }
                            if (myConnectionUsed == null)
                                doPass = false;
                        }
                        if (doPass)
                        {
                            Street oldStreet = Tail.Street;
                            TailUnitPassAcrossIntersection(j, intersection, myConnectionUsed);

                            //If we're at at END of an intersection, we should retroactively check the intersection again, but only after we've sort of crossed the entire thing.
                            for (k++; k < thisManySegmentIndices; k++)
                            {
                                Locer locer2 = Tail.Street.GetLocer(phantomIndex + dirTowards);
                                if (locer2 == null)
                                    break;
                                if (!(locer2 is StreetConnection))
                                    break;
                                if ((locer2 as StreetConnection).MyIntersection != intersection)
                                    break;
                            }
                            if (oldStreet != Tail.Street)
                            {
                                return;
                            }
                        }
                        else
                        {
                            //This means that we can't pass through the adjacent intersection we just found. We should be able to treat it as if it were a locer now.
                            //Furthermore, we should use the newly introduced bounceAfterReachingLoc for the loc we bounce off of.
                            TailUnitBounceOffLocer(j, locer, -dirTowards);
                            break;
                        }
                    }
                    else
                    {
                        float prevDirCornerLoc = Tail.Street.GetLocerSegmentLocFromIndex(Mathf.Min(prevSegmentIndex, currSegmentIndex));
                        bool serpentineCaseChecker = CartUtils.IsCartOverStreetLoc(this, Tail.Street, prevDirCornerLoc);
                        if (locer.IsPassableInDir(dirTowards) || !serpentineCaseChecker)
                        {
                            TailUnitPassAcrossLocer(j, locer);
                        }
                        else
                        {
                            TailUnitBounceOffLocer(j, locer, -dirTowards);
                            break;
                        }
                    }
                }
            }
        }

        Tail.MirrorPlocerSegmentIndexValues();
    }
    private void TailUnitPassAcrossIntersection(int unitIndex, StreetIntersection thisIntersection, StreetConnection bfc)
    {
        if (unitIndex == 1 && thisIntersection != null)
        {
            if (Hip.myIntersection == thisIntersection)
            {
                //This means that we're backing off of our little adventure onto a di'nary path, and we have ourselves in a position where we can remove our neck.
                RemoveTail();
            }
            else
            {
                AddTail(thisIntersection);
            }
        }

        thisIntersection.connections[0].OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(this, false, unitIndex, true);
    }
    private void TailUnitBounceOffLocer(int unitIndex, Locer locer, int bounceDir)
    {
        TailUnitBounceOffLoc(unitIndex, locer.Loc, bounceDir);
        locer.OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(this, false, unitIndex, false);
        Tail.UpdateLocerSegmentIndexValues();
    }
    private void TailUnitPassAcrossLocer(int unitIndex, Locer locer)
    {
        locer.OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(this, false, unitIndex, true);
    }
    private void TailUnitBounceOffLoc(int unitIndex, float loc, int bounceDir)
    {
        didTailBounceOffLocThisFrame = true;
        int tailToHeadStreetAngleFlip = CartUtils.GetHeadStreetTailStreetDirFlip(this);
        int bounceDirAdjustedToHeadStreet = SpeedSign == 0 ? 1 : SpeedSign;		//Why SpeedSign() - 1? Because we safely assume that a tail's bouncing off a loc with speed is some function of headSpeed.
        if (bounceDirAdjustedToHeadStreet * tailToHeadStreetAngleFlip != bounceDir)
        {
            FlipBaseSpeed(true);
            bounceDirAdjustedToHeadStreet *= -1;                                //ALL HAIL THE GUTS
        }
        float distBetween = Mathf.Abs(loc - Tail.GetLoc(unitIndex));
        float locCenter = loc + distBetween * bounceDirAdjustedToHeadStreet * tailToHeadStreetAngleFlip;

        //In order to keep our head in sync with our length, we have to update it here.
        float pixelsUnits = Mathf.Abs(Tail.GetLoc(unitIndex) - locCenter) * Tail.Street.Length;
        float headLocUnits = pixelsUnits / Head.Street.Length;

        Tail.SetLoc(unitIndex, locCenter);
        if (!isHeadLocLocked())
        {
            int headToNeckDir = CartUtils.GetHeadDirTowardsNeck(this);
            Head.LocCenter -= (headLocUnits + 0.001f) * headToNeckDir;
            UpdateHeadSegmentIndexes(true, null);
        }
        else
        {
            lengtherExchangingWithHead.ModifyLength(-Mathf.Abs(pixelsUnits), true);
        }

        cartBody.OnTailBounceOffLoc(loc);

        if (DoHaltSpeedWhenPushIntoBounce)
            HaltSpeedIfPushingIntoBounce();
    }
    private void AddNeck(StreetConnection streetConnection)
    {
        CartUtils.AddJointAt(this, 1, streetConnection);
        if(Neck.MyConnection != null && Neck.MyConnection.IsAngledVertex())
            cartBody.SpawnCartBodyVertexAtNeck();
        OnNumJointsChanged();
    }
    private void RemoveNeck()
    {
        cartBody.UnspawnCartBodyVertexAtIntersection(Neck.MyConnection.MyIntersection);
        CartUtils.RemoveJoint(this, Neck);
        OnNumJointsChanged();
    }
    public void RemoveTail()
    {
        StreetIntersection formerHipIntersection = Hip.myIntersection;
        Street formerTailStreet = Tail.Street;

        cartBody.UnspawnCartBodyVertexAtIntersection(formerHipIntersection);
        
        Vector2 newTailTruePos = Tail.PosWorld();
        CartUtils.RemoveJoint(this, Tail);
        //If we're moving past our incoming neck, find the replacement neck!!!!!
        Street streetBetween;
        if(Hip.myIntersection == null)
        {
            streetBetween = Hip.Street;
        }
        else
        {
            streetBetween = StreetUtils.GetStreetWithIntersections(formerHipIntersection, Hip.myIntersection);
        }
        int tailDirFacing = CartUtils.GetTailDirTowardsHip(this);
        Tail.LocCenter = (streetBetween.GetLocFromPosWorld(newTailTruePos));
        Tail.SetStreet(streetBetween, tailDirFacing);
        Tail.PStreet = formerTailStreet;
        Tail.MyConnection = null;
        Tail.ResetLocerSegmentIndexes();
        OnNumJointsChanged();
        cartBody.OnFinishRemovingTail();
    }
    public void AddTail(StreetIntersection thisIntersection)
    {
        StreetConnection tailConnection;
        StreetConnection connection = thisIntersection.GetStreetConnection(Tail.Street, Tail.Street, false);
        Street pHipStreet = Tail.Street;

        if (connection != null)
        {
            float tailLocCenter = Tail.LocCenter;
            Street tailStreet = Tail.Street;
            int tailDirFacing = Tail.DirFacing;
            CartUtils.AddJointAt(this, joints.Count, tailStreet, tailLocCenter, tailDirFacing);
     

            tailConnection = thisIntersection.GetStreetConnection(tailStreet, tailStreet, true);
        }
        else
        {
            //if we have to update in the negative loc direction, we need to match the toLocNormalized to the new street!
            StreetConnection oldConnection = Tail.LocCenter < 0.5f ? Tail.Street.GetBestFitConnectionStart(this) : Tail.Street.GetBestFitConnectionEnd(this);
            float toLocNormalized = oldConnection.OtherLoc;
            int tailDirFacing = 1;
            if (toLocNormalized > 0 && toLocNormalized < 1)
            {
                tailDirFacing = -StreetUtils.GetBestFitDirection(oldConnection, float.NaN);                 //Eventually, this will be the Hip.LocCenter of our own carts.
            }
            else if(toLocNormalized <= 0)
            {
                tailDirFacing = -1;
            }
            else if(toLocNormalized >= 1)
            {
                tailDirFacing = 1;
            }

            toLocNormalized -= (tailDirFacing * 0.001f);
            CartUtils.AddJointAt(this, joints.Count, oldConnection.OtherStreet, toLocNormalized, tailDirFacing);
            tailConnection = oldConnection.OtherConnection;
        }
        Hip.MyConnection = tailConnection;
        Hip.SetStreet(null, 0);
        Hip.LocCenter = -1;
        Tail.PStreet = pHipStreet;
        Tail.MyConnection = null;
        Tail.ResetLocerSegmentIndexes();

        Tail.Street.OnCartJointsCreatedOrDestroyed(Hip, Tail, true);
        cartBody.OnFinishAddingTail();
        OnNumJointsChanged();
    }
    public virtual void OnTriggerStay2D(Collider2D col) { }
    private void FlipBaseSpeed(bool wasFromBounce)
    {
        baseSpeed *= -1;
        if (wasFromBounce)
        {
            MakeBaseSpeedSignMatchOWSOn();
        }
    }
    private void MakeBaseSpeedSignMatchOWSOn()
    {
        //Make base speed sign consistent with the OWS whenever possible
        if (oneWayStreetOn != null)
        {
            int sign = GameMathUtils.Sign(oneWayStreetOn.Speed, false);
            sign *= CartUtils.GetHeadStreetOWSStreetDirFlip(this, oneWayStreetOn);
            baseSpeed = Mathf.Abs(baseSpeed) * sign;
        }
    }
    private void OnNumJointsChanged()
    {
        UpdateOneWayStreetOn();
        cartBody.OnNumJointsChanged();
    }
    public void OnJointCollideWithAdjacentJoint(Joint myJoint, Joint collidingJoint, float locCorrectionAmount, int myResolvingDir, 
        float posCorrectionResponsibility, bool doFlipSpeed)
    {
        float newLoc = myJoint.LocCenter + locCorrectionAmount * myResolvingDir * posCorrectionResponsibility;
        if (!doFlipSpeed)
            newLoc = Mathf.Clamp(newLoc, 0f, 1f);

        if (myJoint == Head)
        {
            if (doFlipSpeed && SpeedSign != myResolvingDir)
            {
                FlipBaseSpeed(true);
            }
            Head.LocCenter = newLoc;
        }
        else if (myJoint == Tail)
        {
            int newResolvingDir = CartUtils.GetHeadStreetTailStreetDirFlip(this);
            if (doFlipSpeed && SpeedSign * newResolvingDir != myResolvingDir)
            {
                FlipBaseSpeed(true);
            }
            Tail.LocCenter = newLoc;
        }
        else
        {
            Debug.LogError("Whoa. A cart's been told its Head or Tail has collided with another joint, BUT it's been passed in a joint that's NEITHER its Head nor Tail.");
        }
    }
    public void TeleportToStreet(Street street, float loc, int dirFacingOverride = 0)
    {
        float lengthAtStart = Length;
        SetLength(0);                       //Because setting the street stuff propagates to a billion useless places.
        SetHeadStreet(street);
        Head.SetLoc(1, loc);

        if(dirFacingOverride != 0 && Head.DirFacing != dirFacingOverride)
        {
            FlipBaseSpeed(false);
        }
        SetLength(lengthAtStart);           //Important to use both of these again for the non-base-speed-mod-loss resetting effects.

        ResetJointsLocerSegmentIndex();     //Must be done after Head.DirFacing is set correctly to avoid index conflicts.

        cartBody.OnTeleportedToStreet();
    }
    public void TeleportToStreetWithinLevelAtPos(Vector2 pos)
    {
        Street newHeadStreet = StreetUtils.GetStreetClosestToLocalPoint(levelRef, pos);
        float newLocCenter = newHeadStreet.GetLocFromPos(pos);
        TeleportToStreet(newHeadStreet, newLocCenter, 0);
    }
    public virtual void OnCollectedStar(Star starCollected) { }
    public void OnTakePadkey(Padkey thisPadkey)
    {
        padkeyHolding = thisPadkey;
        GameManagers.Instance.EventManager.OnCartTakePadkey(levelRef, this);
    }
    public void OnUsePadkey()
    {
        padkeyHolding = null;
    }
    protected void DropPadkeyHolding()
    {
        if (padkeyHolding != null)
        {
            padkeyHolding.CartHoldingMeDropMe();
            padkeyHolding = null;
            GameManagers.Instance.EventManager.OnCartDropPadkey(levelRef, this);
        }
    }
    public void UpdateVisualsFromEchoRecordingMe(Color headColor, Color bodyColor, float echoRecordingTimeLeft)
    {
        if (isDead)
            return;

        cartBody.UpdateVisualsFromEchoRecordingMe(headColor, bodyColor, echoRecordingTimeLeft);
    }
    public void OnCartEchoSpawnerFinishPreparingMyEcho()
    {
        cartBody.UpdateVisualsFromEchoRecordingMe(HeadColor, BodyLineColor, 0);
    }
    public virtual void Die(Prop _propThatKilledMe)
    {
        propThatKilledMe = _propThatKilledMe;
        isDead = true;
        timeSinceDied = 0;
        SetCamFocusType(global::CamFocusType.NotSet);

        GameManagers.Instance.EventManager.OnCartDied(levelRef, this);
        baseSpeed = 0;

        isObedientPulling = false;
        DispatchEventIfObedientPullChanged();

        DropPadkeyHolding();
        if (lengtherExchangingWithHead != null)
            lengtherExchangingWithHead.OnCartInMeDied();
        if (lengtherExchangingWithTail != null)
            lengtherExchangingWithTail.OnCartInMeDied();

        RemoveAllJoints();
        cartBody.OnMyCartDied();
        levelRef.OnCartExitThisLevel(this);
    }
    public void BlowUpAfterUpdate(Prop _propThatKilledMe)
    {
        propThatKilledMe = _propThatKilledMe;
        doBlowUpAfterUpdate = true;
    }
    public virtual void BlowUp(Prop _propThatKilledMe)
    {
        propThatKilledMe = _propThatKilledMe;
        doBlowUpAfterUpdate = false;

        bool isInvisCartGate = propThatKilledMe is EnemyGate && (propThatKilledMe as EnemyGate).IsInvisible;
        if(!isInvisCartGate)
            sfxControllerRef.PlaySoundInLevel(levelRef, blowUpSfx, GlobalPos, 0.5f, true);

        cartBody.OnMyCartBlowUp(isInvisCartGate);

        Die(_propThatKilledMe);
    }
    public void ReconsiderRecordingInputSnapshots()
    {
        if (!IsRecordingInputSnapshots)
            return;

        bool shouldRecord = levelRef.WorldRef.ShouldCartRecordInputSnapshots(this);
        if (IsRecordingInputSnapshots && !shouldRecord)
        {
            StopRecordingInputSnapshots();
        }
    }
    public void StartRecordingInputSnapshots(float relevantRecordingTime)
    {
        SetNumSnapshotsToTruncateFromAndTo(relevantRecordingTime);
        if (!isRecordingInputSnapshots)
        {
            isRecordingInputSnapshots = true;
            GameManagers.Instance.EventManager.OnCartStartRecordingInputSnapshots(levelRef.WorldIndex);
        }
    }
    private void StopRecordingInputSnapshots()
    {
        mySnapshotDatasWhenExitedSegueStreets = new List<CartData>();

        if (isRecordingInputSnapshots)
        {
            isRecordingInputSnapshots = false;
            numInputSnapshotsToTruncateTo = -1;
            numInputSnapshotsToTruncateFrom = -1;
            inputSnapshots = new List<CartInputSnapshot>();

            GameManagers.Instance.EventManager.OnCartStopRecordingInputSnapshots(levelRef.WorldIndex);
        }
    }
    protected void SetNumSnapshotsToTruncateFromAndTo(float relevantRecordingTime)
    {
        int HALF_SECONDS = (int)(relevantRecordingTime * GameVisualProperties.WorldTimeScaleFixed
            * 1.5f);
        numInputSnapshotsToTruncateTo = Mathf.Max(HALF_SECONDS, numInputSnapshotsToTruncateTo);
        numInputSnapshotsToTruncateFrom = numInputSnapshotsToTruncateTo + 200;
    }
    protected void RemoveAllJoints()
    {
        NotifyStreetsOfMyJointsDestruction();
        if (joints != null)
        {
            while (joints.Count > 0)
            {
                CartUtils.RemoveJoint(this, joints[0]);
            }
            OnNumJointsChanged();
        }
    }
    public void SetIsAwake(bool _isAwake, bool _doAnimate)
    {
        cartBody.SetIsAwake(_isAwake, _doAnimate);
    }
    public void SetIsHoldingBreath(bool _isHoldingBreath)
    {
        cartBody.IsHoldingBreath = _isHoldingBreath;
    }
    public void LightOff()
    {
        cartBody.LightOff();
    }
    public void LightUpWithDelay(float delay)
    {
        cartBody.LightUpWithDelay(delay);
    }
    public void OnStreetLightingUpReachMe()
    {
        cartBody.LightUpWithDelay(0.0f);  //A little hacky, but works.
    }
    public override void OnEditModeEnabledOrDisabled(bool isEditMode)
    {
        cartBody.OnEditModeEnabledOrDisabled(isEditMode);
        base.OnEditModeEnabledOrDisabled(isEditMode);
    }
    protected override void OnMainHandlePositionChanged(Vector3 handlePos)
    {
        if (joints.Count == 0)
            return;

        Head.SetStreet(StreetUtils.GetStreetClosestToLocalPoint(levelRef, handlePos), CartUtils.GetHeadDirTowardsNeck(this));
        Head.LocCenter = Head.Street.GetLocFromPos(handlePos);

        cartBody.UpdateVisuals();
        PositionHandles();
    }
    public void UpdatePositionFromEditModeStreetMovement()
    {
        cartBody.UpdateVisuals();
        PositionHandles();
    }
    public virtual CartData SerializeAsData()
    {
        return new CartData()
        {
            baseSpeed = baseSpeed,          //NOTE: This doesn't really work for individual Cart subclasses, since its only the individual Cart subclass that knows this!
            camFocusType = camFocusType,
            friction = Friction,
            inputSnapshots = new List<CartInputSnapshot>(inputSnapshots),
            isDead = isDead,
            isFinaleFriend = isFinaleFriend,
            jointDatas = GetJointDatas(),
            length = length,
            levelRefKey = levelRef.LevelKey,
            myGuid = myGuid,
            numInputSnapshotsToTruncateFrom = numInputSnapshotsToTruncateFrom,
            numInputSnapshotsToTruncateTo = numInputSnapshotsToTruncateTo
        };
    }
    private JointData[] GetJointDatas()
    {
        JointData[] jointPositions = new JointData[joints.Count];
        for(int i = 0; i < joints.Count; i++)
        {
            int streetIndex = -1;
            float locCenter = -1;
            if (joints[i].Street != null)
            {
                streetIndex = joints[i].Street.IndexInLevel();
                locCenter = joints[i].LocCenter;
            }
            jointPositions[i] = new JointData(streetIndex, locCenter, joints[i].DirFacing, joints[i].GlobalPos());
        }
        return jointPositions;
    }
    protected override void OnDestroy()
    {
        GameManagers.Instance.EventManager.OnCartDestroyed(this);
        if (!levelRef.IsEntireWorldBeingDestroyed)
            DropPadkeyHolding();
        RemoveAllJoints();
        base.OnDestroy();
    }
}
