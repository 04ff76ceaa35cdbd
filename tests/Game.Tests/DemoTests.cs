// What the demo and trailer builds run: LevelJumpScene opens world 0's welcomeToDemo, whose Button_PlayDemo starts world 1's first
// level, and world 1's introGame_forTrailer, which runs the trailer's intro.
using Xunit;

namespace Game.Tests
{
	public class DemoTests
	{
		[Fact]
		public void WelcomeToDemoButtonStartsWorldOnesFirstLevel()
		{
			Play play = new Play(SceneNames.LEVEL_JUMP);
			play.Run("button welcomeToDemo", "wait 1");
			Assert.Equal("welcomeToDemo", UnityEngine.Object.FindObjectOfType<GameController>().CurrentLevel.LevelKey);
			play.Run("mouse 960 525", "click", "wait 1"); // a click on the sign's Button_PlayDemo, which lies half a unit below the camera's focus
			GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
			Assert.Equal(1, game.CurrentWorldIndex);
			Assert.Equal("introGame", game.CurrentLevel.LevelKey);
		}

		[Fact]
		public void TrailerIntroWaitsInTheDarkUnderItsTextUntilThePlayerMoves()
		{
			Play play = new Play(SceneNames.LEVEL_JUMP);
			Assert.Contains("introGame_forTrailer/contentsGO/Notice", play.Run("button introGame_forTrailer", "wait 3", "screen"));
			GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
			Assert.True(game.IsSequenceControllerSequenceActive && game.IsPlayerInputLocked());
			play.Run("press RightArrow", "wait 3");
			Assert.False(game.IsSequenceControllerSequenceActive || game.IsPlayerInputLocked());
		}
	}
}
