/*
 * Large, slow glow particles whose colour depends on their position, and is chosen again whenever
 * they are moved to stay in bounds.
 */
using UnityEngine;

public class BPBig : BPBaseGameplay {
    protected override void Spawn() {
        base.Spawn();

        // Integer Range gives 12 to 19 before LifetimeScale is applied.
        lifetimeDuration = Random.Range(12, 20) * bgDialsRef.LifetimeScale;
        rotationVel = Random.Range(-0.5f, 0.5f);

        float speed = Random.Range(0f, 0.6f);
        float dir = Random.Range(0f, 2 * Mathf.PI);
        vel = new Vector3(Mathf.Sin(dir) * speed, Mathf.Cos(dir) * speed, 0);

        float sizeRand = Random.Range(0f, 1f);
        parallaxScale = 0.4f;
        // Diameter lies between 1000 and 1600.
        diameter = 1600 - sizeRand * 600;

        SetBaseColorFromPos();
        UpdateAlpha();
        ApplyAlpha();
        GameUtils.SizeSprite(spriteRenderer, diameter, diameter);
    }

    private void SetBaseColorFromPos() {
        baseColor = Colors.GetBGParticleBigColor(bgTheme, transform.localPosition);
    }

    protected override void OnChangedPosToStayInBounds() {
        SetBaseColorFromPos();
    }

    protected override void UpdateAlpha() {
        // Triangle fade: 0 at spawn and at death, 1 at half life; for example, 25% through gives
        // 0.5.
        spriteAlpha = 1 - Mathf.Abs(0.5f - lifetimePercent) * 2;
    }
}
