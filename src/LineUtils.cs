/*
 * Geometry of line segments and angles. Points in a level are y-up, and GetAngle gives a segment's
 * angle in degrees counterclockwise from +x, as streets store it. Input vectors (the player's axes)
 * are y-down, so GetAngle_Degrees and GetVector2FromAngle_Radians turn between an input vector and
 * the same angle in the streets' terms: pushing up, (0, -1), is 90 degrees. A "loc" is the
 * fraction along a segment, 0 at its start and 1 at its end (and beyond either end outside them).
 */
using UnityEngine;

public static class LineUtils
{
	#region Constants

	public const float RADS_PER_DEGREE = Mathf.PI / 180f;

	/// <summary>How far, in units, a point may stray and still count as on a segment.</summary>
	private const float ON_LINE_TOLERANCE = 0.01f;

	/// <summary>Returned by GetIntersectionLineToLine when the segments do not cross.</summary>
	private static readonly Vector3 NO_INTERSECTION = Vector3.forward;

	#endregion


	#region Angles

	/// <summary>The angle of the segment from _start to _end, in degrees from -180 to 180.</summary>
	public static float GetAngle(Vector2 _start, Vector2 _end)
	{
		return Mathf.Atan2(_end.y - _start.y, _end.x - _start.x) / RADS_PER_DEGREE;
	}

	/// <summary>The angle of an input vector (y-down), in degrees from -180 to 180.</summary>
	public static float GetAngle_Degrees(Vector2 _inputVector)
	{
		return Mathf.Atan2(-_inputVector.y, _inputVector.x) / RADS_PER_DEGREE;
	}

	/// <summary>The unit input vector (y-down) for an angle in radians; the inverse of
	/// GetAngle_Degrees.</summary>
	public static Vector2 GetVector2FromAngle_Radians(float _radians)
	{
		return new Vector2(Mathf.Cos(_radians), -Mathf.Sin(_radians));
	}

	#endregion


	#region Points along a segment

	public static float GetLength(Vector2 _start, Vector2 _end)
	{
		return Vector2.Distance(_start, _end);
	}

	public static Vector2 GetCenterPos(Vector2 _start, Vector2 _end)
	{
		return (_start + _end) * 0.5f;
	}

	public static Vector2 GetPosFromLoc(Vector2 _start, Vector2 _end, float _loc)
	{
		return _start + (_end - _start) * _loc;
	}

	/// <summary>
	/// The loc of the point on the segment's line closest to _pos: its projection onto the line.
	/// </summary>
	public static float GetLocFromPos(Vector2 _start, Vector2 _end, Vector2 _pos)
	{
		Vector2 direction = _end - _start;
		float lengthSquared = direction.x * direction.x + direction.y * direction.y;
		if (lengthSquared == 0f)
		{
			return 0f;
		}
		Vector2 toPos = _pos - _start;
		return (toPos.x * direction.x + toPos.y * direction.y) / lengthSquared;
	}

	public static float GetLocFromPos(Line _line, Vector2 _pos)
	{
		return GetLocFromPos(_line.start, _line.end, _pos);
	}

	/// <summary>
	/// Whether _pointB lies on the segment from _pointA to _pointC (ends included), within a
	/// small tolerance.
	/// </summary>
	public static bool Are3PointsInALine(Vector2 _pointA, Vector2 _pointB, Vector2 _pointC)
	{
		float viaB = Vector2.Distance(_pointA, _pointB) + Vector2.Distance(_pointB, _pointC);
		return Mathf.Abs(viaB - Vector2.Distance(_pointA, _pointC)) <= ON_LINE_TOLERANCE;
	}

	#endregion


	#region Intersections

