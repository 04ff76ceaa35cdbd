// The editors: edit mode in GameScene, LevelJumpScene and MapEditorScene. The level files that they write
// into the build output's Resources are put back as they were (or removed) at the end of each test.
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class EditorTests
	{
		static string LevelsFile(string _path) { return Path.Combine(UnityEngine.Application.dataPath, "Resources", "Levels", _path); }

		/// The screen point (as a `mouse` argument) over a UI object: screen pixels are the canvas's units from the screen's centre.
		static string MouseOver(string _name)
		{
			UnityEngine.Vector3 position = UnityEngine.GameObject.Find(_name).transform.position;
			return "mouse " + (position.x + 960f) + " " + (position.y + 540f);
		}

		/// The screen point (as a `mouse` argument) over a point of the current level, from where the mouse at two points falls in the level.
		static string Over(Play _play, float _x, float _y)
		{
			_play.Run("mouse 960 540");
			UnityEngine.Vector3 center = GameManagers.Instance.InputManager.MousePosRelative;
			_play.Run("mouse 1060 540");
			float pixelsPerUnit = 100f / (GameManagers.Instance.InputManager.MousePosRelative.x - center.x);
			return "mouse " + (960f + (_x - center.x) * pixelsPerUnit).ToString(System.Globalization.CultureInfo.InvariantCulture)
				+ " " + (540f + (_y - center.y) * pixelsPerUnit).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		[Fact]
		public void EditModeAddsMovesEditsDeletesAndSavesProps()
		{
			string intro = LevelsFile("World1/introGame.json"), savedAs = LevelsFile("World1/introGameTwo.json");
			string introText = File.ReadAllText(intro);
			try
			{
				Play play = new Play(SceneNames.GAMEPLAY);
				play.Run("wait 1", "type with great power", "press Tab", "wait 0.1");
				// Two stars added, the second deleted, the first dragged elsewhere and made secret (its second field's toggle).
				play.Run(Over(play, 200f, 0f), "hold LeftShift", "press T", Over(play, 400f, 0f), "press T", "release LeftShift");
				play.Run("click", "wait 0.1", "press Delete");
				play.Run(Over(play, 200f, 0f), "down", "wait 0.1", Over(play, 0f, 120f), "wait 0.1", "up", "wait 0.1");
				Assert.Contains("gui Label: \"isSecretStar\"", play.Screen());
				play.Run("mouse 100 976", "click", "wait 0.1");
				play.Run("hold LeftControl", "press S", "release LeftControl");
				string saved = File.ReadAllText(intro);
				Assert.Contains("\"isSecretStar\": true", saved);
				Assert.Contains("\"y\": 120", saved);

				// Save as: the level name field at the top, a new name, then a click elsewhere.
				play.Run("mouse 960 1065", "click", "type Two", "mouse 960 540", "click", "wait 0.5");
				Assert.True(File.Exists(savedAs));

				string next = play.Restart(SceneNames.GAMEPLAY).Run("wait 1", "find Star(Clone)");
				Assert.Equal(2, next.Split("introGame/contentsGO/Star(Clone)").Length - 1);
			}
			finally
			{
				File.WriteAllText(intro, introText);
				File.Delete(savedAs);
				GameProperties.AllowEditMode = false;
				GameProperties.AllowDebugCommands = false;
			}
		}

		[Fact]
		public void LevelJumpListsSearchesCyclesAFlagCreatesAndOpensLevels()
		{
			string corner = LevelsFile("World1/firstCorner.json"), created = LevelsFile("World1/zzsandwaves.json");
			string cornerText = File.ReadAllText(corner);
			try
			{
				Play play = new Play(SceneNames.LEVEL_JUMP);
				Assert.Contains("secondWarp/LevelName: \"secondWarp\"", play.Screen());
				string found = play.Run("type corner", "screen");
				Assert.Contains("firstCorner/LevelName", found);
				Assert.DoesNotContain("firstPadlock/LevelName", found);
				play.Run("button DesignerFlagButton");
				Assert.Contains("\"designerFlag\": 1", File.ReadAllText(corner));

				// Escape clears the search, and the last world's header, hidden by it, shows again.
				Assert.Contains("LevelJumpWorldHeader(Clone): \"World11\"", play.Run("press Escape", "screen"));
				// Create: a click in world 1's name field (the search hides world 0's and keeps world 2's header, which lies over the
				// right part of world 1's add button), the name, then a click at the add button's centre; the focused field keeps the
				// a, d, w and s of the name from the navigation axes.
				play.Run("type padlock");
				string opened = play.Run(MouseOver("NewLevelNameField"), "click", "type zzsandwaves", MouseOver("CreateLevelButton"), "click", "wait 0.5", "screen");
				Assert.True(File.Exists(created));
				Assert.Contains("scene: GameScene", opened);

				Play again = new Play(SceneNames.LEVEL_JUMP);
				Assert.Contains("zzsandwaves/LevelName", again.Screen());
				again.Run(MouseOver("introGame"), "click", "wait 0.5");
				Assert.Equal("introGame", UnityEngine.Object.FindObjectOfType<GameController>().CurrentLevel.LevelKey);
			}
			finally
			{
				File.WriteAllText(corner, cornerText);
				File.Delete(created);
			}
		}

		[Fact]
		public void MapEditorSelectsALinkMakesItSecretAndSavesIt()
		{
			string links = LevelsFile("World1_LevelLinks.json");
			string linksText = File.ReadAllText(links);
			try
			{
				Play play = new Play(SceneNames.MAP_EDITOR);
				Assert.Contains("MapLayer/LevelLinkView_introGame_firstCorner ", play.Run("find LevelLinkView_introGame_firstCorner"));
				Assert.Contains("\"isSecretLink\": false", linksText);
				// The introGame end of the introGame - firstCorner link, at map (600, 0).
				play.Run("mouse 1185 540", "click", "wait 0.1", "press T", "press S");
				Assert.Contains("\"isSecretLink\": true", File.ReadAllText(links));
			}
			finally
			{
				File.WriteAllText(links, linksText);
			}
		}

		[Fact]
		public void MapEditorOpensWithTheViewItWasLeftWith()
		{
			Play play = new Play(SceneNames.MAP_EDITOR);
			string moved = play.Run("hold RightArrow", "wait 0.5", "release RightArrow", "press Equals", "screen");
			Assert.Contains("camera: position=128,0 size=57.6", moved);
			Assert.Contains("camera: position=128,0 size=57.6", play.Restart(SceneNames.MAP_EDITOR).Screen());
		}
	}
}
