/*
 * Serializable LocerData subtype with a channel defaulting to -1 and two flags, both initially
 * false.
 */
using System;
using UnityEngine;

[Serializable]
public class PadkeyData : LocerData {
    public int channel = -1;
    public bool isUsed = false;
    public bool doSaveSnapshotWhenTaken = false;
    public PadkeyData() : base() { }
}
