/*
 * Describes one end of a link between two streets meeting at an intersection. The Locer base holds
 * this street and its location, while this class holds the other street, that street's location
 * and the paired connection. The constructor adds itself to the intersection's list, records the
 * absolute angle between the streets, and snaps both locations near 0 or 1. The paired connection
 * is attached afterwards through SetOtherConnection. Light arriving here is passed on to the other
 * street at otherLoc.
 */
using UnityEngine;

public class StreetConnection : Locer
{
    private Street otherStreet;
    private StreetConnection otherConnection;
    private StreetIntersection myIntersection;
    
    private bool isSelfSame;
    private float angleDifference; // 0:Same direction, 180:Opposite direction
    private float otherLoc;


    /// <summary>
    /// Registration happens inside the constructor, so every connection built this way is already
    /// in the intersection's list.
    /// </summary>
    public StreetConnection(Street _street, Street _otherStreet, float _loc, float _otherLoc, StreetIntersection _myIntersection)
        : base(_street, _loc, null)
    {
        otherStreet = _otherStreet;
        otherLoc = _otherLoc;
        myIntersection = _myIntersection;

        myIntersection.connections.Add(this);

        isSelfSame = street == otherStreet;

        angleDifference = Mathf.Abs(StreetUtils.GetAngleBetweenStreets(street, otherStreet));

        // Values within 0.0002 of an end snap to it, for example 0.99985 becomes 1. This lets
        // checks against exactly 0 or 1 succeed.
        Loc = RoundAlmost0Or1(Loc);
        otherLoc = RoundAlmost0Or1(otherLoc);

        // Marks IsPassableF false when the other street is a OneWayStreet joined at its end, that
        // is, at an otherLoc of 0.99 or more.
        if (otherStreet is OneWayStreet && otherLoc >= 0.99f)
        {
            IsPassableF = false;
        }
    }

    public bool IsDestroyed { get; set; }
    

    public bool IsSelfSame { get { return isSelfSame; } }
    public float AngleDifference { get { return angleDifference; } }
    public float OtherLoc { get { return otherLoc; } }
    public Street OtherStreet { get { return otherStreet; } }
    public StreetConnection OtherConnection { get { return otherConnection; } }
    public StreetIntersection MyIntersection { get { return myIntersection; } }


    /// <summary>
    /// True when the streets are neither parallel nor opposite and more than two connections share
    /// the intersection. For example, a 90° branch at a junction with three connections qualifies.
    /// </summary>
    public bool IsAngledVertex()
    {
        return AngleDifference != 0 && AngleDifference != 180 && myIntersection.connections.Count > 2;
    }

    private float RoundAlmost0Or1(float _value)
    {
        if (_value < 0.0002f) return 0;
        if (_value > 0.9998f) return 1;

        return _value;
    }

    public void SetOtherConnection(StreetConnection _otherConnection)
    {
        otherConnection = _otherConnection;
    }

    public override void OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(Cart cart, bool wasHead, int unitIndex, bool didPassAcross)
    {
        base.OnCartHeadOrTailUnitPassAcrossOrBounceOffMe(cart, wasHead, unitIndex, didPassAcross);

        // Only bounces, not pass-throughs, are reported to the intersection, along with the head
        // or tail joint that bounced.
        if(!didPassAcross) myIntersection.OnJointBounceOffMe(wasHead ? cart.Head : cart.Tail);
    }

    public override void LightUpWithDelay(float delay, Level lightLevelSource, int lightUpSourceType, bool wasSourceSecretStreet)
    {
        base.LightUpWithDelay(delay, lightLevelSource, lightUpSourceType, wasSourceSecretStreet);

        // Hands the light to the other street with the same delay, starting at otherLoc.
        otherStreet.LightUpWithDelay(delay, lightLevelSource, otherLoc, lightUpSourceType, wasSourceSecretStreet);
    }
}
