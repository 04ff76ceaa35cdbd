/*
 * Represents a point where streets meet. It holds every StreetConnection there, an optional lock
 * and switch, and the Joint currently occupying the spot. Changing the occupant notifies the
 * owning street of each non-self connection. Carts use the intersection to check blocking, count
 * exit options and look up the connection between two streets. Bounces reported by connections may
 * trigger a joint collision or a vibration.
 */
using UnityEngine;
using System.Collections.Generic;

public class StreetIntersection
{
    public List<StreetConnection> connections;
    public IntersectionLock myIntersectionLock;
    public IntersectionSwitch myIntersectionSwitch;

    private Vector2 posGlobal;
    private Vector2 posWorld;
    private Joint jointOnMe;

    public StreetIntersection(Vector2 _posWorld, Vector2 _posGlobal)
    {
        posWorld = _posWorld;
        posGlobal = _posGlobal;
        connections = new List<StreetConnection>();
        JointOnMe = null;
    }

    public Vector2 PosWorld { get { return posWorld; } }
    public Vector2 PosGlobal { get { return posGlobal; } }


    /// <summary>
    /// Gives the intersection's position relative to the asking level's world position.
    /// </summary>
    public Vector2 LocalPos(Level levelAsking)
    {
        return posWorld - levelAsking.PosWorld;
    }

    /// <summary>
    /// Locations are compared with exact float equality, which relies on the snapping done in the
    /// StreetConnection constructor.
    /// </summary>
    public bool HasConnection(Street _street, float _loc)
    {
        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].Street == _street && connections[i].Loc == _loc)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Notifications go out only when the occupant actually changes. A street that owns several
    /// non-self connections here is notified once per connection.
    /// </summary>
    public Joint JointOnMe
    {
        get { return jointOnMe; }
        set
        {
            if (jointOnMe != value)
            {
                jointOnMe = value;
                for (int i = 0; i < connections.Count; i++)
                {
                    if (connections[i].Street == connections[i].OtherStreet) continue; // Ignore self connections
                    connections[i].Street.OnMyIntersectionJointOnMeChanged();
                }
            }
        }
    }

    /// <summary>
    /// A locked lock blocks every joint. Otherwise the intersection is blocked only when a
    /// different joint occupies it.
    /// </summary>
    public bool IsBlocked(Joint jointWhoIsAsking)
    {
        if (myIntersectionLock != null && myIntersectionLock.IsLocked) return true;
        return jointWhoIsAsking != JointOnMe && JointOnMe != null;
    }

    /// <summary>
    /// Considers only connections that leave the head's current street onto a street the cart may
    /// use. A join in the middle of the other street counts as two ways, and a join at its end as
    /// one. For example, a T into a mid-street point plus one end join gives 3.
    /// </summary>
    public int NumWaysForCartHeadToExitStreet(Cart cart)
    {
        int numWays = 0;

        Street streetCheckingMovementOptions = cart.Head.Street;
        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].Street == streetCheckingMovementOptions && connections[i].OtherStreet.IsCartAllowedOnMe(cart))
            {
                if (connections[i].OtherLoc > 0.001f
                    && connections[i].OtherLoc < 0.999f)
                {
                    numWays += 2;
                }
                else
                {
                    numWays += 1;
                }
            }
        }

        return numWays;
    }

    /// <summary>
    /// Returns the first matching connection. If none exists and one was required, it logs both
    /// streets, triggers a soft crash, and still returns null.
    /// </summary>
    public StreetConnection GetStreetConnection(Street street, Street otherStreet, bool thisConnectionMustExist=true)
    {
        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].Street == street && connections[i].OtherStreet == otherStreet)
            {
                return connections[i];
            }
        }

        if (thisConnectionMustExist)
        {
            string streetKey = street == null ? "null" : street.streetName + " " + street.GetLevelRef().LevelKey;
            string otherStreetKey = otherStreet == null ? "null" : otherStreet.streetName + " " + otherStreet.GetLevelRef().LevelKey;
            Debug.LogError("A Cart's asking a StreetIntersection for a connection that doesn't exist: " + streetKey + ", " + otherStreetKey);
            GameManagers.Instance.EventManager.OnGameSoftCrash();
        }

        return null;
    }

    /// <summary>
    /// Counts the connections whose street and other street are the same.
    /// </summary>
    public int GetNumStreetSelfConnections()
    {
        int numSelfConnections = 0;
        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].Street == connections[i].OtherStreet) numSelfConnections++;
        }
        return numSelfConnections;
    }

    /// <summary>
    /// Nothing happens while the intersection is empty. On an angled vertex, the occupying joint
    /// and the bouncing joint collide. Otherwise a short vibration plays if the occupant belongs to
    /// a Player.
    /// </summary>
    public void OnJointBounceOffMe(Joint jointThatBounced)
    {
        // Assuming this joint was already added as a bounce joint
        if (jointOnMe != null)
        {
            if (jointOnMe.MyConnection.IsAngledVertex())
            {
                CartCollisionUtils.OnJointsCollide(jointOnMe, jointThatBounced);
            }
            else
            {
                if (jointOnMe.CartRef is Player)
                {
                    GameManagers.Instance.VibrationManager.Vibrate(0.05f);
                }
            }
        }
    }
}
