/*
 * Serializable per-channel state whose only field, a lock flag, starts true.
 */
using System;

[Serializable]
public class CoverupChannelData {
    public bool isLocked = true;

    public CoverupChannelData() { }
}
