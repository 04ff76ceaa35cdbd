// Props in play and mobile play in GameScene: props placed in world 1's first level through its Add*
// methods, as edit mode's PropAdder places them, then met by the player's cart; and on Android the virtual joystick
// and the free player's joystick.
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
		public void OtherPlayerNpcIsReleasedByTheMovingStreetAndAppearsAgainAtTheStar()
		{
			Play play = new Play(SceneNames.LEVEL_JUMP);
			play.Run("button oneOffOtherPlayerNPCRelease", "wait 2");
			OtherPlayerNPC npc = Object.FindObjectOfType<OtherPlayerNPC>();
			play.Run("hold RightArrow", "wait 3", "release RightArrow", "wait 4");
			Assert.True(npc.Head.GlobalPos().x > 400f);
			Assert.True(GameManagers.Instance.DataManager.HasReleasedOneOffOtherPlayerNPC(0));
			play = play.Restart(SceneNames.LEVEL_JUMP);
			play.Run("button oneOffOtherPlayerNPCStar", "wait 2");
			Assert.Equal("oneOffOtherPlayerNPCStar", Object.FindObjectOfType<OtherPlayerNPC>().Head.Street.GetLevelRef().LevelKey);
			// The player crosses the street flipper and back: the moving street takes the NPC from its street to the star's.
			play.Run("hold RightArrow", "wait 2", "release RightArrow", "wait 2", "hold LeftArrow", "wait 2", "release LeftArrow", "wait 3");
			Assert.Equal(1, Game.CurrentWorld.NumStarsCollectedNotYours);
		}

		[Fact]
		public void MobileNoticesShowInTheRateTheGameLevelsWhoseLocerTakesTheRating()
		{
			Play play = new Play(SceneNames.LEVEL_JUMP);
			Assert.Contains("rateTheGame1/contentsGO/Notice", play.Run("button rateTheGame1", "wait 2", "screen"));
			string rated = play.Run("hold RightArrow", "wait 6", "release RightArrow", "wait 1", "screen");
			Assert.Equal("rateTheGame2", Game.CurrentLevel.LevelKey);
			Assert.Contains("rateTheGame2/contentsGO/Notice", rated);
			Assert.Equal(1f, Game.CurrentLevel.rateGameLocers[0].GetComponentInChildren<SpriteRenderer>().color.a);
		}

		[Fact]
		public void APadkeyHeldIsDroppedWithXAndWhenTheCartDies()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(WakeUp);
			Padkey dropped = Game.CurrentLevel.AddPadkey(new Vector2(-300f, 0f));
			Padkey held = Game.CurrentLevel.AddPadkey(new Vector2(0f, 0f));
			Game.CurrentLevel.AddBomb(new Vector2(200f, 0f));
			// The first key is dropped with X on the way; the cart dies on the bomb holding the second, and is told to reset.
			string screen = play.Run("hold RightArrow", "wait 0.4", "press X", "wait 2", "screen");
			Assert.InRange(dropped.transform.localPosition.x, -300f, -100f);
			Assert.Null(Game.Player.PadkeyHolding);
			Assert.InRange(held.transform.localPosition.x, 100f, 250f);
			Assert.Contains("MustResetNotice: \"Reset level\"", screen);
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

		/// Runs a test on a fresh start on Android, up to the player's first move (or in the scene named), with the given save folder (or an empty one).
		internal static void OnAndroid(string _saveDir, System.Action<Play> _test, string _scene = null)
		{
			// The joysticks decide once, when their classes load, whether they are on: a fresh start on Android is set up here
			// (and the process's settings put back afterwards, for the tests that run on a PC player).
			FieldInfo vjEnabled = typeof(VirtualJoystick).GetField("isEnabled", BindingFlags.Static | BindingFlags.NonPublic);
			FieldInfo freeEnabled = typeof(FreePlayerJoystickController).GetField("isEnabled", BindingFlags.Static | BindingFlags.NonPublic);
			object wasEnabled = vjEnabled.GetValue(null), wasFreeEnabled = freeEnabled.GetValue(null);
			RuntimePlatform wasPlatform = Application.platform;
			try
			{
				Application.platform = RuntimePlatform.Android;
				vjEnabled.SetValue(null, PlatformManager.IsPlatformMobile());
				freeEnabled.SetValue(null, PlatformManager.IsPlatformMobile());
				Play play = new Play(_scene ?? SceneNames.GAMEPLAY, _saveDir, "Android");
				play.Run(_scene == null ? WakeUp : new string[0]);
				_test(play);
			}
			finally
			{
				Application.platform = wasPlatform;
				vjEnabled.SetValue(null, wasEnabled);
				freeEnabled.SetValue(null, wasFreeEnabled);
				GameVisualProperties.SetPropertiesByCurrentPlatform(); // which the main menu's ProgramPropertySetter set for Android
			}
		}

		[Fact]
		public void OnAndroidTheVirtualJoystickDrivesTheCartWithItsExplanationAndThePauseMenusTakeTouches()
		{
			OnAndroid(null, play =>
			{
				Assert.True(Object.FindObjectOfType<VJFUE>().GetComponent<CanvasGroup>().alpha > 0f);
				play.Run("mouse 200 150", "down", "wait 0.2", "mouse 300 150", "wait 2", "up", "wait 1");
				Assert.True(Game.Player.Head.Pos().x > 0f);
				Assert.Equal(0f, Object.FindObjectOfType<VJFUE>().GetComponent<CanvasGroup>().alpha);
				Assert.Contains("Button_ShowMobileAchievements/Text: \"Achievements\"", play.Run("press Escape", "wait 1", "screen"));
				// Touches at the centres of the pause menus' rows, which stand at the screen's left edge from 42 pixels up, 46 × 1.6 pixels a row
				// (54 × 1.6 in the options, which have sliders): the achievements button (the pause menu stays), then Resume.
				play.Touch(80f, 139.6f);
				Assert.Contains("PauseMenu/Button_Resume/Text", play.Run("wait 1", "screen"));
				play.Touch(80f, 434f);
				Assert.DoesNotContain("PauseMenu/Button_Resume/Text", play.Run("wait 1", "screen"));
				// Options, then Controls at their bottom.
				play.Run("press Escape", "wait 1");
				play.Touch(80f, 213.2f);
				play.Run("wait 1");
				play.Touch(80f, 66f);
				Assert.Contains("ControlsDisplay/AllContents/Title: \"Controls\"", play.Run("wait 1", "screen"));
				// World select, whose right arrow at the screen's right side moves the highlight on to world 2.
				play.Run("press Escape", "wait 1", "press Escape", "wait 1");
				play.Touch(80f, 286.8f);
				Assert.DoesNotContain("WorldNameText_2", play.Run("wait 2", "screen"));
				play.Touch(1760f, 540f);
				Assert.Contains("WorldNameText_2: \"2\"", play.Run("wait 1", "screen"));
			});
		}

		[Fact]
		public void TheSameShortDragDrivesTheCartFartherAtAHigherJoystickSensitivity()
		{
			float[] driven = new float[3];
			foreach (int sensitivity in new[] { 0, 2 })
			{
				OnAndroid(Play.SaveWith("{\"virtualJoystickSensitivity\":{\"type\":\"int\",\"value\":" + sensitivity + "}}"), play =>
				{
					float startX = Game.Player.Head.Pos().x;
					play.Run("mouse 200 150", "down", "wait 0.2", "mouse 230 150", "wait 1", "up");
					driven[sensitivity] = Game.Player.Head.Pos().x - startX;
				});
			}
			Assert.True(driven[2] > 2f * driven[0]);
		}
	
		[Fact]
		public void OnAndroidTheJoystickSteersTheFreePlayerAfterTheFinale()
		{
			OnAndroid(null, play =>
			{
				play.Run("type with great power", "hold LeftAlt", "press Alpha6", "release LeftAlt", "wait 2", "hold RightArrow", "wait 17", "release RightArrow", "wait 2");
				Transform free = Object.FindObjectOfType<PlayerVictoryController>().FreePlayer.transform;
				float startY = free.localPosition.y;
				play.Run("mouse 900 500", "down", "wait 0.2", "mouse 900 600", "wait 3", "up");
				Assert.True(free.localPosition.y > startY + 500f);
			});
		}
	}
}
