/*
 * Shows the mobile exit-credits button only when the level just started is world 0 with the key
 * "creditsLevel", and hides it for any other level.
 */
using UnityEngine;

public class ExitCreditsButtonMobile : MonoBehaviour
{
    [SerializeField]
    private GameObject go_button;

    private void Start()
    {
        GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += OnStartedGameAtLevel;
    }

    private void OnDestroy()
    {
        GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= OnStartedGameAtLevel;
    }

    private void OnStartedGameAtLevel(Level _level)
    {
        bool isSelfActive = _level.WorldIndex == 0 && _level.LevelKey == "creditsLevel";
        
        go_button.SetActive(isSelfActive);
    }
}
