/*
 * A level pickup that sets up a 32-unit trigger circle and particles from its data. In challenge
 * mode it stays switched off. When the player's cart enters the trigger, it shuts itself off,
 * bursts particles, plays a sound and raises the unlock event. It writes its position and target
 * world and level key back into data form.
 */
using UnityEngine;

public class WorldWarp : LocerOwner, ISerializableData<WorldWarpData> {

    private const float DIAMETER = 32.0f;

    [SerializeField] private CircleCollider2D circleCollider = null;
    [SerializeField] private ParticleSystem bodyParticles = null;
    [SerializeField] private ParticleSystem collectedParticleBurst = null;

    private int nextWorldIndex;
    private string nextLevelKey;

    [SerializeField] private AudioClip unlockSfx = null;

    // Exposed fields

    public float NextWorldIndex { get { return nextWorldIndex; } }

    // Init

    public void Initialize(Level _levelRef, WorldWarpData data) {
        base.Initialize(_levelRef, data);
        nextWorldIndex = data.nextWorldIndex;
        nextLevelKey = data.nextLevelKey;

        // Resetting the collider's own scale makes the radius act as 16 units in the parent's
        // space.
        circleCollider.transform.localScale = Vector3.one;
        circleCollider.radius = 0.5f * DIAMETER;

        UpdateIsOn();
    }

    private void UpdateIsOn() {
        bool isOn = true;

        // Challenge mode keeps the warp inactive, with no collider and no body emission.
        if (ChallengeModeController.IsChallengeMode) {
            isOn = false;
        }

        SetIsOn(isOn);
    }

    private void SetIsOn(bool isOn) {
        circleCollider.enabled = isOn;
        GameUtils.SetParticleSystemEmissionEnabled(bodyParticles, isOn);
    }

    // Collisions

    private void OnTriggerEnter2D(Collider2D col) {
        Cart cart = CartUtils.GetCartFromCollider2D(col);
        // Only a Player cart triggers the unlock; other carts pass through.
        if (cart is Player) {
            OnPlayerTriggerEnterMe();
        }
    }

    void OnPlayerTriggerEnterMe() {
        // Disabling the collider first stops repeat triggers, and the body glow is cleared before
        // the 30-particle burst.
        SetIsOn(false);
        bodyParticles.Clear();
        collectedParticleBurst.Emit(30);

        sfxControllerRef.PlaySound(unlockSfx, 0.7f, true);

        GameManagers.Instance.EventManager.OnUnlockWorldWarp();
    }

    // ISerializableData

    public WorldWarpData SerializeAsData() {
        return new WorldWarpData() {
            pos = transform.localPosition,
            nextWorldIndex = nextWorldIndex,
            nextLevelKey = nextLevelKey,
        };
    }
}
