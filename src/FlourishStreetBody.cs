/*
 * Tracks which stretches of a street the player's circle has swept over, and draws each stretch as
 * a highlight line. Stretches are stored as sorted, non-overlapping (start, end) pairs of street
 * locations in the 0 to 1 range. Each FixedUpdate intersects a circle around the player with the
 * street, merges the covered range into the list, and re-places one SpriteLine per stretch. Bulbs
 * are spread along the street once at Initialize. In challenge mode the whole street starts
 * painted.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlourishStreetBody : StreetBody {

    private const float BULB_SPACING = 120.0f;
    private const float PLAYER_CIRCLE_RADIUS = 60.0f;

    private List<FlourishStreetBulb> bulbs;
    private List<SpriteLine> segmentSpriteLines;
    
    private float smallestLocAllowed;
    private float largestLocAllowed;

    // Data consists of arrays of float pairs, arguably to save memory
    private List<Vector2> paintedSegments;

    // Init

    public override void Initialize(Street _streetRef, Transform _streetsLayerTF) {
        // Must be set before base.Initialize, which presumably uses bodyLineSprite.
        bodyLineSprite = GetComponentInChildren<SpriteRenderer>(); // hack - blend into standard path

        base.Initialize(_streetRef, _streetsLayerTF);

        paintedSegments = new List<Vector2>();
        bulbs = new List<FlourishStreetBulb>();
        segmentSpriteLines = new List<SpriteLine>();

        // Locations within 4 units of either end snap to the end. For example, a 200-unit street
        // gives 0.02 and 0.98, so a hit at 0.01 becomes 0.
        smallestLocAllowed = 4 / streetRef.Length;
        largestLocAllowed = 1.0f - 4 / streetRef.Length;

        CreateBulbs();

        if (ChallengeModeController.IsChallengeMode) {
            AugmentPaintedSegmentsFromLocs(0.0f, 1.0f);
        }
    }

    private void CreateBulbs() {
        GameObject bulbPrefab = (GameObject)Resources.Load("Prefabs/Effects/FlourishStreetBodyBulb");

        // Bulb count and offset, traced for a 400-unit street: round(400 / 120) = 3 bulbs. The
        // first bulb's loc is (400 % 120) / 400 = 0.1, and the others follow at 0.1 + 1/3 and 0.1
        // + 2/3.
        int bulbCount = Mathf.RoundToInt(streetRef.Length / BULB_SPACING);
        float locOfFirstBulb = (streetRef.Length % BULB_SPACING) / (streetRef.Length);

        for (int i = 0; i < bulbCount; i++) {
            FlourishStreetBulb bulb = (Instantiate(bulbPrefab) as GameObject).GetComponent<FlourishStreetBulb>();
            float bulbLoc = locOfFirstBulb + i / (float)bulbCount;
            bulb.Initialize(streetRef, this, bulbLoc);
            bulbs.Add(bulb);
        }
    }

    /// <summary>
    /// Shows in the editor the two street points the painting code would use, with the same
    /// intersection and end-substitution logic. Positions and cube size are both multiplied by
    /// 0.05.
    /// </summary>
    private void OnDrawGizmos() {
        if (streetRef.GetLevelRef().PlayerRef == null) { return; }
        Vector2 playerPos = streetRef.GetLevelRef().PlayerRef.GlobalPos;
        Vector2 playerPosRelativeToMe = new Vector2(playerPos.x, playerPos.y) - streetRef.GetLevelRef().AbsolutePos;

        Vector2 intersection1 = new Vector2();
        Vector2 intersection2 = new Vector2();
        int numIntersections = LineUtils.GetIntersectionsCircleToLine(playerPosRelativeToMe, PLAYER_CIRCLE_RADIUS, streetRef.StartPos, streetRef.EndPos, out intersection1, out intersection2);
        if (numIntersections > 0) {
            bool i1OnLine = LineUtils.Are3PointsInALine(streetRef.StartPos, intersection1, streetRef.EndPos);
            bool i2OnLine = LineUtils.Are3PointsInALine(streetRef.StartPos, intersection2, streetRef.EndPos);

            if (i1OnLine || i2OnLine) {
                float intersectionLoc1 = streetRef.GetLocFromPos(intersection1);
                float intersectionLoc2 = streetRef.GetLocFromPos(intersection2);

                bool isPlayerCloserToStartPos = Vector2.Distance(playerPosRelativeToMe, streetRef.StartPos) < Vector2.Distance(playerPosRelativeToMe, streetRef.EndPos);
                if (!i1OnLine) {
                    intersectionLoc1 = (isPlayerCloserToStartPos) ? 0 : 1;
                }
                if (!i2OnLine) {
                    intersectionLoc2 = (isPlayerCloserToStartPos) ? 0 : 1;
                }

                Gizmos.color = new Color(1.0f, 0.3f, 0.0f);
                Gizmos.DrawCube((streetRef.GetLevelRef().AbsolutePos + streetRef.GetPosFromLoc(intersectionLoc1)) * 0.05f, Vector3.one * 10 * 0.05f);
                Gizmos.DrawCube((streetRef.GetLevelRef().AbsolutePos + streetRef.GetPosFromLoc(intersectionLoc2)) * 0.05f, Vector3.one * 10 * 0.05f);
            }
        }
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();

        UpdatePaintedSegmentsFromPlayerHead();
        UpdateSpriteLines();
    }

    // Player intersection tests

    private void UpdatePaintedSegmentsFromPlayerHead() {
        if (streetRef.GetLevelRef().PlayerRef == null) { return; }

        // optional - do not iterate if painted the entire thing
        if(paintedSegments.Count == 1) { if (paintedSegments[0].x == 0 && paintedSegments[0].y == 1.0f) { return; } }
        
        Vector2 playerPos = streetRef.GetLevelRef().PlayerRef.GlobalPos;
        Vector2 playerPosRelativeToMe = new Vector2(playerPos.x, playerPos.y) - streetRef.GetLevelRef().AbsolutePos;
        
        // Quick reject: skip when the player is farther from streetRef.Pos than the circle radius
        // plus half the street length.
        float distanceFromStreetCenter = Vector2.Distance(playerPosRelativeToMe, streetRef.Pos);
        if (distanceFromStreetCenter > PLAYER_CIRCLE_RADIUS + streetRef.Length * 0.5f) {
            return;
        }

        // On a street shorter than the bulb spacing, if both ends lie inside the circle, the whole
        // street is painted at once. The circle's crossings with the line then fall beyond both
        // ends.
        if (streetRef.Length < BULB_SPACING && Vector2.Distance(streetRef.StartPos, playerPosRelativeToMe) < PLAYER_CIRCLE_RADIUS && Vector2.Distance(streetRef.EndPos, playerPosRelativeToMe) < PLAYER_CIRCLE_RADIUS) {
            AugmentPaintedSegmentsFromLocs(0.0f, 1.0f);
            return;
        }

        Vector2 intersection1 = new Vector2();
        Vector2 intersection2 = new Vector2();
        int numIntersections = LineUtils.GetIntersectionsCircleToLine(playerPosRelativeToMe, PLAYER_CIRCLE_RADIUS, streetRef.StartPos, streetRef.EndPos, out intersection1, out intersection2);
        if (numIntersections > 0) {
            bool i1OnLine = LineUtils.Are3PointsInALine(streetRef.StartPos, intersection1, streetRef.EndPos);
            bool i2OnLine = LineUtils.Are3PointsInALine(streetRef.StartPos, intersection2, streetRef.EndPos);

            if (i1OnLine || i2OnLine) {
                float intersectionLoc1 = streetRef.GetLocFromPos(intersection1);
                float intersectionLoc2 = streetRef.GetLocFromPos(intersection2);

                bool isPlayerCloserToStartPos = Vector2.Distance(playerPosRelativeToMe, streetRef.StartPos) < Vector2.Distance(playerPosRelativeToMe, streetRef.EndPos);
                // If a crossing falls off the street, the circle has passed that end, so use 0 or
                // 1 for whichever end the player is nearer. For example, a player near the start
                // whose circle covers the start and crosses at loc 0.3 paints 0 to 0.3.
                if (!i1OnLine) {
                    intersectionLoc1 = (isPlayerCloserToStartPos) ? 0 : 1;
                }
                if (!i2OnLine) {
                    intersectionLoc2 = (isPlayerCloserToStartPos) ? 0 : 1;
                }

                AugmentPaintedSegmentsFromLocs(intersectionLoc1, intersectionLoc2);
            }
        }
    }

    // Painted segment adjustments

    private void AugmentPaintedSegmentsFromLocs(float newLoc1, float newLoc2) {
        // Merges the range newLoc1 to newLoc2 into the list, keeping it sorted, non-overlapping
        // and with x <= y in each pair. Order matters here: first cases that just insert a pair,
        // then containment, then the merge of every overlapping pair into one.
        if (paintedSegments.Count == 1) { if (paintedSegments[0].x == 0 && paintedSegments[0].y == 1.0f) { return; } }
        
        if (newLoc1 > newLoc2) {
            float temp = newLoc1;
            newLoc1 = newLoc2;
            newLoc2 = temp;
        }

        if (newLoc1 < smallestLocAllowed) {
            newLoc1 = 0;
        }
        if (newLoc2 > largestLocAllowed) {
            newLoc2 = 1;
        }

        // capture simple cases
        if (paintedSegments.Count == 0) {
            AddPaintedSegment(0, newLoc1, newLoc2);
            return;
        }
        // Strictly before the first pair or strictly after the last: insert at that end. A range
        // that only touches a pair falls through and is merged.
        if (newLoc2 < paintedSegments[0].x) {
            AddPaintedSegment(0, newLoc1, newLoc2);
            return;
        }
        if (newLoc1 > paintedSegments[paintedSegments.Count - 1].y) {
            AddPaintedSegment(paintedSegments.Count, newLoc1, newLoc2);
            return;
        }

        // capture complex cases
        for (int i = 0; i < paintedSegments.Count; i++) {
            bool isInsideOrLeftToRight = newLoc1 >= paintedSegments[i].x && newLoc2 <= paintedSegments[i].y;
            if (isInsideOrLeftToRight) {
                return;
            }

            // Fits wholly in the gap between pair i and pair i + 1 without touching either.
            bool isInNewChunk = i < paintedSegments.Count - 1 && newLoc1 > paintedSegments[i].y && newLoc2 < paintedSegments[i + 1].x;
            if (isInNewChunk) {
                AddPaintedSegment(i + 1, newLoc1, newLoc2);
                return;
            }
        }

        // complex end cases
        bool hasLowestMatch = false;
        int lowestMatch = 0;        
        int highestMatch = paintedSegments.Count - 1;
        // lowestMatch is the first pair whose end reaches newLoc1, and highestMatch is the last
        // pair whose start is at or below newLoc2. For example, with (0.1,0.2), (0.4,0.5),
        // (0.7,0.8) and a new range (0.15,0.45): lowest is 0 and highest is 1, giving (0.1,0.5)
        // and (0.7,0.8).
        for (int i = 0; i < paintedSegments.Count; i++) {
            if (newLoc1 <= paintedSegments[i].y && !hasLowestMatch) {
                lowestMatch = i;
                hasLowestMatch = true;
            }
            if (newLoc2 >= paintedSegments[i].x) {
                highestMatch = i;
            }
        }

        float finalLoc1 = Mathf.Min(newLoc1, paintedSegments[lowestMatch].x);
        float finalLoc2 = Mathf.Max(newLoc2, paintedSegments[highestMatch].y);

        // Remove from the top down so lower indices stay valid, then widen the surviving pair to
        // the union.
        for (int i = highestMatch; i > lowestMatch; i--) {
            RemovePaintedSegment(i);
        }

        paintedSegments[lowestMatch] = new Vector2(finalLoc1, finalLoc2);
    }

    /// <summary>
    /// Each stored pair gets its own child SpriteLine, so the two lists always have equal counts.
    /// Lines are matched to pairs by index and every line is re-placed in each FixedUpdate.
    /// </summary>
    private void AddPaintedSegment(int index, float newLoc1, float newLoc2) {
        paintedSegments.Insert(index, new Vector2(newLoc1, newLoc2));

        SpriteLine spriteLine = new GameObject().AddComponent<SpriteLine>();
        spriteLine.transform.SetParent(transform);
        spriteLine.Initialize();
        spriteLine.SetColor(new Color(1.0f, 1.0f, 0.96f, 0.4f));
        spriteLine.SetThickness(2);
        segmentSpriteLines.Add(spriteLine);

        UpdateSegmentSpriteLine(index);
    }

    private void RemovePaintedSegment(int index) {
        paintedSegments.RemoveAt(index);

        // Destroy the line's GameObject as well as dropping it from the list, so no orphan line
        // stays drawn.
        Destroy(segmentSpriteLines[index].gameObject);
        segmentSpriteLines.RemoveAt(index);
    }

    // Render all segments

    private void UpdateSpriteLines() {
        for (int i = 0; i < segmentSpriteLines.Count; i++) {
            UpdateSegmentSpriteLine(i);
        }
    }

    /// <summary>
    /// Converts the pair's locations to street positions, then subtracts this body's local
    /// position, because the line is a child of this transform.
    /// </summary>
    private void UpdateSegmentSpriteLine(int index) {
        segmentSpriteLines[index].StartPos = streetRef.GetPosFromLoc(paintedSegments[index].x) - new Vector2(transform.localPosition.x, transform.localPosition.y);
        segmentSpriteLines[index].EndPos = streetRef.GetPosFromLoc(paintedSegments[index].y) - new Vector2(transform.localPosition.x, transform.localPosition.y);
    }
}
