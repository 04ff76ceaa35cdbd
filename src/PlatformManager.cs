/*
 * Answers which kind of platform the game runs on, from Application.platform. The editor counts
 * as a PC. Mobile means an iOS or Android player.
 */
using UnityEngine;

public static class PlatformManager
{
	#region Runtime platforms

	public static bool IsRuntimePlatformPC()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.LinuxPlayer:
			case RuntimePlatform.LinuxEditor:
				return true;
			default:
				return false;
		}
	}

	public static bool IsRuntimePlatformPlayStation()
	{
		return Application.platform == RuntimePlatform.PS4;
	}

	public static bool IsRuntimePlatformXbox()
	{
		return Application.platform == RuntimePlatform.XboxOne;
	}

	#endregion


	#region Mobile

	public static bool IsPlatformMobile()
	{
		return IsPlatformMobile_iOS() || IsPlatformMobile_Android();
	}

	public static bool IsPlatformMobile_iOS()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public static bool IsPlatformMobile_Android()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	#endregion
}