	/// <summary>
	/// Where two segments cross (ends included), or Vector3.forward when they do not (parallel
	/// segments never cross).
	/// </summary>
	public static Vector3 GetIntersectionLineToLine(Line _lineA, Line _lineB)
	{
		return GetIntersectionLineToLine(_lineA.start.x, _lineA.start.y, _lineA.end.x, _lineA.end.y, _lineB.start.x, _lineB.start.y, _lineB.end.x, _lineB.end.y);
	}

	/// <summary>
	/// Where the segment (x1, y1)-(x2, y2) crosses the segment (x3, y3)-(x4, y4), or
	/// Vector3.forward when they do not.
	/// </summary>
	public static Vector3 GetIntersectionLineToLine(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
	{
		float denominator = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
		if (denominator == 0f)
		{
			return NO_INTERSECTION;
		}

		// t runs along the first segment, u along the second; both in 0..1 means they cross.
		float t = ((x1 - x3) * (y3 - y4) - (y1 - y3) * (x3 - x4)) / denominator;
		float u = -((x1 - x2) * (y1 - y3) - (y1 - y2) * (x1 - x3)) / denominator;

		float toleranceA = ON_LINE_TOLERANCE / Mathf.Max(ON_LINE_TOLERANCE, Mathf.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)));
		float toleranceB = ON_LINE_TOLERANCE / Mathf.Max(ON_LINE_TOLERANCE, Mathf.Sqrt((x4 - x3) * (x4 - x3) + (y4 - y3) * (y4 - y3)));
		if (t < -toleranceA || t > 1f + toleranceA || u < -toleranceB || u > 1f + toleranceB)
		{
			return NO_INTERSECTION;
		}

		return new Vector3(x1 + t * (x2 - x1), y1 + t * (y2 - y1), 0f);
	}

	/// <summary>
	/// Where the circle crosses the infinite line through _lineStart and _lineEnd: returns how
	/// many points (0, 1 or 2) and sets them, nearest the line's start first. Points not found are
	/// NaN.
	/// </summary>
	public static int GetIntersectionsCircleToLine(Vector2 _center, float _radius, Vector2 _lineStart, Vector2 _lineEnd, out Vector2 _intersection1, out Vector2 _intersection2)
	{
		_intersection1 = new Vector2(float.NaN, float.NaN);
		_intersection2 = new Vector2(float.NaN, float.NaN);

		Vector2 d = _lineEnd - _lineStart;
		Vector2 f = _lineStart - _center;

		float a = d.x * d.x + d.y * d.y;
		if (a == 0f)
		{
			return 0;
		}
		float b = 2f * (f.x * d.x + f.y * d.y);
		float c = f.x * f.x + f.y * f.y - _radius * _radius;

		float discriminant = b * b - 4f * a * c;
		if (discriminant < 0f)
		{
			return 0;
		}

		if (discriminant == 0f)
		{
			_intersection1 = _lineStart + d * (-b / (2f * a));
			return 1;
		}

		float root = Mathf.Sqrt(discriminant);
		_intersection1 = _lineStart + d * ((-b - root) / (2f * a));
		_intersection2 = _lineStart + d * ((-b + root) / (2f * a));
		return 2;
	}

	/// <summary>
	/// Of the points where the circle crosses the line through _lineStart and _lineEnd, the one
	/// closest to _closestTo; a NaN vector when the circle misses the line.
	/// </summary>
	public static Vector2 ClosestIntersectionCircleToLine(Vector2 _center, float _radius, Vector2 _lineStart, Vector2 _lineEnd, Vector2 _closestTo)
	{
		Vector2 intersection1;
		Vector2 intersection2;
		int numIntersections = GetIntersectionsCircleToLine(_center, _radius, _lineStart, _lineEnd, out intersection1, out intersection2);

		if (numIntersections == 0)
		{
			return new Vector2(float.NaN, float.NaN);
		}
		if (numIntersections == 1)
		{
			return intersection1;
		}

		return Vector2.Distance(intersection1, _closestTo) <= Vector2.Distance(intersection2, _closestTo) ? intersection1 : intersection2;
	}

	#endregion
}
