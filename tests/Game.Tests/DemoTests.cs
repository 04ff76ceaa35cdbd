// Job 18, the demo build's welcome level: LevelJumpScene opens world 0's welcomeToDemo, whose Button_PlayDemo starts world 1's first level.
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
			play.Run("mouse 960 525", "click", "wait 1"); // a click on the sign's Button_PlayDemo, at the view's centre
			GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
			Assert.Equal(1, game.CurrentWorldIndex);
			Assert.Equal("introGame", game.CurrentLevel.LevelKey);
		}
	}
}
