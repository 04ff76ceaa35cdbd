// The world's end from world 6 on: the finale, the player's victory, the friends' victories in world 7, the
// unveil of bonus world A and world 9's friendsHelp.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EndGameTests
	{
		static GameController Game { get { return UnityEngine.Object.FindObjectOfType<GameController>(); } }

		static string[] JumpToWorld(string _key) { return new[] { "wait 1", "type with great power", "hold LeftAlt", "press " + _key, "release LeftAlt", "wait 2" }; }

		[Fact]
		public void TheFinaleStartsOverWhenAFinaleFriendDies()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(JumpToWorld("Alpha6"));
			Assert.Equal("sixthArrival", Game.CurrentLevel.LevelKey);
			play.Run("hold RightArrow", "wait 4", "release RightArrow");
			Assert.Equal("finaleMultiplicity", Game.CurrentLevel.LevelKey);
			Assert.True(Game.CurrentLevel.IsFinaleLevel);
			play.Run("hold RightArrow", "wait 1", "release RightArrow", "hold UpArrow", "wait 3", "release UpArrow");
			Assert.Equal(1, Game.CurrentLevel.NumFinaleFriendsAlive); // the echo friend, which follows the player
			Assert.Contains("MustResetNotice: \"Reset level\"", play.Screen());
			play.Run("hold R", "wait 1.5", "release R", "wait 1");
			Assert.Equal("finaleMultiplicity", Game.CurrentLevel.LevelKey);
			Assert.Equal(new Vector2(920f, -20000f), Game.Player.GlobalPos);
			Assert.Contains(Game.CurrentLevel.allCarts, cart => cart is Enemy && cart.IsFinaleFriend && !cart.IsDead);
			// The regular friend goes along its street; the lockstep friend in finaleFourSyncUp1 waits for the lockstep button.
			Cart regular = Game.CurrentLevel.allCarts.Find(c => c is Enemy);
			Enemy lockstep = Game.CurrentWorld.GetLevel("finaleFourSyncUp1").GetLockstepFinaleFriendInMe();
			Vector2 regularAt = regular.HeadPos(), lockstepAt = lockstep.HeadPos();
			play.Run("wait 1");
			Assert.NotEqual(regularAt, regular.HeadPos());
			Assert.Equal(lockstepAt, lockstep.HeadPos());
			play.Run("hold Space", "wait 1", "release Space");
			Assert.NotEqual(lockstepAt, lockstep.HeadPos());
		}

		/// Through the finale into playerVictory: the FadeOutStreet and the free player, then on to the giant star
		/// (the ninth regular star), the aura of adventures to come, and the credits.
		[Fact]
		public void ThePlayerFreesThemselfCollectsTheGiantStarAndReachesTheCredits()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(JumpToWorld("Alpha6"));
			play.Run("hold RightArrow", "wait 17");
			PlayerVictoryController victory = UnityEngine.Object.FindObjectOfType<PlayerVictoryController>();
			Assert.Equal("playerVictory", Game.CurrentLevel.LevelKey);
			Assert.NotNull(victory.FreePlayer);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FadeOutStreet>());
			play.Run("wait 52");
			Assert.True(GameManagers.Instance.DataManager.starStatuses.IsGiantStarCollected);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FutureAdventureAura>());
			play.Run("wait 14");
			Assert.Equal("creditsLevel", Game.CurrentLevel.LevelKey);
			Assert.True(GameManagers.Instance.DataManager.HasCompletedPlayerVictorySequence);
			Assert.Equal(1, StarsStatuses.GetTotalStarsCollectedRegular(0));
		}

		/// World 7 from its first level: friendVictoryRegular starts the friends' victories, covering the coverup in
		/// friendVictoryUnlockFriends lets the regular and echo friends out through their teleporters (the echo is freed
		/// and takes its star), and holding the pull button brings the lockstep and obedient friends out too; the
		/// lockstep friend, freed in its level, goes its way at the player's pace and reaches its star along it, and the
		/// obedient one, freed in its level, is pulled to its star. Back in friendVictoryRegular, covering channel 3 lets
		/// the regular friend through its invisible gate to its star, and the credits open with the friends' victories saved.
		[Fact]
		public void TheFriendsVictoriesRunToTheCreditsAndAreSaved()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(JumpToWorld("Alpha7"));
			play.Run("wait 6", "hold RightArrow", "hold UpArrow", "wait 11", "release UpArrow", "release RightArrow", "hold LeftArrow", "wait 4", "release LeftArrow");
			Assert.True(Game.CurrentLevel.coverupChannels[3].IsLocked); // its coverup is out of reach until the regular friend comes
			play.Run("hold RightArrow", "hold UpArrow", "wait 9.6", "release UpArrow", "release RightArrow");
			Assert.Equal("friendVictoryUnlockFriends", Game.CurrentLevel.LevelKey);
			Assert.True(Game.CurrentWorld.GetLevel("friendVictoryEcho").FriendsStar.IsCollected);
			play.Run("hold Space", "wait 1", "release Space", "hold RightArrow", "wait 6", "hold UpArrow", "wait 3", "release UpArrow", "release RightArrow");
			Assert.Equal("friendVictoryObedient", Game.CurrentLevel.LevelKey);
			Assert.False(Game.CurrentWorld.GetLevel("friendVictoryObedient").FriendsStar.IsCollected);
			Assert.False(Game.CurrentWorld.GetLevel("friendVictoryLockstep").FriendsStar.IsCollected);
			play.Run("hold Space", "wait 4", "release Space");
			Assert.True(Game.CurrentWorld.GetLevel("friendVictoryObedient").FriendsStar.IsCollected);
			Assert.True(Game.CurrentWorld.GetLevel("friendVictoryLockstep").FriendsStar.IsCollected);
			play.Run("hold LeftArrow", "wait 18", "release LeftArrow", "wait 2");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FreeFinaleFriend_Regular>());
			play.Run("wait 58");
			Assert.Equal("creditsLevel", Game.CurrentLevel.LevelKey);
			Assert.Contains("\"slot0_hasCompletedFriendsVictorySequence\":{\"type\":\"int\",\"value\":1}", play.SavedPrefs());
		}

		/// From the save that a host run of the friends' victories above wrote (Data/FriendsVictoriesDone.PlayerPrefs.json):
		/// the main menu marks Play (the Play button that the platform shows) and that save slot with the bonus content sign,
		/// and playing the slot unveils bonus world A and moves the player into its first level.
		[Fact]
		public void AfterTheFriendsVictoriesTheMenuSignsBonusContentAndPlayUnveilsWorldA()
		{
			string save = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "FriendsVictoriesDone.PlayerPrefs.json"));
			Play play = new Play(_saveDir: Play.SaveWith(save));
			string signs = play.Run("wait 8", "find BonusContentSign(Clone)");
			Assert.Contains("Button_Play/BonusContentSign(Clone)", signs);
			Assert.Contains("Button_SaveSlot_0/BonusContentSign(Clone)", signs);
			play.Run("press Submit", "wait 1", "press Submit", "wait 15");
			Assert.Equal(8, Game.CurrentWorldIndex);
			Assert.Equal("bonusAArrival", Game.CurrentLevel.LevelKey);
			Assert.False(GameManagers.Instance.DataManager.IsBonusWorldAWaitingToBeUnveiled(0));
			Assert.Contains("Button_PlayMobile/BonusContentSign(Clone)", new Play(_saveDir: Play.SaveWith(save), _platform: "Android").Run("wait 8", "find BonusContentSign(Clone)"));
			Assert.Contains("Button_PlayConsole/BonusContentSign(Clone)", new Play(_saveDir: Play.SaveWith(save), _platform: "XboxOne").Run("wait 8", "find BonusContentSign(Clone)"));
		}

		/// World 9's friendsHelp: covering its coverup opens the locks in front of its three finale friends, and its echo
		/// spawner makes an echo friend that follows the player; each goes through an invisible gate that frees it onto its
		/// way out (the regular one on its own, the lockstep one at the player's pace, the echo one replaying the player's
		/// moves, the obedient one pulled) while the player goes on into friendsReturn. A reset after the echo friend runs
		/// into the player starts friendsHelp over, its friends behind their locks.
		[Fact]
		public void FriendsHelpFreesItsFriends()
		{
			Play play = new Play(SceneNames.GAMEPLAY);
			play.Run(JumpToWorld("Alpha9"));
			play.Run("hold RightArrow", "wait 0.9", "release RightArrow", "wait 3", "hold R", "wait 1.5", "release R", "wait 1");
			Assert.Equal("friendsHelp", Game.CurrentLevel.LevelKey);
			Assert.True(Game.CurrentLevel.coverupChannels[0].IsLocked);
			play.Run("hold RightArrow", "wait 5.5");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FreeFinaleFriend_Regular>());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FreeFinaleFriend_Lockstep>());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FreeFinaleFriend_Echo>());
			play.Run("release RightArrow", "hold Space", "wait 1");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FreeFinaleFriend_Obedient>());
			Assert.Equal("friendsReturn", Game.CurrentLevel.LevelKey);
		}
	}
}
