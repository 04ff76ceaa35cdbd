// The game's rules that the jobs rest on. Plain classes are built as the game builds them;
// MonoBehaviours live on a fresh engine or in the host's GameScene; every test saves into a fresh temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.RulesKit;
using static ChallengeRank;
using static ChallengeTypes;

namespace Game.Tests
{
	/// <summary>
	/// Shared helpers that every Rules class imports through "using static".
	/// </summary>
	static class RulesKit
	{
		/// A fresh engine, an empty save folder (or the given one), the standalone platform.
		public static string FreshEngine(string _saveDir = null)
		{
			// Clearing the engine and the current challenge first keeps a previous test's objects
			// and statics out of this one.
			EngineLoop.Reset();
			ChallengeModeController.NullifyCurrentChallenge();
			// A new temp folder is used unless one is given; RulesStarCounting passes none, keeps
			// the returned folder and later starts the host on it again.
			string dir = _saveDir ?? Path.Combine(Path.GetTempPath(), "rules-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The environment variable (read by Play and the host) and persistentDataPath both
			// point at the same folder, so the plain classes and the host see the same saves.
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", dir);
			Application.persistentDataPath = dir;
			// With dataPath null there is no writable data folder; RulesLevelJson sets one only
			// inside its try block.
			Application.dataPath = null;
			Application.platform = RuntimePlatform.LinuxPlayer;
			// The visual properties are set again for the Linux player, which undoes any Android
			// setup left by the mobile tests.
			GameVisualProperties.SetPropertiesByCurrentPlatform();
			return dir;
		}

		public static void AssertRect(float _xMin, float _yMin, float _xMax, float _yMax, Rect _rect)
		{
			// All four edges are compared as one array, so a failure shows every value at once.
			Assert.Equal(new[] { _xMin, _yMin, _xMax, _yMax }, new[] { _rect.xMin, _rect.yMin, _rect.xMax, _rect.yMax });
		}

		public static void AssertVec(float _x, float _y, Vector2 _v)
		{
			Assert.Equal(new[] { _x, _y }, new[] { _v.x, _v.y });
		}

		public static string Spans(List<Vector2> _spans)
		{
			// Each span (x, y) becomes "(x,y)", joined by spaces; for example the spans
			// (-640,-580) and (700,760) give "(-640,-580) (700,760)", and an empty list gives "".
			return string.Join(" ", _spans.Select(s => "(" + s.x + "," + s.y + ")"));
		}
	}

	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets a fresh engine and save folder
	/// from this constructor.
	/// </summary>
	public class RulesChallenges
	{
		public RulesChallenges() { FreshEngine(); }

		/// <summary>
		/// The three target arrays come out as Vanilla_Time (8, 12, 20), Vanilla_Distance (1500,
		/// 2000, 3000) and Lavaboard_Time (10, 15, 25), which the asserts below confirm; saved
		/// results are told apart by world and name.
		/// </summary>
		public static ChallengeTrackSet Track(int _world, string _name)
		{
			return new ChallengeTrackSet(_world, 0, _name, new[] { "introGame" }, Vector2.zero, Vector2.zero,
				new float[] { 8, 12, 20 }, new float[] { 1500, 2000, 3000 }, new float[] { 10, 15, 25 });
		}

		[Fact]
		public void RankBoundariesEarnedRanksAndNextTarget()
		{
			ChallengeTrackSet track = Track(1, "ranks");
			// For time, 8, 12 and 20 are the gold, silver and bronze targets.
			Challenge time = track.GetChallenge(Vanilla_Time);
			Assert.Equal(1500f, track.GetChallenge(Vanilla_Distance).TargetValues[0]);
			Assert.Equal(10f, track.GetChallenge(Lavaboard_Time).TargetValues[0]);

			// Lower is better; a target value itself still earns its rank; zero or less is no result.
			Assert.Equal(new[] { Gold, Silver, Silver, Bronze, None, None, None },
				new[] { 8f, 8.5f, 12f, 20f, 20.01f, 0f, -3f }.Select(time.GetRank));

			// No result yet: no rank, no medal, and the next target is bronze's.
			Assert.Equal(new object[] { 0f, None, false, 20f }, new object[] { time.BestValue, time.BestRank, time.EarnedRank(2), time.NextTargetValue });

			// 12 equals silver's target, so the rank is Silver; EarnedRank(0) false with 1 and 2
			// true shows index 0 is gold, 1 silver and 2 bronze, and the next target is gold's 8.
			time.BestValue = 12f;
			Assert.Equal(new object[] { Silver, false, true, true, 8f }, new object[] { time.BestRank, time.EarnedRank(0), time.EarnedRank(1), time.EarnedRank(2), time.NextTargetValue });
			// 5 beats gold; with no higher rank, the next target stays gold's 8.
			time.BestValue = 5f;
			Assert.Equal(new object[] { Gold, 8f }, new object[] { time.BestRank, time.NextTargetValue });
		}

