// In GameScene: play a level, progress and snapshots, world end, debug commands, credits.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameplayTests : IDisposable
	{
		/// The debug phrase unlocks debug commands for the rest of the program's run; a new run starts without them.
		public void Dispose()
		{
			GameProperties.AllowDebugCommands = false;
			GameProperties.AllowEditMode = false;
		}

		/// World 1's intro: wait in the dark, press a key to wake up, then drive right out of the first level into firstCorner.
		static readonly string[] IntroToFirstCorner = { "wait 4", "press RightArrow", "wait 4", "hold RightArrow", "wait 6", "release RightArrow" };

		/// From firstCorner: down at the corner, right into firstPadlock, back left and up to its padkey, down-right through
		/// the padlock, up and right into firstWarp and on to its world warp.
		static readonly string[] FirstCornerToWarp =
		{
			"hold DownArrow", "wait 2", "release DownArrow", "hold RightArrow", "wait 5", "release RightArrow",
			"hold LeftArrow", "wait 0.75", "release LeftArrow", "hold UpArrow", "wait 2.5", "release UpArrow",
			"hold DownArrow", "hold RightArrow", "wait 3", "release DownArrow", "hold UpArrow", "wait 9", "release UpArrow", "release RightArrow",
		};

		/// Eight taps on the screen's corners, which show the DebugHUD's toggle.
		static readonly string[] OpenDebugHud =
		{
			"mouse 10 1070", "click", "mouse 1910 1070", "click", "mouse 1910 10", "click", "mouse 10 10", "click",
			"mouse 10 1070", "click", "mouse 1910 1070", "click", "mouse 1910 10", "click", "mouse 10 10", "click",
		};

		static GameController Game() { return UnityEngine.Object.FindObjectOfType<GameController>(); }

		[Fact]
		public void CartDrivesTurnsLightsStreetsAndMovesFromLevelToLevel()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run("wait 1");
			Assert.Equal("introGame", Game().CurrentLevel.LevelKey);
			play.Run(IntroToFirstCorner);
			play.Run("hold DownArrow", "wait 2", "release DownArrow", "hold RightArrow", "wait 3");
			Assert.Equal("firstPadlock", Game().CurrentLevel.LevelKey);
			Level firstCorner = Game().CurrentWorld.GetLevel("firstCorner");
			Assert.True(firstCorner.GetComponentsInChildren<StreetBody>().Count(b => b.LightUpState == LightUpStates.LIT_FULL) >= 3);
		}

		[Fact]
		public void ProgressIsSavedAndTheGameContinuesFromTheLastLevel()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(IntroToFirstCorner);
			play.Run("wait 1");
			Assert.Equal("firstCorner", Game().CurrentLevel.LevelKey);
			play.Restart(SceneNames.GAMEPLAY).Run("wait 1");
			Assert.Equal("firstCorner", Game().CurrentLevel.LevelKey);
		}

		[Fact]
		public void HoldingResetPutsThePlayerBackAtTheLevelsStart()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(IntroToFirstCorner);
			play.Run("hold UpArrow", "wait 2", "release UpArrow", "wait 1");
			Assert.Equal("Ethan", Game().Player.Head.Street.name);
			// The hold resets once: the world reloads, and logs the saving of its snapshot, a single time.
			System.IO.TextWriter standardOutput = Console.Out;
			System.IO.StringWriter log = new System.IO.StringWriter();
			Console.SetOut(log);
			try { play.Run("hold R", "wait 1.5", "release R", "wait 1"); }
			finally { Console.SetOut(standardOutput); }
			Assert.Single(log.ToString().Split("Saving queued world snapshot").Skip(1));
			Assert.Equal("firstCorner", Game().CurrentLevel.LevelKey);
			Assert.Equal(new Vector2(920f, 0f), Game().Player.GlobalPos);
		}

		[Fact]
		public void WorldOnesWarpTakesThePlayerToWorldTwoAndItsSong()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(IntroToFirstCorner);
			play.Run(FirstCornerToWarp);
			Assert.Equal("firstWarp", Game().CurrentLevel.LevelKey);
			string screen = play.Run("wait 15", "screen");
			Assert.Equal(2, Game().CurrentWorldIndex);
			Assert.Equal("secondArrival", Game().CurrentLevel.LevelKey);
			Assert.Contains("WorldNameText_2: \"2\"", screen);
			// One song object a song played, named after it, under the music controller.
			string[] songs = UnityEngine.Object.FindObjectOfType<MusicController>().transform.Cast<Transform>().Select(t => t.name).ToArray();
			Assert.Equal(songs.Distinct(), songs);
			Assert.Contains("Adventure", songs);
			Assert.Contains("LockstepLunge", songs);
		}
	
		[Fact]
		public void DebugPhraseUnlocksJumpsSnapshotReloadStreetNamesAndLevelJumpScene()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run("wait 1", "hold LeftAlt", "press Alpha2", "release LeftAlt", "wait 1");
			Assert.Equal(1, Game().CurrentWorldIndex);
			play.Run("type with great power", "hold LeftAlt", "press Alpha2", "release LeftAlt", "wait 1");
			Assert.Equal("secondArrival", Game().CurrentLevel.LevelKey);
			play.Run("hold LeftAlt", "press RightArrow", "release LeftAlt", "wait 1");
			Assert.Equal("secondPadlock", Game().CurrentLevel.LevelKey);
			play.Run("hold RightArrow", "wait 1", "release RightArrow", "press L", "wait 1");
			Assert.InRange(Game().Player.GlobalPos.x, 910f, 930f); // reloaded from the snapshot taken on arrival (x 920), not where it drove (~1270)
			Assert.Contains("StreetDebugDrawer(Clone)/StreetName: \"Noah\"", play.Run("press N", "wait 0.2", "screen"));
			Assert.Contains("scene: LevelJumpScene", play.Run("hold LeftControl", "press J", "release LeftControl", "wait 2", "screen"));
		}

		[Fact]
		public void DebugHudOpensAfterEightCornerTapsAndTogglesStreetNames()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run("wait 1");
			play.Run(OpenDebugHud);
			Assert.Contains("StreetName: \"Noah\"", play.Run("button Button_ToggleDebugHUD", "wait 0.2", "screen"));
			play.Run("type with great power", "hold LeftAlt", "press Minus", "release LeftAlt", "wait 1", "button Button_NextWorld", "wait 1");
			Assert.Equal(GameProperties.GetFirstLevelName(11), Game().CurrentLevel.LevelKey);
		}

		[Fact]
		public void CreditsOpenFromTheMainMenuAndTheirButtonLeavesThem()
		{
			// On Android, where the exit button takes touches: one at the screen's centre.
			PropsTests.OnAndroid(null, play =>
			{
				string credits = play.Run("wait 1", "button Button_Credits", "wait 3", "screen");
				Assert.Equal("creditsLevel", Game().CurrentLevel.LevelKey);
				Assert.Contains("CreditsDisplay(Clone)/    Credits: \"    Credits\"", credits);
				play.Touch(960f, 540f);
				Assert.Contains("scene: MainMenuScene", play.Run("wait 4", "screen"));
			}, SceneNames.MAIN_MENU_SCENE);
		}

		[Fact]
		public void DrivingDownTheCreditsShowsEveryLineInTurnAndTheEndReturnsToTheMainMenu()
		{
			Play play = new Play(SceneNames.MAIN_MENU_SCENE);
			play.Run("wait 1", "button Button_Credits", "wait 3", "hold DownArrow");
			List<TextMesh> lines = UnityEngine.Object.FindObjectOfType<CreditsDisplay>().GetComponentsInChildren<TextMesh>().ToList();
			for (int frame = 0; frame < 60 * 30 && lines.Count > 0 && UnityEngine.Object.FindObjectOfType<CreditsDisplay>() != null; frame++)
			{
				play.Run("wait 0");
				lines.RemoveAll(line => { Vector3 v = Camera.main.WorldToViewportPoint(line.transform.position); return v.x > 0f && v.x < 1f && v.y > 0f && v.y < 1f; });
			}
			Assert.Empty(lines.Select(line => line.text));
			Assert.Contains("scene: MainMenuScene", play.Run("wait 6", "screen"));
		}
	}
}
