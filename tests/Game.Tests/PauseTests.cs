// The pause screen in GameScene: its menu and stars count, options saved, level select, world select, and back to the main menu.
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its own Play, which starts the host in-process on a fresh save folder, and
	/// drives the pause screen only through typed commands, waiting after each press so menu
	/// transitions finish before the next input.
	/// </summary>
	public class PauseTests
	{
		[Fact]
		public void PauseShowsTheMenuAndStarsThenGoesBackToTheMainMenu()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			// Run returns only what these commands printed, so the asserts below see just this
			// "screen" dump of the paused UI and none of the earlier output.
			string paused = play.Run("wait 2", "press Escape", "wait 0.5", "screen");
			Assert.Contains("PauseMenu/Button_Resume/Text: \"Resume\"", paused);
			Assert.Contains("StarsCollectedHUD/Row_Regular/Text_NumStarsRegular: \"0\"", paused);
			// From Resume, three DownArrow presses reach the fourth row, which this test expects
			// to be the return to the main menu; the 2-second wait lets the scene load before the
			// scene name is checked.
			string menu = play.Run("press DownArrow", "wait 0.3", "press DownArrow", "wait 0.3", "press DownArrow", "wait 0.3", "press Submit", "wait 2", "screen");
			Assert.Contains("scene: MainMenuScene", menu);
		}

		[Fact]
		public void WorldSelectTakesThePlayerToTheUnlockedWorldTwo()
		{
			// The save starts slot 0 with world 2 unlocked, so the world select can move on to it.
			Play play = new Play(SceneNames.GAMEPLAY, Play.SaveWith("{\"slot0_isWorldUnlocked_2\":{\"type\":\"int\",\"value\":1}}"));
			// The hold carries the cart out of the intro; the level select test checks that this
			// same sequence ends in firstCorner.
			play.Run("wait 4", "press RightArrow", "wait 4", "hold RightArrow", "wait 6", "release RightArrow");
			// Two DownArrow presses from Resume reach the third row, which opens the world select.
			play.Run("press Escape", "wait 0.5", "press DownArrow", "wait 0.3", "press DownArrow", "wait 0.3", "press Submit", "wait 3");
			Assert.Contains("WorldSelectMenu/Title: \"Worlds\"", play.Run("press RightArrow", "wait 0.5", "screen"));
			play.Run("press Submit", "wait 3");
			// The world and level are read from the live controller, not from the screen dump.
			GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
			Assert.Equal(2, game.CurrentWorldIndex);
			Assert.Equal("secondArrival", game.CurrentLevel.LevelKey);
		}

		[Fact]
		public void LevelSelectTakesThePlayerBackToTheFirstLevel()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run("wait 4", "press RightArrow", "wait 4", "hold RightArrow", "wait 6", "release RightArrow");
			Assert.Equal("firstCorner", UnityEngine.Object.FindObjectOfType<GameController>().CurrentLevel.LevelKey);
			// One DownArrow press from Resume reaches the second row, which opens the level
			// select.
			play.Run("press Escape", "wait 0.5", "press DownArrow", "wait 0.3", "press Submit", "wait 1");
			// firstCorner, entered since the world began, has its own overlay too, and it is the one nearest the player.
			Assert.Equal(2, UnityEngine.Object.FindObjectOfType<LevelSelectController>().GetNumSelectableLevels());
			// The selection starts on firstCorner, the overlay nearest the player, so LeftArrow
			// moves it to introGame.
			play.Run("press LeftArrow", "wait 0.3", "press Submit", "wait 3");
			Assert.Equal("introGame", UnityEngine.Object.FindObjectOfType<GameController>().CurrentLevel.LevelKey);
		}

		[Fact]
		public void DrivingThroughAFastTravelSpotRaisesItsEnterAndExitEvents()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			// The counters are subscribed after Play has started, because GameManagers.Instance is
			// reached through the running game.
			int entered = 0, exited = 0;
			GameManagers.Instance.EventManager.PlayerTriggerEnterFastTravelSpotEvent += () => entered++;
			GameManagers.Instance.EventManager.PlayerTriggerExitFastTravelSpotEvent += () => exited++;
			// introGame's spot lies at (-240, 0), on the way out of the level.
			play.Run("wait 4", "press RightArrow", "wait 4", "hold RightArrow", "wait 2", "release RightArrow");
			// Exactly one enter and one exit means the 2-second hold carried the cart through the
			// spot once and out again.
			Assert.Equal(1, entered);
			Assert.Equal(1, exited);
		}

		[Fact]
		public void AnOptionChangedInThePauseScreenIsSavedAndADarkBrightnessKept()
		{
			// The save holds a negative screen brightness, which must survive the options being
			// saved again.
			Play play = new Play(SceneNames.GAMEPLAY, Play.SaveWith("{\"screenBrightness\":{\"type\":\"float\",\"value\":-0.81}}"));
			// Two DownArrow presses then Submit open the options, whose selection starts on the
			// music toggle.
			play.Run("wait 2", "press Escape", "wait 0.5", "press DownArrow", "wait 0.3", "press DownArrow", "wait 0.3", "press Submit", "wait 0.5");
			Assert.Contains("selected: PauseCanvas/PauseScreen/OptionsMenu/Button_ToggleMusic", play.Screen());
			// Submitting the toggle writes the prefs file straight away; SavedPrefs strips the
			// spaces and newlines so the exact JSON fragments below can match.
			play.Run("press Submit", "wait 0.2");
			string saved = play.SavedPrefs();
			Assert.Contains("\"volumeMusic\":{\"type\":\"float\",\"value\":0}", saved);
			Assert.Contains("\"screenBrightness\":{\"type\":\"float\",\"value\":-0.81}", saved);
			// The colour correction effect being enabled shows the dark brightness is still
			// applied after the save.
			Assert.True(UnityEngine.Object.FindObjectOfType<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled);
		}
	}
}
