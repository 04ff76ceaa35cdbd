/*
 * Drives the player's cart in free roam from joystick axes. Until FreeMe is called, the cart is
 * pinned on one axis (x to 0 on mobile levels, y to 0 otherwise) and held above -1748 on the
 * other. Once freed, friction and sensitivity blend over about 3.3 seconds from player values to
 * free values. FreezeInputForce and UnfreezeInputForce fade input out and back in through a scale
 * eased toward its target.
 */
using UnityEngine;

public class FreePlayer : FreeCart {

	private const float MIN_POS_XorY_WHILE_NOT_FREED = 
	-1748;
	
	public const float FRICTION_FVEL_FREE = 0.94f;
	private const float FRICTION_FVEL_PLAYER = 0.8f;

	public const float MOVEMENT_SENSITIVITY_FVEL_FREE = 0.7f;
	private const float MOVEMENT_SENSITIVITY_FVEL_PLAYER = 1.1f;
		
	
	
	private bool hasBeenFreed;
	
	private FreePlayerJoystickController controller;
	private float inputForceFromInputManagerScaleTarget = 1;
	private float inputForceScale = 1;
	
	private float likenessToPlayerMovementLoc = 1f;
	



	public FreePlayer() : base() {
	}
	
	
	public override Color GetPrimaryColor() {
		return Colors.GetPlayerHeadLineColor(0);
	}

	public override void Initialize(Cart myCart) {
		base.Initialize(myCart);
		controller = new FreePlayerJoystickController();
		fVelMax = 5f;
		frictionAngle = 0.1f;
		movementSensitivityAngle = 0.1f;
		
		int rotation = GameProperties.UseMobileLevels() ? 90 : 0;
		SetPosBounds(GameMathUtils.GetRotatedRect(new Rect(MIN_POS_XorY_WHILE_NOT_FREED, -50000f, 100000, 100000), rotation));
	}
	
	
	
	
	protected override void FixedUpdate() {
		// Reading the joystick before base.FixedUpdate gives this tick fresh axes. When time is
		// paused, the blend and the axis pinning are skipped.
		controller.Update();
		
		base.FixedUpdate();
		
		if (Time.timeScale == 0) {
			return;
		}
		
		UpdateMovementProperties();

		if (!hasBeenFreed) {
			if (GameProperties.UseMobileLevels ()) {
				transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
			} else {
				transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
			}
		}
		
	}
	protected override void UpdateInputForce() {
		// Closes 1/24 of the gap each tick: unfrozen from 0, the scale is about 0.04 after one
		// tick and about 0.64 after 24. While the target is 0, inputForce stays as
		// FreezeInputForce left it.
		inputForceScale += (inputForceFromInputManagerScaleTarget - inputForceScale) / 24f;
		if (inputForceFromInputManagerScaleTarget > 0) {
			inputForce = controller.InputAxes;
			inputForce = new Vector2(inputForce.x, -inputForce.y); // invert magnitude between game time for victory and normal maze
			
			if (!hasBeenFreed) {
				if (GameProperties.UseMobileLevels ()) {
					inputForce.x = 0;
					// Within 10 units of the -1748 limit, input that would push further toward it
					// along the free axis is cut to zero.
					if (transform.localPosition.y < MIN_POS_XorY_WHILE_NOT_FREED + 10) {
						inputForce = new Vector2(inputForce.x, Mathf.Max(0, inputForce.y));
					}
				} else {
					inputForce.y = 0;
					if (transform.localPosition.x < MIN_POS_XorY_WHILE_NOT_FREED + 10) {
						inputForce = new Vector2(Mathf.Max(0, inputForce.x), inputForce.y);
					}
				}
			}
			
			inputForce *= inputForceScale;
		}
	}
	
	private void UpdateMovementProperties() {
		if (hasBeenFreed) {
			// Falls at 0.3 per second, so from 1 it reaches 0 in about 3.3 seconds. Halfway,
			// friction is 0.87 and sensitivity is 0.9.
			likenessToPlayerMovementLoc = Mathf.Max(0f, likenessToPlayerMovementLoc - Time.deltaTime * .3f);
		}
		
		frictionFVel = Mathf.Lerp(FRICTION_FVEL_FREE, FRICTION_FVEL_PLAYER, likenessToPlayerMovementLoc);
		movementSensitivity = Mathf.Lerp(MOVEMENT_SENSITIVITY_FVEL_FREE, MOVEMENT_SENSITIVITY_FVEL_PLAYER, likenessToPlayerMovementLoc);
	}
	
	/// <summary>
	/// Points the heading from the view rect's center toward the player and moves speed a tenth of
	/// the way to 6 (0 becomes 0.6 per call). It changes angle and speed, not inputForce.
	/// </summary>
	public void SetInputForceToEscapeViewRect(Rect viewRect) {
		Vector2 posGlobal = PosGlobal();
		angle = Mathf.Atan2(posGlobal.y - viewRect.center.y, posGlobal.x - viewRect.center.x);
		angleVel = 0;
		this.fVel += (6 - fVel) / 10;
	}
	
	public void FreeMe() {
		hasBeenFreed = true;
	}
	
	public void FreezeInputForce() {
		this.inputForceFromInputManagerScaleTarget = 0;
		this.inputForce = Vector2.zero;
	}
	public void UnfreezeInputForce() {
		this.inputForceFromInputManagerScaleTarget = 1;
	}
	
}
