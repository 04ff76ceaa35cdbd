/*
 * Lets the user type a level name under one world's header and jump straight into it. Clicking
 * with a non-empty name creates that level in the world if needed, marks it as the level to load,
 * and opens GameScene. IsEnteringText lets LevelJump suspend its keyboard handling while the field
 * is focused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelJumpCreateLevelButton : MonoBehaviour
{
	[SerializeField] private Button addButton;
	[SerializeField] private InputField inputField;

	private int worldIndex;

	public bool IsEnteringText
	{
		get { return inputField.isFocused; }
	}

	public void Initialize(int _worldIndex)
	{
		this.worldIndex = _worldIndex;

		inputField.placeholder.GetComponent<Text>().text = "new level name";
	}

	public void OnButtonClicked()
	{
		// If text filled in, create new level key
		if (!string.IsNullOrEmpty(inputField.text))
		{
			CreateAndEnterMyLevel();
		}
	}

	public void OnTextChanged()
	{
	}

	private void CreateAndEnterMyLevel()
	{
		// The typed text is used verbatim as the level key.
		string levelKey = inputField.text;

		WorldData worldData = GameManagers.Instance.DataManager.GetWorldData(worldIndex, false);
		worldData.CreateLevelDataIfKeyDoesntExist(levelKey);
		GameplaySnapshotController.SetWorldAndLevelToLoad(worldIndex, levelKey);
		
		SceneManager.LoadScene("GameScene");
	}
}
