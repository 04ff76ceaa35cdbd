/*
 * Small dust motes that drift slowly, fade in and out over their lifetime and flicker on a
 * per-particle sine.
 */
using UnityEngine;

public class BPDust : BPBaseGameplay {
    private float alphaOscillationSpeed;

    protected override void Spawn() {
        base.Spawn();

        lifetimeDuration = Random.Range(3, 10) * bgDialsRef.LifetimeScale;
        // Integer Range gives -2, -1, 0 or 1.
        rotationVel = Random.Range(-2, 2);

        float baseSpeed = Random.Range(0f, 0.2f) * bgDialsRef.StillToKinetic;
        float dir = Random.Range(0f, 2 * Mathf.PI);
        vel = new Vector3(Mathf.Sin(dir) * baseSpeed, Mathf.Cos(dir) * baseSpeed, 0);

        alphaOscillationSpeed = Random.Range(2f, 4.6f);

        parallaxScale = Random.Range(0.1f, 0.4f);
        // A higher parallaxScale gives a smaller mote: 0.1 gives 6, and 0.4 gives 3.
        diameter = 7 - parallaxScale * 10;
        baseColor = Colors.GetBGParticleDustColor(bgTheme, transform.localPosition);

        UpdateAlpha();
        ApplyAlpha();
        GameUtils.SizeSprite(spriteRenderer, diameter, diameter);
    }
    
    protected override void UpdateAlpha() {
        if (lifetimePercent < 0.1f) {
            spriteAlpha = lifetimePercent / 0.1f;
        } else if (lifetimePercent > 0.7f) {
            spriteAlpha = (1 - lifetimePercent) / 0.3f;
        } else {
            spriteAlpha = 1;
        }

        // The flicker factor ranges from 0.2 to 1.0, scaling whatever the lifetime fade allows.
        spriteAlpha *= 0.6f - (Mathf.Sin(timeAlive * alphaOscillationSpeed) * 0.4f);
    }
}
