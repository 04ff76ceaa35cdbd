/*
 * Destroys its own GameObject in Awake when none of the inherited platform flags match the running
 * platform.
 */
using UnityEngine;

public class SelfDestructingPlatformSpecificGO : PlatformSpecificButton
{
	private void Awake()
	{
		if (!IsAvailableOnCurrentPlatform())
		{
			Destroy(gameObject);
		}
	}
}
