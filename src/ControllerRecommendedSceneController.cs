/*
 * Hides the cursor and goes straight to the main menu on non-PC platforms. On PC it fades in from
 * black and waits about 4.5 s, which any key cuts short and also shortens the fade-out. It then
 * fades to black and loads the main menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ControllerRecommendedSceneController : MonoBehaviour
{
	[SerializeField] private FullScrim fullScrim;

	private void Awake()
	{
		Cursor.visible = false;

		if (!PlatformManager.IsRuntimePlatformPC())
		{
			SceneManager.LoadScene("MainMenuScene");
		}
	}

	void Start()
	{
		StartCoroutine(FadeInAndOutCoroutine());
	}

	private IEnumerator FadeInAndOutCoroutine()
	{
		fullScrim.Show(Color.black, 1f, true);

		yield return null;

		float fadeOutDuration = 1.5f;

		float timeUntilBeginFadeOut = 4.5f;

		fullScrim.FadeFromAtoB(Color.black, Color.clear, 2.5f, false);

		while (true)
		{
			// Counts scaled time from the start of the 2.5 s fade-in. Example: a key pressed at 1
			// s ends the wait with a 0.6 s fade-out.
			timeUntilBeginFadeOut -= Time.deltaTime;
			if (timeUntilBeginFadeOut <= 0)
			{
				break;
			}

			if (Input.anyKeyDown)
			{
				fadeOutDuration = 0.6f;
				break;
			}

			yield return null;
		}

		// Makes the scrim the last sibling so it draws over everything beside it.
		fullScrim.gameObject.transform.SetAsLastSibling();
		fullScrim.FadeToB(Color.black, fadeOutDuration, true);

		yield return new WaitForSecondsRealtime(fadeOutDuration);

		SceneManager.LoadScene("MainMenuScene");

		yield return null;
	}
}