		[Fact]
		public void BestValueIsSavedPerWorldTrackAndTypeAndRankIsRederived()
		{
			// The setter writes through to the save, so a Track built anew with the same world and
			// name reads 15 back.
			Track(1, "kept").GetChallenge(Vanilla_Time).BestValue = 15f;

			Challenge reloaded = Track(1, "kept").GetChallenge(Vanilla_Time);
			// 15 lies between silver's 12 and bronze's 20, so the rank is Bronze; the other type
			// and world 2 read 0, so the saved key includes both world and type.
			Assert.Equal(new object[] { 15f, Bronze, 0f, 0f }, new object[] { reloaded.BestValue, reloaded.BestRank,
				Track(1, "kept").GetChallenge(Vanilla_Distance).BestValue, Track(2, "kept").GetChallenge(Vanilla_Time).BestValue });

			// The setter replaces the record; callers decide whether a value is better.
			reloaded.BestValue = 30f;
			// 30 is worse than bronze's 20, yet it replaced 15, and the rank worked out from it is
			// None.
			Assert.Equal(None, Track(1, "kept").GetChallenge(Vanilla_Time).BestRank);
		}

		[Fact]
		public void ShippedChallengeFilesGiveTracksAndTheWholeWorldTrack()
		{
			// The manager reads the shipped challenge files; of the challenge types, only
			// Vanilla_Time is offered.
			ChallengesManager manager = new ChallengesManager();
			Assert.Equal(new[] { Vanilla_Time }, manager.AvailableChallengeTypes);

			List<ChallengeTrackSet> tracks = manager.GetWorldChallenges(1).trackChallenges;
			// World 1 yields its tracks in file order, with the combined track "1-2" last.
			Assert.Equal(new[] { "1", "2", "1-2" }, tracks.Select(t => t.Name));
			Assert.Equal(new[] { "firstPadlock", "firstWarp" }, new[] { tracks[1].LevelKey_Start, tracks[1].LevelKey_End });

			ChallengeTrackSet whole = tracks[2];
			// The combined track runs over every level of both tracks, from the first one's start
			// to the last one's end.
			Assert.Equal(new[] { "introGame", "firstCorner", "firstPadlock", "firstWarp" }, whole.AllLevelKeys);
			AssertVec(-360f, 0f, whole.PosStart);
			AssertVec(240f, 0f, whole.PosEnd);
			// The combined track has targets of its own, larger than those of either single track.
			Assert.Equal(new float[] { 20, 30, 45 }, whole.GetChallenge(Vanilla_Time).TargetValues);
			Assert.Equal(new float[] { 3500, 4500, 6500 }, whole.GetChallenge(Vanilla_Distance).TargetValues);

			// A world without a challenge file has no tracks.
			Assert.Empty(manager.GetWorldChallenges(5).trackChallenges);
		}

		[Fact]
		public void NextChallengeKeepsTheTypeAndUnlocksOnlyAfterARank()
		{
			ChallengesManager manager = new ChallengesManager();
			List<ChallengeTrackSet> tracks = manager.GetWorldChallenges(1).trackChallenges;
			Challenge first = tracks[0].GetChallenge(Vanilla_Distance);

			// The next challenge keeps the type and is the very instance held by the following
			// track, not a new one.
			Challenge next = manager.GetNextChallenge(first);
			Assert.Same(tracks[1].GetChallenge(Vanilla_Distance), next);
			// The last track has no successor, and a null challenge gives null.
			Assert.Null(manager.GetNextChallenge(tracks[2].GetChallenge(Vanilla_Distance)));
			Assert.Null(manager.GetNextChallenge(null));

			// A null challenge counts as available; a challenge with no result yet keeps the next
			// one locked.
			Assert.True(manager.IsNextChallengeAvailable(null));
			Assert.False(manager.IsNextChallengeAvailable(first));
			// A best value of 2900 earns a rank and unlocks the next challenge; 3001 earns none
			// and locks it again.
			first.BestValue = 2900f;
			Assert.True(manager.IsNextChallengeAvailable(first));
			first.BestValue = 3001f;
			Assert.False(manager.IsNextChallengeAvailable(first));

			Challenge last = tracks[2].GetChallenge(Vanilla_Distance);
			last.BestValue = 100f;
			// With no next challenge, availability is false whatever the value.
			Assert.False(manager.IsNextChallengeAvailable(last));
		}
	}

	public class RulesSaveSlots
	{
		readonly DataManager dm;
		/// <summary>
		/// All these tests work on the shared DataManager that FreshEngine's reset left behind.
		/// </summary>
		public RulesSaveSlots() { FreshEngine(); dm = GameManagers.Instance.DataManager; }

