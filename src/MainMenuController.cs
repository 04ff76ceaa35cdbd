/*
 * Runs the main menu scene. Start resets cursor and time scale, opens the primary menu, fades in
 * from black, adds bonus-content signs and sets the background for the world stored in
 * DataManager. Each frame, Update polls input, backs out of menus on cancel, and eases the camera
 * zoom toward a size set by the menu stack depth. The public launch methods all go through one
 * coroutine. It covers the screen with a scrim and loading text, waits one frame, applies the save
 * slot, optionally destroys the menu music, then loads the target scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class MainMenuController : BaseMenuController {

	[SerializeField] MainMenu_PrimaryMenu primaryMenu;
	[SerializeField] MainMenu_SaveSlotsMenu saveSlotsMenu;

	/// <summary>
	/// Holds Input.anyKey from the previous frame so RegisterKeyInputs can detect the single frame
	/// on which every key has been released.
	/// </summary>
	bool pInputAnyKey;
	/// <summary>
	/// Captured in Start before any zoom runs, so Update always scales from the unzoomed size.
	/// </summary>
	float cameraDefaultOrthoSize;

	[SerializeField] Camera cameraRef;

	[SerializeField] FullScrim fullScrim;
	[SerializeField] GameBackground gameBackground;
	MainMenuSong mainMenuSong;

	/// <summary>
	/// Frame delta scaled by the world time scale, so the camera easing is relative to elapsed time
	/// rather than to frame count.
	/// </summary>
	float frameTimeScale { get { return Time.deltaTime * GameVisualProperties.WorldTimeScale; } }

#region Main Methods

	protected override void Start() {
		base.Start();

		Cursor.visible = !PlatformManager.IsRuntimePlatformPC();
		// Invoke below and scaled-time fades depend on Time.timeScale, so it is forced back to
		// normal speed here.
		Time.timeScale = 1.0f;

		cameraDefaultOrthoSize = cameraRef.orthographicSize;

		mainMenuSong = FindObjectOfType<MainMenuSong>();

		OpenMenu(primaryMenu);

        // Fades from opaque black to fully transparent over a duration of 2.
        fullScrim.FadeFromAtoB(new Color(0, 0, 0, 1), new Color(0, 0, 0, 0), 2, false);

		MaybeAddBonusContentSigns();

		cameraRef.backgroundColor = Colors.GetBGColor_ViewGameplay(Colors.GetBGTheme(GameManagers.Instance.DataManager.WorldIndexOnLoadGameScene));

		// Invoke looks the method up by its string name, so renaming InitializeBackgroundParticles
		// silently stops it from running; it fires once after 0.1 seconds of scaled time.
		Invoke("InitializeBackgroundParticles", 0.1f);

		// This is probably unnecessary at this point, but give it a shot anyway...
		GameManagers.Instance.LocalizationManager.SetCurrentLanguage(GameManagers.Instance.LocalizationManager.CurrentLanguageKey);
    }

	private void InitializeBackgroundParticles() {
		BGTheme theme = Colors.GetBGTheme(GameManagers.Instance.DataManager.WorldIndexOnLoadGameScene);
		gameBackground.SetBackgroundForMenu(theme);
	}

	/// <summary>
	/// Checks save slots 0, 1 and 2 independently.
	/// </summary>
	void MaybeAddBonusContentSigns() {
		MaybeAddBonusContentSign(0);
		MaybeAddBonusContentSign(1);
		MaybeAddBonusContentSign(2);
	}
	/// <summary>
	/// When slot ssi has a bonus world pending, one sign goes on the Play button and one on that
	/// slot's button. If several slots are pending, the Play button receives several signs.
	/// </summary>
	void MaybeAddBonusContentSign(int ssi) {
		if (GameManagers.Instance.DataManager.IsBonusWorldAWaitingToBeUnveiled(ssi)) {
			AddBonusContentSign(primaryMenu.PlayButtonGO, new Vector2(20f, 10f));
			AddBonusContentSign(saveSlotsMenu.GetSaveSlotButtonGO(ssi), new Vector2(32f, 22f));
		}
	}
	void AddBonusContentSign(GameObject hostTextGO, Vector2 pos) {
		RectTransform parentRT = hostTextGO.GetComponent<RectTransform>();
		// The prefab is loaded from Resources on every call rather than cached.
		GameObject bonusContentSignPrefab = (GameObject)Resources.Load("Prefabs/Menus/BonusContentSign");
		BonusContentSign bonusContentSign = Instantiate(bonusContentSignPrefab).GetComponent<BonusContentSign>();
		bonusContentSign.Initialize(parentRT, pos);
	}

    protected override void Update() {
        base.Update();

		GameManagers.Instance.InputManager.DependentFlexibleUpdate();
        RegisterKeyInputs();

		// Each menu deeper than the first shrinks the target by 10%. Example: with 3 menus on the
		// stack, dest = default * 0.9^2 = 0.81 * default.
		float destOrthoSize = cameraDefaultOrthoSize * Mathf.Pow(0.9f, menuStack.Count - 1);
		// Moves one eighth of the remaining gap per unit of frameTimeScale, giving an exponential
		// ease toward destOrthoSize.
		cameraRef.orthographicSize += (destOrthoSize - cameraRef.orthographicSize) / 8.0f * frameTimeScale;
	}

#endregion
#region Public Methods

	public void QuitApplication() {
        Application.Quit();
    }

	public void PlaySaveSlot(int saveSlotIndex) {
		// Clears any active challenge so the game scene starts in normal save-slot play.
		ChallengeModeController.NullifyCurrentChallenge();
		StartCoroutine(OpenSceneCoroutine("GameScene", false, saveSlotIndex));
	}
	public void OpenChallengeModeMenu() {
		StartCoroutine(OpenSceneCoroutine("ChallengeModeMenuScene", true));
	}

	public void OpenCreditsLevel() {
		// Set before the load so the flag is already in DataManager when GameScene starts.
		GameManagers.Instance.DataManager.DoOpenCreditsLevel = true;
		StartCoroutine(OpenSceneCoroutine("GameScene", true));
	}

	IEnumerator OpenSceneCoroutine(string sceneName, bool keepMusicPlaying, int saveSlotIndex = -1) {
		// Moved to the last sibling so the scrim draws over every other UI element.
		fullScrim.gameObject.transform.SetAsLastSibling();
		fullScrim.Show(Color.black, 0.8f, true);
		fullScrim.ShowLoadingText();

		// Waits one frame so the scrim and loading text actually render before the synchronous
		// LoadScene stalls the game.
		yield return null;

		// -1 is the default and means the current save slot is left unchanged; the challenge menu
		// and credits paths rely on this.
		if (saveSlotIndex != -1) {
			GameManagers.Instance.DataManager.SetCurrentSaveSlotIndex(saveSlotIndex);
		}

		// Menu music survives only the challenge-menu and credits transitions.
		if (!keepMusicPlaying) {
			mainMenuSong.DestroySelf();
		}

		SceneManager.LoadScene(sceneName);
		yield return null;
    }

#endregion
#region Event Handling

	void RegisterKeyInputs() {
        // True only on the frame all keys go up after at least one was held.
        if (!Input.anyKey && pInputAnyKey) {
			OnAnyButtonUp();
		}
		if (GameManagers.Instance.InputManager.GetButtonDown_Cancel()) {
			OnButtonDown_Cancel();
		}
		// Holding Left Ctrl + Left Shift + Delete wipes PlayerPrefs on every frame the chord is
		// held, but only when debug commands are allowed.
		if (GameProperties.AllowDebugCommands) {
			if (Input.GetKey(KeyCode.LeftControl)
            &&  Input.GetKey(KeyCode.LeftShift)
            &&  Input.GetKey(KeyCode.Delete)) {
				Debug_ClearAllPlayerPrefs();
			}
		}

        // Must run last so the next frame's release check compares against this frame's state.
        pInputAnyKey = Input.anyKey;
    }

	void OnAnyButtonUp() {
		// If we have the alpha-reset state active, any input should cancel it.
		if (currentMenu() == saveSlotsMenu) {
			saveSlotsMenu.CancelSaveSlotErase();
		}
		if (currentMenu() is MainMenu_SaveSlotsBase slotsMenu) {
			slotsMenu.CancelSaveSlotErase();
		}
	}
	void OnButtonDown_Cancel() {
		// The primary menu is the bottom of the stack, so cancel does nothing there.
		if (menuStack.Count > 1) {
			BackOutOfCurrentMenu();
		}
	}

	public void OnSaveSlotButtonClick(int saveSlotIndex) {
		PlaySaveSlot(saveSlotIndex);
	}

	void Debug_ClearAllPlayerPrefs() {
		PlayerPrefs.DeleteAll();
		Debug.Log("DELETED ALL PLAYERPREFS!");
	}

#endregion
}
