/*
 * Serializable StreetData subtype holding start and end positions for A and B, plus a channel
 * defaulting to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class MovingStreetData : StreetData {
    public Vector2 startPosA;
    public Vector2 endPosA;
    public Vector2 startPosB;
    public Vector2 endPosB;
    public int channel = -1;

    public MovingStreetData() : base() { }
}
