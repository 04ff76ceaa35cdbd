/*
 * Empty serializable base class extended by the intersection lock and switch data types.
 */
using System;
using UnityEngine;

[Serializable]
public class PropData {
    public PropData() { }
}