		[Fact]
		public void EraseSaveSlotClearsThatSlotAndKeepsOtherSlotsAndGlobals()
		{
			// A challenge record is written before any slot is chosen, to show that erasing a slot
			// leaves it alone.
			RulesChallenges.Track(1, "erase").GetChallenge(Vanilla_Time).BestValue = 9f;

			// Slot 1 gets one entry for each kind of per-slot key listed below.
			dm.SetCurrentSaveSlotIndex(1);
			dm.starStatuses.SetIsCollected(1, "firstCorner", 1, true);
			dm.OnPlayerReachWorldEnd(1, 1);
			dm.OnCompleteFriendsVictorySequence();
			dm.SetWorldIndexOnLoadGameScene(2);
			dm.GetWorldData(2).HasUnveiledWorld = true;
			StarsStatuses.SetTotalStarsCollectedRegular(1, 4);
			PlayerPrefs.SetString(SaveKeys.SerializedLevelDataSnapshot(1, "introGame"), "{}");
			PlayerPrefs.SetString(SaveKeys.SnapshotPlayerData(2), "{}");
			string[] slot1Keys =
			{
				SaveKeys.IsStarCollected(1, 1, "firstCorner", 1), SaveKeys.DidPlayerReachWorldEnd(1, 1),
				SaveKeys.HasCompletedFriendsVictorySequence(1), SaveKeys.GetLastWorldPlayedIndex(1),
				SaveKeys.GetLastNonBonusWorldPlayedIndex(1), SaveKeys.HasUnveiledWorld(1, 2),
				SaveKeys.TotalStarsCollectedRegular(1), SaveKeys.SerializedLevelDataSnapshot(1, "introGame"), SaveKeys.SnapshotPlayerData(2)
			};
			// Checking every key exists first makes the later "all gone" check meaningful.
			Assert.All(slot1Keys, k => Assert.True(PlayerPrefs.HasKey(k), k));

			// Slot 0 gets its own star and snapshot and is the current slot when slot 1 is erased.
			dm.SetCurrentSaveSlotIndex(0);
			dm.starStatuses.SetIsCollected(1, "firstCorner", 1, true);
			PlayerPrefs.SetString(SaveKeys.SerializedLevelDataSnapshot(1, "introGame"), "{}");

			// Slot 1 is not the current slot, so only its saved keys go and the current slot is
			// left as it is.
			dm.EraseSaveSlot(1);

			Assert.All(slot1Keys, k => Assert.False(PlayerPrefs.HasKey(k), k));
			Assert.Equal(0, dm.CurrentSaveSlotIndex);
			// Other slots and what belongs to no slot stay.
			Assert.True(dm.starStatuses.GetIsCollected(1, "firstCorner", 1) && dm.HasEverReachedWorldEnd(1)
				&& PlayerPrefs.HasKey("slot0_serializedLevelDataSnapshot_World1_introGame"));
			// The challenge best value has no slot, so it survives the erase.
			Assert.Equal(9f, RulesChallenges.Track(1, "erase").GetChallenge(Vanilla_Time).BestValue);

			// Back in slot 1, everything reads as default, and the world to load falls back to 1.
			dm.SetCurrentSaveSlotIndex(1);
			Assert.False(dm.starStatuses.GetIsCollected(1, "firstCorner", 1) || dm.HasCompletedFriendsVictorySequence);
			Assert.Equal(1, dm.WorldIndexOnLoadGameScene);
		}

		[Fact]
		public void ErasingTheCurrentSlotResetsWhatTheGameHolds()
		{
			// This progress lives in memory as the current slot's state.
			dm.starStatuses.SetIsCollected(1, "introGame", 0, true);
			dm.starStatuses.IsGiantStarCollected = true;
			dm.OnCompletePlayerVictorySequence();

			// Erasing the current slot also resets the state held in memory, not only the saved
			// keys.
			dm.EraseSaveSlot(0);

			Assert.Equal(0, dm.CurrentSaveSlotIndex);
			Assert.Equal(new[] { false, false, false }, new[] { dm.starStatuses.GetIsCollected(1, "introGame", 0),
				dm.starStatuses.IsGiantStarCollected, dm.HasCompletedPlayerVictorySequence });
		}
	}

	public class RulesSnapshots
	{
		readonly DataManager dm;
		readonly GameplaySnapshotController snapshots;

		public RulesSnapshots()
		{
			FreshEngine();
			dm = GameManagers.Instance.DataManager;
			snapshots = NewController();
		}

		/// <summary>
		/// A new controller loads what the save holds when initialized, so calling this after
		/// writes acts as a reload.
		/// </summary>
		static GameplaySnapshotController NewController()
		{
			GameplaySnapshotController controller = new GameObject("Snapshots").AddComponent<GameplaySnapshotController>();
			controller.Initialize();
			return controller;
		}

