/*
 * Tracks where one joint of a cart sits: either along a street as three locs (front, center,
 * rear), or, with no street, on a street connection at an intersection. Front and rear are derived
 * from the center, offset by the cart's joint radius divided by the street length, in the facing
 * direction. Setting the street or connection registers the joint there and unregisters it from
 * the old one. Per-unit segment indexes and a previous copy of them are cached from the street's
 * loc lookup.
 */
using UnityEngine;


public class Joint {

    public const int NUM_UNITS = 3;
    public const int UNIT_INDEX_FRONT = 0;
    public const int UNIT_INDEX_CENTER = 1;
    public const int UNIT_INDEX_REAR = 2;

    private Cart cartRef;

    private Street street;
    private StreetConnection myConnection;
    private Street pstreet;

    /// <summary>
    /// Multiplies the radius offset, so its sign decides which side of the center the front lies
    /// on.
    /// </summary>
    private int dirFacing;

    private float[] locs;

    public int[] locerSegmentIndexes;
    public int[] plocerSegmentIndexes;
    
    
    

    /// <summary>
    /// Off-street joint: no street is set, so the locs stay zero and the position comes from the
    /// connection.
    /// </summary>
    public Joint(Cart _cartRef, StreetConnection _connection) {
        InitializeLocerArrays();
        cartRef = _cartRef;
        MyConnection = _connection;
    }

    /// <summary>
    /// LocCenter is assigned again after SetStreet and cartRef. The first assignment ran with no
    /// street, so front and rear were left unset; the second computes them with the new street's
    /// length and the cart's radius.
    /// </summary>
    public Joint(Cart _cartRef, Street _street, float _locCenter, int _dirFacing) {
        InitializeLocerArrays();
        this.LocCenter = _locCenter;
        SetStreet(_street, _dirFacing);
        cartRef = _cartRef;
        this.LocCenter = _locCenter;
        ResetLocerSegmentIndexes();
    }
	
	public Cart CartRef {
		get {
			return cartRef;
		}
	}

    public Street PStreet {
        set {
            pstreet = value;
        }
        get {
            return pstreet;
        }
    }

    public StreetIntersection myIntersection {
        get {
            if (MyConnection == null) {
                return null;
            }

            return MyConnection.MyIntersection;
        }
    }

    public StreetConnection MyConnection {
        get {
            return myConnection;
        }
        set {
            // The old intersection's slot is cleared only if it still points at this joint, so a
            // joint that has since taken the slot is not evicted.
            if (myConnection != null && myConnection.MyIntersection.JointOnMe == this) {
                myConnection.MyIntersection.JointOnMe = null;
            }
            myConnection = value;
            if (myConnection != null) {
                myConnection.MyIntersection.JointOnMe = this;
            }
        }
    }

    public Street Street {
        get {
            return street;
        }
    }

    /// <summary>
    /// Direction is set first. The old street drops the joint and is kept as pstreet before the new
    /// street adds it. Front and rear are not recomputed for the new street's length until
    /// LocCenter is set again.
    /// </summary>
    public void SetStreet(Street _street, int _dirFacing) {
        this.SetDirFacing(_dirFacing);
        if (street != null) {
            street.RemoveJointOnMe(this);
        }
        pstreet = street;
        street = _street;
        if (street != null) {
            street.AddJointOnMe(this);
        }
    }

    public float Radius {
        get {
            return cartRef.JointRadius;
        }
    }

    public int DirFacing {
        get {
            return dirFacing;
        }
    }

    public void SetDirFacing(int _dirFacing) {
        dirFacing = _dirFacing;
        // Re-assigning the center to itself recomputes front and rear for the new direction.
        this.LocCenter = LocCenter;
    }

    /// <summary>
    /// Converts a loc for any unit into the center. With street length 200, radius 10 and facing 1,
    /// a front of 0.55 gives a center of 0.55 - 0.05 = 0.5. Any other unit index leaves the locs
    /// unchanged.
    /// </summary>
    public void SetLoc(int unitIndex, float _loc){
        if (unitIndex == UNIT_INDEX_FRONT) {
            LocCenter = _loc - (Radius / street.Length * DirFacing);
        }
        else if (unitIndex == UNIT_INDEX_REAR) {
            LocCenter = _loc + (Radius / street.Length * DirFacing);
        }
        else if (unitIndex == UNIT_INDEX_CENTER) {
            LocCenter = _loc;
        }
    }

    public float GetLoc(int unitIndex) {
        return locs[unitIndex];
    }

    public float LocCenter {
        get {
            return locs[UNIT_INDEX_CENTER];
        }
        // With center 0.5, radius 10, length 200 and facing 1, front is 0.55 and rear is 0.45;
        // facing -1 swaps them. With no street, only the center is stored.
        set {
            locs[UNIT_INDEX_CENTER] = value;
            if (street != null) {
                locs[UNIT_INDEX_FRONT] = LocCenter + Radius / street.Length * DirFacing;
                locs[UNIT_INDEX_REAR] = LocCenter - Radius / street.Length * DirFacing;
            }
        }
    }

    public float LocFront {
        get {
            return locs[UNIT_INDEX_FRONT];
        }
    }

    public float LocRear {
        get {
            return locs[UNIT_INDEX_REAR];
        }
    }


    
    public int GetLocerSegmentIndex(int i) {
        return locerSegmentIndexes[i];
    }
    
    public int GetPlocerSegmentIndex(int i) {
        return plocerSegmentIndexes[i];
    }
    
    private void InitializeLocerArrays() {
        locs = new float[NUM_UNITS];
        locerSegmentIndexes = new int[NUM_UNITS];
        plocerSegmentIndexes = new int[NUM_UNITS];
    }
    
    /// <summary>
    /// Without a street, all current and previous indexes become -1. With one, previous is set
    /// equal to current, so no change shows between them.
    /// </summary>
    public void ResetLocerSegmentIndexes() {
        if (this.Street == null) {
            for (int i = 0; i < Joint.NUM_UNITS; i ++) {
                locerSegmentIndexes[i] = plocerSegmentIndexes[i] = -1;
            }
        } else {
            UpdateLocerSegmentIndexValues();
            MirrorPlocerSegmentIndexValues();
        }
    }
    
    public void UpdateLocerSegmentIndexValues() {
        for (int i = 0; i < Joint.NUM_UNITS; i ++) {
            locerSegmentIndexes[i] = this.Street.GetLocerSegmentIndexFromLoc(this.locs[i]);
        }
    }
    
    public void MirrorPlocerSegmentIndexValues() {
        for (int i = 0; i < Joint.NUM_UNITS; i ++) {
            plocerSegmentIndexes[i] = locerSegmentIndexes[i];
        }
    }
    

    /// <summary>
    /// Off a street, the connection supplies the position. PosWorld and GlobalPos add the level's
    /// world or absolute offset in the street case and use the intersection's position otherwise.
    /// </summary>
    public Vector2 Pos() {
        if (this.Street == null) {
            return MyConnection.Pos();
        } else {
            return this.Street.GetPosFromLoc(LocCenter);
        }
    }

    public Vector2 PosWorld() {
        if (this.Street == null) {
            return MyConnection.MyIntersection.PosWorld;
        } else {
            return Pos() + this.Street.GetLevelRef().PosWorld;
        }
    }

    public Vector2 GlobalPos() {
        if (this.Street == null) {
            return MyConnection.MyIntersection.PosGlobal;
        } else {
            return Pos() + this.Street.GetLevelRef().AbsolutePos;
        }
    }
    
    
    
}
