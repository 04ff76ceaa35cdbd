/*
 * Serialized flags mark which platforms an object is meant for. It counts as available when any
 * set flag matches the running platform.
 */
using UnityEngine;

public class PlatformSpecificButton : MonoBehaviour
{
	[SerializeField] private bool isOnPC;
	[SerializeField] private bool isOnMobile;
	[SerializeField] private bool isOnXbox;
	[SerializeField] private bool isOnPlayStation;

	public bool IsAvailableOnCurrentPlatform()
	{
		// && binds tighter than ||, so each flag pairs with its own platform check. For example,
		// setting both isOnPC and isOnMobile makes it available on either.
		return
			isOnPC && PlatformManager.IsRuntimePlatformPC() ||
			isOnMobile && PlatformManager.IsPlatformMobile() ||
			isOnXbox && PlatformManager.IsRuntimePlatformXbox() ||
			isOnPlayStation && PlatformManager.IsRuntimePlatformPlayStation();
	}
}
