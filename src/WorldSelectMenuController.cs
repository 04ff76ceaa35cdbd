using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class WorldSelectMenuController : MonoBehaviour
{
	private const bool DEBUG_ALL_WORLDS_AVAILABLE = true;
	
	private Button[] worldButtons;
	
	private Image fullScrim;
	
	[SerializeField] private GameObject menuGODemo;
	[SerializeField] private GameObject menuGOStandard;
	
	private void Start()
	{
		#if DEMO
			menuGODemo.SetActive(true);
			menuGOStandard.SetActive(false);
		#else
			menuGODemo.SetActive(false);
			menuGOStandard.SetActive(true);
		#endif
		

		Image gameLogo = GameObject.Find("GameLogo").GetComponent<Image>();
		gameLogo.rectTransform.localPosition = new Vector3(-Screen.width * 0.5f + 32, -Screen.height * 0.5f + 8f);
		
		Text versionNumberText = GameObject.Find("VersionNumberText").GetComponent<Text>();
		versionNumberText.text = "v_" + GameProperties.GetVersionName();
		
		GameObject quitButton = GameObject.Find("QuitButton");
		quitButton.transform.localPosition = new Vector3(Screen.width * 0.5f - 32f, -Screen.height * 0.5f + 32 + 30f);

		GameObject clearSaveDataButton = GameObject.Find("ClearAllSaveDataButton");
		clearSaveDataButton.transform.localPosition = new Vector3(Screen.width * 0.5f - 32f, -Screen.height * 0.5f + 10f);
		
		this.fullScrim = GameObject.Find("FullScrim").GetComponent<Image>();
		this.fullScrim.enabled = false;
		
		this.worldButtons = new Button[5];
		for (int i = 0; i < this.worldButtons.Length; i++)
		{
			GameObject worldButtonGO = GameObject.Find("World" + (i + 1) + "Button");
			if (worldButtonGO != null)
			{
				this.worldButtons[i] = worldButtonGO.GetComponent<Button>();
			}
		}
		
		// Set default selected worldButton.
		int worldIndexOnLoadGameScene = GameManagers.Instance.DataManager.WorldIndexOnLoadGameScene;
		worldIndexOnLoadGameScene = Mathf.Max(1, Mathf.Min(this.worldButtons.Length, worldIndexOnLoadGameScene));
		Button defaultSelectedWorldButton = this.worldButtons[worldIndexOnLoadGameScene - 1];
		if (defaultSelectedWorldButton != null)
		{
			EventSystem.current.SetSelectedGameObject(defaultSelectedWorldButton.gameObject);
		}

		Invoke("InitializeBackgroundParticles", 0.1f);
	}
	
	private void InitializeBackgroundParticles()
	{
		GameObject gameBackgroundGO = GameObject.Find("GameBackground");
		if (gameBackgroundGO != null)
		{
			int worldIndexOnLoadGameScene = GameManagers.Instance.DataManager.WorldIndexOnLoadGameScene;
			gameBackgroundGO.GetComponent<GameBackground>().SetBackgroundForMenu(Colors.GetBGTheme(worldIndexOnLoadGameScene));
		}
	}
	
	private void OpenWorld(int worldIndex)
	{
		StartCoroutine(OpenWorldCoroutine(worldIndex));
	}

	private IEnumerator OpenWorldCoroutine(int worldIndex)
	{
		this.fullScrim.gameObject.transform.SetAsLastSibling();
		this.fullScrim.enabled = true;
		this.fullScrim.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
		yield return null;
		
		GameplaySnapshotController.SetWorldAndLevelToLoad(worldIndex, string.Empty);
		SceneManager.LoadScene("GameScene");
		yield return null;
	}
	
	private void Debug_UnlockAllWorldButtons()
	{
		for (int i = 0; i < this.worldButtons.Length; i++)
		{
			if (this.worldButtons[i] == null)
			{
				continue;
			}
			this.worldButtons[i].gameObject.SetActive(true);
			this.worldButtons[i].interactable = true;
		}
	}
	
	public void Debug_ClearAllSaveData()
	{
		Debug.LogWarning("NOTHING HAPPENED! We disabled clearing all the save data. Also, this entire menu class isn't even being used anymore.");
	}
	
	public void QuitGame()
	{
		Application.Quit();
	}
	
	private void Update()
	{
		RegisterKeyInputs();
	}
	
	private void RegisterKeyInputs()
	{
		if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.LeftControl))
		{
			if (Input.GetKeyDown(KeyCode.U))
			{
				Debug_UnlockAllWorldButtons();
			}
		}
	}
}
