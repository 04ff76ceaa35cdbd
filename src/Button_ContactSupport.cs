/*
 * Button action that opens the support email through GameUtils.
 */
using UnityEngine;

public class Button_ContactSupport : MonoBehaviour
{
	public void OpenSupportEmail()
	{
		GameUtils.OpenSupportEmail();
	}
}
