/*
 * Shows a "touch down here" hint for a virtual joystick. It fades the group in over eight frames
 * while easing the arrows down onto their rest spot. It then rocks the finger image and pulses the
 * arrows until the joystick reports a touch in its down zone. A one-frame half-alpha flash follows
 * before everything hides.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class VJFUETouchDownHere : MonoBehaviour {

	[SerializeField] private CanvasGroup myCanvasGroup;
	[SerializeField] private Image i_touchZoneCutout;
	[SerializeField] private Image i_finger;
	[SerializeField] private Image i_vjBase;
	[SerializeField] private CanvasGroup cg_arrows;

	private IEnumerator flashTouchHereCoroutine;
	private bool hacky_isFlashingTouchHere;

	/// <summary>
	/// Returns while inactive or while a flash runs. OnDisable clears the flag, because
	/// deactivating the object stops the coroutine before it can reset it.
	/// </summary>
	public void StartAnimation_TouchDownHere(VirtualJoystick vjRef)
	{
		if(!gameObject.activeInHierarchy) { return; }
		if(hacky_isFlashingTouchHere) { return; }

		if(flashTouchHereCoroutine != null) { StopCoroutine(flashTouchHereCoroutine); }
		flashTouchHereCoroutine = FlashTouchHereIEnumerator(vjRef);
		StartCoroutine(flashTouchHereCoroutine);
	}
	private IEnumerator FlashTouchHereIEnumerator(VirtualJoystick vjRef)
	{
		hacky_isFlashingTouchHere = true;
		Vector3 downHereArrowsTargetPos = new Vector3(0f, 36f, 0f);
		// Arrows start 80 units above the target. Each of the eight steps halves the gap, so
		// 80/256 ≈ 0.31 remains, while alpha climbs 0, 1/7 … 1.
		cg_arrows.transform.localPosition = downHereArrowsTargetPos + new Vector3(0f, 80f, 0f);

		for(int i=0; i<=7; i++)
		{
			float alpha = ((float)i) / 7f;
			myCanvasGroup.alpha = alpha;
			cg_arrows.transform.localPosition += ((downHereArrowsTargetPos - cg_arrows.transform.localPosition)/2f);
			yield return null;
		}
		
		// Waits out any key or touch already held, so only a fresh press counts. Either loop ends
		// early once the touch is in the down zone.
		while(Input.anyKey)
		{
			OscillateFingerImageRotation();
			OscillateCGAlpha(cg_arrows);
			if(vjRef.IsTouchPosInTouchZoneDown())
				break;
			yield return null;
		}
		while(!Input.anyKey)
		{
			OscillateFingerImageRotation();
			OscillateCGAlpha(cg_arrows);
			if(vjRef.IsTouchPosInTouchZoneDown())
				break;
			yield return null;
		}

		// Do down here flash
		myCanvasGroup.alpha = 0.5f;
		yield return null;
		myCanvasGroup.alpha = 0f;

		hacky_isFlashingTouchHere = false;
		yield break;
	}

	private void OnDisable()
	{
		hacky_isFlashingTouchHere = false;
	}

	private void OscillateCGAlpha(CanvasGroup cg)
	{
		cg.alpha = 0.7f + (Mathf.Sin(Time.unscaledTime * 6f) * 0.3f);
	}

	private void OscillateFingerImageRotation()
	{
		float iii = 0.5f + (Mathf.Sin(Time.time * 12f) * 0.5f);
		i_finger.transform.localEulerAngles = new Vector3(0f, 0f, -iii * 0.7f);
	}
}
