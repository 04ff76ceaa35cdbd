/*
 * Serializable LocerData subtype of gate flags: isLive starts true, the other four default false.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyGateData : LocerData {
    public bool isLive = true;
    public bool doPulsateDanger;
    public bool isInvisible;
    public bool isLockstepOnly;
    public bool isObedientOnly;

    public EnemyGateData() : base() { }
}
