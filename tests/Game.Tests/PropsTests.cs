// Job 7 (props in play) and job 17 (mobile play) in GameScene: props placed in world 1's first level through its Add*
// methods, as edit mode's PropAdder places them, then met by the player's cart; and the virtual joystick on Android.
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PropsTests
	{
		static GameController Game { get { return Object.FindObjectOfType<GameController>(); } }

		/// World 1's intro up to the player's first move: the cart at (-360, 0), heading right along the first street.
		static readonly string[] WakeUp = { "wait 4", "press RightArrow", "wait 4" };

		[Fact]
		public void PropsDoWhatTheirCodeSaysWhenTheCartMeetsThem()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(WakeUp);
			Level level = Game.CurrentLevel;
			level.AddLengther(new Vector2(-300f, 0f));
			level.AddCartEchoSpawner(new Vector2(-250f, 0f));
			level.AddProgressGate(new Vector2(-100f, 0f), 999);
			play.Run("hold RightArrow", "wait 2.5", "release RightArrow");
			Assert.Equal(100f, Game.Player.Length, 1);
			Assert.InRange(Game.Player.Head.Pos().x, -150f, -100f);
			play.Run("hold LeftArrow", "wait 3", "release LeftArrow");
			Assert.Single(Object.FindObjectsOfType<CartEcho>());
		}

		[Fact]
		public void ALockstepEnemyAdvancesWhileTheLockstepButtonIsHeldAndTheDancingHelpShowsWhenThePlayerWiggles()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(WakeUp);
			Enemy enemy = Game.CurrentLevel.AddEnemy(new Vector2(0f, 150f), 2f, 100f, false, true);
			play.Run("wait 0.2");
			Vector2 start = enemy.Head.Pos();
			for (int i = 0; i < 3; i++)
			{
				play.Run("hold UpArrow", "wait 0.1", "release UpArrow", "hold DownArrow", "wait 0.1", "release DownArrow");
			}
			Assert.Contains("LockstepDancingHelpHUD/Content/Label: \"Hold the lead button to move in lockstep\"", play.Run("wait 0.5", "screen"));
			string held = play.Run("hold Space", "wait 2", "release Space", "screen");
			Assert.DoesNotContain("LockstepDancingHelpHUD", held);
			Assert.True(Vector2.Distance(start, enemy.Head.Pos()) > 50f);
		}

		[Fact]
		public void OnAndroidTheVirtualJoystickDrivesTheCartWithItsExplanationAndThePauseMenuOffersAchievements()
		{
			// The joystick decides once, when its class loads, whether it is on: a fresh start on Android is set up here
			// (and the process's settings put back afterwards, for the tests that run on a PC player).
			FieldInfo vjEnabled = typeof(VirtualJoystick).GetField("isEnabled", BindingFlags.Static | BindingFlags.NonPublic);
			object wasEnabled = vjEnabled.GetValue(null);
			RuntimePlatform wasPlatform = Application.platform;
			try
			{
				Application.platform = RuntimePlatform.Android;
				vjEnabled.SetValue(null, PlatformManager.IsPlatformMobile());
				Play play = new Play(SceneNames.GAMEPLAY, null, "Android");
				play.Run(WakeUp);
				Assert.True(Object.FindObjectOfType<VJFUE>().GetComponent<CanvasGroup>().alpha > 0f);
				play.Run("mouse 200 150", "down", "wait 0.2", "mouse 300 150", "wait 2", "up", "wait 1");
				Assert.True(Game.Player.Head.Pos().x > 0f);
				Assert.Equal(0f, Object.FindObjectOfType<VJFUE>().GetComponent<CanvasGroup>().alpha);
				Assert.Contains("Button_ShowMobileAchievements/Text: \"Achievements\"", play.Run("press Escape", "wait 1", "screen"));
			}
			finally
			{
				Application.platform = wasPlatform;
				vjEnabled.SetValue(null, wasEnabled);
			}
		}
	}
}
