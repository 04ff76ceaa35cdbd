// The builder of ChallengeModeMenuScene: the challenge menu with a box a shipped world, its info panel (map preview
// and friends' leaderboard), selection highlight and back button, and the camera, background, title song and scrim
// that the menu links to.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHostNS
{
	public static class ChallengeModeMenuScene
	{
		[Scene(SceneNames.CHALLENGE_MODE_MENU)]
		static void Build()
		{
			// The one camera made here is handed both to the background and to the menu, so both
			// work from the same camera object.
			Camera camera = SceneKit.MainCamera();

			// With sendNavigationEvents off, this EventSystem raises no move, submit or cancel
			// events of its own, so arrow keys and pads do not step between the selectables
			// through it.
			SceneKit.Go("EventSystem", null, typeof(EventSystem)).GetComponent<EventSystem>().sendNavigationEvents = false;

			SceneKit.Blank(SceneKit.Go("MainMenuSong", null, typeof(MainMenuSong)).GetComponent<MainMenuSong>());

			GameBackground background = SceneKit.Go("GameBackground", null, typeof(GameBackground)).GetComponent<GameBackground>();
			SceneKit.Set(background, "cameraRef", camera);

			Transform canvas = SceneKit.MenuCanvas("Canvas");

			// The menu and everything it shows hang under this one object; only the scrim is
			// parented straight to the canvas.
			GameObject menuGO = SceneKit.Ui("Menu_ChallengeModeMenu", canvas, typeof(CanvasGroup), typeof(Menu_ChallengeModeMenu));
			Menu_ChallengeModeMenu menu = menuGO.GetComponent<Menu_ChallengeModeMenu>();
			MainMenuScene.Label(menuGO.transform, "ChallengeMode_Title", "Title");

			// A box a shipped world, side by side.
			GameObject rowPrefab = ChallengePrefabs.ChallengeRow();
			// The row prefab and the column-type icon prefabs are made once, before the loop, and
			// both boxes get the same ones instead of one set per box.
			GameObject[] colTypeIconPrefabs = ChallengePrefabs.ColTypeIcons();
			var boxes = new System.Collections.Generic.List<ChallengesMenu_WorldBox>();
			// The counter runs 1 then 2, so exactly two boxes are made, in world order.
			for (int worldIndex = 1; worldIndex <= 2; worldIndex++)
			{
				GameObject boxGO = SceneKit.Ui("WorldBox_" + worldIndex, menuGO.transform, typeof(Image), typeof(Selectable), typeof(ChallengesMenu_WorldBox));
				RectTransform rt = boxGO.GetComponent<RectTransform>();
				// Each box is 140 units right of the one before: world 1 sits at (-420, 200) and
				// world 2 at (-280, 200), and the 120-unit width leaves a 20-unit gap between
				// them.
				rt.anchoredPosition = new Vector2(-420f + (worldIndex - 1) * 140f, 200f);
				rt.sizeDelta = new Vector2(120f, 0f);
				ChallengesMenu_WorldBox box = boxGO.GetComponent<ChallengesMenu_WorldBox>();
				SceneKit.Set(box, "challengeRowPrefab", rowPrefab);
				SceneKit.Set(box, "gos_colTypeIconPrefabs", colTypeIconPrefabs);
				// The box gets an empty ColTypeIcons child as go_colTypeIcons, next to the icon
				// prefabs it is given as gos_colTypeIcons.
				SceneKit.Set(box, "go_colTypeIcons", SceneKit.Ui("ColTypeIcons", boxGO.transform));
				SceneKit.Set(box, "t_worldNameHeader", SceneKit.Ui("WorldNameHeader", boxGO.transform, typeof(Text)).GetComponent<Text>());
				SceneKit.Set(box, "i_lockedOverlay", SceneKit.Ui("LockedOverlay", boxGO.transform, typeof(Image)).GetComponent<Image>());
				SceneKit.Set(box, "mySelectable", boxGO.GetComponent<Selectable>());
				// The stored index is the 1-based loop counter, so the boxes hold 1 and 2, not 0
				// and 1.
				SceneKit.Set(box, "worldIndex", worldIndex);
				// The list keeps the boxes in world order and is handed to the menu as
				// worldChallengesBoxes at the end.
				boxes.Add(box);
			}

			GameObject backGO = SceneKit.Ui("BackButton", menuGO.transform, typeof(Image), typeof(Button));
			// The back button shares the first box's x of -420 and sits below the boxes at y -260.
			backGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(-420f, -260f);
			MainMenuScene.Label(backGO.transform, "Menu_Back", "Text");
			// The listener is added in code, so it is a runtime listener on onClick.
			backGO.GetComponent<Button>().onClick.AddListener(menu.OnBackButtonClicked);

			ChallengesMenu_InfoPanel infoPanel = BuildInfoPanel(menuGO.transform);

			// The highlight is made after the boxes, the back button and the info panel, so it is
			// a later sibling under the menu and Unity draws it over them.
			GameObject highlightGO = SceneKit.Ui("SelectionHighlight", menuGO.transform, typeof(ChallengesMenu_SelectionHighlight));
			ChallengesMenu_SelectionHighlight highlight = SceneKit.Blank(highlightGO.GetComponent<ChallengesMenu_SelectionHighlight>());
			highlightGO.GetComponentInChildren<Image>().raycastTarget = false; // it only draws around the selected box or tile, which takes the touch

			// The scrim is a child of the canvas, not of the menu. It is made after the menu, so
			// it draws over the whole menu.
			GameObject scrimGO = SceneKit.Ui("FullScrim", canvas, typeof(Image), typeof(FullScrim));
			FullScrim scrim = scrimGO.GetComponent<FullScrim>();
			SceneKit.Set(scrim, "scrimImage", scrimGO.GetComponent<Image>());
			SceneKit.Set(scrim, "loadingText", SceneKit.Ui("LoadingText", scrimGO.transform, typeof(Text)).GetComponent<Text>());

			// The menu's links are set last, once every object they point to exists.
			SceneKit.Set(menu, "worldChallengesBoxes", boxes);
			SceneKit.Set(menu, "cameraRef", camera);
			SceneKit.Set(menu, "infoPanel", infoPanel);
			SceneKit.Set(menu, "selectionHighlight", highlight);
			SceneKit.Set(menu, "fullScrimRef", scrim);
			SceneKit.Set(menu, "gameBackground", background);
			SceneKit.Set(menu, "go_backButton", backGO);
		}

		/// <summary>
		/// Builds the panel under the menu at x 250, to the right of the world boxes, with its map
		/// preview and friends' leaderboard, and returns it for Build to hand to the menu.
		/// </summary>
		static ChallengesMenu_InfoPanel BuildInfoPanel(Transform _parent)
		{
			GameObject panelGO = SceneKit.Ui("InfoPanel", _parent, typeof(ChallengesMenu_InfoPanel));
			panelGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(250f, 0f);
			ChallengesMenu_InfoPanel panel = panelGO.GetComponent<ChallengesMenu_InfoPanel>();

			// The map preview: the name, the world's level placemats and the selected challenge's targets and best value.
			GameObject previewGO = SceneKit.Ui("MapPreview", panelGO.transform, typeof(CanvasGroup), typeof(ChallengesMenu_MapPreview));
			ChallengesMenu_MapPreview preview = previewGO.GetComponent<ChallengesMenu_MapPreview>();
			// Everything the preview shows goes under this Contents child, which the preview gets
			// as go_contents; only the preview's own RectTransform and CanvasGroup stay outside
			// it.
			Transform contents = SceneKit.Ui("Contents", previewGO.transform).transform;
			ChallengeNameDisplay nameDisplay = ChallengePrefabs.NameDisplay("NameDisplay", contents);
			GameObject placematsGO = SceneKit.Ui("WorldPlacemats", contents);
			RectTransform levelsBounds = SceneKit.Ui("LevelsDisplayBounds", contents).GetComponent<RectTransform>();
			// The placemats' bounds are a 480 by 300 rect.
			levelsBounds.sizeDelta = new Vector2(480f, 300f);
			Image finishLineIcon = SceneKit.Ui("FinishLineIcon", contents, typeof(Image)).GetComponent<Image>();
			Transform stats = SceneKit.Ui("Stats", contents).transform;
			MainMenuScene.Label(stats, "ChallengeMode_Time", "TargetsLabel");
			// Medal i and target value i are made as a pair in the loop below, so the two arrays
			// line up by index.
			ChallengeMedal[] medals = new ChallengeMedal[3];
			FormattedDecimalTexts[] targets = new FormattedDecimalTexts[3];
			for (int i = 0; i < 3; i++)
			{
				medals[i] = ChallengePrefabs.Medal("TargetMedal" + i, stats);
				targets[i] = ChallengePrefabs.Value("TargetValue" + i, stats);
				// Only the values are placed: they start at (40, -40) and step 36 down, so they
				// sit at y -40, -76 and -112. The medals are left where they are made.
				targets[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(40f, -40f - i * 36f);
			}
			GameObject bestGO = SceneKit.Ui("BestValue", stats, typeof(ChallengesMenu_BestValueText));
			MainMenuScene.Label(bestGO.transform, "ChallengeMode_Best", "BestLabel");
			// The best value's text is made with true as the third argument, unlike the target
			// values.
			SceneKit.Set(bestGO.GetComponent<ChallengesMenu_BestValueText>(), "fdt", ChallengePrefabs.Value("Value", bestGO.transform, true));

			SceneKit.Set(preview, "canvasGroup", previewGO.GetComponent<CanvasGroup>());
			SceneKit.Set(preview, "cm_targetMedals", medals);
			SceneKit.Set(preview, "nameDisplay", nameDisplay);
			SceneKit.Set(preview, "bestValueText", bestGO.GetComponent<ChallengesMenu_BestValueText>());
			SceneKit.Set(preview, "fdt_targetValues", targets);
			SceneKit.Set(preview, "go_contents", contents.gameObject);
			SceneKit.Set(preview, "go_worldPlacemats", placematsGO);
			SceneKit.Set(preview, "go_stats", stats.gameObject);
			SceneKit.Set(preview, "i_finishLineIcon", finishLineIcon);
			SceneKit.Set(preview, "rt_levelsDisplayBounds", levelsBounds);
			SceneKit.Set(preview, "rectTransform", previewGO.GetComponent<RectTransform>());

			// The friends' leaderboard, the second panel (the reset button cycles the panels).
			GameObject boardGO = SceneKit.Ui("LeaderboardFriends", panelGO.transform, typeof(ChallengesMenu_LeaderboardFriends));
			MainMenuScene.Label(boardGO.transform, "ChallengeMode_Friends", "Title");
			ChallengesMenu_LeaderboardFriends board = boardGO.GetComponent<ChallengesMenu_LeaderboardFriends>();
			SceneKit.Set(board, "go_contents", SceneKit.Ui("Contents", boardGO.transform));
			SceneKit.Set(board, "go_rowPrefab", ChallengePrefabs.LeaderboardRow());

			SceneKit.Set(panel, "leaderboardFriends", board);
			SceneKit.Set(panel, "mapPreview", preview);
			// The preview comes first and the leaderboard second in gos_panels.
			SceneKit.Set(panel, "gos_panels", new GameObject[] { previewGO, boardGO });
			SceneKit.Set(panel, "rectTransform", panelGO.GetComponent<RectTransform>());
			return panel;
		}
	}
}
