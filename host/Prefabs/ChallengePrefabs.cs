// The prefabs that challenge mode loads from Resources (level placemats of the map preview, the begin-challenge
// button of each controller type, the medal landing effect), and the prefabs that the challenge scenes' fields
// link to (challenge row and tile, column type icons, leaderboard row), with the small parts they share.
using System;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

namespace GameHostNS
{
	public static class ChallengePrefabs
	{
		[Prefab("Prefabs/Menus/ChallengesMenu_MapPreview_LevelPlacemat")]
		static GameObject LevelPlacemat()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("ChallengesMenu_MapPreview_LevelPlacemat", null, typeof(ChallengesMenu_LevelPlacemat));
				SceneKit.Blank(go.GetComponent<ChallengesMenu_LevelPlacemat>());
				return go;
			});
		}

		[Prefab("Prefabs/UI/BeginChallengeButton_Keyboard")]
		static GameObject BeginKeyboard() { return BeginChallengeButton("Keyboard"); }

		[Prefab("Prefabs/UI/BeginChallengeButton_DS4")]
		static GameObject BeginDS4() { return BeginChallengeButton("DS4"); }

		[Prefab("Prefabs/UI/BeginChallengeButton_Xbox")]
		static GameObject BeginXbox() { return BeginChallengeButton("Xbox"); }

		static GameObject BeginChallengeButton(string _controllerKey)
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("BeginChallengeButton_" + _controllerKey, null);
				SceneKit.Ui("SubmitGlyph", go.transform, typeof(Image));
				return go;
			});
		}

		[Prefab("Prefabs/Effects/ChallengeMedalLandingEffect")]
		static GameObject MedalLandingEffect()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("ChallengeMedalLandingEffect", null, typeof(ChallengeMedalLandingEffect));
				SceneKit.Blank(go.GetComponent<ChallengeMedalLandingEffect>());
				return go;
			});
		}

		/// PropAdder's challenge checkpoint and finish line, which Level adds on a challenge's streets.
		public static GameObject Checkpoint() { return LocerProp("ChallengeModeCheckpoint", typeof(ChallengeModeCheckpoint)); }

		public static GameObject FinishLine() { return LocerProp("ChallengeModeFinishLine", typeof(ChallengeModeFinishLine)); }

		static GameObject LocerProp(string _name, Type _prop)
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, _prop);
				GamePrefabs.Fill(go.GetComponent(_prop));
				return go;
			});
		}

		/// The challenge row that a world box fills its rows with.
		public static GameObject ChallengeRow()
		{
			GameObject tilePrefab = ChallengeTile();
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("ChallengesMenu_ChallengeRow", null, typeof(ChallengesMenu_ChallengeRow));
				ChallengesMenu_ChallengeRow row = go.GetComponent<ChallengesMenu_ChallengeRow>();
				SceneKit.Set(row, "rectTransform", go.GetComponent<RectTransform>());
				Text trackName = SceneKit.Ui("TrackName", go.transform, typeof(Text)).GetComponent<Text>();
				trackName.raycastTarget = false; // the name only draws: the row's tiles take the touches
				SceneKit.Set(row, "t_trackName", trackName);
				SceneKit.Set(row, "go_tilePrefab", tilePrefab);
				return go;
			});
		}

		static GameObject ChallengeTile()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("ChallengesMenu_ChallengeTile", null, typeof(Image), typeof(ChallengesMenu_ChallengeTile));
				go.GetComponent<RectTransform>().sizeDelta = new Vector2(24f, 24f); // within a column (25 units) and a row (26) of the world boxes
				ChallengesMenu_ChallengeTile tile = go.GetComponent<ChallengesMenu_ChallengeTile>();
				SceneKit.Set(tile, "rectTransform", go.GetComponent<RectTransform>());
				SceneKit.Set(tile, "medal", Medal("Medal", go.transform));
				foreach (Graphic graphic in go.GetComponentsInChildren<Graphic>(true))
				{
					graphic.raycastTarget = false; // the tile and its medal only draw
				}
				// The tile's button over it takes the touch, and its click calls the tile; keys and pads navigate the tiles themselves.
				GameObject button = SceneKit.Fill(SceneKit.Ui("Button", go.transform, typeof(Image), typeof(Button)));
				button.GetComponent<Button>().navigation = new Navigation { mode = Navigation.Mode.None };
				button.GetComponent<Button>().onClick.AddListener(tile.OnClicked);
				return go;
			});
		}

		/// The column type icons of a world box, one a challenge type, in the order of ChallengeTypes.
		public static GameObject[] ColTypeIcons()
		{
			string[] names = Enum.GetNames(typeof(ChallengeTypes));
			GameObject[] icons = new GameObject[4];
			for (int i = 0; i < icons.Length; i++)
			{
				string name = "ColTypeIcon_" + names[i];
				icons[i] = SceneKit.Prefab(() => SceneKit.Ui(name, null, typeof(Image)));
			}
			return icons;
		}

		public static GameObject LeaderboardRow()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("ChallengesMenu_LeaderboardRow", null, typeof(ChallengesMenu_LeaderboardRow));
				ChallengesMenu_LeaderboardRow row = go.GetComponent<ChallengesMenu_LeaderboardRow>();
				SceneKit.Set(row, "t_rank", SceneKit.Ui("Rank", go.transform, typeof(Text)).GetComponent<Text>());
				SceneKit.Set(row, "t_gamertag", SceneKit.Ui("Gamertag", go.transform, typeof(Text)).GetComponent<Text>());
				SceneKit.Set(row, "t_value", SceneKit.Ui("Value", go.transform, typeof(Text)).GetComponent<Text>());
				return go;
			});
		}

		// --- Parts that the challenge scenes and prefabs share ---

		/// A medal with its backing, auras and icon.
		public static ChallengeMedal Medal(string _name, Transform _parent)
		{
			return SceneKit.Blank(SceneKit.Ui(_name, _parent, typeof(ChallengeMedal)).GetComponent<ChallengeMedal>());
		}

		/// A value shown as whole part and decimals, the two texts that FormattedDecimalTexts finds in its children.
		public static FormattedDecimalTexts Value(string _name, Transform _parent, bool _hyphenIf0 = false)
		{
			GameObject go = SceneKit.Ui(_name, _parent, typeof(FormattedDecimalTexts));
			SceneKit.Ui("NonDecimals", go.transform, typeof(Text));
			SceneKit.Ui("Decimals", go.transform, typeof(Text));
			FormattedDecimalTexts fdt = go.GetComponent<FormattedDecimalTexts>();
			SceneKit.Set(fdt, "doShowHyphenIf0", _hyphenIf0);
			return fdt;
		}

		/// A world's or challenge's name with its challenge type icon.
		public static ChallengeNameDisplay NameDisplay(string _name, Transform _parent)
		{
			GameObject go = SceneKit.Ui(_name, _parent, typeof(ChallengeNameDisplay));
			ChallengeNameDisplay display = go.GetComponent<ChallengeNameDisplay>();
			SceneKit.Set(display, "t_trackName", SceneKit.Ui("TrackName", go.transform, typeof(Text)).GetComponent<Text>());
			return SceneKit.Blank(display, 4);
		}
	}
}
