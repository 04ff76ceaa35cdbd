// The start, the main menu, its options, the language and the save slots.
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts the game through Play, optionally with a scene, a save built by
	/// Play.SaveWith and a platform name, drives it with scripted input, and checks the text that
	/// "screen" reports or the prefs that SavedPrefs returns.
	/// </summary>
	public class MenuTests
	{
		[Fact]
		public void StartFadesIntoMainMenuOrControllerSetup()
		{
			Assert.Contains("scene: MainMenuScene", new Play().Run("wait 7", "screen"));
			// A joystick button held within the start's first half second leads to the controller
			// setup instead of the main menu, which the first run reaches after seven seconds
			// without input.
			Assert.Contains("scene: ControllerSetupScene", new Play().Run("wait 0.5", "hold JoystickButton0", "wait 1", "screen"));
		}

		[Fact]
		public void MainMenuOpensOptionsBacksOutAndOpensCredits()
		{
			Play play = new Play("MainMenuScene");
			// Opening Options moves the selection to its first button, the music toggle; Cancel
			// hands it back to Play.
			Assert.Contains("selected: Canvas/Content/OptionsMenu/OptionsButtons/Button_ToggleMusic", play.Run("wait 0.5", "button Button_Options", "wait 0.5", "screen"));
			Assert.Contains("selected: Canvas/Content/PrimaryMenu/Button_Play", play.Run("press Cancel", "wait 0.5", "screen"));
			Assert.Contains("scene: GameScene", play.Run("button Button_Credits", "wait 0.5", "screen"));
		}

		[Fact]
		public void OptionsAreKeptAfterRestart()
		{
			Play play = new Play("MainMenuScene");
			// Quality level 0 is the first entry of the list that Button_QualityLevel opens; the
			// restart then shows it as "(Very low)".
			play.Run("wait 0.5", "button Button_Options", "wait 0.5", "button Button_ToggleMusic", "button Button_QualityLevel", "wait 0.5", "button Button_QualityLevel_0", "wait 0.2");
			// "find CheckboxTick" puts the tick's components into the output so that the regex
			// below can see whether its Image is disabled.
			string shown = play.Restart("MainMenuScene").Run("wait 0.5", "button Button_Options", "wait 0.5", "find CheckboxTick", "screen");
			Assert.Contains("Button_QualityLevel/ValueText: \"(Very low)\"", shown);
			// The dot does not cross line breaks, so the tick's path and its disabled Image must
			// stand on the same line of the output.
			Assert.Matches(new Regex("Button_ToggleMusic/CheckboxTick .*Image\\(disabled\\)"), shown);
			// Turning music off is stored as a music volume of 0, not as a separate flag.
			Assert.Contains("\"volumeMusic\":{\"type\":\"float\",\"value\":0}", play.SavedPrefs());
		}

		[Fact]
		public void LanguageChangesTextsAndIsKept()
		{
			Play play = new Play("MainMenuScene");
			Assert.Contains("\"Retour\"", play.Run("wait 0.5", "button Button_Options", "wait 0.5", "button Button_Language", "wait 0.5", "button Button_Language_French", "wait 0.2", "screen"));
			// The French label after a restart shows that the language choice is saved, not only
			// applied.
			Assert.Contains("Button_Play/Label: \"Jouer\"", play.Restart("MainMenuScene").Run("wait 0.5", "screen"));
		}

		[Fact]
		public void SaveSlotsShowProgressEraseAndPlay()
		{
			Play play = new Play("MainMenuScene", Play.SaveWith("{\"slot1_totalStarsCollectedRegular\":{\"type\":\"int\",\"value\":4}}"));
			Assert.Contains("SaveSlot_1/SaveSlotButtonStats/Body/numStarsCollectedRegularText: \"4\"", play.Run("wait 0.5", "press Submit", "wait 0.5", "screen"));
			// A 2.5 second hold of Submit on the selected erase button wipes slot 1, so its star
			// count disappears from the screen.
			string erased = play.Run("press DownArrow", "wait 0.2", "press DownArrow", "wait 0.2", "press DownArrow", "wait 0.2", "hold Submit", "wait 2.5", "release Submit", "wait 0.2", "screen");
			Assert.DoesNotContain("numStarsCollectedRegularText", erased);
			// The emptied slot can still be played and starts a game.
			Assert.Contains("scene: GameScene", play.Run("button Button_SaveSlot_1", "wait 0.5", "screen"));
		}

		[Fact]
		public void OnAConsoleHoldingSubmitOnAnEraseButtonErasesThatSlotOnly()
		{
			Play play = new Play("MainMenuScene", Play.SaveWith("{\"slot0_totalStarsCollectedRegular\":{\"type\":\"int\",\"value\":4},\"slot1_totalStarsCollectedRegular\":{\"type\":\"int\",\"value\":5}}"), "XboxOne");
			// On a console a one-second hold is too short: slot 0 still shows its 4 stars.
			Assert.Contains("SaveSlot_0/SaveSlotButtonStats/Body/numStarsCollectedRegularText: \"4\"", play.Run("wait 0.5", "press Submit", "wait 0.5", "press DownArrow", "wait 0.2", "hold Submit", "wait 1", "release Submit", "wait 3", "screen"));
			// Holding for 2.5 seconds erases slot 0 only; the selection stays on its erase button
			// and slot 1 keeps its 5 stars.
			string erased = play.Run("hold Submit", "wait 2.5", "release Submit", "wait 0.5", "screen");
			Assert.Contains("selected: Canvas/Content/SaveSlotsMenu_NonMobile/Slots/SaveSlot_0/Button_EraseSaveSlot_0", erased);
			Assert.DoesNotContain("SaveSlot_0/SaveSlotButtonStats/Body/numStarsCollectedRegularText", erased);
			Assert.Contains("SaveSlot_1/SaveSlotButtonStats/Body/numStarsCollectedRegularText: \"5\"", erased);
		}

		[Fact]
		public void OnMobileTouchesWorkTheMenusAndHoldingTheEraseButtonLongEnoughErasesTheSlot()
		{
			// Touches at the centres of the buttons on the 1920×1080 screen, held in landscape, so the main menu's content stands turned a
			// quarter to the right in the middle 1024×576 pixels: its top at the right, its bottom-left corner (the Back buttons) at the top-left.
			PropsTests.OnAndroid(Play.SaveWith("{\"slot0_totalStarsCollectedRegular\":{\"type\":\"int\",\"value\":4},\"highestWorldEndEverReached\":{\"type\":\"int\",\"value\":2}}"), play =>
			{
				// The touches below end in a running challenge, so finally clears it for the tests
				// that follow.
				try
				{
					// Options: Music, the first row, turns the music off; Back.
					play.Run("wait 1");
					play.Touch(960f, 550f);
					play.Run("wait 1");
					play.Touch(1400f, 458f);
					Assert.Contains("\"volumeMusic\":{\"type\":\"float\",\"value\":0}", play.SavedPrefs());
					play.Touch(514f, 706f);
					Assert.DoesNotContain("Button_ToggleMusic", play.Run("wait 1", "screen"));
					// Play opens the save slots, whose Back goes back; Play again, and the erase button held briefly keeps the slot, held long erases it.
					play.Touch(1350f, 680f);
					Assert.Contains("numStarsCollectedRegularText: \"4\"", play.Run("wait 1", "screen"));
					play.Touch(514f, 706f);
					Assert.DoesNotContain("numStarsCollectedRegularText", play.Run("wait 1", "screen"));
					play.Touch(1350f, 680f);
					play.Run("wait 1", "mouse 710 550");
					// Down and up at the erase button act as one touch held for that long: one
					// second keeps the slot, and the 2.5 seconds on the next line erase it.
					Assert.Contains("numStarsCollectedRegularText: \"4\"", play.Run("down", "wait 1", "up", "wait 2", "screen"));
					Assert.DoesNotContain("numStarsCollectedRegularText", play.Run("down", "wait 2.5", "up", "wait 0.5", "screen"));
					// Back, challenge mode, and a touch on world 1's first challenge starts it.
					play.Touch(514f, 706f);
					play.Run("wait 1");
					play.Touch(1220f, 680f);
					play.Run("wait 2");
					play.Touch(550f, 690f);
					// The HUD showing track "1.1." confirms that world 1's first challenge has
					// started.
					Assert.Contains("ChallengeModeHUD/Stats/NameDisplay/TrackName: \"1.1.\"", play.Run("wait 2", "screen"));
				}
				finally
				{
					ChallengeTests.ForgetTheChallenge();
				}
			}, SceneNames.MAIN_MENU_SCENE);
		}
	}
}
