/*
 * Draws a fading trail behind a steady-speed enemy's tail along the street network. The trail is a
 * list of street locations read in pairs, and each pair is one straight segment drawn by its own
 * gradient sprite line. PrewarmVertexPoses builds the list by walking away from the tail for a
 * distance proportional to the enemy's speed. The enemy's event hooks then insert new pairs at the
 * front when the tail crosses a connection or bounces. Each Update pins the first locer to the
 * tail, trims the far end back to the trail length and repositions the lines.
 */
using System.Collections.Generic;
using UnityEngine;

public class LockstepTrail : MonoBehaviour {
	///// CONST
	const float SPEED_TO_LENGTH_RATIO = 30f;
	const float LINE_ALPHA = 0.75f;


	///// REFS
	List<GradientSpriteLine> spriteLines;


	///// VARIABLES
	Color lineColor;
	float length; // How long the trail should be, in global units

	float tailSpeedAngle;

    List<Locer> vertexLocers; // A list of Locers at vertices along the trail, including one at the tail and one at the head.

	Enemy enemyRef;
	Transform cartLinesLayerTransform;

	/// <summary>
	/// This flag is combined with the locer count in UpdateSpriteLinesActive, so LightOff hides
	/// every line without touching the locers.
	/// </summary>
	bool isLitUp = true;
	
	/// <summary>
	/// This value is read only in UpdateLineColor, so a change takes effect the next time
	/// UpdateAndApplyLineColor runs.
	/// </summary>
	public float masterAlpha = 1f;

	public void Initialize (Enemy _enemyRef, Transform _cartLinesLayerTransform) {
		enemyRef = _enemyRef;
		cartLinesLayerTransform = _cartLinesLayerTransform;

		vertexLocers = new List<Locer>();

		spriteLines = new List<GradientSpriteLine>();

		const int NUM_SPRITE_LINES = 2; // enough to start with, more can be added
		for (int i = 0; i < NUM_SPRITE_LINES; i ++) {
			AddSpriteLine();
		}

		// The length must be set before any prewarm, because both the walk and the per-frame trim
		// are measured against it. For example, a speed of −2 gives a length of 60.
		SetLengthFromLockstepSpeed(enemyRef.BaseSpeed);

		UpdateAndApplyLineColor();
	}


	void OnDestroy () {
		DestroySpriteLines();
	}


	#region Sprite-Lines
	void AddSpriteLine () {
		// Lines start hidden and are parented to the cart-lines layer rather than to this object,
		// which is why OnDestroy destroys them explicitly.
		GradientSpriteLine newLine = new GameObject().AddComponent<GradientSpriteLine>();
		newLine.name = "LockstepTrailGradientSpriteLine";
		newLine.transform.SetParent(cartLinesLayerTransform);
		newLine.Initialize();
		newLine.SetThickness(GameVisualProperties.CartBodyThickness);
		newLine.SetSortingOrder(9);
		newLine.IsVisible = false;
		spriteLines.Add(newLine);
	}

	void DestroySpriteLines () {
		if (spriteLines != null) {
			for (int i = 0; i < spriteLines.Count; i ++) {
				Destroy(spriteLines[i].gameObject);
			}
			spriteLines = null;
		}
	}
	#endregion


	#region Color
	public void UpdateAndApplyLineColor () {
		UpdateLineColor();
		ApplyLineColor();
	}

	void UpdateLineColor () {
		Color bodyColor = Colors.GetLockstepTrailColor(enemyRef.BaseSpeed);
		lineColor = new Color(bodyColor.r, bodyColor.g, bodyColor.b, LINE_ALPHA * masterAlpha);
	}

	void ApplyLineColor () {
		for (int i = 0; i < spriteLines.Count; i ++) {
			spriteLines[i].SetColors(lineColor, lineColor);
		}
	}
	#endregion


	#region Setters
	public void SetLengthFromLockstepSpeed (float speed) {
		length = Mathf.Abs(speed) * SPEED_TO_LENGTH_RATIO;
	}
	#endregion


	#region Vertex-Locers
	/// <summary>
	/// A connection adds two locers, one on each side of the same junction, so each pair stays on a
	/// single street.
	/// </summary>
	void AddVertexLocersAtConnection (StreetConnection connection) {
		vertexLocers.Add(new Locer(connection.Street, connection.Loc, null));
		vertexLocers.Add(new Locer(connection.OtherStreet, connection.OtherLoc, null));
	}

	void AddVertexLocerAtStreet (Street street, float loc) {
		vertexLocers.Add(new Locer(street, loc, null));
	}

	/// <summary>
	/// Two identical locers form a zero-length pair at a turnaround point.
	/// </summary>
	void AddVertexLocersAtStreet (Street street, float loc) {
		vertexLocers.Add(new Locer(street, loc, null));
		vertexLocers.Add(new Locer(street, loc, null));
	}

