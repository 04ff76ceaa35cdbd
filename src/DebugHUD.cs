/*
 * Hides a debug panel behind a corner-tap sequence. Each new press of a touch or the left mouse
 * button is tested against a square in the next expected corner, and eight hits in a row reveal a
 * toggle button. ToggleContentsVisibility flips the panel and asks GameController to flip the
 * street name labels. Once the toggle button is showing, Update stops checking taps.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization.Settings;
using TMPro;
using SmartLocalization;

public class DebugHUD : MonoBehaviour {

    [SerializeField]
    Button b_toggleVisibility;
    [SerializeField]
    GameObject go_contents;

    bool isTouch;

    int numSecretActivationButtonsTapped;

    /// <summary>
    /// Side length, in pixels, of each corner's hit square.
    /// </summary>
    const float sbd = 80f;

    private bool IsToggleVisibilityButtonVisible {
        get { return b_toggleVisibility.gameObject.activeSelf; }
        set {
            b_toggleVisibility.gameObject.SetActive(value);
        }
    }

    private Vector2 GetTouchPos() {
        if (Input.touchSupported && Input.touchCount > 0) {
            return Input.touches[0].position;
        }
        else {
            return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
    }

    bool GetIsTouch() {
        return Input.touchCount > 0 || Input.GetMouseButton(0);
    }

    void Start() {
        numSecretActivationButtonsTapped = 0;

        go_contents.SetActive(false);
    }

    public void ToggleContentsVisibility() {
        go_contents.SetActive(!go_contents.activeSelf);

        GameController gc = FindObjectOfType<GameController>();
        gc.Debug_ToggleStreetNamesVisibility();
    }

    void Update() {
        if (IsToggleVisibilityButtonVisible)
            return;

        // Comparing last frame's press state with this frame's fires OnTouchDown only on the frame
        // a press begins, not while it is held.
        bool old_touching = isTouch;
        isTouch = GetIsTouch();

        if (!old_touching && isTouch) {
            OnTouchDown();
        }
    }

    void OnTouchDown() {
        Vector2 touchPos = GetTouchPos();

        Rect checkRect;

        // Screen coordinates start at the bottom left, so the expected order is top left, top
        // right, bottom right, bottom left. For example, the fifth hit wraps back to case 0, and
        // eight hits make two full clockwise loops.
        switch (numSecretActivationButtonsTapped % 4) {
            case 0:
                checkRect = new Rect(0f, Screen.height - sbd, sbd, sbd);
                break;
            case 1:
                checkRect = new Rect(Screen.width - sbd, Screen.height - sbd, sbd, sbd);
                break;
            case 2:
                checkRect = new Rect(Screen.width - sbd, 0f, sbd, sbd);
                break;
            default:
                checkRect = new Rect(0f, 0f, sbd, sbd);
                break;
        }

        if (checkRect.Contains(touchPos)) {
            numSecretActivationButtonsTapped++;

            if (numSecretActivationButtonsTapped >= 8) {
                IsToggleVisibilityButtonVisible = true;
                numSecretActivationButtonsTapped = 0;
            }
        }
        else {
            // Any miss restarts the sequence at the top-left corner. The missing tap is not
            // counted even if it lands there.
            numSecretActivationButtonsTapped = 0;
        }
    }
}
