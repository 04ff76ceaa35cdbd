// Stand-in for the Unity engine's Screen and Resolution: a window of 1920x1080 unless SetResolution chose another, full screen flag, resolutions list.
// As a Unity standalone player does, the chosen size and full screen flag are kept in PlayerPrefs, so they hold after a restart.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		private const string WIDTH_KEY = "Screenmanager Resolution Width";
		private const string HEIGHT_KEY = "Screenmanager Resolution Height";
		private const string FULLSCREEN_KEY = "Screenmanager Is Fullscreen mode";

		public static int width { get { return PlayerPrefs.GetInt(WIDTH_KEY, 1920); } }

		public static int height { get { return PlayerPrefs.GetInt(HEIGHT_KEY, 1080); } }

		public static bool fullScreen
		{
			get { return PlayerPrefs.GetInt(FULLSCREEN_KEY, 1) == 1; }
			set { PlayerPrefs.SetInt(FULLSCREEN_KEY, value ? 1 : 0); }
		}

		public static float dpi { get { return 96f; } }

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 }
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			PlayerPrefs.SetInt(WIDTH_KEY, width);
			PlayerPrefs.SetInt(HEIGHT_KEY, height);
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}
}