		[Fact]
		public void LevelSnapshotIsSavedAndReloadedUnlessTheLevelMoved()
		{
			// With true, GetLevelData hands back a copy, so edits reach the save only through
			// OverwriteSnapshotOfLevelData.
			LevelData visited = dm.GetWorldData(1).GetLevelData("firstCorner", true);
			visited.hasPlayerBeenHere = true;
			visited.timeSpentInLevel = 12.5f;
			visited.streetDatas[0].hasEverBeenLit = true;
			snapshots.OverwriteSnapshotOfLevelData(visited);

			LevelData moved = dm.GetWorldData(1).GetLevelData("introGame", true);
			moved.hasPlayerBeenHere = true;
			// introGame's snapshot is saved with absolutePos moved to (2, 0), which makes the
			// reload ignore it.
			moved.absolutePos = new Vector2(2f, 0f);
			snapshots.OverwriteSnapshotOfLevelData(moved);

			WorldSnapshotData reloaded = NewController().GetSnapshotData(1);
			// World 1 has six levels, and all of them appear in the reloaded snapshot data,
			// visited or not.
			Assert.Equal(6, reloaded.levelDatas.Count);
			LevelData corner = reloaded.levelDatas["firstCorner"];
			Assert.Equal(12.5f, corner.timeSpentInLevel);
			// introGame reads as unvisited because its snapshot was saved at a moved position.
			Assert.Equal(new[] { true, true, false, false }, new[] { corner.hasPlayerBeenHere, corner.streetDatas[0].hasEverBeenLit,
				reloaded.levelDatas["introGame"].hasPlayerBeenHere, reloaded.levelDatas["firstPadlock"].hasPlayerBeenHere });

			// A restart applies the slot's saved progress, and only that, to the level from its file.
			LevelData fromFile = RulesLevelBounds.World1(0).levelDatas["firstCorner"];
			// Time spent and visited are taken from the slot, but the lit street is not; slot 1
			// has no progress at all.
			Assert.Equal(12.5f, fromFile.timeSpentInLevel);
			Assert.Equal(new[] { true, false, false }, new[] { fromFile.hasPlayerBeenHere, fromFile.streetDatas[0].hasEverBeenLit,
				RulesLevelBounds.World1(1).levelDatas["firstCorner"].hasPlayerBeenHere });
		}

		[Fact]
		public void SnapshotsWaitWhileSavingIsHeldAndAreWrittenWhenItResumes()
		{
			string key = SaveKeys.SerializedLevelDataSnapshot(1, "firstWarp");
			// While saving is held, snapshots are kept back instead of being written.
			snapshots.CanSaveToPlayerPrefs = false;
			LevelData warp = dm.GetWorldData(1).GetLevelData("firstWarp", true);
			warp.timeSpentInLevel = 3f;
			snapshots.OverwriteSnapshotOfLevelData(warp);
			Assert.False(PlayerPrefs.HasKey(key));

			// Setting the flag back to true writes the pending snapshot at once, with no further
			// call.
			snapshots.CanSaveToPlayerPrefs = true;
			Assert.Equal(3f, JsonUtility.FromJson<LevelData>(PlayerPrefs.GetString(key)).timeSpentInLevel);

			snapshots.DeleteLevelSnapshot(1, "firstWarp");
			Assert.False(PlayerPrefs.HasKey(key));
			// After the delete, the level's snapshot data falls back to defaults, so the time
			// reads 0.
			Assert.Equal(0f, snapshots.GetSnapshotData(1).levelDatas["firstWarp"].timeSpentInLevel);
		}

		[Fact]
		public void PlayerSnapshotFallsBackToTheLevelsPlayerStart()
		{
			// With no saved player snapshot, the player starts at introGame's start, (-360, 0).
			PlayerData fresh = GameplaySnapshotController.GetSnapshotPlayerDataStatic(1);
			Assert.Equal("introGame 1", fresh.currentLevelKey + " " + fresh.currentWorldIndex);
			AssertVec(-360f, 0f, fresh.pos);

			// This saves world 2's player snapshot at secondPadlock's player start and makes world
			// 2 the world to load.
			GameplaySnapshotController.SetWorldAndLevelToLoad(2, "secondPadlock");
			Assert.Equal(2, dm.WorldIndexOnLoadGameScene);
			PlayerData saved = GameplaySnapshotController.GetSnapshotPlayerDataStatic(2);
			Assert.Equal("secondPadlock", saved.currentLevelKey);
			Assert.Equal(dm.GetWorldData(2).levelDatas["secondPadlock"].playerStartData.pos, saved.pos);

			// Asked for another level of the world: that level's start, not the saved spot.
			Assert.Equal("secondArrival", GameplaySnapshotController.GetSnapshotPlayerDataStatic(2, "secondArrival").currentLevelKey);
			// An unknown level gives a zeroed position and length rather than an error.
			PlayerData nowhere = GameplaySnapshotController.GetSnapshotPlayerDataStatic(2, "noSuchLevel");
			AssertVec(0f, 0f, nowhere.pos);
			Assert.Equal(0f, nowhere.length);

			// The snapshot is deleted because it lies in the named level.
			GameplaySnapshotController.DeletePlayerDataSnapshotFromPlayerPrefsIfInLevelStatic(2, "secondPadlock");
			Assert.False(PlayerPrefs.HasKey(SaveKeys.SnapshotPlayerData(2)));
		}
	}

