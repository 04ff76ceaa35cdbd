/*
 * Polls device orientation and screen size each frame and raises the matching events when either
 * changes. Awake seeds both on start. The orientation is only updated for landscape or portrait
 * readings, so other readings keep the last known value. Because that stored value differs from
 * the current reading, the check in Update repeats each frame while those other readings last.
 */
using UnityEngine;

//this class listens to small changes in properties that are important throughout the entire app. for example, it listens to device orientation changes and screen size changes.
public class ScreenController : MonoBehaviour
{
	private Vector2 knownScreenSize;
	/// <summary>
	/// Static, so other code reads the orientation through the static members without needing an
	/// instance.
	/// </summary>
	private static DeviceOrientation knownOrientation;

	public static DeviceOrientation DeviceOrientation{ get { return knownOrientation; } }


	public static bool IsDeviceOrientationLandscape()
	{
		return IsOrientationLandscape(DeviceOrientation);
	}
	private static bool IsOrientationLandscape(DeviceOrientation _orientation)
	{
		return _orientation == DeviceOrientation.LandscapeRight || _orientation == DeviceOrientation.LandscapeLeft;
	}
	private static bool IsOrientationPortrait(DeviceOrientation _orientation)
	{
		return _orientation == DeviceOrientation.Portrait || _orientation == DeviceOrientation.PortraitUpsideDown;
	}

	private void Awake()
	{
		OnOrientationChanged();
		OnScreenSizeChanged();
	}
	private void Update()
	{
		if(Input.deviceOrientation != knownOrientation)
			OnOrientationChanged();

		if(Screen.width != knownScreenSize.x || Screen.height != knownScreenSize.y)
			OnScreenSizeChanged();
	}

	private void OnOrientationChanged()
	{
		if(!IsOrientationLandscape(Input.deviceOrientation) && !IsOrientationPortrait(Input.deviceOrientation))
			return;
		
		knownOrientation = Input.deviceOrientation;
		GameManagers.Instance.EventManager.OnDeviceOrientationChanged();
	}

	private void OnScreenSizeChanged()
	{
		// Screen size is stored before notifying listeners, so a listener that reads it gets the
		// new value.
		knownScreenSize = new Vector2(Screen.width, Screen.height);
		GameVisualProperties.OnScreenSizeChanged();
		GameManagers.Instance.EventManager.OnScreenSizeChanged();
	}
}
