/*
 * Faint white floaters that drift, fade in over the first 30% of life and out over the last 30%,
 * and peak at 7% opacity.
 */
using UnityEngine;

public class BPLensFloater : BPBaseGameplay {

    protected override void Spawn() {
        base.Spawn();

        lifetimeDuration = Random.Range(3, 9) * bgDialsRef.LifetimeScale;
        // Integer Range gives -2 to 1.
        rotationVel = Random.Range(-2, 2);

        float baseSpeed = Random.Range(0f, 0.2f) * -(parallaxScale - 1);
        float dir = Random.Range(0f, 2 * Mathf.PI);
        vel = new Vector3(Mathf.Sin(dir) * baseSpeed, Mathf.Cos(dir) * baseSpeed, 0);

        baseColor = Color.white;
        // parallaxScale can be negative, so the diameter ranges from 10 at -0.2 down to 2 at 0.6.
        parallaxScale = Random.Range(-0.2f, 0.6f);
        diameter = 8 - parallaxScale * 10;

        GameUtils.SizeSprite(spriteRenderer, diameter, diameter);
        UpdateAlpha();
        ApplyAlpha();
    }

    protected override void UpdateAlpha() {
        if (lifetimePercent < 0.3f) {
            spriteAlpha = lifetimePercent / 0.3f;
        } else if (lifetimePercent > 0.7f) {
            spriteAlpha = (1 - lifetimePercent) / 0.3f;
        } else {
            spriteAlpha = 1;
        }
        spriteAlpha *= 0.07f;
    }
}
