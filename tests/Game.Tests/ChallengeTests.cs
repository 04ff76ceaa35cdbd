// Challenge mode: pick a challenge in the challenge menu, play it in GameScene to its results, best time kept.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ChallengeTests : IDisposable
	{
		/// A new run of the program starts with no challenge chosen; so do the tests after these.
		public void Dispose() { ForgetTheChallenge(); }

		internal static void ForgetTheChallenge()
		{
			ChallengeModeController.NullifyCurrentChallenge();
			ChallengeModeController.DEBUG_SetLastPlayedChallenge(null);
		}

		/// A save in which the player has reached the ends of worlds 1 and 2, which unlocks their challenges.
		static Play StartWithWorldsFinished()
		{
			return new Play(SceneNames.CHALLENGE_MODE_MENU, Play.SaveWith("{\"highestWorldEndEverReached\":{\"type\":\"int\",\"value\":2}}"));
		}

		[Fact]
		public void MenuShowsAChallengesTargetsAndFriendsLeaderboard()
		{
			Play play = StartWithWorldsFinished();
			string screen = play.Run("wait 0.5", "press Submit", "wait 0.5", "screen");
			Assert.Contains("selected: Canvas/Menu_ChallengeModeMenu/WorldBox_1/Row0/Tile_Vanilla_Time", screen);
			Assert.Contains("NameDisplay/TrackName: \"1.1.\"", screen);
			Assert.Contains("TargetValue0/NonDecimals: \"0:08\"", screen);
			Assert.Contains("chunkyLover53", play.Run("press R", "wait 0.2", "screen"));
		}

		[Fact]
		public void PlayedChallengeShowsResultsAndItsBestTimeIsKept()
		{
			Play play = StartWithWorldsFinished();
			// Pick world 1's first challenge; put a checkpoint on the first street in edit mode (Shift+J at the mouse);
			// begin the countdown, drive right, down at the corner, right to the finish line.
			string results = play.Run("wait 0.5", "press Submit", "wait 0.5", "press Submit", "wait 2",
				"type with great power", "press Tab", "mouse 540 360", "hold LeftShift", "press J", "release LeftShift", "press Tab",
				"press Submit", "wait 1.5", "hold Horizontal", "wait 5", "release Horizontal", "hold -Vertical", "wait 1.5",
				"release -Vertical", "hold Horizontal", "wait 1.5", "release Horizontal", "wait 3", "screen");
			Assert.Equal(1f, GameObject.Find("ChallengeModeCheckpoint(Clone)").GetComponentInChildren<SpriteRenderer>().color.a);
			Assert.Contains("ChallengeMode_ResultsHUD/Title: \"Results\"", results);
			Assert.Contains("ChallengeMode_ResultsHUD/ThisValue/NonDecimals: \"0:07\"", results);
			Assert.Contains("Button_Retry/Text: \"Retry\"", results);

			Dispose();
			string menu = play.Restart(SceneNames.CHALLENGE_MODE_MENU).Run("wait 0.5", "press Submit", "wait 0.5", "screen");
			Assert.Contains("BestValue/Value/NonDecimals: \"0:07\"", menu);
		}
	}
}
