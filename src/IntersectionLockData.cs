/*
 * Serializable PropData subtype storing a 2D position and a channel defaulting to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class IntersectionLockData : PropData {
    public Vector2 pos;
    public int channel = -1;
    public IntersectionLockData() : base() { }
}
