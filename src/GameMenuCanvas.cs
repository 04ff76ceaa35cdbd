/*
 * On Awake, enables the canvas's GraphicRaycaster only on mobile platforms, so pointer raycasts
 * hit this canvas only there. It also sets the CanvasScaler reference resolution to the original
 * screen size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent ( typeof (GraphicRaycaster) )]
public class GameMenuCanvas : MonoBehaviour
{
	void Awake ()
	{
		var IS_PLATFORM_MOBILE = PlatformManager.IsPlatformMobile();

		var graphicRaycaster = this.GetComponent<GraphicRaycaster>();
		graphicRaycaster.enabled = IS_PLATFORM_MOBILE;

        var canvasScaler = this.GetComponent<CanvasScaler>();
        canvasScaler.referenceResolution = GameVisualProperties.OriginalScreenSize;
	}
}