	public class RulesLevelBounds
	{
		public RulesLevelBounds() { FreshEngine(); }

		/// <summary>
		/// Builds world 1 from the shipped level files, with the given slot's saved progress
		/// applied.
		/// </summary>
		public static WorldData World1(int _slot = 0)
		{
			WorldData world = new WorldData(1);
			world.Initialize(_slot);
			return world;
		}

		[Fact]
		public void ShippedWorldBoundsFlushAndWalls()
		{
			WorldData world = World1();
			LevelData intro = world.levelDatas["introGame"];
			LevelData corner = world.levelDatas["firstCorner"];
			LevelData warp = world.levelDatas["firstWarp"];

			// Streets padded by one; the link point (global 800) widens only boundsLocal.
			AssertRect(-481f, -1f, 601f, 301f, intro.BoundsLocalWithoutSegueStreets);
			// introGame's streets span x -480..600 and y 0..300; padding each side by one gives
			// -481..601 and -1..301.
			AssertRect(-481f, -1f, 801f, 301f, intro.BoundsLocal);
			// The minimum size is 1280 × 720 around the origin: -640..640 and -360..360.
			AssertRect(-640f, -360f, 640f, 360f, intro.BoundsLocalMinSize);
			// Flush bounds reach the next linked level (closing the gap of 120); the last level keeps its own.
			AssertRect(-640f, -360f, 760f, 360f, intro.BoundsLocalFlush);
			AssertRect(760f, -360f, 2160f, 360f, corner.BoundsGlobalFlush);
			// firstWarp, the last level, keeps a width of 1280 (3560..4840), with nothing on its
			// right to stretch to.
			AssertRect(3560f, -360f, 4840f, 360f, warp.BoundsGlobalFlush);

			// Walls open where a linked level borders.
			Assert.Equal(new[] { "(-640,760)", "", "(-640,760)", "(-360,360)" }, Enumerable.Range(0, 4).Select(i => Spans(intro.GetWallSegmentsOfSide(i))));
			// Sides 0 to 3 are top, right, bottom and left: firstCorner's left and right border
			// linked levels, so both are open.
			Assert.Equal(new[] { "(760,2160)", "", "(760,2160)", "" }, Enumerable.Range(0, 4).Select(i => Spans(corner.GetWallSegmentsOfSide(i))));
			Assert.Equal("(-360,360)", Spans(warp.GetWallSegmentsOfSide(1)));
			// A side index past 3 gives null.
			Assert.Null(intro.GetWallSegmentsOfSide(4));
			// introGame's global bounds equal its local ones, so its bottom wall runs from (-640,
			// -360) to (760, -360) in global coordinates.
			Assert.Equal(new[] { new Vector2(-640f, -360f), new Vector2(760f, -360f) }, intro.GetFullWallSegmentGlobal(2, 0));

			// elbow2 and introGame_forTrailer lie apart below, linked to none: in all levels' bounds, not reached.
			AssertRect(-640f, -1960f, 4840f, 360f, world.BoundsRectAllLevels);
			// The centre is the middle of the playable bounds: x (-640 + 4840) / 2 = 2100 and y
			// (-360 + 360) / 2 = 0, so introGame at global 0 lies at -2100 from it.
			AssertVec(2100f, 0f, world.CenterPos);
			AssertVec(-2100f, 0f, intro.PosWorld);
			Assert.All(world.levelDatas.Values, l => Assert.True(l.isConnectedToStart != (l.LevelKey == "elbow2" || l.LevelKey == "introGame_forTrailer") && !l.isSecretLevel, l.LevelKey));
			// introGame and firstWarp have one link each and firstCorner has two.
			Assert.Equal(new[] { 1, 2, 1 }, new[] { "introGame", "firstCorner", "firstWarp" }.Select(k => world.GetLevelLinksConnectingLevel(k).Count));
		}

		static LevelData AddLevel(WorldData _world, string _key, float _x, float _y)
		{
			LevelData level = new LevelData(1, _key);
			level.SetAbsolutePos(new Vector2(_x, _y), false);
			_world.SetLevelData(level);
			return level;
		}

