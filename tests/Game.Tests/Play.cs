// The tests' way into the game: the start program (host/GameHost) in-process, with a fresh save folder a test,
// run frame by frame with the same typed commands a player gives.
using System;
using System.IO;
using GameHostNS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class Play
	{
		public readonly GameHost Host;
		public readonly StringWriter Output = new StringWriter();
		public readonly string SaveDir;

		/// Starts the game in the scene with an empty save (or the given save folder, to restart on it).
		public Play(string _scene = GameHost.DefaultScene, string _saveDir = null, string _platform = null)
		{
			SaveDir = _saveDir ?? NewSaveDir();
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
			Environment.SetEnvironmentVariable("GAME_PLATFORM", _platform);
			// What a new process starts with: the debug switches that the typed phrase turns on are locked.
			GameProperties.AllowDebugCommands = false;
			GameProperties.AllowEditMode = false;
			Host = new GameHost(Output);
			Host.Start(_scene);
		}

		/// Runs the commands, one a line, and returns what they printed.
		public string Run(params string[] _commands)
		{
			int start = Output.GetStringBuilder().Length;
			foreach (string command in _commands)
			{
				Host.Execute(command);
			}
			return Output.ToString().Substring(start);
		}

		public string Screen() { return Run("screen"); }

		/// A touch (on mobile, the mouse's left button) at the screen point, in pixels from the bottom-left corner, as a player taps.
		public string Touch(float _x, float _y) { return Run(FormattableString.Invariant($"mouse {_x} {_y}"), "down", "wait 0.1", "up"); }

		/// The saved PlayerPrefs (JSON) as the game last wrote them, without white space.
		public string SavedPrefs() { return File.ReadAllText(Path.Combine(SaveDir, "PlayerPrefs.json")).Replace(" ", "").Replace("\n", ""); }

		static string NewSaveDir() { return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")); }

		/// A new save folder holding the given PlayerPrefs (JSON), to start on.
		public static string SaveWith(string _prefsJson)
		{
			string dir = NewSaveDir();
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), _prefsJson);
			return dir;
		}

		/// Starts the game again on the same save, as a player restarts it.
		public Play Restart(string _scene = GameHost.DefaultScene) { return new Play(_scene, SaveDir); }
	}
}
