/*
 * Static geometry helpers for streets, which have start and end points local to their level, an
 * angle in degrees and a length. A "loc" is a 0 to 1 fraction along a street, as the light-up
 * delay shows by multiplying loc differences by length. GetBestFitDirection returns a +1 or -1
 * sign along a connection's other street. It relies on GetAngleAFromPointsABC (radians) and, for
 * perpendicular streets, on GetDirectionFromAngle (degrees). The closest-street search and the
 * screen-edge test convert between level-local, world and screen space. The class holds no state
 * of its own and reads only shared game and screen settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class StreetUtils : MonoBehaviour
{
    /// <summary>
	/// Exact comparison of two vectors, component by component.
	/// </summary>
	public static bool AreVector2sEqual(Vector2 pvectorA, Vector2 pvectorB)
	{
		// Exact float equality, so points computed by different routes can fail to match.
		// IsStreetPointsAlreadyInList relies on this comparison.
		return pvectorA.x == pvectorB.x
					&& pvectorA.y == pvectorB.y;
	}
    
	public static int GetBestFitDirection(StreetConnection connection, float cartPushingAngle = float.NaN)
	{
		if(connection.Loc > 0.01f && connection.Loc < 0.99f)
		{
			Debug.LogWarning("Dude! You're only supposed to use GetBestFitDirection for connections that are at an END of a street. This connection's loc is " + connection.Loc + ".");
		}

        Street streetA = connection.Street;
        Street streetB = connection.OtherStreet;

		// When the junction sits at either end of the other street (loc under 0.01 or over 0.99),
		// its sign alone decides the direction, with no geometry needed.
		if(connection.OtherLoc < 0.01f)
		{
			return 1;
		}

        if (connection.OtherLoc > 0.99f)
        {
            return -1;
        }

		Vector2 centerPos;
		Vector2 nonCenterPos;

		// The end of streetA that the connection's loc is near goes into nonCenterPos, and the
		// opposite end goes into centerPos.
		if(connection.Loc < 0.5f)
		{
			centerPos = streetA.EndPos;
			nonCenterPos = streetA.StartPos;
		}
		else
		{
			centerPos = streetA.StartPos;
			nonCenterPos = streetA.EndPos;
		}

		// This is the angle, in radians, at the junction end of streetA between streetA's body and
		// streetB's start point. Above 90 degrees, streetB's start lies on the far side of the
		// junction from streetA, and -1 is returned.
		float streetBIntersectionAngle = GetAngleAFromPointsABC(nonCenterPos, centerPos, streetB.StartPos);

		// The exact 90 degree check catches perpendicular streets, where the push angle decides
		// instead. Example: streetA at 0, streetB at 90, push angle 80 gives
		// GetDirectionFromAngle(80, 90), which returns 1.
		if(Mathf.Abs(GameMathUtils.GetDifferenceBetweenAngles(streetA.Angle, streetB.Angle)) == 90f && !float.IsNaN(cartPushingAngle))
		{
			return GetDirectionFromAngle(cartPushingAngle, streetB.Angle);
		}
		else if(streetBIntersectionAngle > 90f * Mathf.Deg2Rad)
		{
			return -1;
		}
		else
		{
			return 1;
		}
    }

	public static float GetStreetAngle(Street street)
	{
		return LineUtils.GetAngle(street.StartPos, street.EndPos);
	}
    
    public static float GetForceFromInputOnStreet(Street street, Vector2 inputForce)
    {
        // Projects the input onto the street direction with y negated. Example: angle 90 and input
        // (0,-1) give 0*0 - (-1)*1 = 1.
        return inputForce.x * Mathf.Cos(street.Angle * Mathf.Deg2Rad) - inputForce.y * Mathf.Sin(street.Angle * Mathf.Deg2Rad);
    }
    
    public static Vector2 GetInputFromForceOnStreet(Street street, float force)
    {
        // Inverse of GetForceFromInputOnStreet. Feeding the result back in returns force*(cos² +
        // sin²) = force.
        return new Vector2(Mathf.Cos(street.Angle * Mathf.Deg2Rad) * force, -Mathf.Sin(street.Angle * Mathf.Deg2Rad) * force);
    }
    
    /// <summary>
    /// Figure out what direction someone is moving along a street
    /// given an incoming angle they are moving at.
    /// eg using the push angle of a shopping cart.
    /// </summary>
    public static int GetDirectionFromAngle(float pushingAngle, float streetAngle)
    {
        // The push angle is compared with the street angle and its reverse, and ties go to -1.
        // Example: push 170 on street 0 gives differences of 170 and 10, so the result is -1.
        if(Mathf.Abs(GameMathUtils.GetDifferenceBetweenAngles(pushingAngle, streetAngle)) < Mathf.Abs(GameMathUtils.GetDifferenceBetweenAngles(pushingAngle, streetAngle + 180f)))
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
    
    public static float GetAngleBetweenStreets(Street streetA, Street streetB)
    {
        float streetAAngle = streetA.Angle;
        float streetBAngle = streetB.Angle;

        // Counts as a shared origin when both starts, or both ends, lie within 4 units on each
        // axis. A start meeting an end does not count.
        bool flippedNormals = 
            Mathf.Abs(streetA.StartPos.x - streetB.StartPos.x) < 4f &&
            Mathf.Abs(streetA.StartPos.y - streetB.StartPos.y) < 4f
            ||
            Mathf.Abs(streetA.EndPos.x - streetB.EndPos.x) < 4f &&
            Mathf.Abs(streetA.EndPos.y - streetB.EndPos.y) < 4f;

        if (flippedNormals)
        {
            streetAAngle += 180;
        }
        
        // Example: streets at 10 and 20 that share a start give 190 - 20 = 170. Without a shared
        // start, 350 and 0 give 350, which the wrap turns into -10.
        float angle = streetAAngle - streetBAngle;

        // Sometimes we get a value like 355, which should rather be -5 to work properly
        if (angle < -180)
        {
            angle += 360;
        }
        else if (angle > 180)
        {
            angle -= 360;
        }
        
        return angle;
    }
    
    /// <summary>
    /// Returns the angle at pointA, in radians, of the triangle formed by pointA, pointB and pointC.
    /// </summary>
    private static float GetAngleAFromPointsABC(Vector2 pointA, Vector2 pointB, Vector2 pointC)
    {
        float a = Vector2.Distance(pointB, pointC);
        float b = Vector2.Distance(pointA, pointC);
        float c = Vector2.Distance(pointA, pointB);

        // Law of cosines, solved for the angle opposite side a, which is the angle at pointA.
        float cosineOfAngle = (b * b + c * c - a * a) / (2 * b * c);
        return Mathf.Acos(cosineOfAngle);
    }
    
    public static float GetLightUpDelayBetweenLocs(float streetLength, float locA, float locB)
    {
       // Example: length 200 with locs 0.25 and 0.75 gives a distance of 100, which is then
       // divided by the light-up speed scaled by the world time scale.
       float dist = Mathf.Abs(locA - locB) * streetLength;
       return dist / (GameProperties.LevelLightUpSpeed * GameVisualProperties.WorldTimeScaleFixed);
    }
    
    public static float GetLocIntersectionWithLevelVisibilityEdge(Vector2 startPos, Vector2 endPos)
    {
        // The screen size is inset by 60 pixels in total, 30 per side, and converted to world
        // units. The rectangle is then centred on the origin.
        Vector2 levelBoundsSize = new Vector2
        (
            Screen.width-60,
            Screen.height-60
        ) / GameVisualProperties.ScreenScale;

        Rect rectBounds = new Rect(-levelBoundsSize.x * 0.5f, -levelBoundsSize.y * .5f, levelBoundsSize.x, levelBoundsSize.y);

        Line lineInput = new Line(startPos, endPos);
        Line[] linesBounds = new Line[4];
        linesBounds[0] = new Line(rectBounds.xMin, rectBounds.yMax, rectBounds.xMax, rectBounds.yMax);
        linesBounds[1] = new Line(rectBounds.xMax, rectBounds.yMax, rectBounds.xMax, rectBounds.yMin);
        linesBounds[2] = new Line(rectBounds.xMax, rectBounds.yMin, rectBounds.xMin, rectBounds.yMin);
        linesBounds[3] = new Line(rectBounds.xMin, rectBounds.yMin, rectBounds.xMin, rectBounds.yMax);
        
        // Edges are tested top, right, bottom, left, and the first hit wins. Vector3.forward marks
        // "no intersection" from LineUtils.
        for(int b = 0; b < linesBounds.Length; b++)
        {
            Vector3 intersection = LineUtils.GetIntersectionLineToLine(linesBounds[b], lineInput);

            if(intersection != Vector3.forward)
            {
                return LineUtils.GetLocFromPos(lineInput, (Vector2)intersection);
            }
        }

        // With no edge crossed, the whole line counts as visible.
        return 1f;
    }
    
    public static bool IsStreetPointsAlreadyInList(List<Street> existingStreets, Vector2 pointA, Vector2 pointB)
    {
        for(int s = 0; s < existingStreets.Count; s++)
        {
            Street street = existingStreets[s];

            // Matches a street in either orientation.
            if(AreVector2sEqual(street.StartPos, pointA) && AreVector2sEqual(street.EndPos, pointB)
             || AreVector2sEqual(street.StartPos, pointB) && AreVector2sEqual(street.EndPos, pointA))
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Returns the given points, in ascending order by distance to targetPoint
    /// </summary>
    public static List<Vector2> GetSortedPointsByDistanceToPoint(List<Vector2> points, Vector2 targetPoint)
    {
        List<Vector2> returnPoints = new List<Vector2>();

        // Selection by repeated minimum, O(n²). It empties the caller's list as it goes. On equal
        // distances the earliest point wins because of the strict comparison.
        while(points.Count > 0)
        {
            int closestPointIndex = -1;
            float closestPointDistance = 100000000f;

            for(int pointIndex = 0; pointIndex < points.Count; pointIndex++)
            {
                Vector2 point = points[pointIndex];
                float distance = Vector2.Distance(targetPoint, point);

                if(closestPointDistance > distance)
                {
                    closestPointDistance = distance;
                    closestPointIndex = pointIndex;
                }
            }

            Vector2 closestPoint = points[closestPointIndex];
            returnPoints.Add(closestPoint);

            // Remove drops the first equal value, so duplicates come out one per pass.
            points.Remove(closestPoint);
        }

        return returnPoints;
    }
    
    public static Vector3 GetStreetIntersectionPosWorld(Street streetA, Street streetB)
    {
        // World-space endpoints are used, so streets from different levels can be intersected.
        Vector2 streetAPointA = streetA.StartPosWorld;
        Vector2 streetBPointA = streetB.StartPosWorld;
        Vector2 streetAPointB = streetA.EndPosWorld;
        Vector2 streetBPointB = streetB.EndPosWorld;

        return LineUtils.GetIntersectionLineToLine(streetAPointA.x, streetAPointA.y, streetAPointB.x, streetAPointB.y, streetBPointA.x, streetBPointA.y, streetBPointB.x, streetBPointB.y);
    }

    /// <summary>
    /// Takes an offset that would be local to the level, 
    /// turns it into a global position, then gets the closest street.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="localPoint"></param>
    public static Street GetStreetClosestToLocalPoint(Level level, Vector2 localPoint)
    {
        return GetStreetClosestToPosWorld(level.streets, localPoint + level.PosWorld);
    }

    public static Street GetStreetClosestToPosWorld(List<Street> streets, Vector2 posWorld)
    {
        Street closestStreet = null;
        float closestDist = 9999999;
        float closestDistLocalFactor = 9999;
       
        for(int streetIndex = 0; streetIndex < streets.Count; streetIndex++)
        {
            Street street = streets[streetIndex];
            Vector2 pointA = street.StartPos;
            Vector2 pointB = street.EndPos;
            // Street endpoints are level-local, so the query point is moved into each street's own
            // level space.
            Vector2 posLocal = posWorld - street.GetLevelRef().PosWorld;
            // The sum of the distances to both endpoints, divided by the length, is 1 on the
            // segment and grows with distance from it. This separates a point on the segment from
            // one on its extension.
            float posLocalDistFactor = (Vector2.Distance(posLocal, pointA) + Vector2.Distance(posLocal, pointB)) / street.Length;
            float lineMagnitude = Mathf.Sqrt((pointB.x - pointA.x) * (pointB.x - pointA.x) + (pointB.y - pointA.y) * (pointB.y - pointA.y));
            // Perpendicular distance to the infinite line through the street: cross product
            // divided by length.
            float dist = Mathf.Abs((posLocal.x - pointA.x) * (pointB.y - pointA.y) - (posLocal.y - pointA.y) * (pointB.x - pointA.x)) / lineMagnitude; 

            // A street replaces the best one only if its line distance is at most 0.01 worse and
            // its endpoint ratio is strictly lower. Example: two lines through the point, with
            // ratios 1 and 1.5, pick the segment with ratio 1 in either order. An empty list
            // returns null.
            if (closestDist >= dist-0.01f && closestDistLocalFactor > posLocalDistFactor)
            {
                closestDist = dist;
                closestDistLocalFactor = posLocalDistFactor;
                closestStreet = street;
            }
        }

        return closestStreet;
    }
    
    public static Street GetStreetWithIntersections(StreetIntersection intersectionA, StreetIntersection intersectionB)
    {
        for(int a = 0; a < intersectionA.connections.Count; a++)
        {
            for(int b = 0; b < intersectionB.connections.Count; b++)
            {
                // The first shared street in connection order is returned.
                if(intersectionA.connections[a].Street == intersectionB.connections[b].Street)
                {
                    return intersectionA.connections[a].Street;
                }
            }
        }

        // Null is returned when the intersections share no street.
        Debug.LogError("We've been given two intersections that are NOT on the same street. This is gonna cause some issues.");
        return null;
    }
}
