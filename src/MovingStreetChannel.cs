/*
 * Animates the shared position of one moving street channel between 0 and 1: locLinear advances at
 * a constant rate toward locTarget, and loc is its eased value. ToggleMove flips the target and
 * starts motion, Update advances it once per frame, and on arrival the channel snaps to the end,
 * stops and tells the level.
 */
using UnityEngine;

public class MovingStreetChannel : ISerializableData<MovingStreetChannelData>
{
    private const float MOVEMENT_SPEED = 3f;
    private Level levelRef = null;
    private bool isMoving = false;
    private float loc = 0f, locTarget = 0f, locLinear = 0f;
    private int channel = -1;

    public float Loc{ get{ return loc; } }
    public float LocTarget { get { return locTarget; } }
    public bool IsMoving { get { return isMoving; } }

    public MovingStreetChannel(Level _levelRef, int Channel, bool _isMoving, float _locLinear, float _locTarget)
    {
        levelRef = _levelRef;
        channel = Channel;
        isMoving = _isMoving;
        locLinear = _locLinear;
        locTarget = _locTarget;
        // loc is derived from locLinear, so only locLinear, the target and the moving flag are
        // saved.
        loc = GameMathUtils.EaseInOutQuart(locLinear);
    }

    public void Update()
    {
        if(Time.timeScale != 0 && isMoving)
        {
            // At 3 units per second a full trip from 0 to 1 takes about a third of a second;
            // nothing moves while the game is paused with timeScale 0.
            locLinear += GameMathUtils.Sign(locTarget - locLinear) * MOVEMENT_SPEED * Time.deltaTime;
            // check for tiny gap after the arrival on current frame (if loc is very close to 1 or just slightly over)
            if((locTarget == 0 && locLinear <= 0))
            {
                locLinear = loc = 0f;
                OnFinishedMoving();
            }
            else if((locTarget == 1 && locLinear >= 1f))
            {
                locLinear = loc = 1f;
                OnFinishedMoving();
            }
            else
            {
                loc = GameMathUtils.EaseInOutQuart(locLinear);
            }
        }
    }
    public void ToggleMove()
    {
        // Toggling mid-trip reverses from the current locLinear rather than restarting from an
        // end.
        locTarget = locTarget == 0 ? 1 : 0; // Toggle
        isMoving = true;
    }
    private void OnFinishedMoving()
    {
        isMoving = false;
        loc = locTarget;
        // The level is told which channel arrived, after isMoving is cleared.
        levelRef.MovingStreetChannelFinishedMoving(channel);
    }

    public MovingStreetChannelData SerializeAsData()
    {
        return new MovingStreetChannelData() { isMoving = isMoving, locLinear = locLinear, locTarget = locTarget };
    }
}
