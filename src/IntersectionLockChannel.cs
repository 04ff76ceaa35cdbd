/*
 * Keeps the lock state of one intersection lock channel by counting the level's intersection
 * switches on this channel and how many of them are active. It is locked while fewer than all are
 * active, so it can relock when a switch deactivates.
 */
using UnityEngine;

public class IntersectionLockChannel
{
	private Level levelRef = null;
	private bool isLocked = false;
    private int channel = -1, numIntersectionSwitchesInChannel = -1, numActiveIntersectionSwitchesInChannel = -1;

    public bool IsLocked { get { return isLocked; } }

    public IntersectionLockChannel(Level _levelRef, int _channel)
    {
        levelRef = _levelRef;
        channel = _channel;
        // Starts locked until the first count runs.
        isLocked = true;
    }
    public void ResetValues()
    {
        // The total must be counted before the active count, because the lock test compares the
        // two.
        UpdateNumIntersectionSwitchesInChannel();
        UpdateNumActiveIntersectionSwitchesInChannel();
    }
    public void UpdateNumIntersectionSwitchesInChannel()
    {
        numIntersectionSwitchesInChannel = 0;
        for(int i = 0; i < levelRef.intersectionSwitches.Count; i++)
        {
            if(levelRef.intersectionSwitches[i].Channel == channel)
            {
                numIntersectionSwitchesInChannel++;
            }
        }
    }
    public void UpdateNumActiveIntersectionSwitchesInChannel()
    {
        numActiveIntersectionSwitchesInChannel = 0;
        for(int i = 0; i < levelRef.intersectionSwitches.Count; i++)
        {
            if(levelRef.intersectionSwitches[i].Channel == channel && levelRef.intersectionSwitches[i].IsActive)
            {
                numActiveIntersectionSwitchesInChannel++;
            }
        }
        // Example: 3 switches with 2 active stays locked; a channel with 0 switches has 0 < 0
        // false and is unlocked.
        isLocked = numActiveIntersectionSwitchesInChannel < numIntersectionSwitchesInChannel;
    }

    public void OnIntersectionSwitchActivatedOrDeactivated()
    {
        // The lock state is recomputed before the locks are notified, so each lock sees the new
        // IsLocked.
        UpdateNumActiveIntersectionSwitchesInChannel();
        for(int i = 0; i < levelRef.intersectionLocks.Count; i++)
        {
            if(levelRef.intersectionLocks[i].Channel == channel)
            {
                levelRef.intersectionLocks[i].OnIntersectionSwitchActivatedOrDeactivated();
            }
        }
    }
}
