/*
 * Places a glowing particle effect at a given point under a parent, optionally holding back its
 * emission until a delay runs out. While it exists, it listens for camera zoom changes and
 * rescales the particle start size to match. Unsubscribing happens in OnDestroy.
 */
using UnityEngine;

public class GlowOrbAtUnlitStreetConnection : MonoBehaviour {

    private const float PARTICLES_START_SIZE = 0.8f;

    private ParticleSystem myParticleSystem;

    private float timeUntilAppear;

    // Init

    private void Awake() {
        myParticleSystem = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Emission is switched off only when a positive delay is given; otherwise the particle
    /// system's own emission state is left as it is.
    /// </summary>
    public void Initialize(Transform parentTransform, Vector2 pos, float _timeUntilAppear) {
        transform.SetParent(parentTransform);
        transform.localPosition = pos;

        timeUntilAppear = _timeUntilAppear;

        if (timeUntilAppear > 0.0f) {
            GameUtils.SetParticleSystemEmissionEnabled(myParticleSystem, false);
        }

        GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
    }

    // Update/misc

    private void Update() {
        if (timeUntilAppear > 0.0f) {
            timeUntilAppear -= Time.deltaTime;
            if (timeUntilAppear <= 0.0f) {
                // Set below zero so the countdown branch never runs again after emission is turned
                // back on.
                timeUntilAppear = -1.0f;
                GameUtils.SetParticleSystemEmissionEnabled(myParticleSystem, true);
            }
        }
    }

    /// <summary>
    /// The arithmetic reduces to baseScale = 1 / zoomAmount. For example, a zoom of 0.5 doubles the
    /// start size to 1.6 and a zoom of 2 halves it to 0.4.
    /// </summary>
    private void OnCameraZoomChanged(float zoomAmount) {
        float baseScale = 1f;
        baseScale -= (1f - zoomAmount);
        baseScale = 1f / baseScale;
        GameUtils.SetParticleSystemStartSize(myParticleSystem, PARTICLES_START_SIZE * baseScale);
    }

    public void DisappearAndDestroy() {
        Destroy(gameObject);
    }

    // Cleanup

    private void OnDestroy() {
        // Unsubscribes so the manager's event no longer calls this handler once the object is
        // destroyed.
        GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
    }
}
