/*
 * Gathers a connected group of streets with a depth-first walk over street connections, starting
 * from one source street. A street joins the group only if it is not yet marked as used, belongs
 * to this cluster's level or is a SegueStreet, is unlit when lit streets are not allowed, and has
 * the same secret flag as the first street added. Each added street is marked through
 * WasUsedInSearchAlgorithm, and nothing here clears that flag, so a marked street is skipped by
 * later calls as well.
 */
using UnityEngine;
using System.Collections.Generic;

public class StreetCluster
{
    private bool doAllowLitStreets;
    private bool doesContainSegueStreet;

    private Level levelRef;
    private List<Street> streets;

    public StreetCluster(Level _levelRef, bool _doAllowLitStreets)
    {
        levelRef = _levelRef;
        doAllowLitStreets = _doAllowLitStreets;
    }

    /// <summary>
    /// The first street added sets the secret type that every later street must match.
    /// </summary>
    private Street firstStreetInCluster
    {
        get { return streets == null || streets.Count == 0 ? null : streets[0]; }
    }

    public bool DoesContainSegueStreet { get { return doesContainSegueStreet; } }
    public List<Street> Streets { get { return streets; } }

    /// <summary>
    /// Measures from the point to each street's midpoint and considers only streets of this level,
    /// so SegueStreets from other levels are never returned. It returns null when nothing is
    /// eligible; on a tie, the earlier street wins.
    /// </summary>
    public Street GetStreetWithinLevelClosestToPoint(Vector2 point)
    {
        if (streets == null) return null;

        Street closestStreet = null;
        float closestDistance = 999999;

        for (int i = 0; i < streets.Count; i++)
        {
            if (streets[i].GetLevelRef() != levelRef) continue;

            float dist = Vector2.Distance(point, Vector2.Lerp(streets[i].StartPos, streets[i].EndPos, 0.5f));
            if (closestDistance > dist)
            {
                closestDistance = dist;
                closestStreet = streets[i];
            }
        }

        return closestStreet;
    }

    public void PopulateRecursivelyFromSourceStreet(Street street)
    {
        if (streets == null) streets = new List<Street>();

        // Checking the mark first stops the recursion from looping around cycles of connected
        // streets.
        if (street.WasUsedInSearchAlgorithm) return;

        // Make sure it either originates from our level or is a secret route to our level
        if (street.GetLevelRef() != levelRef && !(street is SegueStreet))
        {
            return;
        }

        if (!doAllowLitStreets && street.Body.LightUpState != LightUpStates.OFF) return;

        // Make sure it's the same secret type as whoevs here began this search
        if (firstStreetInCluster != null)
        {
            // Rejects the street when exactly one of the two streets is secret.
            if ((firstStreetInCluster.IsSecretStreet && !street.IsSecretStreet) ||
                (!firstStreetInCluster.IsSecretStreet && street.IsSecretStreet)) 
                return;
        }

        streets.Add(street);
        // The street is marked before recursing, so paths that loop back to it stop at the check
        // above.
        street.WasUsedInSearchAlgorithm = true;

        if (street is SegueStreet) doesContainSegueStreet = true;

        for (int i = 0; i < street.connections.Count; i++)
        {
            PopulateRecursivelyFromSourceStreet(street.connections[i].OtherStreet);
        }
    }
}
