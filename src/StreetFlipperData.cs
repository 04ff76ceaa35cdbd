/*
 * Serializable LocerData subtype adding only a channel number, initialized to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class StreetFlipperData : LocerData {
    public int channel = -1;
    public StreetFlipperData() : base() { }
}
