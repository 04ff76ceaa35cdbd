// Stand-in for the Unity engine's Application: platform (a standalone PC player unless GAME_PLATFORM names another RuntimePlatform), data and save folders, Quit (ends the host's loop), OpenURL (logged).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		private static string s_PersistentDataPath;
		private static string s_DataPath;

		private static RuntimePlatform? s_Platform;

		/// GAME_PLATFORM is read on first use after each start (ResetPlatform), so that a host started again in-process takes a new setting.
		public static RuntimePlatform platform
		{
			get { return (s_Platform ?? (s_Platform = DefaultPlatform())).Value; }
			set { s_Platform = value; }
		}

		/// Back to the GAME_PLATFORM setting (a new start in-process).
		internal static void ResetPlatform()
		{
			s_Platform = null;
		}

		public static bool isEditor { get { return false; } }

		public static bool isPlaying { get { return true; } }

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string version { get; set; } = "1.0";

		/// The folder that holds Resources/ (stand-in setter: the host may point it elsewhere).
		public static string dataPath
		{
			get { return s_DataPath ?? AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
			set { s_DataPath = value; }
		}

		/// The save folder (stand-in setter: the host sets it; GAME_SAVE_DIR overrides the default).
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					s_PersistentDataPath = DefaultPersistentDataPath();
				}
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		private static string DefaultPersistentDataPath()
		{
			string env = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
			if (!string.IsNullOrEmpty(env))
			{
				return env;
			}
			string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (string.IsNullOrEmpty(root))
			{
				root = Path.GetTempPath();
			}
			return Path.Combine(root, "GameStandIn");
		}

		private static RuntimePlatform DefaultPlatform()
		{
			RuntimePlatform p;
			string env = Environment.GetEnvironmentVariable("GAME_PLATFORM");
			if (!string.IsNullOrEmpty(env) && Enum.TryParse(env, true, out p))
			{
				return p;
			}
			if (OperatingSystem.IsWindows())
			{
				return RuntimePlatform.WindowsPlayer;
			}
			return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31,
		Switch = 32
	}
}
