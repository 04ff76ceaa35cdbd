/*
 * Serializable PropData subtype with the same position and channel fields as IntersectionLockData.
 */
using System;
using UnityEngine;

[Serializable]
public class IntersectionSwitchData : PropData {
    public Vector2 pos;
    public int channel = -1;
    public IntersectionSwitchData() : base() { }
}
