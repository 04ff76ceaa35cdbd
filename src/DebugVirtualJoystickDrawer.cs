/*
 * Hands its serialized trigger icon images to the cart when the event manager reports that a cart
 * was initialized, but only if that cart is a Player. It subscribes in Awake and unsubscribes in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugVirtualJoystickDrawer : MonoBehaviour {

    [SerializeField]
    private Image[] is_joystickTriggerIcons;

    void Awake() {
        GameManagers.Instance.EventManager.CartInitializedEvent += OnCartInitialized;
    }

    void OnDestroy() {
        GameManagers.Instance.EventManager.CartInitializedEvent -= OnCartInitialized;
    }

    void OnCartInitialized(Cart _cart) {
        if (_cart is Player)
            (_cart as Player).Debug_SetVJTriggerIcons(is_joystickTriggerIcons);
    }
}
