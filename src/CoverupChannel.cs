/*
 * Tracks whether one coverup channel of a level is still locked, by counting the level's coverups
 * that share this channel number and checking how many of them are on. ResetValues recounts,
 * re-evaluates the lock and then notifies every coverup and coverup lock in the channel;
 * OnCoverupInChannelChangedIsOn does the last two steps without recounting. Unlocking is one-way:
 * once every coverup in a non-empty channel is on, the channel unlocks, fires its unlock callbacks
 * once and never relocks. Only the lock flag is serialized.
 */
using UnityEngine;

public class CoverupChannel : ISerializableData<CoverupChannelData>
{
    private Level levelRef = null;
    private bool wasLocked = false, isLocked = false;
    /// <summary>
    /// On-state of each coverup in this channel, indexed by its position among the channel's
    /// coverups, not by its index in the level list.
    /// </summary>
    private bool[] isCoverupOns = null;
    private int channel = -1, numCoverupsInChannel = -1;

    public int NumCoverupsInChannel{ get { return numCoverupsInChannel; } }
    public bool IsLocked{ get { return isLocked; } }

    public CoverupChannel(Level _levelRef, int _channel, bool _isLocked)
    {
        levelRef = _levelRef;
        channel = _channel;
        isLocked = _isLocked;
    }
    public void ResetValues()
    {
        // The count must come first, because UpdateIsLocked sizes isCoverupOns from it before
        // filling it.
        UpdateNumCoverupsInChannel();
        UpdateIsLocked();
        UpdateCoverupsAndCoverupLocks();
    }
    private void ResetIsCoverupOns()
    {
        // The array is reallocated only when the count changed; otherwise it is cleared in place.
        if(isCoverupOns == null || isCoverupOns.Length != numCoverupsInChannel)
        {
            isCoverupOns = new bool[numCoverupsInChannel];
        }
        for(int i = 0; i < isCoverupOns.Length; i++)
        {
            isCoverupOns[i] = false;
        }
    }
    public void UpdateNumCoverupsInChannel()
    {
        numCoverupsInChannel = 0;
        for(int i = 0; i < levelRef.coverups.Count; i++)
        {
            if(levelRef.coverups[i].Channel == channel)
            {
                numCoverupsInChannel++;
            }
        }

        for(int i = 0; i < levelRef.coverupLocks.Count; i++)
        {
            if(levelRef.coverupLocks[i].Channel == channel)
            {
                // Each lock in this channel rebuilds its LED sprites whenever the count is
                // refreshed.
                levelRef.coverupLocks[i].RemakeLedLightSprites();
            }
        }
    }
    private void UpdateIsLocked()
    {
        ResetIsCoverupOns();
        int numCoverupsStateOn = 0;
        int keepTrackOfIsCoverupOnsIndex = 0;
        for(int i = 0; i < levelRef.coverups.Count; i++)
        {
            if(levelRef.coverups[i].Channel == channel)
            {
                if(levelRef.coverups[i].IsOn)
                {
                    // Example: level coverups on channels [2, 1, 2] with this channel 2 fill slots
                    // 0 and 1 from level indices 0 and 2. This needs numCoverupsInChannel to be
                    // current, or the slot index can run past the array.
                    isCoverupOns[keepTrackOfIsCoverupOnsIndex] = true;
                    numCoverupsStateOn++;
                }
                keepTrackOfIsCoverupOnsIndex++;
            }
        }

        wasLocked = isLocked;
        if(isLocked)
        {
            // An empty channel stays locked. Example: 3 coverups with 3 on gives false || 3 < 3,
            // so it unlocks; with 2 on it stays locked.
            isLocked = (numCoverupsInChannel == 0 || numCoverupsStateOn < numCoverupsInChannel);
        }
        bool justUnlocked = (wasLocked && !isLocked);
        if(justUnlocked)
        {
            OnJustUnlocked();
        }
    }
    private void OnJustUnlocked()
    {
        for(int i = 0; i < levelRef.coverupLocks.Count; i++)
        {
            if(levelRef.coverupLocks[i].Channel == channel)
            {
                levelRef.coverupLocks[i].OnCoverupChannelJustUnlocked();
            }
        }
        levelRef.OnCoverupChannelUnlocked();
        // Locks in the channel are told first, then the level, then the global event with level
        // and channel.
        GameManagers.Instance.EventManager.OnCoverupChannelUnlocked(levelRef, channel);
    }

    public void OnCoverupInChannelChangedIsOn()
    {
        UpdateIsLocked();
        UpdateCoverupsAndCoverupLocks();
    }
    private void UpdateCoverupsAndCoverupLocks()
    {
        for(int i = 0; i < levelRef.coverups.Count; i++)
        {
            if(levelRef.coverups[i].Channel == channel)
            {
                levelRef.coverups[i].OnCoverupStateChanged();
            }
        }

        for(int i = 0; i < levelRef.coverupLocks.Count; i++)
        {
            if(levelRef.coverupLocks[i].Channel == channel)
            {
                // Locks receive the array itself, which the next UpdateIsLocked clears and refills
                // in place.
                levelRef.coverupLocks[i].OnCoverupInChannelChangedIsOn(isLocked, isCoverupOns);
            }
        }
    }

    public CoverupChannelData SerializeAsData()
    {
        return new CoverupChannelData() { isLocked = isLocked };
    }
}