	void InsertVertexLocersAtConnection (StreetConnection connection) {
		// The old first locer, which tracked the tail, is moved to the connection's far side and
		// becomes the start of the second pair. The new front pair runs from a placeholder to the
		// connection point on connection.Street, and UpdateVertexLocers overwrites that
		// placeholder with the tail position.
		vertexLocers[0].Street = connection.OtherStreet;
		vertexLocers[0].Loc = connection.OtherLoc;
		vertexLocers.Insert(0, new Locer(connection.Street, connection.Loc, null));
		vertexLocers.Insert(0, new Locer(connection.OtherStreet, connection.OtherLoc, null));

		ApplyLineColor();
		UpdateSpriteLinesActive();
	}

	void InsertVertexLocersAtStreet (Street street, float loc) {
		vertexLocers[0].Street = street;
		vertexLocers[0].Loc = loc;
		vertexLocers.Insert(0, new Locer(street, loc, null));
		vertexLocers.Insert(0, new Locer(street, loc, null));

		ApplyLineColor();
		UpdateSpriteLinesActive();
	}

	void RemoveVertexLocersFromIndexOn (int startingIndex) {
		// Removing from index 0 clears the whole list, and a starting index at or past Count
		// leaves it unchanged.
		int numVertexLocersToRemove = vertexLocers.Count - startingIndex;
		if (numVertexLocersToRemove > 0) {
			vertexLocers.RemoveRange(startingIndex, numVertexLocersToRemove);
		}

		UpdateSpriteLinesActive();
	}


	void UpdateSpriteLinesActive () {
		for (int i = 0; i < spriteLines.Count; i ++) {
			spriteLines[i].IsVisible = (i < vertexLocers.Count / 2) && isLitUp;
		}
	}
	#endregion


	#region Location
	public void PrewarmVertexPoses () {
		RemoveVertexLocersFromIndexOn(0);

		vertexLocers.Add(new Locer(enemyRef.Tail.Street, enemyRef.Tail.LocCenter, null));

		float distToGo = length;

		// The step is ±1. A positive step moves loc down toward the street's start connection and
		// a negative step moves it up toward the end connection.
		int directionStep = (CartUtils.GetHeadStreetTailStreetDirFlip(enemyRef) * GameMathUtils.Sign(enemyRef.BaseSpeed, true));

		Street currentStreet = enemyRef.Tail.Street;
		float currentLoc = enemyRef.Tail.LocCenter;
		// Locers are added so that the count stays even. The tail opens the first pair, every
		// connection or turnaround adds one closing and one opening locer, and the final single
		// locer closes the last pair.
		while (distToGo > 0f) {
			float distToCurrentConnection;
			StreetConnection currentParsingConnection;
			if (directionStep > 0) {
				// Travel on this street is capped by the distance that remains. For example, loc
				// 0.3 on a 200-unit street heading toward the start allows at most 60 units.
				distToCurrentConnection = Mathf.Min(distToGo, currentLoc * currentStreet.Length);
				currentParsingConnection = currentStreet.GetBestFitConnectionStart(enemyRef);
			} else {
				distToCurrentConnection = Mathf.Min(distToGo, (1 - currentLoc) * currentStreet.Length);
				currentParsingConnection = currentStreet.GetBestFitConnectionEnd(enemyRef);
			}

			float distToCurrentConnectionLoc = distToCurrentConnection / currentStreet.Length;
			currentLoc -= distToCurrentConnectionLoc * directionStep;
			
			distToGo -= distToCurrentConnection;
			// When the length runs out mid-street, one locer closes the final pair. Otherwise the
			// walk either turns back at a dead end or crosses the connection onto the other
			// street.
			if (distToGo <= 0) {
				AddVertexLocerAtStreet(currentStreet, currentLoc);
			} else if (currentParsingConnection == null) {
				directionStep *= -1; // Reverse loc direction

				// Add two locers at the street, for sharper corners
				AddVertexLocersAtStreet(currentStreet, currentLoc);
			} else {
				AddVertexLocersAtConnection(currentParsingConnection);
				currentStreet = currentParsingConnection.OtherStreet;
				currentLoc = currentParsingConnection.OtherLoc;
				directionStep = -StreetUtils.GetBestFitDirection(currentParsingConnection, float.NaN);
			}
		}

		UpdateSpriteLinesActive();
		UpdateAndApplyLineColor();
		UpdateSpriteLinesPoses();
	}
	#endregion


	#region Event-Subscriptions
	public void LightOff () {
		isLitUp = false;
		UpdateSpriteLinesActive();
	}

	public void LightUp () {
		isLitUp = true;
		UpdateSpriteLinesActive();
	}

	public void OnFinishHeadSwitchStreet () {
		// This only reacts when the enemy has at most one joint; with more joints it returns
		// without changes.
		if (enemyRef.joints.Count > 1) {
			return;
		}

		StreetConnection connectionBetweenStreets = enemyRef.Head.Street.GetConnectionToStreet(enemyRef.Head.PStreet);
		if (connectionBetweenStreets != null) {
			InsertVertexLocersAtConnection(connectionBetweenStreets);
		} else {
			Debug.LogError("LockstepTrail error! No connection between these two streets: " + enemyRef.Head.PStreet.streetName + " to " + enemyRef.Head.Street.streetName);
		}
	}