		[Fact]
		public void LinksDecideReachSecretsWallSplitsAndDropLinksToMissingLevels()
		{
			WorldData world = World1();
			LevelData north = AddLevel(world, "northRoom", 60f, 800f);
			LevelData island = AddLevel(world, "islandRoom", 0f, -3000f);
			// The true flag makes the link to northRoom secret; the next link points at a level
			// the world does not hold.
			world.LevelLinkDatas.Add(new LevelLinkData("introGame", "northRoom", new Vector2(0f, 300f), new Vector2(-60f, -500f), true));
			world.LevelLinkDatas.Add(new LevelLinkData("firstWarp", "ghostRoom", new Vector2(360f, 0f), new Vector2(0f, 0f), false));
			world.SetAllLevelDatasBounds();

			// The link to ghostRoom is dropped when bounds are set, and the remaining link IDs run
			// 0 to 3.
			Assert.Equal(4, world.LevelLinkDatas.Count);
			Assert.False(world.DoesLevelLinkToAnotherLevel("ghostRoom"));
			Assert.Equal(new[] { 0, 1, 2, 3 }, world.LevelLinkDatas.Select(l => l.LevelLinkID));

			// Reached only through a secret link: reachable and secret. Not linked at all: neither.
			Assert.Equal(new[] { true, true, false, false, false }, new[] { north.isConnectedToStart, north.isSecretLevel,
				island.isConnectedToStart, island.isSecretLevel, world.levelDatas["introGame"].isSecretLevel });

			// introGame's top (x -640..760) opens where northRoom (x -580..700) sits: split in two.
			LevelData intro = world.levelDatas["introGame"];
			// The top grows to 440, which is northRoom's bottom edge (800 - 360); northRoom spans
			// x 60 ± 640 = -580..700.
			AssertRect(-640f, -360f, 760f, 440f, intro.BoundsGlobalFlush);
			Assert.Equal("(-640,-580) (700,760)", Spans(intro.GetWallSegmentsOfSide(0)));
			Assert.Empty(north.GetWallSegmentsOfSide(2));

			// The unreachable level counts in all levels' bounds but not in the playable ones.
			AssertRect(-640f, -3360f, 4840f, 1160f, world.BoundsRectAllLevels);
			// islandRoom at y -3000 pushes the bottom of all levels' bounds to -3360, but it is
			// left out of the playable bounds.
			AssertRect(-640f, -360f, 4840f, 1160f, world.BoundsRectPlayableLevels);
			// y (-360 + 1160) / 2 = 400, from the playable bounds now that northRoom is reachable.
			AssertVec(2100f, 400f, world.CenterPos);
		}
	}

	public class RulesLevelJson
	{
		public RulesLevelJson() { FreshEngine(); }

		[Fact]
		public void JsonRoundTripKeepsWhatTheGameSaves()
		{
			WorldData world = RulesLevelBounds.World1();
			LevelData original = world.GetLevelData("firstCorner", false);
			// A level handed to gameplay is a copy through JSON that keeps where the world placed it.
			LevelData level = world.GetLevelData("firstCorner", true);
			// A distinct object, so the edits below leave the world's own copy untouched, as
			// checked further down.
			Assert.NotSame(original, level);
			Assert.Equal(original.PosWorld, level.PosWorld);
			Assert.Null(world.GetLevelData("noSuchLevel", true));
			level.hasPlayerBeenHere = true;
			level.timeSpentInLevelBeforeCollectedStar = 4.25f;
			level.starDatas[1].isSecretStar = true;
			level.SetDesignerFlag(3, false);
			level.songName = "song";

			// Unity's JsonUtility round trip covers only the fields it serializes.
			LevelData back = JsonUtility.FromJson<LevelData>(JsonUtility.ToJson(level));

			Assert.Equal("firstCorner 1", back.LevelKey + " " + back.WorldIndex);
			Assert.Equal(level.AbsolutePos, back.AbsolutePos);
			Assert.Equal(level.streetDatas.Select(t => t.startPos + "" + t.endPos), back.streetDatas.Select(t => t.startPos + "" + t.endPos));
			Assert.Equal(new[] { false, true }, back.starDatas.Select(s => s.isSecretStar));
			Assert.Equal("True 4.25 3 song", back.hasPlayerBeenHere + " " + back.timeSpentInLevelBeforeCollectedStar + " " + back.DesignerFlag + " " + back.SongName);
			Assert.Equal(level.BoundsLocalFlush, back.BoundsLocalFlush);
			Assert.False(original.hasPlayerBeenHere || original.starDatas[1].isSecretStar);
			// Where the world places the level is worked out on load, not saved.
			Assert.Equal(Vector2.zero, back.PosWorld);
		}

