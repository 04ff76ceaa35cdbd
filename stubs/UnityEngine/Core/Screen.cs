// Stand-in for the Unity engine's Screen and Resolution: a window of a fixed size (1920x1080 unless the host sets another), full screen flag, resolutions list, SetResolution.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		private static int s_Width = 1920;
		private static int s_Height = 1080;

		public static int width { get { return s_Width; } }

		public static int height { get { return s_Height; } }

		public static bool fullScreen { get; set; } = true;

		public static float dpi { get { return 96f; } }

		public static Resolution currentResolution
		{
			get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; }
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
			s_Width = width;
			s_Height = height;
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
