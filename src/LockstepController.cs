/*
 * Every physics step publishes a static LockstepSpeed, the larger of the fastest living player's
 * absolute speed and a smoothed button force. The force eases toward a target that is non-zero
 * only while the player advances with at least one lockstep active in the world. Both values reset
 * to zero when a game starts at a level.
 */
using UnityEngine;

public class LockstepController : MonoBehaviour
{
    [SerializeField]
    private GameController gameControllerRef = null;

    private Player Player { get { return this.gameControllerRef.Player; } }
    private Player PlayerB { get { return this.gameControllerRef.PlayerB; } }

    /// <summary>
    /// Static so other code can read it without a reference.
    /// </summary>
    private static float lockstepSpeed = 0;
    public static float LockstepSpeed {
        get {
            return lockstepSpeed;
        }
    }

    private float lockstepButtonForce = 0;


    private void Start() {
        GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += this.OnGameControllerStartedGameAtLevel;
    }
    private void OnDestroy() {
        GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= this.OnGameControllerStartedGameAtLevel;
    }

    private void OnGameControllerStartedGameAtLevel( Level level ) {
        lockstepSpeed = 0;
        this.lockstepButtonForce = 0;
    }

    private void FixedUpdate() {
        this.UpdateLockstepSpeed();
    }
    private void UpdateLockstepSpeed() {
        // This is "max because physics don't apply evenly, e.g. one may be in a bouncer etc.
        float playerSpeed = (this.Player == null || this.Player.IsDead) ? 0 : Mathf.Abs( this.Player.Speed );
        if ( this.PlayerB != null && !this.PlayerB.IsDead ) {
            playerSpeed = Mathf.Max( playerSpeed, Mathf.Abs( this.PlayerB.Speed ) );
        }

        bool isLockstepAdvancing = (
            gameControllerRef.Player != null &&
            gameControllerRef.Player.Controller.IsLockstepAdvancing &&
            gameControllerRef.CurrentWorld.NumLockstepsActive > 0
        );
        // The advancing target is capped by the speed of the one-way street the player is on, if
        // any.
        float maxClingSpeed = Player.ESTIMATED_MAX_SPEED;
        if ( this.Player != null && this.Player.OneWayStreetOn != null ) {
            maxClingSpeed = Mathf.Min( maxClingSpeed, Mathf.Abs( this.Player.OneWayStreetOn.Speed ) );
        }
        float targetButtonForce = isLockstepAdvancing ? maxClingSpeed : 0f;
        // Closes 1/7 of the gap per step while advancing and 1/4 when releasing: from 0 toward 10
        // gives about 1.43 after one step, from 10 toward 0 gives 7.5.
        float increments = isLockstepAdvancing ? 7 : 4;
        this.lockstepButtonForce += ( targetButtonForce - this.lockstepButtonForce ) / increments;

        lockstepSpeed = Mathf.Max( playerSpeed, this.lockstepButtonForce );
    }
}
