/*
 * Raises the base head aura alphas to floors that grow with the size of
 * LockstepController.LockstepSpeed; example: speed 0 gives floors 0.08 and 0.014, and speed 5
 * gives 0.18 and 0.034.
 */
using UnityEngine;

public class PlayerBody : CartBody
{
	protected override void UpdateHeadAuraSpriteAlphaValues()
	{
		base.UpdateHeadAuraSpriteAlphaValues();

		float lockstepAuraAlphaSmallAddition = 0.08f + (0.02f * Mathf.Abs(LockstepController.LockstepSpeed));
		float lockstepAuraAlphaLargeAddition = 0.014f + (0.004f * Mathf.Abs(LockstepController.LockstepSpeed));

		auraAlphaSmall = Mathf.Max(auraAlphaSmall, lockstepAuraAlphaSmallAddition);
		auraAlphaLarge = Mathf.Max(auraAlphaLarge, lockstepAuraAlphaLargeAddition);
	}
}
