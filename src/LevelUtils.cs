/*
 * How a world's streets join up. Streets that touch or cross meet at a StreetIntersection, which
 * the World keeps in its list and which sits at one position in the world. At an intersection each
 * street has a connection to every other street there (the pair point at each other through
 * OtherConnection) and one connection to itself, on which a cart's joint can rest while it stays on
 * that street. Within a level any two streets that touch are joined; across levels only the two
 * segue streets of a level link, which meet end to end halfway between the levels. After joining
 * or parting, each street's best-fit connections at its start and at its end are listed again, the
 * straightest way on first. The rest are searches over levels, carts and level links that the game
 * needs here and there.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LevelUtils
{
	#region Constants

	/// <summary>How close, in units, two points must be to count as the same place.</summary>
	private const float POS_TOLERANCE = 0.05f;

	/// <summary>How close, in units, a position must be to an intersection to find it.</summary>
	private const float INTERSECTION_FIND_RADIUS = 0.5f;

	#endregion


	#region Joining streets

	/// <summary>
	/// Joins every pair of touching streets in the level (segue streets included).
	/// </summary>
	public static void ConnectAllTouchingStreetsWithinLevel(Level _level, World _world)
	{
		List<Street> streets = _level.streets;
		for (int i = 0; i < streets.Count; i++)
		{
			for (int j = i + 1; j < streets.Count; j++)
			{
				ConnectStreetsIfTouching(streets[i], streets[j], _world);
			}
		}

		UpdateBestFitConnections(streets);
	}

	/// <summary>
	/// Joins the level's segue streets with the segue streets that lead back to it from levels
	/// whose streets are already in place.
	/// </summary>
	public static void ConnectStreetsInLevelWithOtherLevels(Level _level, World _world)
	{
		List<Street> streetsChanged = new List<Street>();

		for (int i = 0; i < _level.streets.Count; i++)
		{
			SegueStreet segueStreet = _level.streets[i] as SegueStreet;
			if (segueStreet == null)
			{
				continue;
			}

			Level otherLevel;
			if (!_world.Levels.TryGetValue(segueStreet.OtherLevelKey, out otherLevel) || otherLevel == null || otherLevel == _level)
			{
				continue;
			}
			if (!otherLevel.HasAddedAndConnectedStreets || otherLevel.streets == null)
			{
				continue;
			}

			for (int j = 0; j < otherLevel.streets.Count; j++)
			{
				SegueStreet otherSegueStreet = otherLevel.streets[j] as SegueStreet;
				if (otherSegueStreet == null || otherSegueStreet.OtherLevelKey != _level.LevelKey)
				{
					continue;
				}

				if (ConnectStreetsIfTouching(segueStreet, otherSegueStreet, _world))
				{
					streetsChanged.Add(segueStreet);
					streetsChanged.Add(otherSegueStreet);
				}
			}
		}

		UpdateBestFitConnections(streetsChanged);
	}

	/// <summary>
	/// Puts in place (and joins up) the streets of every level that holds _posGlobal and has not
	/// added them yet.
	/// </summary>
	public static void AddAndConnectStreetsOfLevelsInPosGlobal(World _world, Vector2 _posGlobal)
	{
		List<Level> levels = new List<Level>(_world.Levels.Values);
		for (int i = 0; i < levels.Count; i++)
		{
			Level level = levels[i];
			if (level.HasAddedAndConnectedStreets)
			{
				continue;
			}

			Rect bounds = level.LevelDataRef.BoundsGlobal;
			bounds = new Rect(bounds.x - POS_TOLERANCE, bounds.y - POS_TOLERANCE, bounds.width + POS_TOLERANCE * 2f, bounds.height + POS_TOLERANCE * 2f);
			if (bounds.Contains(_posGlobal))
			{
				level.AddAndConnectStreets();
			}
		}
	}

	#endregion


	#region Parting streets

	/// <summary>
	/// Parts the level's streets from the streets of other levels.
	/// </summary>
	public static void DisconnectLevelStreetsFromOtherLevels(Level _level, World _world)
	{
		if (_level.streets == null)
		{
			return;
		}

		List<Street> streetsChanged = new List<Street>();
		for (int i = 0; i < _level.streets.Count; i++)
		{
			Street street = _level.streets[i];
			if (street == null || street.connections == null)
			{
				continue;
			}

			StreetConnection connection;
			while ((connection = FindConnection(street, _level, false)) != null)
			{
				streetsChanged.Add(street);
				streetsChanged.Add(connection.OtherStreet);
				RemoveConnectionPair(connection, _world);
			}
		}

		UpdateBestFitConnections(streetsChanged);
	}

	/// <summary>
	/// Parts every pair of streets within the level and drops the intersections left with no two
	/// streets, so the level's streets can be joined afresh.
	/// </summary>
	public static void DisconnectAndCleanStreetsWithinLevel(Level _level, World _world)
	{
		if (_level.streets == null)
		{
			return;
		}

		for (int i = 0; i < _level.streets.Count; i++)
		{
			Street street = _level.streets[i];
			if (street == null || street.connections == null)
			{
				continue;
			}

			StreetConnection connection;
			while ((connection = FindConnection(street, _level, true)) != null)
			{
				RemoveConnectionPair(connection, _world);
			}
		}

		// Intersections of streets that are gone, or that nothing joins any more.
		if (_world.StreetIntersections != null)
		{
			for (int i = _world.StreetIntersections.Count - 1; i >= 0; i--)
			{
				RemoveIntersectionIfUnused(_world.StreetIntersections[i], _world);
			}
		}

		UpdateBestFitConnections(_level.streets);
	}

	#endregion


	#region Moving streets

	/// <summary>
	/// A street flipper of the channel flipped: the channel's moving streets part from the
	/// streets they touch and start moving to their other place.
	/// </summary>
	public static void ToggleMovingStreets(World _world, Level _level, int _channel)
	{
		List<Street> streetsChanged = new List<Street>();
		foreach (MovingStreet movingStreet in GetMovingStreetsOfChannel(_level, _channel))
		{
			while (movingStreet.connections.Count > 0)
			{
				StreetConnection connection = movingStreet.connections[movingStreet.connections.Count - 1];
				streetsChanged.Add(connection.OtherStreet);
				RemoveConnectionPair(connection, _world);
			}
			streetsChanged.Add(movingStreet);
		}
		UpdateBestFitConnections(streetsChanged);

		_level.MovingStreetChannels[_channel].ToggleMove();
	}

	/// <summary>
	/// The channel's moving streets arrived: they take their arrived place and join the streets they now touch.
	/// </summary>
	public static void OnMovingStreetChannelFinishedMoving(World _world, Level _level, int _channel)
	{
		List<Street> streetsChanged = new List<Street>();
		foreach (MovingStreet movingStreet in GetMovingStreetsOfChannel(_level, _channel))
		{
			movingStreet.UpdatePosFromMovingChannel();
			for (int i = 0; i < _level.streets.Count; i++)
			{
				Street street = _level.streets[i];
				if (street != movingStreet && ConnectStreetsIfTouching(movingStreet, street, _world))
				{
					streetsChanged.Add(street);
				}
			}
			streetsChanged.Add(movingStreet);
		}
		UpdateBestFitConnections(streetsChanged);
	}

	private static List<MovingStreet> GetMovingStreetsOfChannel(Level _level, int _channel)
	{
		List<MovingStreet> movingStreets = new List<MovingStreet>();
		for (int i = 0; i < _level.streets.Count; i++)
		{
			MovingStreet movingStreet = _level.streets[i] as MovingStreet;
			if (movingStreet != null && movingStreet.channel == _channel)
			{
				movingStreets.Add(movingStreet);
			}
		}
		return movingStreets;
	}

	#endregion


	#region Intersections

	/// <summary>
	/// The world's intersection at _posWorld (within half a unit); when there is none, a new one
	/// there if _doCreateIfNone, otherwise null.
	/// </summary>
	public static StreetIntersection GetStreetIntersectionAtPosWorld(World _world, Vector2 _posWorld, bool _doCreateIfNone)
	{
		List<StreetIntersection> intersections = _world.StreetIntersections;
		StreetIntersection closest = null;
		float closestDistance = INTERSECTION_FIND_RADIUS;

		if (intersections != null)
		{
			for (int i = 0; i < intersections.Count; i++)
			{
				float distance = Vector2.Distance(intersections[i].PosWorld, _posWorld);
				if (distance <= closestDistance)
				{
					closestDistance = distance;
					closest = intersections[i];
				}
			}
		}

		if (closest == null && _doCreateIfNone && intersections != null)
		{
			closest = new StreetIntersection(_posWorld, _posWorld + _world.WorldDataRef.CenterPos);
			intersections.Add(closest);
		}

		return closest;
	}

	/// <summary>
	/// The level's intersection nearest to a local position, within a distance, and a street that meets it there;
	/// null when none is that close.
	/// </summary>
	public static StreetIntersection GetIntersectionClosestToLocalPos(Level _level, Vector2 _posLocal, float _maxDistance, out Street _street)
	{
		StreetIntersection closest = null;
		_street = null;
		float closestDistance = _maxDistance;
		for (int i = 0; i < _level.streets.Count; i++)
		{
			Street street = _level.streets[i];
			if (street.connections == null)
				continue;
			for (int j = 0; j < street.connections.Count; j++)
			{
				StreetIntersection intersection = street.connections[j].MyIntersection;
				float distance = Vector2.Distance(intersection.LocalPos(_level), _posLocal);
				if (distance < closestDistance)
				{
					closestDistance = distance;
					closest = intersection;
					_street = street;
				}
			}
		}
		return closest;
	}


	/// <summary>The different streets that meet at the intersection.</summary>
	public static List<Street> GetStreetsTouchingConnection(StreetIntersection _intersection)
	{
		List<Street> streets = new List<Street>();
		for (int i = 0; i < _intersection.connections.Count; i++)
		{
			Street street = _intersection.connections[i].Street;
			if (!streets.Contains(street))
			{
				streets.Add(street);
			}
		}
		return streets;
	}

	/// <summary>Every street of every level that has a street at the intersection.</summary>
	public static List<Street> GetAllStreetsInIntersectionLevels(StreetIntersection _intersection)
	{
		List<Level> levels = new List<Level>();
		List<Street> streets = new List<Street>();

		if (_intersection == null)
		{
			return streets;
		}

		for (int i = 0; i < _intersection.connections.Count; i++)
		{
			Level level = _intersection.connections[i].Street.GetLevelRef();
			if (!levels.Contains(level))
			{
				levels.Add(level);
				streets.AddRange(level.streets);
			}
		}
		return streets;
	}

	#endregion


	#region Carts

	public static Cart GetCartByGuid(World _world, System.Guid _guid)
	{
		foreach (Level level in _world.Levels.Values)
		{
			if (level.allCarts == null)
			{
				continue;
			}
			for (int i = 0; i < level.allCarts.Count; i++)
			{
				if (level.allCarts[i] != null && level.allCarts[i].MyGuid == _guid)
				{
					return level.allCarts[i];
				}
			}
		}

		Player player = _world.PlayerRef;
		if (player != null && player.MyGuid == _guid)
		{
			return player;
		}

		return null;
	}

	public static void ResetAllCartsJointsLocerSegmentIndex(Level _level)
	{
		for (int i = 0; i < _level.allCarts.Count; i++)
		{
			_level.allCarts[i].ResetJointsLocerSegmentIndex();
		}
	}

	/// <summary>
	/// Turns every enemy in the level to go the negative way along its street.
	/// </summary>
	public static void FudgeLogic_MakeAllEnemySpeedsNegative(Level _level)
	{
		for (int i = 0; i < _level.allCarts.Count; i++)
		{
			Enemy enemy = _level.allCarts[i] as Enemy;
			if (enemy != null)
			{
				enemy.BaseSpeed = -Mathf.Abs(enemy.BaseSpeed);
			}
		}
	}

	/// <summary>
	/// Tells the game when the living player can no longer leave its level: none of the streets it
	/// can still reach (through open intersections, onto streets that let it on and one-way streets
	/// only from their entry end) leads to another level, and the level has no world warp.
	/// </summary>
	public static void DispatchEventIfPlayerInKnownTrappedScenario(Level _level, Player _player)
	{
		if (_level == null || _player == null || _player.IsDead || _player.Head == null || _player.Head.Street == null)
		{
			return;
		}
		if (_level.worldWarps != null && _level.worldWarps.Count > 0)
		{
			return;
		}

		List<Street> reached = new List<Street>();
		List<Street> toVisit = new List<Street>();
		toVisit.Add(_player.Head.Street);

		while (toVisit.Count > 0)
		{
			Street street = toVisit[toVisit.Count - 1];
			toVisit.RemoveAt(toVisit.Count - 1);
			if (reached.Contains(street))
			{
				continue;
			}
			reached.Add(street);

			if (street is SegueStreet || street.GetLevelRef() != _level)
			{
				return;	// a way out
			}

			for (int i = 0; i < street.connections.Count; i++)
			{
				StreetConnection connection = street.connections[i];
				Street otherStreet = connection.OtherStreet;
				if (otherStreet == street || reached.Contains(otherStreet))
				{
					continue;
				}
				if (connection.MyIntersection.myIntersectionLock != null && connection.MyIntersection.myIntersectionLock.IsLocked)
				{
					continue;
				}
				if (!otherStreet.IsCartAllowedOnMe(_player))
				{
					continue;
				}
				OneWayStreet oneWayStreet = otherStreet as OneWayStreet;
				if (oneWayStreet != null && !oneWayStreet.CanCartEnterFromLoc(connection.OtherLoc))
				{
					continue;
				}
				toVisit.Add(otherStreet);
			}
		}

		GameManagers.Instance.EventManager.OnPlayerInKnownTrappedScenario();
	}

	#endregion


	#region Level links

	/// <summary>
	/// How many levels lie beyond the link from _levelKey to _otherLevelKey: _otherLevelKey and
	/// the levels reached from it through levels the player has not been to, without going back
	/// through _levelKey. Secret links are followed only when _doIncludeSecretLinks is set.
	/// </summary>
	public static int GetNumSubsequentLevels(WorldData _worldData, string _levelKey, string _otherLevelKey, bool _doIncludeSecretLinks)
	{
		List<string> counted = new List<string>();
		List<string> toVisit = new List<string>();
		toVisit.Add(_otherLevelKey);

		while (toVisit.Count > 0)
		{
			string key = toVisit[0];
			toVisit.RemoveAt(0);
			if (key == _levelKey || counted.Contains(key) || !_worldData.LevelDatas.ContainsKey(key))
			{
				continue;
			}
			counted.Add(key);

			// Levels already visited end the new ground: they are counted, but not looked past.
			if (key != _otherLevelKey && _worldData.LevelDatas[key].hasPlayerBeenHere)
			{
				continue;
			}

			List<LevelLinkData> links = _worldData.GetLevelLinksConnectingLevel(key);
			for (int i = 0; i < links.Count; i++)
			{
				if (links[i].IsSecretLink && !_doIncludeSecretLinks)
				{
					continue;
				}
				toVisit.Add(links[i].OtherKey(key));
			}
		}

		return counted.Count;
	}

	#endregion


	#region Private methods

	/// <summary>
	/// Joins two streets wherever they touch or cross; returns whether anything was joined.
	/// </summary>
	private static bool ConnectStreetsIfTouching(Street _streetA, Street _streetB, World _world)
	{
		if (_streetA == _streetB || _streetA == null || _streetB == null)
		{
			return false;
		}

		bool didConnect = false;
		List<Vector2> touchPoints = GetTouchPointsWorld(_streetA, _streetB);
		for (int i = 0; i < touchPoints.Count; i++)
		{
			float locA = GetSnappedLoc(_streetA, touchPoints[i]);
			float locB = GetSnappedLoc(_streetB, touchPoints[i]);

			if (_streetA.DoesAlreadyHaveConnection(_streetB, locB))
			{
				continue;
			}

			StreetIntersection intersection = GetStreetIntersectionAtPosWorld(_world, touchPoints[i], true);

			AddSelfConnectionIfNone(_streetA, locA, intersection);
			AddSelfConnectionIfNone(_streetB, locB, intersection);

			StreetConnection connectionAB = new StreetConnection(_streetA, _streetB, locA, locB, intersection);
			StreetConnection connectionBA = new StreetConnection(_streetB, _streetA, locB, locA, intersection);
			connectionAB.SetOtherConnection(connectionBA);
			connectionBA.SetOtherConnection(connectionAB);
			_streetA.AddStreetConnection(connectionAB);
			_streetB.AddStreetConnection(connectionBA);

			didConnect = true;
		}

		return didConnect;
	}

	/// <summary>
	/// Where two streets meet, in world positions: where they cross, or, for streets that lie
	/// along one line, each end of one that lies on the other.
	/// </summary>
	private static List<Vector2> GetTouchPointsWorld(Street _streetA, Street _streetB)
	{
		List<Vector2> points = new List<Vector2>();

		Vector2 a1 = _streetA.StartPosWorld;
		Vector2 a2 = _streetA.EndPosWorld;
		Vector2 b1 = _streetB.StartPosWorld;
		Vector2 b2 = _streetB.EndPosWorld;

		Vector2 dA = a2 - a1;
		Vector2 dB = b2 - b1;
		float cross = dA.x * dB.y - dA.y * dB.x;
		float lengths = dA.magnitude * dB.magnitude;

		if (lengths > 0f && Mathf.Abs(cross) > lengths * 0.0001f)
		{
			Vector3 intersection = LineUtils.GetIntersectionLineToLine(a1.x, a1.y, a2.x, a2.y, b1.x, b1.y, b2.x, b2.y);
			if (intersection != Vector3.forward)
			{
				points.Add(SnapToEnds(new Vector2(intersection.x, intersection.y), a1, a2, b1, b2));
			}
			return points;
		}

		// Parallel: only ends lying on the other street can meet it.
		AddPointIfOnSegment(points, a1, b1, b2);
		AddPointIfOnSegment(points, a2, b1, b2);
		AddPointIfOnSegment(points, b1, a1, a2);
		AddPointIfOnSegment(points, b2, a1, a2);
		return points;
	}

	private static void AddPointIfOnSegment(List<Vector2> _points, Vector2 _point, Vector2 _segmentStart, Vector2 _segmentEnd)
	{
		if (!LineUtils.Are3PointsInALine(_segmentStart, _point, _segmentEnd))
		{
			return;
		}
		for (int i = 0; i < _points.Count; i++)
		{
			if (Vector2.Distance(_points[i], _point) <= POS_TOLERANCE)
			{
				return;
			}
		}
		_points.Add(_point);
	}

	/// <summary>A crossing point that is (almost) a street's end is moved onto that end.</summary>
	private static Vector2 SnapToEnds(Vector2 _point, Vector2 _a1, Vector2 _a2, Vector2 _b1, Vector2 _b2)
	{
		Vector2[] ends = new Vector2[] { _a1, _a2, _b1, _b2 };
		for (int i = 0; i < ends.Length; i++)
		{
			if (Vector2.Distance(_point, ends[i]) <= POS_TOLERANCE)
			{
				return ends[i];
			}
		}
		return _point;
	}

	/// <summary>The loc of a world position on a street, 0 or 1 when it is at an end.</summary>
	private static float GetSnappedLoc(Street _street, Vector2 _posWorld)
	{
		if (Vector2.Distance(_posWorld, _street.StartPosWorld) <= POS_TOLERANCE)
		{
			return 0f;
		}
		if (Vector2.Distance(_posWorld, _street.EndPosWorld) <= POS_TOLERANCE)
		{
			return 1f;
		}
		return Mathf.Clamp01(_street.GetLocFromPosWorld(_posWorld));
	}

	private static void AddSelfConnectionIfNone(Street _street, float _loc, StreetIntersection _intersection)
	{
		if (_intersection.GetStreetConnection(_street, _street, false) != null)
		{
			return;
		}

		StreetConnection selfConnection = new StreetConnection(_street, _street, _loc, _loc, _intersection);
		selfConnection.SetOtherConnection(selfConnection);
		_street.AddStreetConnection(selfConnection);
	}

	/// <summary>
	/// The first connection of _street to a street in _level (_isWithinLevel, self connections
	/// included) or to a street in another level (otherwise); null when there is none.
	/// </summary>
	private static StreetConnection FindConnection(Street _street, Level _level, bool _isWithinLevel)
	{
		for (int i = 0; i < _street.connections.Count; i++)
		{
			Street otherStreet = _street.connections[i].OtherStreet;
			bool isOtherInLevel = otherStreet == null || otherStreet.GetLevelRef() == _level;
			if (isOtherInLevel == _isWithinLevel)
			{
				return _street.connections[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Removes a connection and its counterpart from their streets and intersection. A street
	/// that then meets no other street there loses its self connection, and the intersection goes
	/// when no two streets meet there any more.
	/// </summary>
	private static void RemoveConnectionPair(StreetConnection _connection, World _world)
	{
		StreetIntersection intersection = _connection.MyIntersection;
		StreetConnection otherConnection = _connection.OtherConnection;

		RemoveConnection(_connection);
		if (otherConnection != null && otherConnection != _connection)
		{
			RemoveConnection(otherConnection);
		}

		RemoveSelfConnectionIfAlone(_connection.Street, intersection);
		if (otherConnection != null)
		{
			RemoveSelfConnectionIfAlone(otherConnection.Street, intersection);
		}
		RemoveIntersectionIfUnused(intersection, _world);
	}

	private static void RemoveConnection(StreetConnection _connection)
	{
		if (_connection.Street != null && _connection.Street.connections != null && _connection.Street.connections.Contains(_connection))
		{
			_connection.Street.RemoveLocerOnMe(_connection);
		}
		_connection.IsDestroyed = true;
		_connection.MyIntersection.connections.Remove(_connection);
	}

	private static void RemoveSelfConnectionIfAlone(Street _street, StreetIntersection _intersection)
	{
		StreetConnection selfConnection = null;
		for (int i = 0; i < _intersection.connections.Count; i++)
		{
			StreetConnection connection = _intersection.connections[i];
			if (connection.Street != _street)
			{
				continue;
			}
			if (!connection.IsSelfSame)
			{
				return;
			}
			selfConnection = connection;
		}

		if (selfConnection != null)
		{
			RemoveConnection(selfConnection);
		}
	}

	/// <summary>
	/// An intersection where fewer than two streets still meet loses its remaining (self)
	/// connections and leaves the world's list.
	/// </summary>
	private static void RemoveIntersectionIfUnused(StreetIntersection _intersection, World _world)
	{
		for (int i = 0; i < _intersection.connections.Count; i++)
		{
			if (!_intersection.connections[i].IsSelfSame)
			{
				return;
			}
		}

		for (int i = _intersection.connections.Count - 1; i >= 0; i--)
		{
			if (i < _intersection.connections.Count)
			{
				RemoveConnection(_intersection.connections[i]);
			}
		}

		if (_world.StreetIntersections != null)
		{
			_world.StreetIntersections.Remove(_intersection);
		}
	}

	/// <summary>
	/// Lists each street's connections to other streets at its start and at its end, the
	/// straightest way on (the smallest angle difference) first; ties keep the order the
	/// connections were made in.
	/// </summary>
	private static void UpdateBestFitConnections(List<Street> _streets)
	{
		List<Street> done = new List<Street>();
		for (int i = 0; i < _streets.Count; i++)
		{
			Street street = _streets[i];
			if (street == null || done.Contains(street) || street.connections == null || street.bestFitConnectionsStart == null)
			{
				continue;
			}
			done.Add(street);

			street.bestFitConnectionsStart.Clear();
			street.bestFitConnectionsEnd.Clear();
			for (int c = 0; c < street.connections.Count; c++)
			{
				StreetConnection connection = street.connections[c];
				if (connection.IsSelfSame)
				{
					continue;
				}
				if (connection.Loc <= 0f)
				{
					InsertByAngleDifference(street.bestFitConnectionsStart, connection);
				}
				else if (connection.Loc >= 1f)
				{
					InsertByAngleDifference(street.bestFitConnectionsEnd, connection);
				}
			}
		}
	}

	private static void InsertByAngleDifference(List<StreetConnection> _list, StreetConnection _connection)
	{
		int index = _list.Count;
		while (index > 0 && _list[index - 1].AngleDifference > _connection.AngleDifference)
		{
			index--;
		}
		_list.Insert(index, _connection);
	}

	#endregion
}
