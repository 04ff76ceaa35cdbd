/*
 * Serializable LocerData subtype storing one integer facing direction, which starts at 1.
 */
using System;
using UnityEngine;

[Serializable]
public class OneWayStreetReverserData : LocerData {
    public int dirFacing = 1;
    public OneWayStreetReverserData() : base() { }
}
