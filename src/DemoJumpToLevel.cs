/*
 * Stores the chosen world index and level key with the snapshot controller, then loads the game
 * scene.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class DemoJumpToLevel : MonoBehaviour {


    public int worldIndex;
    public string levelKey;

	public void OnButtonClicked() {
		GameplaySnapshotController.SetWorldAndLevelToLoad(worldIndex, levelKey);
		SceneManager.LoadScene ("GameScene");
	}


}
