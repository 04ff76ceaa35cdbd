/*
 * A pulsing plus badge. Initialize parents it under a given RectTransform at 0.65 scale and places
 * it at a local position. Every frame the aura image's alpha oscillates, while the circle, ring
 * and text keep fixed alphas.
 */
using UnityEngine;
using UnityEngine.UI;


public class BonusContentSign : MonoBehaviour
{	
	[SerializeField]							Image auraLargeImage;
	[SerializeField]							Image circleImage;
	[SerializeField]							Image ringImage;
	[SerializeField]							Text plusSign;



	public void Initialize ( RectTransform rt_parent, Vector2 pos )
	{
		transform.SetParent ( rt_parent );
		transform.localScale = Vector3.one * 0.65f;
		transform.localPosition = pos;
	}



	void Update ()
	{
		UpdateAndApplyGraphicAlphas();
	}

	void UpdateAndApplyGraphicAlphas ()
	{
		float sinTimeMult = 5f;

		// A sine of unscaled time at 5 rad/s keeps the aura alpha between 0.2 and 0.4, with a
		// period of about 1.26 s, and it keeps pulsing even when game time is paused or scaled.
		float auraLargeImageAlpha = 0.3f + Mathf.Sin(Time.unscaledTime*sinTimeMult)*0.1f;
		float circleImageAlpha = 72 / 255F;
		float ringImageAlpha = 160 / 255F;
		float plusSignAlpha = 190 / 255F;

		GameUtils.SetUIGraphicAlpha ( auraLargeImage, auraLargeImageAlpha );
		GameUtils.SetUIGraphicAlpha ( circleImage, circleImageAlpha );
		GameUtils.SetUIGraphicAlpha ( ringImage, ringImageAlpha );
		GameUtils.SetUIGraphicAlpha ( plusSign, plusSignAlpha );
	}
}