		[Fact]
		public void SavedLevelFileLoadsBackWithItsFileNameAsKeyAndAnEvenPosition()
		{
			// A temp data folder stands in for the game's data path; SaveLevelData writes under
			// Resources/Levels/World<index>.
			string dataDir = Path.Combine(Path.GetTempPath(), "rules-data-" + Guid.NewGuid().ToString("N"));
			string levels = Path.Combine(dataDir, "Resources", "Levels");
			Application.dataPath = dataDir;
			try
			{
				LevelData level = new LevelData(1, "savedRoom");
				// An uneven position shows how loading adjusts it: (101, -33) comes back as (100,
				// -32).
				level.absolutePos = new Vector2(101f, -33f);
				StreetData street = new StreetData();
				street.startPos = new Vector2(-100f, 20f);
				street.endPos = new Vector2(300f, 20f);
				level.streetDatas.Add(street);
				level.starDatas.Add(new StarData());
				LevelSaverLoader.SaveLevelData(level);
				string saved = Path.Combine(levels, "World1", "savedRoom.json");
				// The copy shows that a loaded level's key comes from its file name, not from the
				// key stored inside the file.
				File.Copy(saved, Path.Combine(levels, "World1", "copiedRoom.json"));

				Dictionary<string, LevelData> loaded = LevelSaverLoader.LoadLevelDatas(1);
				// The keys are sorted ordinally so the comparison does not depend on folder order.
				Assert.Equal(new[] { "copiedRoom", "savedRoom" }, loaded.Keys.OrderBy(k => k, StringComparer.Ordinal));
				LevelData back = loaded["copiedRoom"];
				Assert.Equal("copiedRoom 1", back.LevelKey + " " + back.WorldIndex);
				AssertVec(100f, -32f, back.AbsolutePos);
				AssertVec(300f, 20f, back.streetDatas.Single().endPos);
				// No link from the world's first level reaches it: its stars are not counted.
				PlayerPrefs.SetInt(SaveKeys.IsStarCollected(0, 1, "savedRoom", 0), 1);
				// A new DataManager reads the key for slot 0, yet the star is not counted because
				// no link reaches the level.
				Assert.False(new DataManager().starStatuses.GetIsCollected(1, "savedRoom", 0));
			}
			finally
			{
				// Putting dataPath back to null keeps the later tests from reading this temp
				// folder.
				Application.dataPath = null;
			}
		}
	}

	/// <summary>
	/// Runs the host in GameScene to get real Street objects, and resets the engine after each test
	/// in Dispose.
	/// </summary>
	public class RulesStreets : IDisposable
	{
		readonly Play play;
		readonly Level intro;
		readonly Street a, b, c, segue;

		public RulesStreets()
		{
			FreshEngine();
			play = new Play("GameScene");
			play.Run("wait 1");
			intro = UnityEngine.Object.FindObjectOfType<GameController>().GetWorld(1).Levels["introGame"];
			// a ends at introGame's origin, where b and c both start, so all three meet in one
			// crossing.
			a = Find(intro, -480f, 0f, 0f, 0f);
			b = Find(intro, 0f, 0f, 600f, 0f);
			c = Find(intro, 0f, 0f, 0f, 300f);
			// introGame has exactly one segue street; Single throws if that changes.
			segue = intro.streets.OfType<SegueStreet>().Single();
		}

		public void Dispose() { EngineLoop.Reset(); }

		static Street Find(Level _level, float _x1, float _y1, float _x2, float _y2)
		{
			// Streets are matched by their exact endpoints, with segue streets left out.
			return _level.streets.Single(s => !(s is SegueStreet) && s.StartPos == new Vector2(_x1, _y1) && s.EndPos == new Vector2(_x2, _y2));
		}

		[Fact]
		public void StreetsMeetingAtEndpointsShareOneIntersection()
		{
			StreetConnection ab = a.GetConnectionToStreet(b);
			StreetConnection ac = a.GetConnectionToStreet(c);
			// Locs run from 0 at a street's start to 1 at its end: a meets b at a's end and b's
			// start.
			Assert.Equal(new[] { 1f, 0f }, new[] { ab.Loc, ab.OtherLoc });
			Assert.Same(ab.MyIntersection, ac.MyIntersection);
			// Connections come in pairs, each pointing back at the other.
			Assert.Same(ab, ab.OtherConnection.OtherConnection);
			// Three streets and a self connection of each at the crossing.
			Assert.Equal(new[] { 9, 3 }, new[] { ab.MyIntersection.connections.Count, ab.MyIntersection.GetNumStreetSelfConnections() });
			AssertVec(intro.PosWorld.x, intro.PosWorld.y, ab.MyIntersection.PosWorld);
			Assert.Equal(new[] { 3, 5, 3 }, new[] { a.NumConnections, b.NumConnections, c.NumConnections });

			// a and b lie on one line (0°), while c turns off both of them at 90°.
			Assert.Equal(new[] { 0f, 90f, 90f }, new[] { ab.AngleDifference, ac.AngleDifference, b.GetConnectionToStreet(c).AngleDifference });
			Assert.Equal(new[] { 1, -1 }, new[] { StreetUtils.GetBestFitDirection(ab), StreetUtils.GetBestFitDirection(ab.OtherConnection) });
			// Whether an existing connection counts depends on the tolerance: it is found at 0.03
			// but not at 0.1.
			Assert.Equal(new[] { true, false }, new[] { a.DoesAlreadyHaveConnection(b, 0.03f), a.DoesAlreadyHaveConnection(b, 0.1f) });

			// Linked levels' segue streets meet at the midpoint of the link's points.
			StreetConnection bs = b.GetConnectionToStreet(segue);
			// The segue street starts where b ends.
			Assert.Equal(new[] { 1f, 0f }, new[] { bs.Loc, bs.OtherLoc });
			StreetConnection across = segue.connections.Single(k => k.OtherStreet.GetLevelRef() != intro);
			Assert.Equal("firstCorner", across.OtherStreet.GetLevelRef().LevelKey);
			Assert.Equal(new[] { 1f, 1f }, new[] { across.Loc, across.OtherLoc });
			AssertVec(700f, 0f, across.MyIntersection.PosGlobal);
		}

