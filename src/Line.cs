/*
 * A straight line segment from a start point to an end point, for LineUtils' intersection and
 * projection helpers.
 */
using UnityEngine;

public struct Line
{
	public Vector2 start;
	public Vector2 end;


	public Line(Vector2 _start, Vector2 _end)
	{
		start = _start;
		end = _end;
	}

	public Line(float _startX, float _startY, float _endX, float _endY)
	{
		start = new Vector2(_startX, _startY);
		end = new Vector2(_endX, _endY);
	}
}
