/*
 * Serializable LocerData subtype adding one channel number, initialized to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class CoverupLockData : LocerData {
    public int channel = -1;
    public CoverupLockData() { }
}
