/*
 * Watches typed keyboard input, taking one character per frame. Once the fixed phrase has been
 * typed in order, it turns on debug commands and edit mode in GameProperties. It then fades a
 * full-screen scrim from white to clear as visible feedback.
 */
using UnityEngine;

public class DebugControlsUnlocker : MonoBehaviour {

    /// <summary>
    /// Holds the correctly typed start of the phrase. Its length is the index of the next character
    /// expected.
    /// </summary>
    string stringEntering = string.Empty;

    const string DEBUG_UNLOCK_STRING = "with great power";

    void Update() {
        AcceptKeyInput();
    }

    void AcceptKeyInput() {
        if (Input.inputString.Length > 0) {
            // Only the first character typed in a frame is checked, so any others typed in that
            // same frame are dropped.
            char c = Input.inputString[0];

            if (System.Char.IsLetterOrDigit(c) || System.Char.IsPunctuation(c) || System.Char.IsWhiteSpace(c)) {
                AcceptCharacterForStringEntering(c);
            }
        }
    }

    void AcceptCharacterForStringEntering(char c) {
        int charIndex = stringEntering.Length;
        // The index stays in range because the buffer is cleared as soon as it equals the whole
        // phrase.
        char nextCharToCheck = DEBUG_UNLOCK_STRING[charIndex];
        if (c.Equals(nextCharToCheck)) {
            stringEntering += c;
            if (stringEntering == DEBUG_UNLOCK_STRING) {
                OnEnteredDebugUnlockString();
            }
        } else {
            // A wrong character clears the buffer without being tested as the phrase's first
            // character, so it never starts a new attempt.
            stringEntering = string.Empty;
        }
    }

    void OnEnteredDebugUnlockString() {
        GameProperties.AllowDebugCommands = true;
        GameProperties.AllowEditMode = true;

        stringEntering = string.Empty;

        FullScrim scrim = FindObjectOfType<FullScrim>();
        if (scrim != null) {
            scrim.FadeFromAtoB(Color.white, Color.clear, 1.5f, true);
        } else {
            Debug.LogWarning("We can't find a FullScrim in this scene to give visual feedback on successfully unlocking debug commands.");
        }
    }

}
