/*
 * Builds a scrollable level-select screen from DataManager's worlds. Start parents one header, one
 * create-level button and one button per level of each world under a single ScrollLayer object, so
 * moving that one transform scrolls all of them. Each frame, Update reads the keyboard, integrates
 * scroll velocity with friction and clamps the result to the bounds. UpdateButtonPositions lays
 * the buttons out in columns and recomputes those bounds, and it runs again whenever the typed
 * search text changes. The scroll offset is saved to PlayerPrefs when the object is destroyed and
 * restored on the next Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelJump : MonoBehaviour
{
	private const float buttonW = 260f;
	private const float buttonH = 32f;

	/// <summary>
	/// A column step is buttonW + buttonGapX = 250 units, so neighbouring columns overlap by 10;
	/// starting a new world adds worldGapX, giving a step of 300.
	/// </summary>
	private const float buttonGapX = -10f;
	private const float worldGapX = 50f;
	private const float spacingY = 0f;
	private const float topGap = 16f;

	/// <summary>
	/// While an arrow is held, velocity grows by scrollForce each frame with no friction; after
	/// release it is multiplied by scrollFriction each frame, e.g. 30 → 25.2 → 21.17.
	/// </summary>
	private const float scrollForce = 3f;
	private const float scrollFriction = 0.84f;


	private Vector2 boxSize;
	private Vector2 boxPos;

	private List<LevelJumpButton> levelButtons;
	private Text[] worldHeaders;

	private LevelJumpCreateLevelButton[] createLevelButtons;

	private GameObject scrollLayerGO;
	
	private string levelSearchString = string.Empty;
	
	private bool isScrollButtonDown = false;
	private float scrollLayerX = 0f;
	private float scrollXVel = 0f;
	/// <summary>
	/// Set by UpdateButtonPositions; scrollLayerX is clamped to [scrollBoundsL, scrollBoundsR]
	/// after every move and every relayout.
	/// </summary>
	private float scrollBoundsL;
	private float scrollBoundsR;

	private DataManager dataManager { get { return GameManagers.Instance.DataManager; } }

	/// <summary>
	/// True while any world's new-level name field has focus; RegisterKeyInputs then ignores the
	/// keyboard so that typed characters do not also feed the search or the scroll.
	/// </summary>
	private bool IsEnteringNewLevelName()
	{
		for (int i = 0; i < createLevelButtons.Length; i++)
		{
			if (createLevelButtons[i].IsEnteringText)
			{
				return true;
			}
		}
		return false;
	}

	/// -------------------------------------
	/// Lifecycle
	/// -------------------------------------
	private void Start()
	{
		Cursor.visible = true;
		
		// The layout box is 95% of the original screen size; boxPos is its top-left corner
		// relative to the centre, so x is negative and y is positive.
		boxSize = new Vector2(GameVisualProperties.OriginalScreenSize.x * 0.95f, GameVisualProperties.OriginalScreenSize.y * 0.95f);
		boxPos = new Vector2(-boxSize.x * 0.5f, boxSize.y * 0.5f);

		string buttonPath = "Prefabs/Editor/LevelJump/";
		GameObject buttonPrefab = (GameObject)Resources.Load(buttonPath + "LevelJumpButton");
		GameObject worldHeaderPrefab = (GameObject)Resources.Load(buttonPath + "LevelJumpWorldHeader");
		GameObject createLevelButtonPrefab = (GameObject)Resources.Load(buttonPath + "LevelJumpCreateLevelButton");

		scrollLayerGO = new GameObject("ScrollLayer");
		Transform parentTransform = GameObject.Find("Canvas").transform;
		scrollLayerGO.transform.SetParent(parentTransform);
		scrollLayerGO.transform.localPosition = Vector3.zero;
		scrollLayerGO.transform.localScale = Vector3.one;

		// Create world headers and level buttons
		worldHeaders = new Text[dataManager.NumWorldDatas];		
		levelButtons = new List<LevelJumpButton>();
		createLevelButtons = new LevelJumpCreateLevelButton[dataManager.NumWorldDatas];
		for (int i = 0; i < dataManager.NumWorldDatas; i++)
		{
			WorldData worldData = dataManager.GetWorldData(i, false);

			// Header
			Text myHeaderText = Instantiate(worldHeaderPrefab).GetComponent<Text>();
			myHeaderText.transform.SetParent(scrollLayerGO.transform);
			myHeaderText.text = GameProperties.GetWorldName(worldData.WorldIndex);
			worldHeaders[i] = myHeaderText;

			// Create new level button for this world
			LevelJumpCreateLevelButton createNewLevelButton = Instantiate(createLevelButtonPrefab).GetComponent<LevelJumpCreateLevelButton>();
			createNewLevelButton.transform.SetParent(scrollLayerGO.transform);
			createNewLevelButton.Initialize(i);
			createLevelButtons[i] = createNewLevelButton;

			// Level buttons
			Dictionary<string, LevelData>.ValueCollection levelDataValues = worldData.LevelDatas.Values;
			// Buttons are appended world by world, and UpdateButtonPositions relies on this
			// grouping to detect where each world's column starts.
			foreach (LevelData levelData in levelDataValues)
			{
				bool doesLevelLinkToAnotherLevel = worldData.DoesLevelLinkToAnotherLevel(levelData.levelKey);

				LevelJumpButton button = Instantiate(buttonPrefab).GetComponent<LevelJumpButton>();
				button.transform.SetParent(scrollLayerGO.transform);
				button.Initialize(buttonW, buttonH, i, levelData.LevelKey, doesLevelLinkToAnotherLevel);

				levelButtons.Add(button);
			}
		}

		// The restored offset may fall outside the new bounds; the clamp inside
		// UpdateButtonPositions corrects it.
		scrollLayerX = PlayerPrefs.GetFloat(SaveKeys.LEVEL_JUMP_SCROLL_LAYER_X, defaultValue: 0f);

		UpdateButtonPositions();
	}

	private void Update()
	{
		RegisterKeyInputs();

		ScrollMath();

		// Scale is reapplied each frame so the layer follows any change of
		// GameVisualProperties.ScreenScale.
		scrollLayerGO.transform.localScale = new Vector3(GameVisualProperties.ScreenScale, GameVisualProperties.ScreenScale, scrollLayerGO.transform.localScale.z);
	}

	// -------------------------------
	// Scroll stuff
	private void ScrollMath()
	{
		// Velocity is applied before clamping, so hitting a bound stops the layer but leaves the
		// velocity to decay.
		scrollLayerX += scrollXVel;
		ApplyScrollLayerBounds();
		scrollLayerGO.transform.localPosition = new Vector3(scrollLayerX, scrollLayerGO.transform.localPosition.y, scrollLayerGO.transform.localPosition.z);

		if (!isScrollButtonDown)
		{
			scrollXVel *= scrollFriction;
		}
	}

	private void ApplyScrollLayerBounds()
	{
		if (scrollLayerX < scrollBoundsL)
		{
			scrollLayerX = scrollBoundsL;
		}
		else if (scrollLayerX > scrollBoundsR)
		{
			scrollLayerX = scrollBoundsR;
		}
	}

	// -------------------------------

	private void RegisterKeyInputs()
	{
		if (IsEnteringNewLevelName())
		{
			return;
		}

		// Scroll inputs
		isScrollButtonDown = false;
		// Left adds positive velocity, which moves the layer right and reveals earlier columns;
		// Right does the opposite.
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			scrollXVel += scrollForce;
			isScrollButtonDown = true;
		}
		// The else-if chain below hangs off this Right check only, so holding Right skips Escape,
		// shortcut and search input for that frame, while holding Left does not.
		if (Input.GetKey(KeyCode.RightArrow))
		{
			scrollXVel -= scrollForce;
			isScrollButtonDown = true;
		}
		// Search inputs
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			ClearLevelSearch();
		}
		// Jump files inputs
		else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand))
		{
			// Ctrl or Command plus G opens the gameplay scene; plus M opens the map editor.
			if (Input.GetKeyDown(KeyCode.G))
			{
				OpenGameplayScene();
			}
			else if (Input.GetKeyDown(KeyCode.M))
			{
				OpenMapEditorScene();
			}
		}
		// Alpha inputs (string input)
		else if (Input.inputString.Length > 0)
		{
			// Only the first character typed this frame is used.
			char keyCharacter = Input.inputString[0];

			// Backspace shortens the search by one character; spaces are never appended, because
			// they are neither letter, digit nor punctuation.
			if (Input.GetKeyDown(KeyCode.Backspace))
			{
				if (levelSearchString.Length > 0)
				{
					levelSearchString = levelSearchString.Substring(0, levelSearchString.Length - 1);
					UpdateLevelButtonsFromSearchString();
				}
			}
			else if (char.IsLetterOrDigit(keyCharacter) || char.IsPunctuation(keyCharacter))
			{
				levelSearchString += keyCharacter;

				UpdateLevelButtonsFromSearchString();
			}
		}
	}

	private void OpenGameplayScene()
	{
		StartCoroutine(OpenSceneCoroutine("GameScene"));
	}

	private void OpenMapEditorScene()
	{
		StartCoroutine(OpenSceneCoroutine("MapEditorScene"));
	}

	/// <summary>
	/// Shows the FullScrim image on top of its siblings and sizes it to the screen, then waits one
	/// frame so the scrim is drawn before the blocking scene load.
	/// </summary>
	private IEnumerator OpenSceneCoroutine(string sceneName)
	{
		// Cover up screen with black scrim
		GameObject fullScrimGO = GameObject.Find("FullScrim");
		if (fullScrimGO != null)
		{
			fullScrimGO.transform.SetAsLastSibling();
			Image scrimImage = fullScrimGO.GetComponent<Image>();
			scrimImage.enabled = true;
			scrimImage.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
		}

		// Wait a frame for image to render
		yield return null;

		SceneManager.LoadScene(sceneName);
		yield return null;
	}

	private void ClearLevelSearch()
	{
		levelSearchString = string.Empty;
		UpdateLevelButtonsFromSearchString();
	}

	private void UpdateLevelButtonsFromSearchString()
	{
		foreach (LevelJumpButton button in levelButtons)
		{
			button.UpdateVisibilityFromSearchCriteria(levelSearchString);
		}

		UpdateButtonPositions();
	}

	private void UpdateButtonPositions()
	{
		// The cursor starts at the box's top-left; each level button moves it down by buttonH, and
		// a new world or a full column moves it right.
		float curX = boxPos.x;
		float curY = boxPos.y - topGap;
		int prevI = -1;
		int[] countVisInWorld = new int[worldHeaders.Length];
		for (int j = 0; j < countVisInWorld.Length; ++j)
		{
			countVisInWorld[j] = 0;
		}

		for (int j = 0; j < levelButtons.Count; j++)
		{
			LevelJumpButton button = levelButtons[j];

			// World header
			int i = button.WorldIndex;
			// First button of a new world: return to the top and place the world's header and
			// create-level button together at the cursor.
			if (prevI != i)
			{
				curY = boxPos.y - topGap;

				// The world gap is added only when the previous world showed at least one button,
				// so a world whose buttons are all filtered out takes no column.
				if (i > 0 && countVisInWorld[i - 1] > 0)
				{
					curX += buttonW + buttonGapX + worldGapX;
				}

				worldHeaders[i].transform.localPosition = new Vector3(curX, curY, 0f);
				createLevelButtons[i].transform.localPosition = new Vector3(curX, curY, 0f);

				curY -= buttonH;

				// The previous world's header and create button are shown only if it had visible
				// buttons; the last world has no following world, so it is handled after the loop.
				if (i > 0)
				{
					worldHeaders[i - 1].gameObject.SetActive(countVisInWorld[i - 1] > 0);
					createLevelButtons[i - 1].gameObject.SetActive(countVisInWorld[i - 1] > 0 );
				}

			}
			else
			{
				// Break for column
				if (curY < boxPos.y - boxSize.y)
				{
					// The cursor has passed the bottom of the box, so this button starts a new
					// column at the top, 250 units to the right.
					curY = boxPos.y - topGap;
					curX += buttonW + buttonGapX;
				}
			}

			// Level button
			button.transform.localPosition = new Vector3(curX, curY, 0f);

			// Hidden buttons are still positioned but take no space and are not counted, so the
			// next visible button takes the same slot.
			if (button.IsVisible)
			{
				curY -= buttonH;
				countVisInWorld[i]++;
			}

			prevI = i;
		}

		// Last world header should be hidden if we have no visible buttons in last world
		if (countVisInWorld[countVisInWorld.Length - 1] == 0)
		{
			worldHeaders[worldHeaders.Length - 1].gameObject.SetActive(false);
			createLevelButtons[worldHeaders.Length - 1].gameObject.SetActive(false);
		}
		else
		{
			worldHeaders[worldHeaders.Length - 1].gameObject.SetActive(true);
			createLevelButtons[worldHeaders.Length - 1].gameObject.SetActive(true);
		}

		// Get scroll bounds
		scrollBoundsL = -(curX + buttonW + buttonGapX) * GameVisualProperties.ScreenScale;
		// The left bound is the negated right edge of the last column, scaled because the children
		// are scaled while the layer's own position is not. With curX = 1000 at scale 1, the bound
		// is -1250. The right bound 0 stops scrolling at the layout's starting position.
		scrollBoundsR = 0f;

		ApplyScrollLayerBounds();
	}

	private void OnDestroy()
	{
		// Saved here so that reopening the screen restores the same scroll position.
		PlayerPrefs.SetFloat(SaveKeys.LEVEL_JUMP_SCROLL_LAYER_X, scrollLayerX);
	}
}