	public void OnFinishAddingTail () {
		if (vertexLocers.Count == 0) { // Line is empty
			return;
		}

		StreetConnection connectionBetweenStreets = enemyRef.Tail.Street.GetConnectionToStreet(enemyRef.Tail.PStreet);
		if (connectionBetweenStreets != null) {
			InsertVertexLocersAtConnection(connectionBetweenStreets);
		} else {
			Debug.LogError("LockstepTrail error! No connection between these two streets: " + enemyRef.Tail.PStreet.streetName + " to " + enemyRef.Tail.Street.streetName);
		}
	}

	public void OnFinishRemovingTail () {
		// Nothing is inserted when fewer than two joints remain or when the tail's current and
		// previous streets are the same.
		if (enemyRef.joints.Count < 2) {
			return;
		}
		if (enemyRef.Tail.Street == enemyRef.Tail.PStreet) {
			return;
		}

		StreetConnection connectionBetweenStreets = enemyRef.Tail.Street.GetConnectionToStreet(enemyRef.Tail.PStreet);
		if (connectionBetweenStreets != null) {
			InsertVertexLocersAtConnection(connectionBetweenStreets);
		}
	}

	public void OnHeadBounceOffLoc (float loc) {
		// Both bounce handlers place the new turnaround pair on the tail's current street at the
		// given loc.
		InsertVertexLocersAtStreet(enemyRef.Tail.Street, loc);
	}

	public void OnTailBounceOffLoc (float loc) {
		InsertVertexLocersAtStreet(enemyRef.Tail.Street, loc);
	}
	#endregion


	#region Updating
	void Update () {
		// While the game is paused, the trail stays frozen in place.
		if (Time.timeScale == 0f) {
			return;
		}

		UpdateVertexLocers();
		UpdateSpriteLinesPoses();
	}


	void UpdateVertexLocers () {
		if (enemyRef.joints == null || enemyRef.joints.Count == 0 || enemyRef.Tail == null || enemyRef.Tail.Street == null) {
			return;
		}

		// Pinning the first locer to the tail every frame is what makes the front segment follow
		// the moving tail.
		vertexLocers[0].Street = enemyRef.Tail.Street;
		vertexLocers[0].Loc = enemyRef.Tail.LocCenter;

		float distToGo = length;
		for (int i = 0; i < vertexLocers.Count - 1; i += 2) {
			// Get the distance between the two locs on this pair of locers and compare it to the remaining distToGo. If it's greater, set loc at the appropriate spot on this segment.
			float distBetweenSegmentLocs = Mathf.Abs(vertexLocers[i].Loc - vertexLocers[i + 1].Loc) * vertexLocers[i].Street.Length;
			if (distBetweenSegmentLocs > distToGo) {
				// This segment will bisect the end.
				int bisectDir = GameMathUtils.Sign(vertexLocers[i].Loc - vertexLocers[i + 1].Loc, true);
				// The far end of the crossing segment is pulled back to exactly the remaining
				// distance, and every later locer is dropped. For example, locs 0.2 and 0.8 on a
				// 100-unit street with 30 units left give a new loc of 0.2 + 0.3 = 0.5.
				vertexLocers[i + 1].Loc = vertexLocers[i].Loc - bisectDir * distToGo / vertexLocers[i + 1].Street.Length;
				RemoveVertexLocersFromIndexOn(i + 2);
				break;
			} else {
				distToGo -= distBetweenSegmentLocs;
			}
		}
	}

	void UpdateSpriteLinesPoses () {
		float distToGo = length;
		for (int i = 0; i < vertexLocers.Count - 1; i += 2) {
			// Make a sprite-line at the right index
			int spriteLineIndex = (int)(i * 0.5f);
			if (spriteLineIndex >= spriteLines.Count) {
				AddSpriteLine();
				spriteLines[spriteLineIndex].SetColors(lineColor, lineColor);
				spriteLines[spriteLineIndex].IsVisible = isLitUp;
			}
			GradientSpriteLine currentSpriteLine = spriteLines[spriteLineIndex];

			currentSpriteLine.StartPos = vertexLocers[i].Street.GetPosGlobalFromLoc(vertexLocers[i].Loc);
			currentSpriteLine.EndPos = vertexLocers[i + 1].Street.GetPosGlobalFromLoc(vertexLocers[i + 1].Loc);
			
			// Get, and then lower, distToGo values
			float startAlpha = distToGo / length;
			distToGo -= currentSpriteLine.Length;
			float endAlpha = distToGo / length;

			currentSpriteLine.SetAlphas(startAlpha, endAlpha);
		}
	}
	#endregion
}
