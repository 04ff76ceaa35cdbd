/*
 * Replaces a snuffed cart echo with a short effect at the same spot. A head-line sprite, sized to
 * the echo's joint and aligned to its street, fades from the echo's head colour to a translucent
 * dark grey. After 0.38 seconds the sprite is hidden, the particle system emits a burst of four,
 * and further emission is turned off. Initialize must run first.
 */
using UnityEngine;

public class SnuffedCartEchoEffect : MonoBehaviour {
	[SerializeField] ParticleSystem poofParticleSystem;

	[SerializeField] SpriteRenderer headLineSprite;


	Color colorFrom;
	Color colorTo;
	float timeAlive;
	float timeUntilPoofOut;
	
	
	public void Initialize (CartEcho _cartEchoRef) {
		transform.SetParent(_cartEchoRef.transform.parent);
		transform.localPosition = _cartEchoRef.transform.localPosition;
		transform.localScale = Vector3.one;
		transform.localEulerAngles = new Vector3(0f, 0f, _cartEchoRef.Head.Street.Angle);

		GameUtils.SizeSprite(headLineSprite, (_cartEchoRef.JointRadius * 2), GameVisualProperties.CartBodyThickness);
		
		timeAlive = 0f;
		timeUntilPoofOut = 0.38f;
		colorFrom = _cartEchoRef.HeadColor;
		colorTo = new Color(0.12f, 0.12f, 0.12f, 0.7f);
		ApplyHeadLineSpriteColor();
	}
	
	
	void Update () {
		if (timeUntilPoofOut > 0f) {
			ApplyHeadLineSpriteColor();

			timeAlive += Time.deltaTime;
			timeUntilPoofOut -= Time.deltaTime;
			if (timeUntilPoofOut <= 0f) {
				PoofOut();
			}
		}
	}

	void ApplyHeadLineSpriteColor () {
		const float LOCAL_COLOR_FADE_DURATION = 0.32f;
		// The fade completes at 0.32 s, before the poof at 0.38 s, so the grey holds briefly.
		float colorAlphaAlpha = Mathf.InverseLerp(0f, LOCAL_COLOR_FADE_DURATION, timeAlive);
		headLineSprite.color = Color.Lerp(colorFrom, colorTo, colorAlphaAlpha);
	}
	
	void PoofOut () {
		headLineSprite.enabled = false;
		poofParticleSystem.Emit(4);
		GameUtils.SetParticleSystemEmissionEnabled(poofParticleSystem, false);
	}
}