		[Fact]
		public void PositionsFromLocsAndTheClosestStreet()
		{
			Assert.Equal(new[] { 600f, 90f }, new[] { b.Length, c.Angle });
			// Loc 0.25 of b's 600 length gives x = 150.
			AssertVec(150f, 0f, b.GetPosFromLoc(0.25f));
			AssertVec(intro.PosWorld.x + 150f, 0f, b.GetPosWorldFromLoc(0.25f));
			// 450 along b is 450 / 600 = 0.75.
			Assert.Equal(0.75f, b.GetLocFromPosWorld(intro.PosWorld + new Vector2(450f, 0f)), 4);
			Street cornerStreet = Find(UnityEngine.Object.FindObjectOfType<GameController>().GetWorld(1).Levels["firstCorner"], 0f, -300f, 600f, -300f);
			// The street's local midpoint is x 300; its global x of 1700 puts firstCorner 1400
			// further on.
			AssertVec(1700f, -300f, cornerStreet.GetPosGlobalFromLoc(0.5f));
			Assert.Equal(0.5f, cornerStreet.GetLocFromPosGlobal(new Vector2(1700f, -300f)), 4);

			// The last point lies on b's line but past its end: the segment that holds it wins.
			Assert.Equal(new[] { b, c, a, segue }, new[] { new Vector2(300f, 10f), new Vector2(5f, 200f), new Vector2(-200f, -5f), new Vector2(650f, 0f) }
				.Select(p => StreetUtils.GetStreetClosestToLocalPoint(intro, p)));
			// An empty street list gives null.
			Assert.Null(StreetUtils.GetStreetClosestToPosWorld(new List<Street>(), Vector2.zero));
		}
	}

	public class RulesStarCounting : IDisposable
	{
		public void Dispose() { EngineLoop.Reset(); }

		[Fact]
		public void CollectedStarsAreCountedByKindIntoTheSlotsTotals()
		{
			// The returned folder is kept so the host can start on this save later.
			string save = FreshEngine();
			DataManager dm = GameManagers.Instance.DataManager;
			GameplaySnapshotController snapshots = new GameObject("Snapshots").AddComponent<GameplaySnapshotController>();
			snapshots.Initialize();
			LevelData corner = dm.GetWorldData(1).GetLevelData("firstCorner", true);
			// Marking star 0 as not-yours and star 1 as secret in the snapshot decides how those
			// stars are counted.
			corner.starDatas[0].isNotYours = true;
			corner.starDatas[1].isSecretStar = true;
			snapshots.OverwriteSnapshotOfLevelData(corner);
			// introGame 0 and firstWarp 0 are regular, firstCorner 0 is not-yours and firstCorner
			// 1 is secret, which gives 2, 1 and 1.
			foreach (var star in new[] { ("introGame", 0), ("firstWarp", 0), ("firstCorner", 0), ("firstCorner", 1) })
				dm.starStatuses.SetIsCollected(1, star.Item1, star.Item2, true);
			dm.starStatuses.IsGiantStarCollected = true;
			// The prefs are saved before the host starts, so it loads them.
			PlayerPrefs.Save();

			// The host starts on the same save folder and counts the stars from it.
			Play play = new Play("GameScene", save);
			play.Run("wait 1");

			World world = UnityEngine.Object.FindObjectOfType<GameController>().GetWorld(1);
			Assert.Equal(new[] { 2, 1, 1 }, new[] { world.NumStarsCollectedRegular, world.NumStarsCollectedSecret, world.NumStarsCollectedNotYours });
			// The giant star counts as one more regular star.
			Assert.Equal(new[] { 3, 1, 1 }, new[] { StarsStatuses.GetTotalStarsCollectedRegular(0), StarsStatuses.GetTotalStarsCollectedSecret(0),
				StarsStatuses.GetTotalStarsCollectedNotYours(0) });
		}
	}
}
