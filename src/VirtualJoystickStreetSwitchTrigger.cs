/*
 * Represents one street-switch choice for a connection and a travel direction, shown as a screen
 * circle of radius 34. The circle sits 45 pixels from the touch point along the other street's
 * angle, reversed for dir -1. The joystick drops the trigger when IsMoot holds, shows it when IsOn
 * holds, and selects it when IsOnAndIsOver also finds the finger inside the circle.
 */
using UnityEngine;

public class VirtualJoystickStreetSwitchTrigger
{
    int dir;
    string dictionaryKey;
    Vector2 posScreen;

    const float radius = 34;

    StreetConnection myConnection;

    public VirtualJoystickStreetSwitchTrigger(StreetConnection _myConnection, int _dir, string _dictionaryKey, Vector2 _touchPos)
    {
        myConnection = _myConnection;

        dir = _dir;
        dictionaryKey = _dictionaryKey;

        // For example, other street angle 90 with dir -1 gives 270 degrees, which puts the circle
        // 45 pixels straight below the touch point.
        float radians = (_myConnection.OtherStreet.Angle + (_dir == -1 ? 180 : 0)) * Mathf.Deg2Rad;

        posScreen = _touchPos +
            new Vector2(
                Mathf.Cos(radians) * 45,
                Mathf.Sin(radians) * 45);
    }

    public float Radius { get { return radius; } }
    public int Dir { get { return dir; } }
    public string DictionaryKey { get { return dictionaryKey; } }
    public StreetConnection MyConnection { get { return myConnection; } }
    public Vector2 PosScreen { get { return posScreen; } }

    /// <summary>
    /// Any one of a destroyed connection, a head on another street, or distance beyond
    /// ConnectionDesireRadius makes the trigger moot.
    /// </summary>
    public bool IsMoot(Cart cart)
    {
        // Suppressed
        //
        if (myConnection.IsDestroyed)
        {
            return true;
        }

        // Cart has switched to a new street
        //
        if (cart.Head.Street != myConnection.Street)
        {
            return true;
        }

        // Too far from intersection
        //
        float dist = Vector2.Distance(myConnection.PosWorld(), cart.Head.PosWorld());
        if (dist > cart.ConnectionDesireRadius)
        {
            return true;
        }

        return false;
    }
  
    public bool IsOn(Cart cart)
    {
        if (myConnection.MyIntersection.IsBlocked(cart.Neck))
        {
            return false;
        }

        if (!IsCartPushingRawTowardsMyConnection(cart))
        {
            return false;
        }

        return true;
    }

    bool IsCartPushingRawTowardsMyConnection(Cart cart)
    {
        return cart.IsPushingRawTowardsConnection(myConnection);
    }

    public bool IsOnAndIsOver(Cart cart, Vector2 touchPos)
    {
        // The stored center is fixed at creation, while touchPos is the finger's current position.
        return IsOn(cart) && Vector2.Distance(posScreen, touchPos) < radius;
    }
}
