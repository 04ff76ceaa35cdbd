/*
 * Counter-rotates and resizes its RectTransform to match the device orientation. It applies once
 * in Start and again on each DeviceOrientationChangedEvent until OnDestroy unsubscribes. Landscape
 * left/right rotate by -90/90 degrees and swap the width and height of the relative screen size.
 * Portrait upside-down rotates by 180 degrees, and any other orientation resets to 0; both keep
 * the size's axes in order.
 */
using UnityEngine;

public class DeviceOrientationMatcher : MonoBehaviour
{
	RectTransform rt;



	/// <summary>
	/// Reads and writes only the z Euler angle, keeping x and y as they are.
	/// </summary>
	private float Rotation
	{
		get														{ return transform.localEulerAngles.z; }
		set														{ transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y, value ); }
	}


	private Vector2 Size
	{
		get														{ return rt.sizeDelta; }
		set														{ rt.sizeDelta = value; }
	}


	void Start ()
	{
		// rt must be fetched before the first orientation pass, because the Size setter writes
		// through it.
		rt = GetComponent<RectTransform>();

		OnDeviceOrientationChanged();

		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent += OnDeviceOrientationChanged;
	}


	void OnDestroy ()
	{
		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent -= OnDeviceOrientationChanged;
	}


	void OnDeviceOrientationChanged ()
	{
		var orientation = ScreenController.DeviceOrientation;

		var relScreenSize = GameVisualProperties.RelativeScreenSize;

		if ( orientation == DeviceOrientation.LandscapeLeft )
		{
			Rotation = -90;
			Size = new Vector2 ( relScreenSize.y, relScreenSize.x );
		}
		else if ( orientation == DeviceOrientation.LandscapeRight )
		{
			Rotation = 90;
			Size = new Vector2 ( relScreenSize.y, relScreenSize.x );
		}
		else if ( orientation == DeviceOrientation.PortraitUpsideDown )
		{
			Rotation = 180;
			Size = new Vector2 ( relScreenSize.x, relScreenSize.y );
		}
		else
		{
			Rotation = 0;
			Size = new Vector2 ( relScreenSize.x, relScreenSize.y );
		}
	}

}
