// The engine's part of the start, reusable in-process by tests: builds a scene, runs frames at 60 a second of simulated time, and takes the typed commands (wait, press, hold, release, mouse, down, up, click, type, button, screen, find, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace GameHostNS
{
	/// <summary>
	/// Holds the output writer and a Finished flag; Start sets the engine loop's scene and prefab
	/// builders that loading a scene needs, so it comes before frames or commands.
	/// </summary>
	public class GameHost
	{
		public const string DefaultScene = "ControllerRecommendedScene";
		/// <summary>
		/// Wait turns seconds into frames at this rate: 0.5 seconds gives 30 frames, and anything
		/// under 1/120 second rounds to none.
		/// </summary>
		public const int FramesPerSecond = 60;

		/// <summary>
		/// Gets every exception, error line and report this host writes.
		/// </summary>
		private readonly TextWriter output;

		public GameHost(TextWriter _output)
		{
			output = _output;
		}

		/// True once the game called Application.Quit or the `quit` command came.
		public bool Finished { get; private set; }

		/// Sets the save folder and the registries, builds the scene and runs its first frame.
		public void Start(string _sceneName)
		{
			// Runs first, before the builders are set and the scene is loaded.
			EngineLoop.Reset();
			// A non-empty GAME_SAVE_DIR picks the save folder; otherwise it is a fixed subfolder
			// of local application data, or of the temp path when that folder path comes back
			// empty.
			string saveDir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
			if (string.IsNullOrEmpty(saveDir))
			{
				string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				saveDir = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "GameStandIn");
			}
			Directory.CreateDirectory(saveDir);
			Application.persistentDataPath = saveDir;
			EngineLoop.SceneBuilder = SceneRegistry.Build;
			EngineLoop.PrefabProvider = PrefabRegistry.Build;
			// Cleared so a host that has quit can be started again.
			Finished = false;
			// A failed load is printed and the first frame still runs.
			Guard(() => EngineLoop.LoadSceneNow(_sceneName));
			RunFrames(1);
		}

		/// Runs frames one after another; stops early when the game quits.
		public void RunFrames(int _count)
		{
			// Finished is checked before each frame, so a quit during frame 3 of 10 stops after
			// that frame; a count of zero or less runs none.
			for (int i = 0; i < _count && !Finished; i++)
			{
				// An exception in one frame is printed and the later frames still run.
				Guard(EngineLoop.RunFrame);
				if (EngineLoop.QuitRequested)
				{
					Finished = true;
				}
			}
		}

		public void Wait(float _seconds)
		{
			RunFrames((int)Math.Round(_seconds * FramesPerSecond));
		}

		private void Guard(Action _action)
		{
			try
			{
				_action();
			}
			catch (Exception e)
			{
				output.WriteLine("Exception: " + e);
			}
		}

		/// Reads commands until EOF, `quit` or Application.Quit.
		public void Run(TextReader _input)
		{
			string line;
			// Finished is tested before reading, so no input line is consumed after a quit.
			while (!Finished && (line = _input.ReadLine()) != null)
			{
				Execute(line);
			}
		}

		#region Commands

		/// Runs one command line, then one frame.
		public void Execute(string _line)
		{
			string line = _line.Trim();
			// Blank lines and lines starting with # return before the closing frame, so they take
			// no simulated time.
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return;
			}
			int space = line.IndexOf(' ');
			// Only the command word is lowercased and the argument keeps its case: "  PRESS
			// Space " gives command "press" and argument "Space".
			string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (command)
			{
				case "wait":
					float seconds;
					// Parsed with the invariant culture, so "0.5" reads the same in every locale;
					// a negative or unreadable value prints an error and, like every error, skips
					// the closing frame.
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
					{
						Error("wait needs a number of seconds: " + line);
						return;
					}
					Wait(seconds);
					break;
				case "press":
				case "hold":
				case "release":
					KeyCode key;
					if (!Input.TryResolve(arg, out key))
					{
						Error("unknown key or button: " + arg);
						return;
					}
					if (command == "press")
					{
						Input.Press(key);
					}
					else if (command == "hold")
					{
						Input.Hold(key);
					}
					else
					{
						Input.Release(key);
					}
					break;
				case "mouse":
					// Spaces and commas both separate, so "100,200", "100 200" and "100, 200" all
					// give x 100 and y 200.
					string[] xy = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
					float x, y;
					if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					{
						Error("mouse needs X Y in screen pixels: " + line);
						return;
					}
					Input.SetMousePosition(x, y);
					break;
				case "down":
				case "up":
				case "click":
					int button = MouseButton(arg);
					if (button < 0)
					{
						Error("unknown mouse button: " + arg);
						return;
					}
					// Relies on Mouse0, Mouse1 and Mouse2 being consecutive KeyCode values, so
					// button 2 gives Mouse2.
					KeyCode mouseKey = KeyCode.Mouse0 + button;
					if (command == "down")
					{
						Input.Hold(mouseKey);
					}
					else if (command == "up")
					{
						Input.Release(mouseKey);
					}
					else
					{
						Input.Press(mouseKey);
					}
					break;
				case "type":
					// Frames run until the queued text is typed or the game quits, then the method
					// returns without the extra closing frame.
					Input.Type(arg);
					while (Input.IsTyping && !Finished)
					{
						RunFrames(1);
					}
					return;
				case "button":
					if (!ClickButton(arg))
					{
						return;
					}
					break;
				case "screen":
					output.Write(ScreenReport.Describe());
					break;
				case "find":
					Find(arg);
					break;
				case "quit":
					Finished = true;
					return;
				default:
					Error("unknown command: " + line);
					return;
			}
			// Every command that reaches here, screen and find included, is followed by one frame.
			RunFrames(1);
		}

		private void Error(string _message)
		{
			output.WriteLine("error: " + _message);
		}

		private static int MouseButton(string _arg)
		{
			// An empty argument means the left button, so a bare "click" presses Mouse0.
			switch (_arg.ToLowerInvariant())
			{
				case "":
				case "0":
				case "left":
					return 0;
				case "1":
				case "right":
					return 1;
				case "2":
				case "middle":
					return 2;
				default:
					return -1;
			}
		}

		/// Clicks the UI button on the named active object, as a pointer click would.
		private bool ClickButton(string _name)
		{
			GameObject target = null;
			// The first active match that has a Button wins; when none has one, the last active
			// match is used, whatever it holds.
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (go.name == _name && go.activeInHierarchy)
				{
					target = go;
					if (go.GetComponent<UnityEngine.UI.Button>() != null)
					{
						break;
					}
				}
			}
			if (target == null)
			{
				Error("no active object named " + _name);
				return false;
			}
			// A click that isn't taken is only reported: the method still returns true, so the
			// command's frame runs.
			if (!EventSystem.ClickAsPointer(target))
			{
				output.WriteLine("button " + _name + ": the click was not taken");
			}
			return true;
		}

		/// Prints every object of that name (active or not): world position, active state, components.
		private void Find(string _name)
		{
			// Lists inactive objects too, one line per match with its path, position, both active
			// flags and component names.
			bool any = false;
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (go.name != _name)
				{
					continue;
				}
				any = true;
				Vector3 p = go.transform.position;
				StringBuilder sb = new StringBuilder();
				sb.Append(ScreenReport.PathOf(go.transform));
				sb.Append(" position=").Append(ScreenReport.Format(p.x)).Append(',').Append(ScreenReport.Format(p.y)).Append(',').Append(ScreenReport.Format(p.z));
				sb.Append(" activeSelf=").Append(go.activeSelf ? "true" : "false");
				sb.Append(" activeInHierarchy=").Append(go.activeInHierarchy ? "true" : "false");
				sb.Append(" components=");
				List<string> names = new List<string>();
				foreach (Component c in go.GetComponents<Component>())
				{
					// Transform and other components that aren't Behaviours have no enabled flag,
					// so they are never marked disabled.
					Behaviour b = c as Behaviour;
					names.Add(c.GetType().Name + (b != null && !b.enabled ? "(disabled)" : ""));
				}
				sb.Append(string.Join(",", names));
				output.WriteLine(sb.ToString());
			}
			if (!any)
			{
				Error("no object named " + _name);
			}
		}

		#endregion
	}
}
