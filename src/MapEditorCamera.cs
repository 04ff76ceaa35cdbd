/*
 * Sets a map editor camera's background tint, position, zoom from a map scale, and an optional
 * blur shown during loading.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MapEditorCamera : MonoBehaviour
{
	public void SetBackgroundColor(int worldIndex)
	{
		// Set the camera's background color
		BGTheme theme = Colors.GetBGTheme(worldIndex);
		// Lerping 20% toward white lightens the world's gameplay background color.
		GetComponent<Camera>().backgroundColor = Color.Lerp(Colors.GetBGColor_ViewGameplay(theme), Color.white, 0.2f);
	}
	
	public void ResetPos()
	{
		// Keeps z so the camera stays at its depth.
		transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
	}
	
	public void BlurScreenForLoading()
	{
		BlurOptimized bgrnd = GetComponent<BlurOptimized>();
		if (bgrnd != null)
		{
			bgrnd.enabled = true;
		}
	}
	
	public void SetScale(float mapScale)
	{
		float unscaledCamSize = GameVisualProperties.OriginalScreenSize.y / 2 * 0.05f;
		// For example, an original height of 800 gives 20, and a mapScale of 2 halves that to 10,
		// which zooms in.
		float scaledCamSize = unscaledCamSize / mapScale;
		
		GetComponent<Camera>().orthographicSize = scaledCamSize;
	}
}
