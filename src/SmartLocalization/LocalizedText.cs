/*
 * Keeps the sibling Text showing the translation of one key. Start caches the Text, subscribes to
 * the language manager's change event and fills the text once, and OnDestroy unsubscribes again.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * This is an example of using localization by extending MonoBehaviour,
 * that gets translation from the LanguageManager.
 * 
 * You could achieve a similar or even better result by extending
 * Text for example, and then change the property instead of using localizedString,
 * but we tried to make a very generic example for this one,
 * so you can use this as an inspiration for any kind of component.
 */

namespace SmartLocalization
{
    namespace Editor
    {

        [RequireComponent(typeof(Text))]
        public class LocalizedText : MonoBehaviour
        {
            /// <summary>
            /// Set per instance in the inspector; it is the only input to the lookup.
            /// </summary>
            public string localizedKey = "INSERT_KEY_HERE";

            private Text textObject;

            void Start()
            {
                // RequireComponent ensures a Text exists on this object.
                textObject = GetComponent<Text>();

                LanguageManager languageManager = LanguageManager.Instance;
                languageManager.OnChangeLanguage += OnChangeLanguage;
                // Called at once so the current language shows without waiting for a change event.
                OnChangeLanguage(languageManager);
            }

            void OnDestroy()
            {
                // Only unsubscribes when a manager instance exists.
                if (LanguageManager.HasInstance)
                {
                    LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
                }
            }

            void OnChangeLanguage(LanguageManager languageManager)
            {
                textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
            }
        }
    }
}
