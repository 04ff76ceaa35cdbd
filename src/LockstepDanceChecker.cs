/*
 * Detects rapid back-and-forth direction input near locksteps and, after enough reversals, shows a
 * help HUD. Each frame it counts reversals, hides the HUD once the lockstep button has been held
 * long enough, and hides it when the level has no living locksteps. The reversal count resets on
 * game start, after a pause in input, on a sideways direction change and on pressing the pull
 * button.
 */
using UnityEngine;

public class LockstepDanceChecker : MonoBehaviour
{
    private bool areAnyLockstepsAround {
        get {
            return this.gameControllerRef.CurrentLevel != null && this.gameControllerRef.CurrentLevel.NumLockstepsAlive > 0;
        }
    }
    private Vector2 dirInput {
        get {
            return this.gameControllerRef.Player.Controller.InputAxesRaw;
        }
    }
    [SerializeField]
    private GameController gameControllerRef = null;

    [SerializeField]
    private LockstepDancingHelpHUD lockstepDancingHelpHUDRef = null;

    /// <summary>
    /// Unscaled seconds since input last exceeded INPUT_MAG_THRESHOLD.
    /// </summary>
    private float timeSinceSigInput = 0;
    private float INPUT_MAG_THRESHOLD = 0.2f;
    private float TIME_FOR_NO_INPUT_TO_RESET_DANCING = 0.5f;
    private float TIME_TO_HOLD_LOCKSTEP_BUTTON_TO_HIDE_LOCKSTEP_DANCING_HELP_HUD = 0.5f;


    private float timeHeldLockstepButtonSinceShowedLockstepDancingHelpHUD = 0;


    private int numTimesFlippedDirInput = 0;
    private int NUM_INPUT_FLIPS_TO_QUALIFY_AS_LOCKSTEP_DANCING = 5;
    /// <summary>
    /// pdirInput is the previous frame's raw input; psigdirInput is the last input above the
    /// threshold, used for the angle comparison.
    /// </summary>
    private Vector2 pdirInput = new Vector2();
    private Vector2 psigdirInput = new Vector2();


    private void Start() {
        GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += this.OnStartedGameAtLevel;
    }
    private void OnDestroy() {
        GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= this.OnStartedGameAtLevel;
    }

    private void Update() {
        this.UpdatePlayerIsLockstepDancingCheck();
        this.UpdateHideLockstepDancingHelpHUDCheck();
        this.HideDancingHUDIfNoLockstepsAreAround();
    }
    private void UpdatePlayerIsLockstepDancingCheck() {
        // Below half time scale nothing is checked and the count is kept unchanged.
        if ( Time.timeScale < 0.5f ) {
            return;
        }


        if ( this.areAnyLockstepsAround == false ) {
            return;
        }

        if ( this.dirInput.magnitude > this.INPUT_MAG_THRESHOLD ) {
            float curAngle = Mathf.Atan2( this.dirInput.y, this.dirInput.x ) * Mathf.Rad2Deg;
            float pAngle = Mathf.Atan2( psigdirInput.y, psigdirInput.x ) * Mathf.Rad2Deg;
            // With no earlier significant input, the current direction counts as unchanged.
            if ( psigdirInput.magnitude < this.INPUT_MAG_THRESHOLD) {
                pAngle = curAngle;
            }

            float angleDiffBetweenInputs = Mathf.Abs( GameMathUtils.GetDifferenceBetweenAngles( pAngle, curAngle ) );
            // NOTE - With these directions, makes it easier to do diagonal lockstep leading, lol
            if ( angleDiffBetweenInputs < 20 ) {
                if ( pdirInput.magnitude < this.INPUT_MAG_THRESHOLD ) {
                    this.OnPlayerResetLockstepDancing();
                }
            } else if ( angleDiffBetweenInputs > 160 ) {
                this.numTimesFlippedDirInput++;
            } else {
                this.OnPlayerResetLockstepDancing();
            }

            // On the fifth reversal the HUD appears and the count restarts.
            if ( this.numTimesFlippedDirInput >= this.NUM_INPUT_FLIPS_TO_QUALIFY_AS_LOCKSTEP_DANCING ) {
                this.OnPlayerConsideredLockstepDancing();
            }

            this.psigdirInput = this.dirInput;
            this.timeSinceSigInput = 0;
        } else {
            this.timeSinceSigInput += Time.unscaledDeltaTime;
            // Releasing input for at least 0.5 unscaled seconds clears a partial count.
            if ( this.numTimesFlippedDirInput > 0 && this.timeSinceSigInput >= this.TIME_FOR_NO_INPUT_TO_RESET_DANCING ) {
                this.OnPlayerResetLockstepDancing();
            }
        }

        if ( this.numTimesFlippedDirInput > 0 && GameManagers.Instance.InputManager.IsButtonDown_PullObedients ) {
            this.OnPlayerResetLockstepDancing();
        }

        this.pdirInput = this.dirInput;
    }
    /// <summary>
    /// While the HUD is open, holding advance adds scaled time and shrinks the HUD's percentage:
    /// after 0.25 seconds it is 0.5, and at 0.5 seconds the HUD hides.
    /// </summary>
    private void UpdateHideLockstepDancingHelpHUDCheck() {
        if ( this.lockstepDancingHelpHUDRef.IsOpen ) {
            if ( this.gameControllerRef.Player.Controller.IsLockstepAdvancing ) {
                this.timeHeldLockstepButtonSinceShowedLockstepDancingHelpHUD += Time.deltaTime;
                this.lockstepDancingHelpHUDRef.SetPercentageTowardsDisappearing( 1f - ( this.timeHeldLockstepButtonSinceShowedLockstepDancingHelpHUD / this.TIME_TO_HOLD_LOCKSTEP_BUTTON_TO_HIDE_LOCKSTEP_DANCING_HELP_HUD ) );
                
                // hm needed to stop dancing while in non-chase mode.
                this.numTimesFlippedDirInput = 0;
            }

            if ( this.timeHeldLockstepButtonSinceShowedLockstepDancingHelpHUD >= this.TIME_TO_HOLD_LOCKSTEP_BUTTON_TO_HIDE_LOCKSTEP_DANCING_HELP_HUD ) {
                this.OnPlayerHoldLockstepButtonEnoughToHideDancingHelpHUD();
            }
        }
    }
    private void HideDancingHUDIfNoLockstepsAreAround() {
        // Also hides when there is no current level, since areAnyLockstepsAround is then false.
        if ( this.lockstepDancingHelpHUDRef.IsOpen && this.areAnyLockstepsAround == false ) {
            this.lockstepDancingHelpHUDRef.Disappear();
        }
    }

    private void OnStartedGameAtLevel( Level level ) {
        this.OnPlayerResetLockstepDancing();
        this.lockstepDancingHelpHUDRef.Disappear();
    }

    private void OnPlayerConsideredLockstepDancing() {
        this.lockstepDancingHelpHUDRef.Appear();
        this.numTimesFlippedDirInput = 0;
        this.timeHeldLockstepButtonSinceShowedLockstepDancingHelpHUD = 0;
    }
    private void OnPlayerResetLockstepDancing() {
        this.numTimesFlippedDirInput = 0;
    }
    private void OnPlayerHoldLockstepButtonEnoughToHideDancingHelpHUD() {
        this.lockstepDancingHelpHUDRef.Disappear();
        this.numTimesFlippedDirInput = 0;
    }
}
